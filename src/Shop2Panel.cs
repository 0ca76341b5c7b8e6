/*
 * Runs a shop panel offering a free coin claim, a rewarded video, coin packs, an ad-removal
 * purchase and, on iPhone only, a restore button. GameController events drive it: OnGameShop2
 * activates the panel, refreshes texts and claim states, and slides it in; Close slides it out and
 * calls GameController.GameHome. Button clicks go to purchase, share or ad calls, whose callbacks
 * grant coins through GameController.TotalCoinSet and record the claim in GameData. The
 * isTransition flag blocks Escape and early deactivation while a tween runs. Billing events from
 * the purchase manager fill in localized prices and keep the remove-ads button in step with the
 * store.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;

public class Shop2Panel : MonoBehaviour
{
	public GameObject mainPanel;
	public GameObject unityAdsGO;
	private UnityAds unityAds;
	public Button removeadsButton;
	public Button freeButton;
	public Button videoButton;
	public Button iap1Button;
	public Button iap2Button;
	public Button iap3Button;
	public Button restoreButton;
	
	public Text titleText;
	public Text freeText;
	public Text removeadsText;
	public Text videoText;
	public Text restoreText;
	
	public Text removeadsPrice;
	public Text iap1Price;
	public Text iap2Price;
	public Text iap3Price;
	
	public Button closeButton;
	AudioSource sound;
	
	/// <summary>
	/// True while a slide tween runs; it blocks Escape and stops OnGameHome from deactivating the
	/// panel mid-slide.
	/// </summary>
	bool isTransition = false;
	/// <summary>
	/// While true, Update redraws the time left until the next video reward about once a second;
	/// currTimeFree collects the elapsed time between redraws.
	/// </summary>
	bool isCountdownFree = false;
	float currTimeFree = 0.0f;
	
	DateTime freeVideoCoinTime;
	
	/// <summary>
	/// Free-coin state copied from GameData.CheckFreeCoin: 0 means a direct claim is available, 1
	/// means a share can earn the coins, and any other value means nothing is left to claim.
	/// </summary>
	int freeClaimed = 0;
	
	void Awake()
	{
		unityAds = unityAdsGO.GetComponent<UnityAds>();
		
		// A remove-ads purchase already stored in GameData disables its button before the store
		// connects.
		if(GameData.Instance.GetIAP("iap_removeads_linerunner"))
			removeadsButton.interactable = false;
		
		// Init must come before the billing events can report; prices and button states are set in
		// OnBillingConnectFinishedAction.
		SA_Singleton<UM_InAppPurchaseManager>.Instance.Init();
		
		if(Application.platform == RuntimePlatform.IPhonePlayer)
			restoreButton.gameObject.SetActive(true);
		else
		{
			restoreButton.gameObject.SetActive(false);
			
			// Without the restore button the panel is given a height of 740, keeping its current
			// width.
			RectTransform main = mainPanel.GetComponent<RectTransform>();
			main.sizeDelta = new Vector2(main.sizeDelta.x, 740);
		}
		
		sound = GetComponent<AudioSource>();
		
		closeButton.onClick.AddListener(() => {
			Close();
		});
		
		removeadsButton.onClick.AddListener(() => {
			RemoveAd();
		});
		
		freeButton.onClick.AddListener(() => {
			Free();
		});
		
		videoButton.onClick.AddListener(() => {
			Video();
		});
		
		iap1Button.onClick.AddListener(() => {
			Iap1();
		});
		
		iap2Button.onClick.AddListener(() => {
			Iap2();
		});
		
		iap3Button.onClick.AddListener(() => {
			Iap3();
		});
		
		restoreButton.onClick.AddListener(() => {
			RestoreIAP();
		});
		
		// These static subscriptions outlive the panel's active state, so the panel reacts to
		// GameHome and Shop2 even while inactive; OnDestroy removes every one of them.
		GameController.OnGameHome += OnGameHome;
		GameController.OnGameShop2 += OnGameShop2;
		
		UM_InAppPurchaseManager.OnBillingConnectFinishedAction += OnBillingConnectFinishedAction;
		UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction += OnPurchaseFlowFinishedAction;
	}
	
	void OnDestroy()
	{
		closeButton.onClick.RemoveAllListeners();
		removeadsButton.onClick.RemoveAllListeners();
		freeButton.onClick.RemoveAllListeners();
		videoButton.onClick.RemoveAllListeners();
		iap1Button.onClick.RemoveAllListeners();
		iap2Button.onClick.RemoveAllListeners();
		iap3Button.onClick.RemoveAllListeners();
		restoreButton.onClick.RemoveAllListeners();
		
		GameController.OnGameHome -= OnGameHome;
		GameController.OnGameShop2 -= OnGameShop2;
		
		UM_InAppPurchaseManager.OnBillingConnectFinishedAction -= OnBillingConnectFinishedAction;
		UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction -= OnPurchaseFlowFinishedAction;
		// Drops the share handler added in Free in case the panel is destroyed before the post
		// completes.
		SA_Singleton<SPFacebook>.Instance.OnPostingCompleteAction -= OnPostingCompleteAction;
	}
	
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape) && !isTransition)
		{
			Close();
		}
		
		if(isCountdownFree)
		{
			currTimeFree += Time.deltaTime;
			if(currTimeFree >= 1)
			{
				// Counts down to the stored unlock time. An example: 1 day, 2 hours, 3 minutes and
				// 4 seconds left shows as 26:03:04, because days are folded into the hour field.
				TimeSpan time = freeVideoCoinTime.Subtract(System.DateTime.Now);
				videoText.text = string.Format("{0:00}:{1:00}:{2:00}", time.Hours + time.Days*24, time.Minutes, time.Seconds);
				
				currTimeFree = 0;
				
				// Once the time runs out, CheckFreeVideoCoin runs again; it either enables the
				// video button or restarts the countdown if GameData still blocks the reward.
				if(time.TotalSeconds <= 0)
					CheckFreeVideoCoin();
			}
		}
	}
	
	void UpdateText()
	{
		titleText.text = Localization.Instance.GetText("shop");
		removeadsText.text = Localization.Instance.GetText("remove_ads");
		restoreText.text = Localization.Instance.GetText("restore");
		freeText.text = Localization.Instance.GetText ("free");
		videoText.text = Localization.Instance.GetText("watch_video");
	}
	
	public void CheckFreeCoin()
	{
		// GameData.CheckFreeCoin is read up to twice; the share label is set only in state 1,
		// while state 0 keeps the localized "free" text from UpdateText.
		if(GameData.Instance.CheckFreeCoin() == 0)
		{
			freeClaimed = 0;
			freeButton.interactable = true;
		}
		else if(GameData.Instance.CheckFreeCoin() == 1)
		{
			freeClaimed = 1;
			freeButton.interactable = true;
			freeText.text = "FB " + Localization.Instance.GetText("share");
		}
		else
		{
			freeClaimed = 2;
			freeButton.interactable = false;
		}
	}
	
	/// <summary>
	/// The video button is enabled only when an ad is ready and GameData allows the reward; if an
	/// ad is ready but the reward is not yet allowed, the countdown starts instead. With no ad
	/// ready, neither happens.
	/// </summary>
	public void CheckFreeVideoCoin()
	{
		if(unityAds.IsUnityAdReady())
		{
			if(GameData.Instance.CheckFreeVideoCoin())
			{
				videoButton.interactable = true;
				isCountdownFree = false;
			}
			else
			{
				videoButton.interactable = false;
				isCountdownFree = true;
				// Starting at 1 makes the next Update redraw the countdown at once instead of
				// after a second.
				currTimeFree = 1.0f;
				freeVideoCoinTime = GameData.Instance.GetFreeVideoCoinTime();
			}
		}
		else
		{
			videoButton.interactable = false;
			isCountdownFree = false;
		}
	}
	
	/// <summary>
	/// The panel starts 900 units to the left and slides to the center in 0.4 seconds; buttons stay
	/// off until OnTransInEnd.
	/// </summary>
	void OnTransInStart()
	{
		isTransition = true;
		EnableButtons(false);
		
		RectTransform main = mainPanel.GetComponent<RectTransform>();
		main.anchoredPosition = new Vector2(-900, 0);
		
		LeanTween.move (main, new Vector2(0, 0), 0.4f).setEase(LeanTweenType.easeOutSine).setOnComplete(OnTransInEnd);
	}
	
	void OnTransInEnd()
	{
		isTransition = false;
		EnableButtons(true);
	}
	
	void OnTransOutStart()
	{
		isTransition = true;
		EnableButtons(false);
		
		RectTransform main = mainPanel.GetComponent<RectTransform>();
		main.anchoredPosition = new Vector2(0, 0);
		
		// Slides out 900 units to the right; the object is deactivated only once the tween
		// completes.
		LeanTween.move (main, new Vector2(900, 0), 0.4f).setEase(LeanTweenType.easeOutSine).setOnComplete(OnTransOutEnd);
	}

	void OnTransOutEnd()
	{
		isTransition = false;
		
		if(gameObject.activeSelf)
			gameObject.SetActive(false);
	}
	
	
	void OnGameHome()
	{
		// During a slide-out the panel is left active so that OnTransOutEnd can finish the tween
		// and then deactivate it; the countdown stops either way.
		if(gameObject.activeSelf && !isTransition)
			gameObject.SetActive(false);
		
		isCountdownFree = false;
	}
	
	void OnGameShop2()
	{
		if(!gameObject.activeSelf)
			gameObject.SetActive(true);
		
		// Texts are reset before CheckFreeCoin, which may replace the free label with the share
		// label.
		UpdateText();
		CheckFreeCoin();
		CheckFreeVideoCoin();
		
		OnTransInStart();
	}
	
	/// <summary>
	/// Toggles each Button component's enabled flag instead of interactable, so the interactable
	/// states from the claim, video and billing checks survive a transition.
	/// </summary>
	void EnableButtons(bool enabled)
	{
		removeadsButton.enabled = enabled;
		freeButton.enabled = enabled;
		videoButton.enabled = enabled;
		iap1Button.enabled = enabled;
		iap2Button.enabled = enabled;
		iap3Button.enabled = enabled;
		closeButton.enabled = enabled;
		restoreButton.enabled = enabled;
	}
	
	/// <summary>
	/// The slide-out starts before GameHome is called, which sets isTransition first and keeps a
	/// home event from hiding the panel mid-slide.
	/// </summary>
	void Close()
	{
		OnTransOutStart();
		GameController.GameHome();
	}
	
	void RemoveAd()
	{
		// This only checks what GameData has stored; after a successful purchase the store state
		// is synced back through GameController.IAP in OnPurchaseFlowFinishedAction.
		if(GameData.Instance.GetIAP("iap_removeads_linerunner"))
			return;
		
		if(!SA_Singleton<UM_InAppPurchaseManager>.Instance.IsPurchasingAvailable && !SA_Singleton<UM_InAppPurchaseManager>.Instance.IsInited)
		{
			new MobileNativeMessage("IAP", "Not connected!");
			return;
		}
		
		SA_Singleton<UM_InAppPurchaseManager>.Instance.Purchase("iap_removeads_linerunner");
	}
	
	void Iap1()
	{
		if(!SA_Singleton<UM_InAppPurchaseManager>.Instance.IsPurchasingAvailable && !SA_Singleton<UM_InAppPurchaseManager>.Instance.IsInited)
		{
			new MobileNativeMessage("IAP", "Not connected!");
			return;
		}
		
		SA_Singleton<UM_InAppPurchaseManager>.Instance.Purchase("iap_coin1_linerunner");
	}
	
	void Iap2()
	{
		if(!SA_Singleton<UM_InAppPurchaseManager>.Instance.IsPurchasingAvailable && !SA_Singleton<UM_InAppPurchaseManager>.Instance.IsInited)
		{
			new MobileNativeMessage("IAP", "Not connected!");
			return;
		}
		
		SA_Singleton<UM_InAppPurchaseManager>.Instance.Purchase("iap_coin2_linerunner");
	}
	
	void Iap3()
	{
		if(!SA_Singleton<UM_InAppPurchaseManager>.Instance.IsPurchasingAvailable && !SA_Singleton<UM_InAppPurchaseManager>.Instance.IsInited)
		{
			new MobileNativeMessage("IAP", "Not connected!");
			return;
		}
		
		SA_Singleton<UM_InAppPurchaseManager>.Instance.Purchase("iap_coin3_linerunner");
	}
	
	/// <summary>
	/// State 0 grants GameData.COIN_FREE at once and then reads the claim state again; state 1
	/// opens a share post and grants the same amount only in OnPostingCompleteAction; any other
	/// state does nothing.
	/// </summary>
	void Free()
	{
		if(freeClaimed == 0)
		{
			if(sound != null && GameData.Instance.GetSoundOn())
				sound.Play();
			
			GameController.TotalCoinSet(GameData.Instance.GetTotalCoin() + GameData.COIN_FREE);
			
			GameData.Instance.ClaimFreeCoin();
			freeButton.interactable = false;
			
			GameData.Instance.TrackFreeCoin ("free");
			
			CheckFreeCoin();
		}
		else if(freeClaimed == 1)
		{
			string url = "https://linerunner.example/facebook";
			
			// Picks the share link for the running platform; other platforms keep the default.
			if(Application.platform == RuntimePlatform.Android)
				url = "https://linerunner.example/android";
			else if(Application.platform == RuntimePlatform.IPhonePlayer)
				url = "https://linerunner.example/ios";
			
			// Removing the handler before adding it keeps repeated taps from registering it more
			// than once, which would grant the coins several times per post.
			SA_Singleton<SPFacebook>.Instance.OnPostingCompleteAction -= OnPostingCompleteAction;
			SA_Singleton<SPFacebook>.Instance.OnPostingCompleteAction += OnPostingCompleteAction;
			SA_Singleton<SPFacebook>.Instance.PostWithAuthCheck (string.Empty, url, "Follow the Line EX",
			                                                          Localization.Instance.GetText ("share2"),
			                                                          Localization.Instance.GetText ("share1") + ": " + GameData.Instance.GetBestScore (),
			                                                          "https://cdn.linerunner.example/unity/game_linerunner.png", string.Empty, string.Empty, string.Empty);
		}
	}
	
	void OnPostingCompleteAction (FBPostResult result)
	{
		// The handler unhooks itself first, so each share attempt is handled once, whether or not
		// the post succeeds.
		SA_Singleton<SPFacebook>.Instance.OnPostingCompleteAction -= OnPostingCompleteAction;
		if(result.IsSucceeded) 
		{
			if(sound != null && GameData.Instance.GetSoundOn())
				sound.Play();
			
			GameController.TotalCoinSet(GameData.Instance.GetTotalCoin() + GameData.COIN_FREE);
			
			GameData.Instance.ClaimFreeCoin();
			// Unlike the direct claim, this path does not call CheckFreeCoin again; the button
			// stays disabled until the next OnGameShop2.
			freeButton.interactable = false;
			
			GameData.Instance.TrackFreeCoin ("fbshare");
		} 
		else 
			Debug.Log ("No Post!");
	}
	
	void Video()
	{
		unityAds.ShowUnityAd(VideoAdCallback);
	}
	
	/// <summary>
	/// Coins are granted only when the ad reports the result text "Finished"; skipped or failed
	/// results grant nothing. The video button is disabled afterwards in every case.
	/// </summary>
	void VideoAdCallback(string result)
	{
		if(result == "Finished")
		{
			GameController.TotalCoinSet(GameData.Instance.GetTotalCoin() + GameData.COIN_VIDEO);
			
			if(sound != null && GameData.Instance.GetSoundOn())
				sound.Play();
			
			GameData.Instance.ClaimFreeVideoCoin();
			CheckFreeVideoCoin();
			
			GameData.Instance.TrackFreeCoin("video");
		}
		
		videoButton.interactable = false;
	}
	
	void RestoreIAP()
	{
		if(!SA_Singleton<UM_InAppPurchaseManager>.instance.IsPurchasingAvailable && !SA_Singleton<UM_InAppPurchaseManager>.instance.IsInited)
		{
			new MobileNativeMessage("IAP", "Not connected!");
			return;
		}
		
		SA_Singleton<UM_InAppPurchaseManager>.instance.RestorePurchases();
	}
	
	/// <summary>
	/// On a successful connection, prices are filled from the store's products and the coin pack
	/// buttons are enabled; on failure, every purchase button is disabled.
	/// </summary>
	void OnBillingConnectFinishedAction (UM_BillingConnectionResult result)
	{
		if(result.isSuccess)
		{
			Debug.Log("IAP Connected");
			
			foreach (UM_InAppProduct _product in SA_Singleton<UM_InAppPurchaseManager>.Instance.InAppProducts)
			{
				// Products with an empty title or the title "New Product" are skipped, so their
				// price labels keep whatever text they had.
				if(_product.Title == string.Empty || _product.Title == "New Product")
				{
					continue;
				}
				
				if(_product.id == "iap_removeads_linerunner")
				{
					removeadsPrice.text = _product.LocalizedPrice;
				}
				else if(_product.id == "iap_coin1_linerunner")
				{
					iap1Price.text = _product.LocalizedPrice;
				}
				else if(_product.id == "iap_coin2_linerunner")
				{
					iap2Price.text = _product.LocalizedPrice;
				}
				else if(_product.id == "iap_coin3_linerunner")
				{
					iap3Price.text = _product.LocalizedPrice;
				}
			}
			
			// The store's record of the remove-ads purchase is written back through
			// GameController.IAP, so a restored or refunded purchase updates the game state.
			if(SA_Singleton<UM_InAppPurchaseManager>.Instance.IsProductPurchased("iap_removeads_linerunner"))
			{
				GameController.IAP("iap_removeads_linerunner", true);
				removeadsButton.interactable = false;
			}
			else
			{
				GameController.IAP("iap_removeads_linerunner", false);
				removeadsButton.interactable = true;
			}
			iap1Button.interactable = true;
			iap2Button.interactable = true;
			iap3Button.interactable = true;
		}
		else
		{
			Debug.Log("IAP failed to connect");
			
			removeadsButton.interactable = false;
			iap1Button.interactable = false;
			iap2Button.interactable = false;
			iap3Button.interactable = false;
		}
	}
	
	void OnPurchaseFlowFinishedAction(UM_PurchaseResult result)
	{
		if(result.isSuccess)
		{
			Debug.Log("Product " + result.product.id + " purchase Success");
			
			// Each coin pack adds a fixed amount to the current total: 999, 4999 or 9999. Success
			// for any other product, such as remove-ads, adds no coins.
			if(result.product.id == "iap_coin1_linerunner")
			{
				GameController.TotalCoinSet(GameData.Instance.GetTotalCoin() + 999);
				if(sound != null && GameData.Instance.GetSoundOn())
					sound.Play();
			}
			else if(result.product.id == "iap_coin2_linerunner")
			{
				GameController.TotalCoinSet(GameData.Instance.GetTotalCoin() + 4999);
				if(sound != null && GameData.Instance.GetSoundOn())
					sound.Play();
			}
			else if(result.product.id == "iap_coin3_linerunner")
			{
				GameController.TotalCoinSet(GameData.Instance.GetTotalCoin() + 9999);
				if(sound != null && GameData.Instance.GetSoundOn())
					sound.Play();
			}
			
			GameData.Instance.TrackIAP(result.product.id);
		}
		else
		{
			Debug.Log("Product " + result.product.id + " purchase Failed");
		}
		
		// Runs after success and failure alike, so the remove-ads button always reflects what the
		// purchase manager reports.
		if(SA_Singleton<UM_InAppPurchaseManager>.Instance.IsProductPurchased("iap_removeads_linerunner"))
		{
			GameController.IAP("iap_removeads_linerunner", true);
			removeadsButton.interactable = false;
		}
		else
		{
			GameController.IAP("iap_removeads_linerunner", false);
			removeadsButton.interactable = true;
		}
	}
}
