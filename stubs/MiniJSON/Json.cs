// Stand-in for MiniJSON (ANMiniJSON.Json): parses JSON text into Dictionary<string,object>, List<object>, long, double, string, bool or null, through Newtonsoft.Json.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ANMiniJSON
{
    public static class Json
    {
        // Returns null for null or malformed input.
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
                {
                    JToken token = JToken.ReadFrom(reader);
                    while (reader.Read()) if (reader.TokenType != JsonToken.Comment) return null;   // trailing content
                    return Plain(token);
                }
            }
            catch (JsonException) { return null; }
        }

        static object Plain(JToken t)
        {
            switch (t.Type)
            {
                case JTokenType.Object: return ((JObject)t).Properties().ToDictionary(p => p.Name, p => Plain(p.Value));
                case JTokenType.Array: return t.Select(Plain).ToList();
                case JTokenType.Integer:
                    object v = ((JValue)t).Value;
                    // An integer too large for long comes back as a double here, where MiniJSON's
                    // own parser returns 0 for it.
                    return v is long ? v : (object)System.Convert.ToDouble(v);
                case JTokenType.Float: return System.Convert.ToDouble(((JValue)t).Value);
                case JTokenType.Boolean: return (bool)t;
                case JTokenType.Null: case JTokenType.Undefined: return null;
                default: return ((JValue)t).Value == null ? null : ((JValue)t).Value.ToString();
            }
        }
    }
}
