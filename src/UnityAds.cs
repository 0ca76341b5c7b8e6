/*
 * Initializes Unity Ads with a game id chosen by platform, and wraps the "rewardedVideo" placement
 * so callers can check if an ad is ready and get each result as a string.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Advertisements;

public class UnityAds : MonoBehaviour
{
	void Start ()
	{
		if(Advertisement.isSupported)
		{
			string gameid = "UNITY_ADS_ANDROID_GAME_ID";
			if(Application.platform == RuntimePlatform.Android)
				gameid = "UNITY_ADS_ANDROID_GAME_ID";
			else if(Application.platform == RuntimePlatform.IPhonePlayer)
				gameid = "UNITY_ADS_IOS_GAME_ID";
			// The second argument turns off test mode; on platforms other than Android and iPhone
			// the Android id stays in use.
			Advertisement.Initialize(gameid, false);
		}
		else
		{
			Debug.Log("Platform not supported");
		}
	}
	
	public bool IsUnityAdReady()
	{
		return Advertisement.IsReady("rewardedVideo");
	}
	
	public void ShowUnityAd(Action<string> callback)
	{
		Advertisement.Show("rewardedVideo", new ShowOptions {
			resultCallback = result => {
				Debug.Log(result.ToString());
				// The ShowResult enum is passed on by name, so callers compare strings such as
				// "Finished".
				callback(result.ToString());
			}
		});
	}
}
