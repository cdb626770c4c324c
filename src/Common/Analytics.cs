/*
 * Forwards named custom events with a key-value payload to Unity Analytics and returns the SDK's
 * result unchanged.
 */
using UnityEngine;
using UnityEngine.Cloud.Analytics;
using System.Collections;
using System.Collections.Generic;

namespace Common
{
    public static class Analytics
    {
            public static AnalyticsResult CustomEvent(string eventName, IDictionary<string, object> eventData)
            {
                return UnityAnalytics.CustomEvent(eventName, eventData);
            }
	}
}
