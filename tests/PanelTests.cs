/*
 * Drives the game's panels as a player would, through clicks, touches, the back key and the Host
 * frame loop. Each test then checks what reaches the screen, PlayerPrefs and the service stubs.
 * Runs start with a touch and end with a fall. Helper properties report whether the home screen is
 * up, whether the player is playing, and the music source. SetBonus writes a bonus straight into
 * saved data before a restart reads it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PanelTests : Fresh
{
	/// <summary>
	/// A run lasts the given seconds of frames; the three seconds after the fall let the result
	/// screen come up before the caller checks it.
	/// </summary>
	static void Run(float seconds) { Touch(); Host.Wait(seconds); Fall(); Host.Wait(3); }

	/// <summary>
	/// An active home panel is not enough: the shop button must also be enabled.
	/// </summary>
	static bool Home { get { return Find<HomePanel>().gameObject.activeSelf && UI<Button>("shopButton").enabled; } }

	/// <summary>
	/// The player's state is private, so it is read by reflection and compared by name.
	/// </summary>
	static bool Playing { get { return Field<object>(Find<Player>(), "state").ToString() == "PLAY"; } }

	static AudioSource Music { get { return Find<BgMusic>().GetComponent<AudioSource>(); } }

	/// <summary>
	/// running puts the end time an hour after now, otherwise an hour before; the required score is
	/// stored under bonus_required_score2.
	/// </summary>
	static void SetBonus(int type, int coin, int requiredScore, bool running, bool claimed)
	{
		PlayerPrefs.SetInt("bonus_type", type);
		PlayerPrefs.SetInt("bonus_coin", coin);
		PlayerPrefs.SetInt("bonus_required_score2", requiredScore);
		PlayerPrefs.SetString("bonus_end_time", DateTime.Now.AddHours(running ? 1 : -1).ToString());
		PlayerPrefs.SetInt("bonus_claimed", claimed ? 1 : 0);
	}

	[Fact]
	public void SoundAndMusicTogglesDecideAtTheNextStart()
	{
		// With the default settings the ball plays sounds and the music runs.
		Start();
		Touch();
		Host.Wait(0.5f);
		Assert.NotEmpty(Ball.GetComponent<AudioSource>().played);
		Assert.True(Music.isPlaying);

		// Toggling writes 0 to both keys at once, but the game acts on them only after the next
		// restart. Then the toggles show off, and neither the music nor the ball sounds play.
		Restart();
		Assert.True(Click("soundToggle"));
		Assert.True(Click("musicToggle"));
		Assert.Equal(0, PlayerPrefs.GetInt("sound_on"));
		Assert.Equal(0, PlayerPrefs.GetInt("music_on"));
		Restart();
		Assert.False(UI<Toggle>("soundToggle").isOn);
		Assert.False(UI<Toggle>("musicToggle").isOn);
		Touch();
		Host.Wait(0.5f);
		Assert.False(Music.isPlaying);
		Fall();
		Assert.Empty(Ball.GetComponent<AudioSource>().played);
	}

	[Fact]
	public void ResultScreenCountsUpPaysTheCoinsAndReachesItsServices()
	{
		// A fixed random seed makes the 10-second run repeatable, so it earns coins.
		UnityEngine.Random.InitState(1);
		Start();
		Run(10);
		int score = Data.GetCurScore(), coins = Data.GetCurCoin();
		Assert.True(coins > 0);
		Assert.Contains("ResultPanel.scoreText: SCORE: " + score, Screen);
		Assert.Contains("ResultPanel.bestscoreText: BEST: " + score, Screen);
		Assert.Contains("ResultPanel.coinText:  + " + coins, Screen);
		Assert.Equal(coins, PlayerPrefs.GetInt("coin"));
		// The bar is shifted by 4% of the required score.
		Assert.Equal((int)(Data.GetLevelData(2).requiredScore * 0.04f) + score, UI<Slider>("nextLevelBar").value);

		Assert.True(Click("shareButton"));
		Assert.Single(UM_ShareUtility.Shares);
		Assert.True(Click("fbButton"));
		Assert.Single(SA_Singleton<SPFacebook>.Instance.Posts);
		Assert.True(Click("twitterButton"));
		Assert.Single(Application.openedURLs);
		// On the default platform the more button opens no URL; on Android it opens one.
		Assert.True(Click("moreButton"));
		Assert.Single(Application.openedURLs);
		Application.platform = RuntimePlatform.Android;
		Assert.True(Click("moreButton"));
		Assert.Equal(2, Application.openedURLs.Count);

		// Retry and the result panel's close button both lead back home.
		Assert.True(Click("retryButton"));
		Host.Wait(1);
		Assert.True(Home);
		Run(1);
		Assert.True(Click("ResultPanel.closeButton"));
		Host.Wait(1);
		Assert.True(Home);
	}

	[Fact]
	public void ResultScreenLevelsUpOrSavesTheLevelScore()
	{
		Start();
		// A 2-second run stays at level 1 and saves its score as the level score, with no level-up
		// sound.
		Run(2);
		Assert.Equal(1, Data.GetLevel());
		Assert.Equal(Data.GetCurScore(), PlayerPrefs.GetInt("level_score"));
		Assert.Empty(Find<ResultPanel>().GetComponent<AudioSource>().played);

		// With the level score one point short of level 2, the next run levels up, which zeroes
		// the level score and plays one sound.
		PlayerPrefs.SetInt("level_score", Data.GetLevelData(2).requiredScore - 1);
		Restart();
		Run(2);
		Assert.Equal(2, PlayerPrefs.GetInt("level"));
		Assert.Equal(0, PlayerPrefs.GetInt("level_score"));
		Assert.Single(Find<ResultPanel>().GetComponent<AudioSource>().played);
	}

	[Fact]
	public void ScoreAndLevelBonusesArePaidOnlyWhileRunningAndUnclaimed()
	{
		// A running, unclaimed score bonus that needs a score of 1 pays its 50 on the first run
		// and is marked claimed, so the second run pays only its own coins.
		SetBonus(GameData.BONUS_SCORE, 50, 1, true, false);
		Start();
		Run(2);
		Assert.Equal(Data.GetCurCoin() + 50, Data.GetTotalCoin());
		Assert.Equal(1, PlayerPrefs.GetInt("bonus_claimed"));
		Click("retryButton");
		Host.Wait(1);
		int coins = Data.GetTotalCoin();
		Run(2);
		Assert.Equal(coins + Data.GetCurCoin(), Data.GetTotalCoin());

		SetBonus(GameData.BONUS_SCORE, 50, 1, true, false);
		PlayerPrefs.SetInt("coin", 0);
		Restart();
		// Expiring the bonus after the restart, just before the run, keeps it from being paid.
		PlayerPrefs.SetString("bonus_end_time", DateTime.Now.AddSeconds(-1).ToString());
		Run(2);
		Assert.Equal(Data.GetCurCoin(), Data.GetTotalCoin());

		// A level bonus pays only on a run that levels up: nothing on a plain run, and 40 once the
		// level score sits one short of level 2.
		SetBonus(GameData.BONUS_LEVEL, 40, 0, true, false);
		PlayerPrefs.SetInt("coin", 0);
		Restart();
		Run(2);
		Assert.Equal(Data.GetCurCoin(), Data.GetTotalCoin());
		PlayerPrefs.SetInt("level_score", Data.GetLevelData(2).requiredScore - 1);
		PlayerPrefs.SetInt("coin", 0);
		Restart();
		Run(2);
		Assert.Equal(Data.GetCurCoin() + 40, Data.GetTotalCoin());
	}

	[Fact]
	public void UpgradeShopSellsOnlyWithEnoughCoinsUpToMax()
	{
		// 29 coins is one short of the cheapest item, the 30-coin shield, so every buy button is
		// refused.
		PlayerPrefs.SetInt("coin", 29);
		Start();
		Click("shopButton");
		Host.Wait(0.5f);
		Assert.False(Click("shieldItemPurchaseButton"));
		Assert.False(Click("speedNextLevelButton"));
		Assert.False(Click("scoreNextLevelButton"));

		// A shield, then the speed levels 1..10 (300 each level) and the score levels 1..10 (250 each level).
		PlayerPrefs.SetInt("coin", 30 + 16500 + 13750);
		Restart();
		Assert.True(Click("shopButton"));
		Host.Wait(0.5f);
		Assert.True(Click("shieldItemPurchaseButton"));
		Assert.Equal(1, PlayerPrefs.GetInt("shield_item"));
		Assert.Contains("ShopPanel.shieldItemText: x 1", Screen);
		for (int level = 1; level <= 10; level++)
		{
			Assert.True(Click("speedNextLevelButton"));
			Assert.True(Click("scoreNextLevelButton"));
		}
		Assert.Equal(10, PlayerPrefs.GetInt("speed_level"));
		Assert.Equal(10, PlayerPrefs.GetInt("score_level"));
		Assert.Equal(0, Data.GetTotalCoin());
		Assert.Contains("ShopPanel.speedNextLevelText: MAX", Screen);
		Assert.Contains("ShopPanel.scoreNextLevelText: MAX", Screen);
		// At max the upgrade buttons refuse, and with 0 coins left so does the shield.
		Assert.False(Click("speedNextLevelButton"));
		Assert.False(Click("scoreNextLevelButton"));
		Assert.False(Click("shieldItemPurchaseButton"));

		Assert.True(Click("ShopPanel.closeButton"));
		Host.Wait(1);
		Assert.True(Home);
	}

	[Fact]
	public void CoinShopGivesFreeCoinsAndAVideoOnceADay()
	{
		Start();
		Assert.True(Click("shop2Button"));
		Host.Wait(0.5f);
		// Restore is refused on the default platform, unlike the iPhone run in
		// PurchasesPayOnlyWhenTheBillingAccepts.
		Assert.False(Click("restoreButton"));
		Assert.True(Click("freeButton"));
		// The free gift pays 69 and the video pays 29, once; after 1.1 seconds the video label
		// counts down from a day.
		Assert.Equal(69, Data.GetTotalCoin());
		Assert.True(Click("videoButton"));
		Assert.Equal(69 + 29, Data.GetTotalCoin());
		Assert.False(Click("videoButton"));
		Host.Wait(1.1f);
		Assert.Matches(@"^23:59:\d\d$", UI<Text>("videoText").text);

		Assert.True(Click("Shop2Panel.closeButton"));
		Host.Wait(1);
		Assert.True(Home);
	}

	[Fact]
	public void FreeCoinGoesFromGiftToOneFacebookShareToOff()
	{
		UnityEngine.Random.InitState(1);
		Start();
		Click("shop2Button");
		Host.Wait(0.5f);
		// The first free click pays 69 and turns the button into a Facebook share, which pays 69
		// once more; after that the button is refused.
		Assert.True(Click("freeButton"));
		Assert.Equal("FB SHARE", UI<Text>("freeText").text);
		Assert.True(Click("freeButton"));
		Assert.Equal(2 * 69, Data.GetTotalCoin());
		Assert.False(Click("freeButton"));

		Click("Shop2Panel.closeButton");
		Host.Wait(1);
		Run(10);
		int coins = Data.GetTotalCoin();
		// Posting from the result screen makes a second post but pays nothing, and after a restart
		// the free button stays off.
		Assert.True(Click("fbButton"));
		Assert.Equal(2, SA_Singleton<SPFacebook>.Instance.Posts.Count);
		Assert.Equal(coins, Data.GetTotalCoin());

		Restart();
		Click("shop2Button");
		Host.Wait(0.5f);
		Assert.False(Click("freeButton"));
	}

	[Fact]
	public void PurchasesPayOnlyWhenTheBillingAccepts()
	{
		// On iPhone the clicks only send purchase requests; until billing accepts, neither coins
		// nor the remove-ads flag arrive.
		Application.platform = RuntimePlatform.IPhonePlayer;
		Start();
		Click("shop2Button");
		Host.Wait(0.5f);
		Assert.True(Click("iap1Button"));
		Assert.True(Click("removeadsButton"));
		Host.Wait(0.1f);
		Assert.Equal(new[] { GameData.IAP_COIN1_ID, GameData.IAP_REMOVEADS_ID }, SA_Singleton<UM_InAppPurchaseManager>.Instance.PurchaseRequests);
		Assert.Equal(0, Data.GetTotalCoin());
		Assert.False(Data.GetIAP(GameData.IAP_REMOVEADS_ID));
		Assert.True(Click("restoreButton"));
		Assert.Equal(1, SA_Singleton<UM_InAppPurchaseManager>.Instance.RestoreRequests);

		// Once billing accepts, coin pack 1 pays 999 and remove-ads is owned, after which its
		// button refuses.
		UM_InAppPurchaseManager.AcceptPurchasesForTests();
		Assert.True(Click("iap1Button"));
		Assert.True(Click("removeadsButton"));
		Host.Wait(0.1f);
		Assert.Equal(999, Data.GetTotalCoin());
		Assert.True(Data.GetIAP(GameData.IAP_REMOVEADS_ID));
		Assert.False(Click("removeadsButton"));
	}

	[Fact]
	public void NewDailyBonusOpensItsPopupAndTheFreeOneIsClaimedOnce()
	{
		Start();
		// Expiring the bonus and restarting opens the daily bonus popup, which blocks the shop
		// button; the free bonus pays its coins only once.
		ExpireBonus();
		Restart();
		Assert.Contains("BonusPanel.titleText: DAILY BONUS", Screen);
		Assert.False(Click("shopButton"));
		int coin = Data.GetBonusData().coin;
		Assert.Equal(GameData.BONUS_FREE, Data.GetBonusData().type);
		Assert.True(Click("claimButton"));
		Assert.False(Click("claimButton"));
		Assert.Equal(coin, Data.GetTotalCoin());

		Assert.True(Click("BonusPanel.closeButton"));
		Host.Wait(0.5f);
		Assert.True(Home);
		// The bonus button reopens the popup and the back key closes it; a touch then starts play.
		Assert.True(Click("bonusButton"));
		Host.Wait(0.5f);
		Assert.Contains("BonusPanel.titleText: DAILY BONUS", Screen);
		Back();
		Host.Wait(0.5f);
		Assert.True(Home);
		Touch();
		Assert.True(Playing);
	}

	[Fact]
	public void OnlyTheFreeBonusCanBeClaimedInThePopup()
	{
		// Each type gets a running, unclaimed bonus, and the claim button works only for the free
		// one.
		foreach (int type in new[] { GameData.BONUS_SCORE, GameData.BONUS_LEVEL, GameData.BONUS_FREE })
		{
			SetBonus(type, 50, 1, true, false);
			Restart();
			Assert.True(Click("bonusButton"));
			Host.Wait(0.5f);
			Assert.Equal(type == GameData.BONUS_FREE, Click("claimButton"));
		}
	}

	[Fact]
	public void BackKeyAsksToQuitAtHomeAndClosesThePanels()
	{
		Start();
		foreach (string shop in new[] { "shopButton", "shop2Button" })
		{
			Click(shop);
			Host.Wait(0.5f);
			Assert.False(Home);
			Back();
			Host.Wait(1);
			Assert.True(Home);
		}
		// The back key returns home from a shop and from the result screen.
		Run(1);
		Back();
		Host.Wait(1);
		Assert.True(Home);

		// At home, back asks to quit; no, or a second back, closes the question. After a restart,
		// yes sets Application.isQuitting.
		Back();
		Host.Wait(0.5f);
		Assert.Contains("ExitPanel.questionText", Screen);
		Assert.False(Click("shopButton"));
		Assert.True(Click("ExitPanel.noButton"));
		Host.Wait(0.5f);
		Assert.True(Home);
		Back();
		Host.Wait(0.5f);
		Back();
		Host.Wait(0.5f);
		Assert.True(Home);
		Touch();
		Assert.True(Playing);

		Restart();
		Back();
		Host.Wait(0.5f);
		Assert.True(Click("yesButton"));
		Assert.True(Application.isQuitting);
	}

	[Fact]
	public void LeaderboardConnectsOnceThenSubmitsAndShowsTheBestScore()
	{
		PlayerPrefs.SetInt("best_score", 42);
		Start();
		// The first click connects and submits the saved best of 42 to lb_linerunner; each click
		// shows that leaderboard.
		Assert.True(Click("leaderboardButton"));
		Assert.Equal(UM_ConnectionState.CONNECTED, UM_GameServiceManager.Instance.ConnectionSate);
		Assert.Equal(42, UM_GameServiceManager.Instance.BestScores["lb_linerunner"]);
		Assert.True(Click("leaderboardButton"));
		Assert.Equal(new[] { "lb_linerunner", "lb_linerunner" }, UM_GameServiceManager.Instance.LeaderBoardsShown);
	}
}
