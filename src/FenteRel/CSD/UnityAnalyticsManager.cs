/*
 * Thin wrapper that sends custom events to Unity Analytics. The string overload stores the value
 * under the event's own name, so LogEvent("level", "3") sends event level with data {level: "3"}.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

namespace FenteRel.CSD
{
    public class UnityAnalyticsManager : Manager
    {
        public void LogEvent(string eventName)
        {
            Analytics.CustomEvent(eventName);
        }

        public void LogEvent(string eventName, string value)
        {
            LogEvent(eventName, new Dictionary<string, object> { { eventName, value } });
        }

        public void LogEvent(string eventName, Dictionary<string, object> eventData)
        {
            Analytics.CustomEvent(eventName, eventData);
        }
    }
}
