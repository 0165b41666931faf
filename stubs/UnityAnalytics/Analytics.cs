// Stand-in for Unity Analytics (UnityEngine.Analytics): nothing is sent; events are logged and recorded in AnalyticsHost.Events.
using System.Collections.Generic;
using UnityEngine.Analytics.Hosting;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, InvalidData }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName) { return CustomEvent(customEventName, null); }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            if (string.IsNullOrEmpty(customEventName)) return AnalyticsResult.InvalidData;
            var data = eventData != null ? new Dictionary<string, object>(eventData) : new Dictionary<string, object>();
            AnalyticsHost.Events.Add(new KeyValuePair<string, Dictionary<string, object>>(customEventName, data));
            Debug.Log("Analytics event: " + customEventName + " " + string.Join(", ", System.Linq.Enumerable.Select(data, p => p.Key + "=" + p.Value)));
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.Analytics.Hosting
{
    public static class AnalyticsHost
    {
        // Each custom event in order: its name and a copy of its parameters.
        public static readonly List<KeyValuePair<string, Dictionary<string, object>>> Events = new List<KeyValuePair<string, Dictionary<string, object>>>();
        public static void Reset() { Events.Clear(); }
    }
}
