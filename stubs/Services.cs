// Stand-ins for the mobile-services plugins (ads, video ads, analytics, billing, Facebook, game
// services, notifications, sharing, native dialogs, immersive mode). They do nothing real: they
// log what they were asked ("[Billing] ..."), keep it for tests to read, and answer plainly.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puts every static state of these stand-ins back to its start, for tests sharing one process.
/// </summary>
public static class ServiceStubs
{
	internal static readonly List<Action> singletonResets = new List<Action>();

	public static void Reset()
	{
		Action[] resets = singletonResets.ToArray();
		singletonResets.Clear();
		foreach (Action reset in resets) {
			reset();
		}
		GoogleMobileAd.ResetState();
		UnityEngine.Advertisements.Advertisement.ResetState();
		UnityEngine.Cloud.Analytics.UnityAnalytics.ResetState();
		UM_InAppPurchaseManager.ResetState();
		UM_GameServiceManager.ResetState();
		UM_ShareUtility.Shares.Clear();
	}
}

/// <summary>The one T, made on first use.</summary>
public static class SA_Singleton<T> where T : new()
{
	static T one;
	static bool made;

	public static T Instance
	{
		get {
			if (!made) {
				one = new T();
				made = true;
				ServiceStubs.singletonResets.Add(Drop);
			}
			return one;
		}
	}

	public static T instance
	{
		get { return Instance; }
	}

	static void Drop()
	{
		one = default(T);
		made = false;
	}
}

// ---- Banner and interstitial ads ----

public enum GADBannerSize
{
	BANNER,
	SMART_BANNER
}

public class GoogleMobileAdBanner
{
	public bool ShowOnLoad = true;
	public bool IsVisible;
	public int RefreshCount;

	public void Show()
	{
		IsVisible = true;
		Debug.Log("[Ads] banner shown");
	}

	public void Hide()
	{
		IsVisible = false;
		Debug.Log("[Ads] banner hidden");
	}

	public void Refresh()
	{
		RefreshCount++;
		Debug.Log("[Ads] banner refreshed");
	}
}

public static class GoogleMobileAd
{
	public static event Action OnInterstitialLoaded;
	public static event Action OnInterstitialOpened;
	public static event Action OnInterstitialClosed;

	public static readonly List<GoogleMobileAdBanner> Banners = new List<GoogleMobileAdBanner>();
	public static int InterstitialsShown;

	public static void Init()
	{
		Debug.Log("[Ads] init");
	}

	public static GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, GADBannerSize size)
	{
		GoogleMobileAdBanner banner = new GoogleMobileAdBanner();
		Banners.Add(banner);
		Debug.Log("[Ads] banner created at " + anchor + ", " + size);
		return banner;
	}

	// Loads at once.
	public static void LoadInterstitialAd()
	{
		Debug.Log("[Ads] interstitial loaded");
		if (OnInterstitialLoaded != null) {
			OnInterstitialLoaded();
		}
	}

	// Opens and closes at once.
	public static void ShowInterstitialAd()
	{
		InterstitialsShown++;
		Debug.Log("[Ads] interstitial shown");
		if (OnInterstitialOpened != null) {
			OnInterstitialOpened();
		}
		if (OnInterstitialClosed != null) {
			OnInterstitialClosed();
		}
	}

	internal static void ResetState()
	{
		OnInterstitialLoaded = null;
		OnInterstitialOpened = null;
		OnInterstitialClosed = null;
		Banners.Clear();
		InterstitialsShown = 0;
	}
}

// ---- Video ads ----

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		/// <summary>
		/// Always true here, whatever Application.platform says. Unity Ads reports support only on
		/// the platforms it runs on, such as Android and iOS.
		/// </summary>
		public static bool isSupported = true;
		public static bool isInitialized;
		// The result every Show gives; a test may set another.
		public static ShowResult NextResult = ShowResult.Finished;
		public static readonly List<string> Shown = new List<string>();

		public static void Initialize(string appId, bool test)
		{
			isInitialized = true;
			Debug.Log("[VideoAds] initialize " + appId + (test ? " (test mode)" : ""));
		}

		/// <summary>
		/// Ready for any placement name as soon as Initialize has run. In Unity Ads a placement
		/// turns ready only once its ad has loaded, some time after initialization.
		/// </summary>
		public static bool IsReady(string placement)
		{
			return isInitialized;
		}

		/// <summary>
		/// Calls resultCallback before returning, with no ad shown. Unity Ads plays the video first
		/// and calls back only when it is finished, skipped or failed.
		/// </summary>
		public static void Show(string placement, ShowOptions options)
		{
			Shown.Add(placement);
			Debug.Log("[VideoAds] show " + placement + ": " + NextResult);
			if (options != null && options.resultCallback != null) {
				options.resultCallback(NextResult);
			}
		}

		internal static void ResetState()
		{
			isSupported = true;
			isInitialized = false;
			NextResult = ShowResult.Finished;
			Shown.Clear();
		}
	}
}

// ---- Analytics ----

namespace UnityEngine.Cloud.Analytics
{
	public static class UnityAnalytics
	{
		// One line per call, e.g. "gameStart playTime=1 bestScore=0 ...".
		public static readonly List<string> Events = new List<string>();

		public static void StartSDK(string projectId)
		{
			Record("StartSDK projectId=" + projectId);
		}

		public static void CustomEvent(string name, IDictionary<string, object> values)
		{
			string line = name;
			if (values != null) {
				foreach (KeyValuePair<string, object> kv in values) {
					line += " " + kv.Key + "=" + Text(kv.Value);
				}
			}
			Record(line);
		}

		public static void Transaction(string productId, decimal amount, string currency)
		{
			Record("Transaction productId=" + productId + " amount=" + Text(amount) + " currency=" + currency);
		}

		static string Text(object value)
		{
			return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
		}

		static void Record(string line)
		{
			Events.Add(line);
			Debug.Log("[Analytics] " + line);
		}

		internal static void ResetState()
		{
			Events.Clear();
		}
	}
}

// ---- Billing ----

public class UM_InAppProduct
{
	public string id;
	public string Title;
	public string LocalizedPrice;

	public UM_InAppProduct(string id, string title, string localizedPrice)
	{
		this.id = id;
		Title = title;
		LocalizedPrice = localizedPrice;
	}
}

public class UM_BillingConnectionResult
{
	public bool isSuccess;
}

public class UM_PurchaseResult
{
	public bool isSuccess;
	public UM_InAppProduct product;
}

/// <summary>
/// Connects on the next frame. It answers unpaid: every purchase fails and nothing is bought,
/// unless a test has called AcceptPurchasesForTests.
/// </summary>
public class UM_InAppPurchaseManager
{
	public static event Action<UM_BillingConnectionResult> OnBillingConnectFinishedAction;
	public static event Action<UM_PurchaseResult> OnPurchaseFlowFinishedAction;

	static bool acceptPurchases;

	public bool IsInited { get; private set; }
	public bool IsPurchasingAvailable { get; private set; }
	// The store's products: the host lists the game's ids here, with made-up titles and prices.
	public readonly List<UM_InAppProduct> InAppProducts = new List<UM_InAppProduct>();
	// Every id asked for, in order.
	public readonly List<string> PurchaseRequests = new List<string>();
	public int RestoreRequests;

	readonly HashSet<string> purchased = new HashSet<string>();
	bool connecting;

	/// <summary>
	/// Only a test calls this: afterwards purchases succeed and are recorded.
	/// ServiceStubs.Reset takes it back.
	/// </summary>
	public static void AcceptPurchasesForTests()
	{
		acceptPurchases = true;
	}

	public void Init()
	{
		Debug.Log("[Billing] init");
		if (connecting) {
			return;
		}
		connecting = true;
		Host.NextFrame(() => {
			connecting = false;
			IsInited = true;
			IsPurchasingAvailable = true;
			Debug.Log("[Billing] connected");
			if (OnBillingConnectFinishedAction != null) {
				OnBillingConnectFinishedAction(new UM_BillingConnectionResult { isSuccess = true });
			}
		});
	}

	public void Purchase(string productId)
	{
		PurchaseRequests.Add(productId);
		Debug.Log("[Billing] purchase " + productId);
		Host.NextFrame(() => {
			UM_PurchaseResult result = new UM_PurchaseResult();
			result.product = Find(productId);
			result.isSuccess = acceptPurchases;
			if (result.isSuccess) {
				purchased.Add(productId);
			}
			Debug.Log("[Billing] purchase " + productId + (result.isSuccess ? " paid" : " not paid"));
			if (OnPurchaseFlowFinishedAction != null) {
				OnPurchaseFlowFinishedAction(result);
			}
		});
	}

	// Nothing was bought, so nothing is restored.
	public void RestorePurchases()
	{
		RestoreRequests++;
		Debug.Log("[Billing] restore purchases: none");
	}

	public bool IsProductPurchased(string productId)
	{
		return purchased.Contains(productId);
	}

	UM_InAppProduct Find(string productId)
	{
		foreach (UM_InAppProduct p in InAppProducts) {
			if (p.id == productId) {
				return p;
			}
		}
		return new UM_InAppProduct(productId, string.Empty, string.Empty);
	}

	internal static void ResetState()
	{
		OnBillingConnectFinishedAction = null;
		OnPurchaseFlowFinishedAction = null;
		acceptPurchases = false;
	}
}

// ---- Facebook ----

public class FBPostResult
{
	public bool IsSucceeded { get; private set; }

	public FBPostResult(bool succeeded)
	{
		IsSucceeded = succeeded;
	}
}

public class SPFacebook
{
	public event Action OnInitCompleteAction;
	public event Action<bool> OnFocusChangedAction;
	public event Action<FBPostResult> OnPostingCompleteAction;

	// One line per post: "link | name | caption | description".
	public readonly List<string> Posts = new List<string>();

	public void Init()
	{
		Debug.Log("[Facebook] init");
		if (OnInitCompleteAction != null) {
			OnInitCompleteAction();
		}
	}

	// Every post succeeds at once.
	public void PostWithAuthCheck(string toId, string link, string name, string caption, string description,
		string picture, string actionName, string actionLink, string reference)
	{
		string post = link + " | " + name + " | " + caption + " | " + description;
		Posts.Add(post);
		Debug.Log("[Facebook] post " + post);
		if (OnPostingCompleteAction != null) {
			OnPostingCompleteAction(new FBPostResult(true));
		}
	}
}

// ---- Game services ----

public enum UM_ConnectionState
{
	UNDEFINED,
	CONNECTING,
	CONNECTED,
	DISCONNECTED
}

public class UM_GameServiceManager
{
	public static event Action OnPlayerConnected;

	public static UM_GameServiceManager Instance
	{
		get { return SA_Singleton<UM_GameServiceManager>.Instance; }
	}

	public UM_ConnectionState ConnectionSate { get; private set; } = UM_ConnectionState.DISCONNECTED;
	// Best score submitted per leaderboard.
	public readonly Dictionary<string, long> BestScores = new Dictionary<string, long>();
	public readonly List<string> LeaderBoardsShown = new List<string>();

	public void Connect()
	{
		ConnectionSate = UM_ConnectionState.CONNECTED;
		Debug.Log("[GameServices] connected");
		if (OnPlayerConnected != null) {
			OnPlayerConnected();
		}
	}

	public void SubmitScore(string board, long score)
	{
		long best;
		if (!BestScores.TryGetValue(board, out best) || score > best) {
			BestScores[board] = score;
		}
		Debug.Log("[GameServices] score " + score + " to " + board);
	}

	public void ShowLeaderBoardUI(string board)
	{
		LeaderBoardsShown.Add(board);
		Debug.Log("[GameServices] leaderboard " + board);
	}

	internal static void ResetState()
	{
		OnPlayerConnected = null;
	}
}

// ---- Device ----

public class UM_NotificationController
{
	public class Notification
	{
		public int Id;
		public string Title;
		public string Message;
		public int Seconds;
	}

	// Scheduled and not cancelled.
	public readonly List<Notification> Scheduled = new List<Notification>();
	int lastId;

	public void CancelAllLocalNotifications()
	{
		Scheduled.Clear();
		Debug.Log("[Notifications] all cancelled");
	}

	public int ScheduleLocalNotification(string title, string message, int seconds)
	{
		lastId++;
		Scheduled.Add(new Notification { Id = lastId, Title = title, Message = message, Seconds = seconds });
		Debug.Log("[Notifications] #" + lastId + " in " + seconds + " s: " + title + ": " + message);
		return lastId;
	}
}

public static class UM_ShareUtility
{
	// One line per share: "caption: message".
	public static readonly List<string> Shares = new List<string>();

	public static void ShareMedia(string caption, string message)
	{
		Shares.Add(caption + ": " + message);
		Debug.Log("[Share] " + caption + ": " + message);
	}
}

public class MobileNativeMessage
{
	public MobileNativeMessage(string title, string message)
	{
		Debug.Log("[Message] " + title + ": " + message);
	}
}

public class ImmersiveMode
{
	public static ImmersiveMode instance
	{
		get { return SA_Singleton<ImmersiveMode>.Instance; }
	}

	public void EnableImmersiveMode()
	{
		Debug.Log("[ImmersiveMode] enabled");
	}
}
