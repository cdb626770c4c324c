// Stand-in for the engine's old cloud analytics service (UnityEngine.Cloud.Analytics): sends
// nothing; writes one line per custom event to the engine log.
namespace UnityEngine.Cloud.Analytics
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;

    public enum AnalyticsResult
    {
        Ok,
        InvalidData
    }

    public static class UnityAnalytics
    {
        /// <summary>Nothing to start: nothing is sent.</summary>
        public static AnalyticsResult StartSDK(string projectId)
        {
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            if (string.IsNullOrEmpty(customEventName))
            {
                return AnalyticsResult.InvalidData;
            }
            StringBuilder line = new StringBuilder("analytics ").Append(customEventName);
            foreach (KeyValuePair<string, object> pair in eventData ?? new Dictionary<string, object>())
            {
                line.Append(' ').Append(pair.Key).Append('=')
                    .Append(Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
            }
            Debug.Log(line.ToString());
            return AnalyticsResult.Ok;
        }
    }
}
