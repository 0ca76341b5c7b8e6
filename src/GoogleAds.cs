/*
 * Shows and hides Google Mobile Ads banners and interstitials in response to GameController screen
 * events, unless the remove-ads purchase is recorded. Awake creates a hidden bottom banner, starts
 * loading an interstitial and subscribes to events. A loaded flag tracks interstitial readiness,
 * and two counters limit how often the banner refreshes and the interstitial appears.
 */
using UnityEngine;

public class GoogleAds : MonoBehaviour
{
	private GoogleMobileAdBanner banner;
	private bool isInterstitialLoaded = false;
	
	private int adBannerCount = 1;
	private int adInterstitialCount = 1;
	
	/// <summary>
	/// When ads were removed, nothing is created or subscribed and banner stays null; OnDestroy
	/// relies on that to skip unsubscribing.
	/// </summary>
	private void Awake()
	{
		if (GameData.Instance.GetIAP(GameData.IAP_REMOVEADS_ID))
		{
			return;
		}
	
		isInterstitialLoaded = false;
		adBannerCount = 1;
		adInterstitialCount = 1;
		
		GoogleMobileAd.Init();
		banner = GoogleMobileAd.CreateAdBanner(TextAnchor.LowerCenter, GADBannerSize.SMART_BANNER);
		// Stays hidden until a screen event calls ShowBanner.
		banner.ShowOnLoad = false;
		
		GoogleMobileAd.OnInterstitialLoaded += OnInterstisialsLoaded;
		GoogleMobileAd.OnInterstitialOpened += OnInterstisialsOpen;
		GoogleMobileAd.OnInterstitialClosed += OnInterstitialClosed;
		
		if (!isInterstitialLoaded) {
			GoogleMobileAd.LoadInterstitialAd();
		}
		
		GameController.OnGameHome += OnGameHome;
		GameController.OnGameContinue += OnGameContinue;
		GameController.OnGameContinueCoin += OnGameContinueCoin;
		GameController.OnGameContinueVideo += OnGameContinueVideo;
		GameController.OnGameShop += OnGameShop;
		GameController.OnGameShop2 += OnGameShop2;
		GameController.OnGameResult += OnGameResult;
	}
	
	private void OnDestroy()
	{
		if (banner == null)
		{
			return;
		}
	
		GoogleMobileAd.OnInterstitialLoaded -= OnInterstisialsLoaded;
		GoogleMobileAd.OnInterstitialOpened -= OnInterstisialsOpen;
		GoogleMobileAd.OnInterstitialClosed -= OnInterstitialClosed;
		
		GameController.OnGameHome -= OnGameHome;
		GameController.OnGameContinue -= OnGameContinue;
		GameController.OnGameContinueCoin -= OnGameContinueCoin;
		GameController.OnGameContinueVideo -= OnGameContinueVideo;
		GameController.OnGameShop -= OnGameShop;
		GameController.OnGameShop2 -= OnGameShop2;
		GameController.OnGameResult -= OnGameResult;
	}

	private void OnInterstisialsLoaded() {
		isInterstitialLoaded = true;
	}

	private void OnInterstisialsOpen() {
		isInterstitialLoaded = false;
	}

	/// <summary>
	/// Loads the next interstitial as soon as one closes, so isInterstitialLoaded turns true again
	/// once it arrives.
	/// </summary>
	private void OnInterstitialClosed() {
		GoogleMobileAd.LoadInterstitialAd();
	}
	
	private void OnGameHome()
	{
		HideBanner();
	}
	
	private void OnGameContinue()
	{
		HideBanner();
	}
	
	private void OnGameContinueCoin()
	{
		// Continue screens show the banner without counting toward a refresh.
		ShowBanner(false);
	}
	
	private void OnGameContinueVideo()
	{
		ShowBanner(false);
	}
	
	private void OnGameShop()
	{
		ShowBanner();
	}
	
	private void OnGameShop2()
	{
		ShowBanner();
	}
	
	private void OnGameResult()
	{
		ShowBanner();
		// Invoke calls by method name, so renaming ShowInterstitial would break this one-second
		// delayed call.
		Invoke("ShowInterstitial", 1f);
	}
	
	private void ShowBanner() {
		ShowBanner(true);
	}
	
	/// <summary>
	/// Only refreshing shows advance adBannerCount, and the banner reloads on every fourth one;
	/// with the count starting at 1, the fourth refreshing show sees 4 and refreshes.
	/// </summary>
	private void ShowBanner(bool refreshing)
	{
		// Checked again here because a purchase can happen after Awake set up the banner.
		if (GameData.Instance.GetIAP(GameData.IAP_REMOVEADS_ID))
		{
			return;
		}
		
		try {
			if(banner != null) {
				banner.Show();
				
				if (refreshing)
				{
					if ((adBannerCount % 4) == 0)
					{
						banner.Refresh();
					}
				}
			}
			
			if (refreshing)
			{
				adBannerCount ++;
			}
		} catch {
			Debug.Log("Error showing ads");
		}
	}
	
	private void HideBanner() {
		try {
			if(banner != null) {
				banner.Hide();
			}
		} catch {
			
		}
	}
	
	private void ShowInterstitial() {
		
		if (GameData.Instance.GetIAP(GameData.IAP_REMOVEADS_ID))
		{
			return;
		}
		
		try
		{
			// Shows on every third result (counts 3, 6, ...) and only if one is loaded; the count
			// advances either way, so a missed turn waits three more results.
			if ((adInterstitialCount % 3) == 0)
			{
				if (isInterstitialLoaded) {
					GoogleMobileAd.ShowInterstitialAd();
				}
			}
			adInterstitialCount ++;
			
		} catch {
			Debug.Log("Error showing ads");
		}
	}
}
