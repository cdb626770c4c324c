// Stand-in for the engine's old cloud analytics service (UnityEngine.Cloud.Analytics): sends
// nothing; records each custom event in memory and writes one line per event to stderr.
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

    /// <summary>One recorded custom event: its name and a copy of its data.</summary>
    public class AnalyticsEvent
    {
        public string Name { get; private set; }
        public Dictionary<string, object> Data { get; private set; }

        public AnalyticsEvent(string name, Dictionary<string, object> data)
        {
            Name = name;
            Data = data;
        }
    }

    public static class UnityAnalytics
    {
        /// <summary>Every custom event sent, oldest first.</summary>
        public static readonly List<AnalyticsEvent> Events = new List<AnalyticsEvent>();

        /// <summary>The id given to StartSDK, or null before it was called.</summary>
        public static string ProjectId { get; private set; }

        public static AnalyticsResult StartSDK(string projectId)
        {
            ProjectId = projectId;
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            if (string.IsNullOrEmpty(customEventName))
            {
                return AnalyticsResult.InvalidData;
            }
            Dictionary<string, object> data = eventData == null
                ? new Dictionary<string, object>()
                : new Dictionary<string, object>(eventData);
            Events.Add(new AnalyticsEvent(customEventName, data));

            StringBuilder line = new StringBuilder("analytics ").Append(customEventName);
            foreach (KeyValuePair<string, object> pair in data)
            {
                line.Append(' ').Append(pair.Key).Append('=')
                    .Append(Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
            }
            Console.Error.WriteLine(line.ToString());
            return AnalyticsResult.Ok;
        }
    }
}
