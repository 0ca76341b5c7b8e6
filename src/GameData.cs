/*
 * Holds the player's persistent progress and settings as one lazily created shared object, loading
 * it from PlayerPrefs in the constructor and writing each change straight back. GameController
 * events drive all changes: the private handlers subscribed in the constructor update a field and
 * its PlayerPrefs key, while public getters serve reads. Tables of level score targets and of
 * speed and score upgrades are built once at construction. A timed bonus cycle (CheckNewBonus,
 * CreateBonus, ClaimBonus) and the free-coin timers keep their state only in PlayerPrefs. The
 * Track methods send Unity Analytics custom events or transactions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Cloud.Analytics;

public class GameData
{
	/// <summary>
	/// Product ids double as PlayerPrefs keys: OnIAP stores the purchase flag under the id itself,
	/// and TrackIAP maps each id to a price.
	/// </summary>
	public const string IAP_REMOVEADS_ID = "iap_removeads_linerunner";
	public const string IAP_COIN1_ID = "iap_coin1_linerunner";
	public const string IAP_COIN2_ID = "iap_coin2_linerunner";
	public const string IAP_COIN3_ID = "iap_coin3_linerunner";
	
	public const int COIN_FREE = 69;
	public const int COIN_VIDEO = 29;
	public const int COIN1_IAP = 999;
	public const int COIN2_IAP = 4999;
	public const int COIN3_IAP = 9999;
	
	public const string LEADBOARD_ID = "lb_linerunner";
	
	public const string ANDROID_URL = "https://play.google.com/store/apps/details?id=com.galvito.game.linerunner";
	public const string IOS_URL = "https://itunes.apple.com/app/id1058457191";
	
	public const string ANDROID_GALVITO_URL = "https://play.google.com/store/apps/developer?id=Example+Studio";
	public const string IOS_GALVITO_URL = "https://itunes.apple.com/artist/example-studio/id000000000";
	public const string FB_GALVITO_URL = "https://www.facebook.com/000000000000000";
	public const string TWITTER_GALVITO_URL = "https://twitter.com/examplestudio";

	/// <summary>
	/// Bonus type codes stored under bonus_type; BONUS_NONE marks the placeholder that
	/// CheckNewBonus writes before any real bonus exists.
	/// </summary>
	public const int BONUS_NONE = 0;
	public const int BONUS_SCORE = 1;
	public const int BONUS_LEVEL = 2;
	public const int BONUS_FREE = 3;
	
	/// <summary>
	/// Created on first access to Instance; the handlers below receive no GameController events
	/// until then.
	/// </summary>
	private static GameData instance;
	
	private int continueScore = 30;
	private int continueCoin = 30;
	
	/// <summary>
	/// Levels run 1..levelMax and upgrade levels run 0..their max; the tables built in the
	/// constructor hold exactly these keys.
	/// </summary>
	private int levelMax = 46;
	private int speedLevelMax = 10;
	private int scoreLevelMax = 10;
	
	private int bestScore;
	private int curScore;
	private int coin;
	private int curCoin;
	private int level;
	private int levelScore;
	private int shieldItem;
	private int speedLevel;
	private int scoreLevel;

	private int soundOn;
	private int musicOn;
	
	/// <summary>
	/// Key 0 maps to null, so a lookup of level 0 yields null just like a missing key.
	/// </summary>
	private IDictionary<int, LevelData> levelData = new Dictionary<int, LevelData>();
	private PowerupItemData shieldItemData = new PowerupItemData();
	private IDictionary<int, PowerupData> speedLevelData = new Dictionary<int, PowerupData>();
	private IDictionary<int, PowerupData> scoreLevelData = new Dictionary<int, PowerupData>();

	private BonusData bonusData = new BonusData();
	/// <summary>
	/// True means no unclaimed bonus is pending; it defaults to true so a fresh install has none.
	/// </summary>
	private bool bonusClaimed = true;
	
	/// <summary>
	/// Private so that Instance is the only way to get an object; because there is one instance,
	/// each handler is attached to its event once.
	/// </summary>
	private GameData()
	{
		GameController.OnSoundChange += OnSoundChange;
		GameController.OnMusicChange += OnMusicChange;
		
		GameController.OnLevelSet += OnLevelSet;
		GameController.OnLevelScoreSet += OnLevelScoreSet;
		GameController.OnBestScore += OnBestScore;
		GameController.OnTotalCoinSet += OnTotalCoinSet;
		GameController.OnCurCoinSet += OnCurCoinSet;
		GameController.OnSpeedLevelUp += OnSpeedLevelUp;
		GameController.OnShieldItemPurchase += OnShieldItemPurchase;
		GameController.OnShieldItemSet += OnShieldItemSet;
		GameController.OnScoreLevelUp += OnScoreLevelUp;
		GameController.OnBonusCoin += OnBonusCoin;
		
		GameController.OnIAP += OnIAP;
		
		levelData.Add(0, null);
		for (int i = 1; i < levelMax+1; i ++)
		{
			LevelData data = new LevelData();
			data.info = "Level " + i;
			data.level = i;
			if (i <= 5)
			{
				// Required score is base / (0.25 - i*0.001), truncated; e.g. level 1 gives
				// 120/0.249 ≈ 481.9 → 481, and level 5 gives 489.
				data.requiredScore = (int)(120f / (0.25f-i*0.001f));
			}
			else if (i > 5 && i <= 10)
			{
				// Levels 6 to 10 use base 180: level 6 gives about 737, level 10 gives 180/0.24 =
				// 750.
				data.requiredScore = (int)(180f / (0.25f-i*0.001f));
			}
			else
			{
				// From level 11 the base grows with i: level 11 gives 220/0.239 ≈ 920, level 46
				// gives 920/0.204 ≈ 4509.
				data.requiredScore = (int)(i*20f / (0.25f-i*0.001f));
			}
			levelData.Add(i, data);
		}
		
		shieldItemData.requiredCoin = 30;
		
		for (int i = 0; i < speedLevelMax+1; i ++)
		{
			PowerupData data = new PowerupData();
			data.info = i == 0 ? "Lv0: 0%" : "Lv" + i + ": -" + (i*1) + "%";
			data.level = i;
			// Speed factor falls 1% per level (level 10 → 0.9); the cost is i*300 coins, e.g.
			// level 3 costs 900.
			data.factor = 1 - i*0.01f;
			data.requiredCoin = i*5*60;
			speedLevelData.Add(i, data);
		}
		
		for (int i = 0; i < scoreLevelMax+1; i ++)
		{
			PowerupData data = new PowerupData();
			data.info = (i == 0 ? "Lv0: 0" : "Lv" + i + ": +" + (i*6));
			data.level = i;
			// Score factor is a flat 6 per level (level 10 → 60), and CreateBonus also adds this
			// factor to score-bonus targets; the cost is i*250 coins.
			data.factor = i*6;
			data.requiredCoin = i*250;
			scoreLevelData.Add(i, data);
		}
		
		// Each value falls back to a default when its key is absent; defaults are not written
		// until the matching handler runs.
		if (PlayerPrefs.HasKey("best_score"))
		{
			bestScore = PlayerPrefs.GetInt("best_score");
		}
		else
		{
			bestScore = 0;
		}
		
		if (PlayerPrefs.HasKey("level"))
		{
			level = PlayerPrefs.GetInt("level");
		}
		else
		{
			level = 1;
		}
		
		if (PlayerPrefs.HasKey("level_score"))
		{
			levelScore = PlayerPrefs.GetInt("level_score");
		}
		else
		{
			levelScore = 0;
		}
		
		if (PlayerPrefs.HasKey("shield_item"))
		{
			shieldItem = PlayerPrefs.GetInt("shield_item");
		}
		else
		{
			shieldItem = 0;
		}
		
		if (PlayerPrefs.HasKey("speed_level"))
		{
			speedLevel = PlayerPrefs.GetInt("speed_level");
		}
		else
		{
			speedLevel = 0;
		}
		
		if (PlayerPrefs.HasKey("score_level"))
		{
			scoreLevel = PlayerPrefs.GetInt("score_level");
		}
		else
		{
			scoreLevel = 0;
		}
		
		if (PlayerPrefs.HasKey("coin"))
		{
			coin = PlayerPrefs.GetInt("coin");
		}
		else
		{
			coin = 0;
		}
		
		if (PlayerPrefs.HasKey("sound_on"))
		{
			soundOn = PlayerPrefs.GetInt("sound_on");
		}
		else
		{
			soundOn = 1;
		}
		
		if (PlayerPrefs.HasKey("music_on"))
		{
			musicOn = PlayerPrefs.GetInt("music_on");
		}
		else
		{
			musicOn = 1;
		}
		
		// Seed for the score-bonus target, which CreateBonus raises and ResetBonus lowers.
		if (!PlayerPrefs.HasKey("bonus_required_score2"))
		{
			PlayerPrefs.SetInt("bonus_required_score2", 40);
		}
		
		if (PlayerPrefs.HasKey("bonus_claimed"))
		{
			bonusClaimed = (PlayerPrefs.GetInt("bonus_claimed") == 1);
		}
		else
		{
			bonusClaimed = true;
		}
		
		if (!PlayerPrefs.HasKey("bonus_claimed_number"))
		{
			PlayerPrefs.SetInt("bonus_claimed_number", 0);
		}
	}
	
	public static GameData Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameData();
			}
			
			return instance;
		}
	}
	
	/// <summary>
	/// Reads play_time without incrementing it, unlike GetPlayTime.
	/// </summary>
	public void TrackGameStart()
	{
		int playTime = 0;
		if (PlayerPrefs.HasKey("play_time"))
		{
			playTime = PlayerPrefs.GetInt("play_time");
		}

		string name = "gameStart";
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("playTime", playTime);
		parameters.Add("bestScore", bestScore);
		parameters.Add("coin", coin);
		// Levels are sent as strings such as level_3, while counts like coin and shieldItem are
		// sent as numbers.
		parameters.Add("level", "level_" + level);
		parameters.Add("speedLevel", "level_" + speedLevel);
		parameters.Add("shieldItem", shieldItem);
		parameters.Add("scoreLevel", "level_" + scoreLevel);
		UnityAnalytics.CustomEvent(name, parameters);
	}
	
	public void TrackGameLevelup()
	{
		string name = "gameLevelup";
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("bestScore", bestScore);
		parameters.Add("coin", coin);
		parameters.Add("level", "level_" + level);
		parameters.Add("speedLevel", "level_" + speedLevel);
		parameters.Add("shieldItem", shieldItem);
		parameters.Add("scoreLevel", "level_" + scoreLevel);
		UnityAnalytics.CustomEvent(name, parameters);
	}
	
	public void TrackSpeedUpgrade()
	{
		string name = "speedUpgradeLevel";
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("level", "level_" + speedLevel);
		UnityAnalytics.CustomEvent(name, parameters);
	}
	
	public void TrackShieldPurchase()
	{
		string name = "shieldPurchase";
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("item", shieldItem);
		UnityAnalytics.CustomEvent(name, parameters);
	}
	
	public void TrackScoreUpgrade()
	{
		string name = "scoreUpgradeLevel";
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("level", "level_" + scoreLevel);
		UnityAnalytics.CustomEvent(name, parameters);
	}
	
	public void TrackSocial(string type)
	{
		string name = "social";
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("type", type);
		UnityAnalytics.CustomEvent(name, parameters);
	}
	
	public void TrackFreeCoin(string type)
	{
		string name = "freeCoin";
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("type", type);
		UnityAnalytics.CustomEvent(name, parameters);
	}
	
	public void TrackContinue(string type)
	{
		string name = "gameContinue";
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("type", type);
		UnityAnalytics.CustomEvent(name, parameters);
	}
	
	public void TrackBonus(int type)
	{
		// Codes with no match, including BONUS_NONE, are reported with an empty type.
		string typeString = string.Empty;
		if (type == BONUS_SCORE)
		{
			typeString = "score";
		}
		else if (type == BONUS_LEVEL)
		{
			typeString = "level";
		}
		else if (type == BONUS_FREE)
		{
			typeString = "free";
		}
		
		string name = "gameBonus";
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("type", typeString);
		UnityAnalytics.CustomEvent(name, parameters);
	}
	
	public void TrackIAP(string id)
	{
		// Prices are fixed here in USD; an id that is not listed is reported with price 0.
		decimal price = 0;
		if (id == IAP_REMOVEADS_ID)
		{
			price = 1.99m;
		}
		else if (id == IAP_COIN1_ID)
		{
			price = 0.99m;
		}
		else if (id == IAP_COIN2_ID)
		{
			price = 2.99m;
		}
		else if (id == IAP_COIN3_ID)
		{
			price = 4.99m;
		}
		UnityAnalytics.Transaction(id, price, "USD");
	}
	
	/// <summary>
	/// Each call increments the stored counter and returns the new value, so two calls count two
	/// plays.
	/// </summary>
	public int GetPlayTime()
	{
		int playTime = 0;
		if (PlayerPrefs.HasKey("play_time"))
		{
			playTime = PlayerPrefs.GetInt("play_time");
		}
		PlayerPrefs.SetInt("play_time", ++playTime);
		
		return playTime;
	}
	
	public void GetNotification()
	{
		// Cancelling first leaves only the one reminder scheduled below pending.
		SA_Singleton<UM_NotificationController>.Instance.CancelAllLocalNotifications();
		
		// 259200 seconds is three days from now.
		int remindTimeSecond = 259200;
		string title = Localization.Instance.GetText("daily_bonus") + ": ???";
		SA_Singleton<UM_NotificationController>.Instance.ScheduleLocalNotification("Follow the Line EX", title, remindTimeSecond);
	}
	
	/// <summary>
	/// Marks the current bonus claimed and counts the claim; CreateBonus uses that count to choose
	/// the next bonus's duration and, early on, its type.
	/// </summary>
	public void ClaimBonus()
	{
		bonusClaimed = true;
		PlayerPrefs.SetInt("bonus_claimed", 1);
		
		TrackBonus(bonusData.type);
		
		int number = PlayerPrefs.GetInt("bonus_claimed_number");
		PlayerPrefs.SetInt("bonus_claimed_number", ++number);
	}
	
	private void OnBonusCoin(int coin)
	{
		// Adds the reward to the current total through the capped setter, then claims the bonus.
		OnTotalCoinSet(coin + this.coin);
		ClaimBonus();
	}
	
	public bool isBonusClaimed()
	{
		return bonusClaimed;
	}
	
	/// <summary>
	/// Called when the bonus window expires. If the expiring bonus was a score bonus, its +20 is
	/// undone before CreateBonus may add 20 plus the score factor again; e.g. from 40 with factor
	/// 6, a score bonus sets 66, expiry drops it to 46, and a second score bonus sets 72.
	/// </summary>
	public void ResetBonus()
	{
		if (GetBonusData().type == BONUS_SCORE)
		{
			int requiredScore = PlayerPrefs.GetInt("bonus_required_score2") - 20;
			PlayerPrefs.SetInt("bonus_required_score2", requiredScore);
		}
		CreateBonus();
	}
	
	/// <summary>
	/// Starts a new unclaimed bonus whose lifetime, and for the first three its type, depend on how
	/// many bonuses were already claimed.
	/// </summary>
	public void CreateBonus()
	{
		bonusClaimed = false;
		PlayerPrefs.SetInt("bonus_claimed", 0);
		
		int number = PlayerPrefs.GetInt("bonus_claimed_number");
		System.DateTime curTime = System.DateTime.Now;
		System.DateTime endTime;
		// Random.Range with ints excludes the upper bound, so this picks 0, 1 or 2, meaning score,
		// level or free below.
		int luckyNumber = Random.Range(0, 3);
		// Claim counts 0, 1 and 2 get fixed types (free, score, level) with windows of 5, 20 and
		// 60 minutes; later bonuses are random and last 2 hours, then 4, then 8 hours for every
		// count from 5 on.
		if (number == 0)
		{
			endTime = curTime.AddMinutes(5);
			luckyNumber = 2;
		}
		else if (number == 1)
		{
			endTime = curTime.AddMinutes(20);
			luckyNumber = 0;
		}
		else if (number == 2)
		{
			endTime = curTime.AddMinutes(60);
			luckyNumber = 1;
		}
		else if (number == 3)
		{
			endTime = curTime.AddHours(2);
		}
		else if (number == 4)
		{
			endTime = curTime.AddHours(4);
		}
		else
		{
			endTime = curTime.AddHours(8);
		}

		// Written with DateTime.ToString and read back with DateTime.TryParse in the checks below.
		PlayerPrefs.SetString("bonus_end_time", endTime.ToString());
		
		int type = 0;
		int coin = 0;
		int requiredScore = 0;

		// At the top level the type is always forced to free, overriding the fixed early sequence.
		if (level >= levelMax)
		{
			luckyNumber = 2;
		}
		if (luckyNumber == 0)
		{
			type = BONUS_SCORE;
			// Coin rewards are 50-69 for score, 40-59 for level and 10-15 for free.
			coin = Random.Range(50, 70);
			// The target keeps growing across score bonuses; only this branch rewrites
			// bonus_required_score2.
			requiredScore = PlayerPrefs.GetInt("bonus_required_score2") + 20 + (int)GetCurrentScoreLevelData().factor;
			
			PlayerPrefs.SetInt("bonus_type", type);
			PlayerPrefs.SetInt("bonus_coin", coin);
			PlayerPrefs.SetInt("bonus_required_score2", requiredScore);
		}
		else if (luckyNumber == 1)
		{
			type = BONUS_LEVEL;
			coin = Random.Range(40, 60);
			
			PlayerPrefs.SetInt("bonus_type", type);
			PlayerPrefs.SetInt("bonus_coin", coin);
		}
		else
		{
			type = BONUS_FREE;
			coin = Random.Range(10, 16);
			
			PlayerPrefs.SetInt("bonus_type", type);
			PlayerPrefs.SetInt("bonus_coin", coin);
		}
	}
	
	/// <summary>
	/// Refreshes and returns the same BonusData object every call, so a caller holding it sees
	/// later overwrites; requiredScore is read for every type.
	/// </summary>
	public BonusData GetBonusData()
	{
		if (PlayerPrefs.HasKey("bonus_type"))
		{
			bonusData.type = PlayerPrefs.GetInt("bonus_type");
			bonusData.coin = PlayerPrefs.GetInt("bonus_coin");
			bonusData.requiredScore = PlayerPrefs.GetInt("bonus_required_score2");
			bonusData.endTime = PlayerPrefs.GetString("bonus_end_time");
		}
		else
		{
			bonusData.type = BONUS_NONE;
			bonusData.coin = 0;
			bonusData.requiredScore = 0;
			bonusData.endTime = string.Empty;
		}
		
		return bonusData;
	}
	
	/// <summary>
	/// Returns true only when a stored window has expired and a new bonus was created. The very
	/// first call seeds a placeholder ending 12 seconds ahead with type BONUS_NONE, marked claimed,
	/// and returns false. An empty or unparsable stored time never expires here.
	/// </summary>
	public bool CheckNewBonus()
	{
		bool check = false;
		
		if (!PlayerPrefs.HasKey("bonus_end_time"))
		{
			System.DateTime curTime = System.DateTime.Now;
			System.DateTime endTime = curTime.AddSeconds(12);
			
			PlayerPrefs.SetString("bonus_end_time", endTime.ToString());
			PlayerPrefs.SetInt("bonus_type", BONUS_NONE);
			PlayerPrefs.SetInt("bonus_coin", 0);
			
			bonusClaimed = true;
			PlayerPrefs.SetInt("bonus_claimed", 1);
		}
		else if (PlayerPrefs.GetString("bonus_end_time") != string.Empty)
		{
			string data = PlayerPrefs.GetString("bonus_end_time");
			System.DateTime endTime;
			if (System.DateTime.TryParse(data, out endTime))
			{
				System.TimeSpan diff = endTime.Subtract(System.DateTime.Now);
				if (diff.TotalSeconds <= 0)
				{
					ResetBonus();
					check = true;
				}
			}
		}
		
		return check;
		
	}
	
	/// <summary>
	/// True while the stored end time is still ahead of now; an empty or unparsable time counts as
	/// no active bonus.
	/// </summary>
	public bool CheckBonus()
	{
		bool check = false;
		
		if (PlayerPrefs.GetString("bonus_end_time") != string.Empty)
		{
			string data = PlayerPrefs.GetString("bonus_end_time");
			System.DateTime endTime;
			if (System.DateTime.TryParse(data, out endTime))
			{
				System.TimeSpan diff = endTime.Subtract(System.DateTime.Now);
				if (diff.TotalSeconds > 0)
				{
					check = true;
				}
			}
		}
		
		return check;
		
	}
	
	/// <summary>
	/// Counts free coin claims; CheckFreeCoin returns this count, or 0 if none were made.
	/// </summary>
	public void ClaimFreeCoin()
	{
		if (PlayerPrefs.HasKey("free_coin"))
		{
			int number = PlayerPrefs.GetInt("free_coin");
			PlayerPrefs.SetInt("free_coin", ++number);
		}
		else
		{
			PlayerPrefs.SetInt("free_coin", 1);
		}
	}
	
	public int CheckFreeCoin()
	{
		int number = 0;
		if (PlayerPrefs.HasKey("free_coin"))
		{
			number = PlayerPrefs.GetInt("free_coin");
		}
		else
		{
			number = 0;
		}
		return number;
	}
	
	/// <summary>
	/// Starts a one-day wait before the video reward is offered again.
	/// </summary>
	public void ClaimFreeVideoCoin()
	{
		System.DateTime curTime = System.DateTime.Now;
		System.DateTime endTime = curTime.AddDays(1);
		PlayerPrefs.SetString("free_video_coin_time", endTime.ToString());
	}
	
	/// <summary>
	/// True when never claimed or once the wait has passed; a stored time that fails to parse keeps
	/// it false.
	/// </summary>
	public bool CheckFreeVideoCoin()
	{
		bool check = false;
		if (PlayerPrefs.HasKey("free_video_coin_time"))
		{
			string data = PlayerPrefs.GetString("free_video_coin_time");
			System.DateTime endTime;
			if (System.DateTime.TryParse(data, out endTime))
			{
				System.DateTime curTime = System.DateTime.Now;
				System.TimeSpan diff = endTime.Subtract(curTime);
				if (diff.TotalSeconds <= 0)
				{
					check = true;
				}
			}
		}
		else
		{
			check = true;
		}
		
		return check;
	}
	
	/// <summary>
	/// Falls back to one day from now when no stored time parses.
	/// </summary>
	public System.DateTime GetFreeVideoCoinTime()
	{
		if (PlayerPrefs.HasKey("free_video_coin_time"))
		{
			string data = PlayerPrefs.GetString("free_video_coin_time");
			System.DateTime endTime;
			if (System.DateTime.TryParse(data, out endTime))
			{
				return endTime;
			}
		}
		System.DateTime curTime = System.DateTime.Now;
		System.DateTime time = curTime.AddDays(1);
		return time;
	}
	
	/// <summary>
	/// curScore is set for every run; the stored best changes only on a new record or when none is
	/// saved yet, so even a first score of 0 is saved. The best is capped at 999999.
	/// </summary>
	private void OnBestScore(int score)
	{
		curScore = score;
		if (PlayerPrefs.HasKey("best_score") && score <= bestScore)
		{
			return;
		}
		
		bestScore = score;
		if (bestScore >= 999999)
		{
			bestScore = 999999;
		}
		
		PlayerPrefs.SetInt("best_score", bestScore);
	}
	
	public int GetBestScore()
	{
		return bestScore;
	}
	
	public int GetCurScore()
	{
		return curScore;
	}
	
	public int GetContinueScore()
	{
		return continueScore;
	}
	
	/// <summary>
	/// Every coin change goes through here, which caps the total at 999999 and saves it.
	/// </summary>
	private void OnTotalCoinSet(int c)
	{
		coin = c;
		if (coin >= 999999)
		{
			coin = 999999;
		}
		PlayerPrefs.SetInt("coin", coin);
	}
	
	public int GetTotalCoin()
	{
		return coin;
	}
	
	private void OnCurCoinSet(int c)
	{
		curCoin = c;
	}
	
	public int GetCurCoin()
	{
		return curCoin;
	}
	
	public int GetContinueCoin()
	{
		return continueCoin;
	}
    
	/// <summary>
	/// Any level change clears the level progress score first; the level is then clamped to
	/// 1..levelMax, e.g. NextLevel at 46 stays at 46 but still resets the score.
	/// </summary>
	private void OnLevelSet(int lvl)
	{
		levelScore = 0;
		PlayerPrefs.SetInt("level_score", levelScore);
		
		level = lvl;
		if (level > levelMax)
		{
			level = levelMax;
		}
		if (level < 1)
		{
			level = 1;
		}
		
		PlayerPrefs.SetInt("level", level);
	}
	
	public int GetLevel()
	{
		return level;
	}
	
	public void NextLevel()
	{
		OnLevelSet(level+1);
	}
	
	public void PrevLevel()
	{
		OnLevelSet(level-1);
	}
	
	private void OnLevelScoreSet(int score)
	{
		levelScore = score;
		PlayerPrefs.SetInt("level_score", levelScore);
	}
	
	public int GetLevelScore()
	{
		return levelScore;
	}
	
	/// <summary>
	/// Returns null for levels outside 1..levelMax, including 0.
	/// </summary>
	public LevelData GetLevelData(int lvl)
	{
		LevelData data;
		levelData.TryGetValue(lvl, out data);
		if (data == null)
		{
			return null;
		}
		return data;
	}
	
	public LevelData GetLevelData()
	{
		return GetLevelData(level);
	}
	
	/// <summary>
	/// Null at the top level rather than repeating the last entry.
	/// </summary>
	public LevelData GetNextLevelData()
	{
		int nextLevel = level + 1;
		if (nextLevel > levelMax)
		{
			return null;
		}
		
		return GetLevelData(nextLevel);
	}
	
	private void SetSpeedLevel(int level)
	{
		speedLevel = level;
		if (speedLevel > speedLevelMax)
		{
			speedLevel = speedLevelMax;
		}
		PlayerPrefs.SetInt("speed_level", level);
	}
	
	public int GetSpeedLevel()
	{
		return speedLevel;
	}
	
	private void SetScoreLevel(int level)
	{
		scoreLevel = level;
		if (scoreLevel > scoreLevelMax)
		{
			scoreLevel = scoreLevelMax;
		}
		PlayerPrefs.SetInt("score_level", level);
	}
	
	public int GetScoreLevel()
	{
		return scoreLevel;
	}
	
	public PowerupData GetSpeedLevelData(int level)
	{
		PowerupData data;
		speedLevelData.TryGetValue(level, out data);
		if (data == null)
		{
			return null;
		}
		return data;
	}

	public PowerupData GetCurrentSpeedLevelData()
	{
		return GetSpeedLevelData(speedLevel);
	}
	
	/// <summary>
	/// Null once the speed level is at its maximum.
	/// </summary>
	public PowerupData GetNextSpeedLevelData()
	{
		int nextLevel = speedLevel + 1;
		if (nextLevel > speedLevelMax)
		{
			return null;
		}
		
		return GetSpeedLevelData(nextLevel);
	}
	
	public PowerupData GetScoreLevelData(int level)
	{
		PowerupData data;
		scoreLevelData.TryGetValue(level, out data);
		if (data == null)
		{
			return null;
		}
		return data;
	}
	
	public PowerupData GetCurrentScoreLevelData()
	{
		return GetScoreLevelData(scoreLevel);
	}
	
	public PowerupData GetNextScoreLevelData()
	{
		int nextLevel = scoreLevel + 1;
		if (nextLevel > scoreLevelMax)
		{
			return null;
		}
		
		return GetScoreLevelData(nextLevel);
	}
	
	/// <summary>
	/// Sets the level from the passed table entry and deducts its requiredCoin from the total.
	/// </summary>
	private void OnSpeedLevelUp(PowerupData levelData)
	{
		SetSpeedLevel(levelData.level);
		OnTotalCoinSet(coin - levelData.requiredCoin);
	}
	
	private void OnScoreLevelUp(PowerupData levelData)
	{
		SetScoreLevel(levelData.level);
		OnTotalCoinSet(coin - levelData.requiredCoin);
	}
	
	public PowerupItemData GetShieldItemData()
	{
		return shieldItemData;
	}
	
	private void SetShieldItem(int item)
	{
		shieldItem = item;
		PlayerPrefs.SetInt("shield_item", item);
	}
	
	public int GetShieldItem()
	{
		return shieldItem;
	}
	
	/// <summary>
	/// Adds one shield and deducts the item's price, 30 coins as set in the constructor.
	/// </summary>
	private void OnShieldItemPurchase(PowerupItemData powerupItemData)
	{
		SetShieldItem(shieldItem += 1);
		OnTotalCoinSet(coin - powerupItemData.requiredCoin);
	}
	
	private void OnShieldItemSet(int item)
	{
		SetShieldItem(item);
	}
	
	private void OnSoundChange(bool isOn)
	{
		soundOn = isOn ? 1 : 0;
		PlayerPrefs.SetInt("sound_on", soundOn);
	}
	
	public bool GetSoundOn()
	{
		return soundOn == 1 ? true : false;
	}
	
	private void OnMusicChange(bool isOn)
	{
		musicOn = isOn ? 1 : 0;
		PlayerPrefs.SetInt("music_on", musicOn);
	}
	
	public bool GetMusicOn()
	{
		return musicOn == 1 ? true : false;
	}
	
	/// <summary>
	/// The product id itself is the PlayerPrefs key; GetIAP reads 1 as purchased and treats an
	/// absent key as not purchased.
	/// </summary>
	private void OnIAP(string itemId, bool purchased)
	{
		PlayerPrefs.SetInt(itemId, (purchased ? 1 : 0));
	}
	
	public bool GetIAP(string itemId)
	{
		bool purchased = false;
		if (PlayerPrefs.HasKey(itemId))
		{
			purchased = PlayerPrefs.GetInt(itemId) == 1 ? true : false;
		}
		return purchased;
	}
}
