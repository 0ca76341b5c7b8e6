/*
 * A static event hub that lets any script broadcast game state, score, coin, level, powerup,
 * touch, sound and purchase changes without holding references to its listeners. Each public
 * static method raises its matching static event. Listeners subscribe to those events themselves.
 * As a component it only tunes frame timing in Awake. In Start it turns on immersive mode on
 * Android and then raises the home state, which starts the game flow.
 */
using UnityEngine;

public class GameController : MonoBehaviour {
	/// <summary>
	/// Every state event shares this parameterless delegate, so a listener knows which state began
	/// only from the event it subscribed to.
	/// </summary>
	public delegate void GameState();
	/// <summary>
	/// Static events keep references to their handlers across scenes, so a listener destroyed
	/// without unsubscribing is still referenced and still called.
	/// </summary>
	public static event GameState OnGameHome;
	public static event GameState OnGameReady;
	public static event GameState OnGameStart;
	public static event GameState OnGameOver;
	public static event GameState OnGameContinue;
	public static event GameState OnGameContinueCoin;
	public static event GameState OnGameContinueVideo;
	public static event GameState OnGameResult;
	public static event GameState OnGameShop;
	public static event GameState OnGameShop2;
	public static event GameState OnGameBonus;
	public static event GameState OnGameExit;
	public static event GameState OnGameResume;

	/// <summary>
	/// Only LevelItemUpdate passes a real GameObject through this delegate. LevelCoinCollect and
	/// LevelShieldDeplete always pass null.
	/// </summary>
	public delegate void LevelItemAction(GameObject go);
	public static event LevelItemAction OnLevelItemUpdate;
	public static event LevelItemAction OnLevelCoinCollect;
	public static event LevelItemAction OnLevelShieldDeplete;

	public delegate void ScoreDataAction(int score);
	public static event ScoreDataAction OnBestScore;

	public delegate void CoinDataAction(int coin);
	public static event CoinDataAction OnTotalCoinSet;
	public static event CoinDataAction OnCurCoinSet;

	public delegate void LevelDataAction(int level);
	public static event LevelDataAction OnLevelSet;

	public delegate void LevelScoreDataAction(int score);
	public static event LevelScoreDataAction OnLevelScoreSet;

	public delegate void PowerupDataAction(PowerupData powerupData);
	public static event PowerupDataAction OnSpeedLevelUp;
	public static event PowerupDataAction OnScoreLevelUp;

	public delegate void PowerupItemDataAction(PowerupItemData powerupItemData);
	public static event PowerupItemDataAction OnShieldItemPurchase;

	public delegate void ShieldItemAction(int item);
	public static event ShieldItemAction OnShieldItemSet;

	public delegate void BonusCoinAction(int coin);
	public static event BonusCoinAction OnBonusCoin;

	public delegate void PlayerTouchAction();
	public static event PlayerTouchAction OnPlayerTouchStart;
	public static event PlayerTouchAction OnPlayerTouchDown;
	public static event PlayerTouchAction OnPlayerTouchUp;

	public delegate void SoundAction(bool isOn);
	public static event SoundAction OnSoundChange;
	public static event SoundAction OnMusicChange;

	public delegate void IAPAction(string itemId, bool purchased);
	public static event IAPAction OnIAP;

	/// <summary>
	/// Unity ignores targetFrameRate while vSync is on, so vSyncCount is set to 0 to let the 60 fps
	/// cap take effect.
	/// </summary>
	void Awake()
	{
		Application.targetFrameRate = 60;
		QualitySettings.vSyncCount = 0;
	}

	/// <summary>
	/// Unity runs every scene object's Awake and OnEnable before any Start, so listeners that
	/// subscribe there receive this first GameHome.
	/// </summary>
	void Start()
	{
		if(Application.platform == RuntimePlatform.Android)
			ImmersiveMode.instance.EnableImmersiveMode();
		
		GameHome();
	}

	/// <summary>
	/// Every raise method checks for subscribers first, because invoking an event with no handlers
	/// throws NullReferenceException. With no listeners the call does nothing.
	/// </summary>
	public static void GameHome()
	{
		if (OnGameHome != null)
			OnGameHome();
	}

	public static void GameReady()
	{
		if (OnGameReady != null)
			OnGameReady();
	}

	public static void GameStart()
	{
		if (OnGameStart != null)
			OnGameStart();
	}

	public static void GameContinue()
	{
		if (OnGameContinue != null)
			OnGameContinue();
	}

	public static void GameContinueCoin()
	{
		if (OnGameContinueCoin != null)
			OnGameContinueCoin();
	}

	public static void GameContinueVideo()
	{
		if (OnGameContinueVideo != null)
			OnGameContinueVideo();
	}

	public static void GameResult()
	{
		if (OnGameResult != null)
			OnGameResult();
	}

	public static void GameOver()
	{
		if (OnGameOver != null)
			OnGameOver();
	}

	public static void GameShop()
	{
		if (OnGameShop != null)
			OnGameShop();
	}

	public static void GameShop2()
	{
		if (OnGameShop2 != null)
			OnGameShop2();
	}

	public static void GameBonus()
	{
		if (OnGameBonus != null)
			OnGameBonus();
	}

	public static void GameExit()
	{
		if (OnGameExit != null)
			OnGameExit();
	}

	public static void GameResume()
	{
		if (OnGameResume != null)
			OnGameResume();
	}

	public static void LevelItemUpdate(GameObject go)
	{
		if (OnLevelItemUpdate != null)
		{
			OnLevelItemUpdate(go);
		}
	}

	/// <summary>
	/// No object identifies the collected coin, so handlers receive null and must not dereference
	/// their argument.
	/// </summary>
	public static void LevelCoinCollect()
	{
		if (OnLevelCoinCollect != null)
		{
			OnLevelCoinCollect(null);
		}
	}

	/// <summary>
	/// This passes null like LevelCoinCollect, so shield handlers must ignore the GameObject
	/// parameter.
	/// </summary>
	public static void LevelShieldDeplete()
	{
		if (OnLevelShieldDeplete != null)
		{
			OnLevelShieldDeplete(null);
		}
	}

	public static void BestScore(int score)
	{
		if (OnBestScore != null)
			OnBestScore(score);
	}

	public static void TotalCoinSet(int coin)
	{
		if (OnTotalCoinSet != null)
			OnTotalCoinSet(coin);
	}

	public static void CurCoinSet(int coin)
	{
		if (OnCurCoinSet != null)
			OnCurCoinSet(coin);
	}

	public static void LevelSet(int level)
	{
		if (OnLevelSet != null)
			OnLevelSet(level);
	}

	public static void LevelScoreSet(int score)
	{
		if (OnLevelScoreSet != null)
			OnLevelScoreSet(score);
	}
		
	/// <summary>
	/// PowerupItemData is a class, so every handler gets the same instance. A change made by one
	/// handler is seen by later handlers and by the caller.
	/// </summary>
	public static void ShieldItemPurchase(PowerupItemData powerupItemData)
	{
		if (OnShieldItemPurchase != null)
		{
			OnShieldItemPurchase(powerupItemData);
		}
	}

	public static void ShieldItemSet(int item)
	{
		if (OnShieldItemSet != null)
			OnShieldItemSet(item);
	}

	/// <summary>
	/// Speed and score upgrades share the PowerupData shape but raise separate events, so a
	/// listener hears only the upgrade it subscribed to.
	/// </summary>
	public static void SpeedLevelUp(PowerupData powerupData)
	{
		if (OnSpeedLevelUp != null)
		{
			OnSpeedLevelUp(powerupData);
		}
	}

	public static void ScoreLevelUp(PowerupData powerupData)
	{
		if (OnScoreLevelUp != null)
		{
			OnScoreLevelUp(powerupData);
		}
	}

	public static void BonusCoin(int coin)
	{
		if (OnBonusCoin != null)
			OnBonusCoin(coin);
	}

	public static void PlayerTouchStart()
	{
		if (OnPlayerTouchStart != null)
		{
			OnPlayerTouchStart();
		}
	}

	public static void PlayerTouchDown()
	{
		if (OnPlayerTouchDown != null)
		{
			OnPlayerTouchDown();
		}
	}

	public static void PlayerTouchUp()
	{
		if (OnPlayerTouchUp != null)
		{
			OnPlayerTouchUp();
		}
	}

	public static void SoundChange(bool isOn)
	{
		if (OnSoundChange != null)
		{
			OnSoundChange(isOn);
		}
	}

	public static void MusicChange(bool isOn)
	{
		if (OnMusicChange != null)
		{
			OnMusicChange(isOn);
		}
	}

	/// <summary>
	/// One event carries both outcomes, so listeners must branch on purchased, not treat every call
	/// as a completed purchase.
	/// </summary>
	public static void IAP(string itemId, bool purchased)
	{
		if (OnIAP != null)
		{
			OnIAP(itemId, purchased);
		}
	}
}
