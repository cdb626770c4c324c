/*
 * Starts the Unity Analytics SDK with this game's project ID when the component starts.
 */
using UnityEngine;
using UnityEngine.Cloud.Analytics;



public class UnityAnalyticsIntegration : MonoBehaviour 
{
	// ID for this game
	public const string ProjectId = "YOUR_UNITY_ANALYTICS_PROJECT_ID";
	
	void Start () 
	{
		#pragma warning disable 0219
		UnityAnalytics.StartSDK (ProjectId);
	}
}
