/*
 * Starts the Unity Analytics SDK once, when this component starts.
 */
using UnityEngine;
using UnityEngine.Cloud.Analytics;

public class UnityAnalyticsIntegration : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		UnityAnalytics.StartSDK("UNITY_ANALYTICS_PROJECT_ID");
	}
}
