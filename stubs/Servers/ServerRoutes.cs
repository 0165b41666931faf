// Stand-in for the game's web servers: what each path answers.
//   GET  /csd/version               {"android":N,"ios":M} from the settings
//   POST /csd/profile/fetch         type=<field>&id=<player>   -> {"id":..,"data":"<saved json>"}, or {} when none is saved
//   POST /csd/profile/save          <field>=<player>&data=<json> -> stores it, answers {"id":..}
//   GET  /csd/speed?a=<token>       the token is the time of the client's previous poll: a poll sooner than
//                                   MinPollSeconds after it answers "false", else a new token
//   POST /gst/iapservice/verify.php, /verify   purchase verification: always "false" (nothing was paid)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Servers
{
    static class ServerRoutes
    {
        static readonly object s_Lock = new object();

        internal static string Answer(string method, string path, List<KeyValuePair<string, string>> query, List<KeyValuePair<string, string>> form, ref int status)
        {
            var settings = LocalServers.Settings;
            switch (method + " " + path)
            {
                case "GET /csd/version":
                    return JsonConvert.SerializeObject(new Dictionary<string, int> { { "android", settings.AndroidVersion }, { "ios", settings.IosVersion } });
                case "POST /csd/profile/fetch":
                    return Fetch(Field(form, "type"), Field(form, "id"), ref status);
                case "POST /csd/profile/save":
                    var owner = form.FirstOrDefault(f => f.Key != "data");
                    return Save(owner.Key, owner.Value, Field(form, "data"), ref status);
                case "GET /csd/speed":
                    return Speed(Field(query, "a"), settings.MinPollSeconds);
                case "POST /gst/iapservice/verify.php":
                case "POST /verify":
                    return "false";
            }
            status = 404;
            return "no such service: " + method + " " + path;
        }

        static string Field(List<KeyValuePair<string, string>> fields, string name)
        {
            return fields.Where(f => f.Key == name).Select(f => f.Value).FirstOrDefault();
        }

        static string Fetch(string type, string id, ref int status)
        {
            if (string.IsNullOrEmpty(type) || string.IsNullOrEmpty(id)) { status = 400; return "type and id are required"; }
            string data;
            lock (s_Lock)
                if (!Store().TryGetValue(type + ":" + id, out data)) return "{}";
            return JsonConvert.SerializeObject(new Dictionary<string, string> { { "id", type + ":" + id }, { "data", data } });
        }

        static string Save(string type, string id, string data, ref int status)
        {
            if (string.IsNullOrEmpty(type) || string.IsNullOrEmpty(id) || string.IsNullOrEmpty(data)) { status = 400; return "a profile id field and data are required"; }
            lock (s_Lock)
            {
                var store = Store();
                store[type + ":" + id] = data;
                File.WriteAllText(StoreFile(), JsonConvert.SerializeObject(store, Formatting.Indented));
            }
            return JsonConvert.SerializeObject(new Dictionary<string, string> { { "id", type + ":" + id } });
        }

        static string StoreFile() { return Path.Combine(LocalServers.Folder, "server-profiles.json"); }

        static Dictionary<string, string> Store()
        {
            var file = StoreFile();
            return File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
        }

        static string Speed(string token, float minSeconds)
        {
            long now = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond, last;
            if (long.TryParse(token, NumberStyles.None, CultureInfo.InvariantCulture, out last) && last > 0 && now - last < minSeconds * 1000)
                return "false";
            return now.ToString(CultureInfo.InvariantCulture);
        }
    }
}
