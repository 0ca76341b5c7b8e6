/*
 * Checks the game's saved progress end to end. GameController's static setters and purchases write
 * PlayerPrefs keys, and Data reads them back, so most tests assert both the raw key and the Data
 * view. The later tests drive whole scenes through the Host frame loop and the helpers inherited
 * from Fresh. They cover the bonus schedule, free and video coins, when ads show, the analytics
 * events, progress kept across a restart, and the FPS readout.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Cloud.Analytics;
using UnityEngine.UI;
using Xunit;

public class GameDataTests : Fresh
{
	[Fact]
	public void SpeedUpgradeTakesItsCoinsAndSavesTheLevel()
	{
		// Speed level 1 costs 300, so 1000 coins become 700, and the same 700 is seen under the
		// coin key and through Data.
		Assert.Equal(0, Data.GetSpeedLevel());
		GameController.TotalCoinSet(1000);
		GameController.SpeedLevelUp(Data.GetNextSpeedLevelData());
		Assert.Equal(700, PlayerPrefs.GetInt("coin"));
		Assert.Equal(1, PlayerPrefs.GetInt("speed_level"));
		Assert.Equal(700, Data.GetTotalCoin());
	}

	[Fact]
	public void LevelsNeedTheirFormulaScoresAndStayWithinOneToFortySix()
	{
		// The required scores are pinned per level here, not computed; 1 and 46 are the two ends
		// of the allowed range.
		int[] levels = { 1, 5, 6, 11, 46 };
		int[] requiredScores = { 481, 489, 737, 920, 4509 };
		Assert.Equal(requiredScores, levels.Select(level => Data.GetLevelData(level).requiredScore));
		// LevelSet clamps into 1..46, so 0 becomes 1 and 99 becomes 46, and it also zeroes the
		// level score set just before. At 46, NextLevel stays put and there is no next level.
		GameController.LevelScoreSet(100);
		GameController.LevelSet(0);
		Assert.Equal(1, Data.GetLevel());
		Assert.Equal(0, PlayerPrefs.GetInt("level_score"));
		GameController.LevelSet(99);
		Assert.Equal(46, PlayerPrefs.GetInt("level"));
		Data.NextLevel();
		Assert.Equal(46, Data.GetLevel());
		Assert.Null(Data.GetNextLevelData());
	}

	[Fact]
	public void UpgradesCostTheirLevelUpToMaxAndAShieldThirtyCoins()
	{
		Assert.Equal(0, Data.GetScoreLevel());
		for (int level = 1; level <= 10; level++)
		{
			// Each pass grants exactly the price of speed level `level` (300 per level) plus score
			// level `level` (250 per level), for example 900 + 750 = 1650 at level 3. Both buys
			// therefore succeed and leave 0 coins, and after level 10 there is no next upgrade.
			GameController.TotalCoinSet(level * 300 + level * 250);
			GameController.SpeedLevelUp(Data.GetNextSpeedLevelData());
			GameController.ScoreLevelUp(Data.GetNextScoreLevelData());
			Assert.Equal(0, Data.GetTotalCoin());
			Assert.Equal(level, PlayerPrefs.GetInt("speed_level"));
			Assert.Equal(level, PlayerPrefs.GetInt("score_level"));
		}
		Assert.Null(Data.GetNextSpeedLevelData());
		Assert.Null(Data.GetNextScoreLevelData());
		// A shield costs 30, so 40 coins leave 10.
		GameController.TotalCoinSet(40);
		GameController.ShieldItemPurchase(Data.GetShieldItemData());
		Assert.Equal(10, PlayerPrefs.GetInt("coin"));
		Assert.Equal(1, Data.GetShieldItem());
		Assert.Equal(1, PlayerPrefs.GetInt("shield_item"));
	}

	[Fact]
	public void BestScoreOnlyRisesAndItAndTheCoinsStopAt999999()
	{
		Assert.Equal(0, Data.GetBestScore());
		// A lower score leaves the best at 50 but still becomes the current score; values above
		// 999999 are clamped, both for the best score and for the coins.
		GameController.BestScore(50);
		GameController.BestScore(20);
		Assert.Equal(50, Data.GetBestScore());
		Assert.Equal(50, PlayerPrefs.GetInt("best_score"));
		Assert.Equal(20, Data.GetCurScore());
		GameController.BestScore(1000000);
		Assert.Equal(999999, PlayerPrefs.GetInt("best_score"));
		GameController.TotalCoinSet(1000000);
		Assert.Equal(999999, Data.GetTotalCoin());
		Assert.Equal(999999, PlayerPrefs.GetInt("coin"));
	}

	[Fact]
	public void EachExpiredBonusBringsTheKindAndWaitOfItsClaimedCountAndIsClaimedWhenPaid()
	{
		// Before any bonus has expired there is none, it counts as claimed, and the first bonus
		// ends about 12 seconds ahead.
		Assert.False(Data.CheckNewBonus());
		Assert.Equal(GameData.BONUS_NONE, Data.GetBonusData().type);
		Assert.True(Data.isBonusClaimed());
		AssertBonusEndsIn(TimeSpan.FromSeconds(12));
		Assert.False(Data.CheckNewBonus());
		// Buying score level 1 spends exactly the 250 coins, so the loop starts from 0 coins.
		GameController.TotalCoinSet(250);
		GameController.ScoreLevelUp(Data.GetNextScoreLevelData());
		int[] kinds = { GameData.BONUS_FREE, GameData.BONUS_SCORE, GameData.BONUS_LEVEL };
		// The wait grows with the claimed count from 5 to 480 minutes and stays at 480 from the
		// sixth claim on. The kind is checked only for the first three claims: free, score, level.
		int[] minutes = { 5, 20, 60, 120, 240, 480, 480 };
		for (int claimed = 0; claimed < minutes.Length; claimed++)
		{
			ExpireBonus();
			Assert.True(Data.CheckNewBonus());
			BonusData bonus = Data.GetBonusData();
			if (claimed < kinds.Length) Assert.Equal(kinds[claimed], bonus.type);
			Assert.False(Data.isBonusClaimed());
			AssertBonusEndsIn(TimeSpan.FromMinutes(minutes[claimed]));
			if (claimed == 1)
			{
				// The score bonus at claimed count 1 asks 66. Missing it returns 20 and the next
				// one adds 20 + 6, so it asks 66 - 20 + 26 = 72.
				Assert.Equal(40 + 20 + 6, bonus.requiredScore);
				// a missed score bonus gives its 20 back before the next one asks 20 + the score factor more
				ExpireBonus();
				Assert.True(Data.CheckNewBonus());
				bonus = Data.GetBonusData();
				Assert.Equal(66 - 20 + 26, bonus.requiredScore);
			}
			// Paying the bonus coins marks the bonus claimed and advances bonus_claimed_number,
			// which picks the kind and wait of the next bonus.
			int coins = Data.GetTotalCoin();
			GameController.BonusCoin(bonus.coin);
			Assert.Equal(coins + bonus.coin, PlayerPrefs.GetInt("coin"));
			Assert.True(Data.isBonusClaimed());
			Assert.Equal(claimed + 1, PlayerPrefs.GetInt("bonus_claimed_number"));
		}
	}

	[Fact]
	public void AMissedScoreBonusGivesItsTwentyBackAfterARestart()
	{
		// One bonus already claimed makes the next one a score bonus asking 60. It must still ask
		// 60 after it expires and the scene reloads, which checks that the 20 given back survives
		// a restart.
		PlayerPrefs.SetInt("bonus_claimed_number", 1);
		ExpireBonus();
		Start();
		Assert.Equal(GameData.BONUS_SCORE, Data.GetBonusData().type);
		Assert.Equal(60, Data.GetBonusData().requiredScore);
		ExpireBonus();
		Restart();
		Assert.Equal(60, Data.GetBonusData().requiredScore);
	}

	[Fact]
	public void TheFreeCoinIsCountedAndTheVideoCoinWaitsADay()
	{
		// The free coin is counted up on each claim. The video coin, once claimed, closes for a
		// day; the range allows a minute of drift, and a saved time in the past opens it again.
		Assert.Equal(0, Data.CheckFreeCoin());
		Data.ClaimFreeCoin();
		Assert.Equal(1, Data.CheckFreeCoin());
		Data.ClaimFreeCoin();
		Assert.Equal(2, Data.CheckFreeCoin());
		Assert.True(Data.CheckFreeVideoCoin());
		Data.ClaimFreeVideoCoin();
		Assert.False(Data.CheckFreeVideoCoin());
		Assert.InRange(Data.GetFreeVideoCoinTime(), DateTime.Now.AddDays(1).AddMinutes(-1), DateTime.Now.AddDays(1));
		PlayerPrefs.SetString("free_video_coin_time", DateTime.Now.AddSeconds(-1).ToString());
		Assert.True(Data.CheckFreeVideoCoin());
	}

	[Fact]
	public void TheBannerShowsOnShopsResultAndContinueOffersAndEveryThirdResultShowsAnInterstitial()
	{
		PlayerPrefs.SetInt("coin", 100);
		// a run starts at score 30: enough for a continue offer
		PlayerPrefs.SetInt("score_level", 5);
		Start();
		// The banner shows in both shops and on the continue offer and the result screen, and
		// hides when a shop closes or the run continues.
		GoogleMobileAdBanner banner = GoogleMobileAd.Banners.Single();
		Assert.False(banner.IsVisible);
		Assert.True(Click("shopButton"));
		Assert.True(banner.IsVisible);
		Host.Wait(0.5f);
		Assert.True(Click("ShopPanel.closeButton"));
		Assert.False(banner.IsVisible);
		Host.Wait(0.5f);
		Assert.True(Click("shop2Button"));
		Assert.True(banner.IsVisible);
		Host.Wait(0.5f);
		Assert.True(Click("Shop2Panel.closeButton"));
		Host.Wait(0.5f);
		Touch();
		Fall();
		Assert.True(banner.IsVisible);
		Assert.True(Click("continueButton"));
		Assert.False(banner.IsVisible);
		EasyTouch.Lift(0);
		Touch();
		Fall();
		Assert.True(Click("noButton"));
		Assert.True(banner.IsVisible);
		string interstitials = "", refreshes = "";
		// The strings collect the cumulative counts after each result. An interstitial shows after
		// the 3rd and 6th results (001112), and the banner refreshes reach 1 by the 2nd result and
		// 2 by the 6th (011112).
		for (int result = 1; result <= 6; result++)
		{
			if (result > 1) GameController.GameResult();
			Host.Wait(1.1f);
			interstitials += GoogleMobileAd.InterstitialsShown;
			refreshes += banner.RefreshCount;
		}
		Assert.Equal("001112", interstitials);
		Assert.Equal("011112", refreshes);
	}

	[Fact]
	public void BuyingRemoveAdsEndsTheBannerAndInterstitials()
	{
		// Billing is set to accept, so one frame after the click the remove-ads product is owned,
		// and later results show neither banner nor interstitial.
		UM_InAppPurchaseManager.AcceptPurchasesForTests();
		Start();
		Assert.True(Click("shop2Button"));
		Host.Wait(0.5f);
		Assert.True(Click("removeadsButton"));
		Host.Step(1f / 60);
		Assert.True(Data.GetIAP(GameData.IAP_REMOVEADS_ID));
		Assert.True(Click("Shop2Panel.closeButton"));
		for (int result = 1; result <= 3; result++)
		{
			GameController.GameResult();
			Host.Wait(1.1f);
		}
		Assert.False(GoogleMobileAd.Banners.Single().IsVisible);
		Assert.Equal(0, GoogleMobileAd.InterstitialsShown);
		// A scene reload destroys the ads object; the game's static events keep no handler of it.
		Host.Reset();
		// Reads every static non-public GameController field that holds a delegate and walks its
		// invocation list, looking for a handler still bound to a GoogleAds instance.
		Assert.DoesNotContain(typeof(GameController).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)
			.Select(f => f.GetValue(null) as Delegate).Where(d => d != null).SelectMany(d => d.GetInvocationList()), h => h.Target is GoogleAds);
		Restart();
		// After the reload the purchase is remembered, so no banner is created at all.
		Assert.Empty(GoogleMobileAd.Banners);
	}

	/// <summary>Opens a shop from home, clicks its buttons, lets billing answer, and closes it.</summary>
	static void Shop(string openButton, string panel, params string[] buttons)
	{
		Assert.True(Click(openButton));
		Host.Wait(0.5f);
		foreach (string button in buttons) Assert.True(Click(button));
		Host.Step(1f / 60);
		Assert.True(Click(panel + ".closeButton"));
		Host.Wait(0.5f);
	}

	[Fact]
	public void TrackedEventsReachAnalyticsWithTheirValues()
	{
		// The preset coins, score level and level score shape the logged values: gameStart reports
		// coin=3000 and scoreLevel=level_5, and the run ends in a gameLevelup to level_2.
		PlayerPrefs.SetInt("coin", 3000);
		PlayerPrefs.SetInt("score_level", 5);
		PlayerPrefs.SetInt("level_score", 483);
		ExpireBonus();
		UM_InAppPurchaseManager.AcceptPurchasesForTests();
		Start();
		Host.Wait(0.1f);
		Assert.True(Click("BonusPanel.claimButton"));
		Assert.True(Click("BonusPanel.closeButton"));
		Host.Wait(0.5f);
		Shop("shopButton", "ShopPanel", "speedNextLevelButton", "shieldItemPurchaseButton", "scoreNextLevelButton");
		Shop("shop2Button", "Shop2Panel", "freeButton", "iap1Button");
		Touch();
		Fall();
		Assert.True(Click("continueButton"));
		EasyTouch.Lift(0);
		Touch();
		Fall();
		Assert.True(Click("noButton"));
		Host.Wait(1.5f);
		Assert.True(Click("fbButton"));
		// Events are expected in the order the actions happened. The gameLevelup line reads the
		// final best score and coins, and the SDK start lines are filtered out before the
		// comparison.
		string[] expected = {
			"gameStart playTime=1 bestScore=0 coin=3000 level=level_1 speedLevel=level_0 shieldItem=0 scoreLevel=level_5",
			"gameBonus type=free",
			"speedUpgradeLevel level=level_1",
			"shieldPurchase item=1",
			"scoreUpgradeLevel level=level_6",
			"freeCoin type=free",
			"Transaction productId=iap_coin1_linerunner amount=0.99 currency=USD",
			"gameContinue type=coin",
			$"gameLevelup bestScore={Data.GetBestScore()} coin={Data.GetTotalCoin()} level=level_2 speedLevel=level_1 shieldItem=1 scoreLevel=level_6",
			"social type=facebook",
		};
		Assert.Equal(expected, UnityAnalytics.Events.Where(line => !line.StartsWith("StartSDK")));
	}

	[Fact]
	public void ProgressSurvivesARestart()
	{
		ExpireBonus();
		Start();
		Assert.True(Click("BonusPanel.claimButton"));
		Assert.True(Click("BonusPanel.closeButton"));
		Host.Wait(0.5f);
		// TotalCoinSet replaces the total, so the free bonus claimed above leaves no trace in the
		// final sum.
		GameController.TotalCoinSet(2000);
		GameController.BestScore(123);
		GameController.LevelSet(3);
		GameController.LevelScoreSet(77);
		Assert.True(Click("soundToggle"));
		Assert.True(Click("musicToggle"));
		Shop("shopButton", "ShopPanel", "speedNextLevelButton", "scoreNextLevelButton", "shieldItemPurchaseButton");
		Shop("shop2Button", "Shop2Panel", "freeButton", "videoButton");
		Restart();
		Assert.Equal("BEST: 123", UI<Text>("bestscoreText").text);
		Assert.False(UI<Toggle>("soundToggle").isOn);
		Assert.False(UI<Toggle>("musicToggle").isOn);
		Assert.False(Data.GetSoundOn() || Data.GetMusicOn());
		// 2000 minus the speed upgrade (300), the score upgrade (250) and the shield (30), plus
		// the free coin (69) and the video coin (29), comes to 1518.
		Assert.Equal(2000 - 300 - 250 - 30 + 69 + 29, Data.GetTotalCoin());
		Assert.Equal((3, 77), (Data.GetLevel(), Data.GetLevelScore()));
		Assert.Equal((1, 1, 1), (Data.GetSpeedLevel(), Data.GetScoreLevel(), Data.GetShieldItem()));
		Assert.True(Data.isBonusClaimed());
		Assert.Equal(GameData.BONUS_FREE, Data.GetBonusData().type);
		Assert.Equal(1, Data.CheckFreeCoin());
		Assert.False(Data.CheckFreeVideoCoin());
	}

	[Fact]
	public void TheFpsCounterShowsTheFrameRateEveryHalfSecondColouredBySpeed()
	{
		Start();
		// Frames of 0.05 seconds read 20 FPS in yellow, 0.2 seconds read 5 FPS in red, and the
		// default 1/60 second reads 60 FPS in white. Each wait lasts a full second, so the
		// half-second readout has taken up the new rate.
		Text fps = Find<FPSCounter>().FPSText;
		Host.Wait(1, 0.05f);
		Assert.Equal(("20.00 FPS", Color.yellow), (fps.text, fps.color));
		Host.Wait(1, 0.2f);
		Assert.Equal(("5.00 FPS", Color.red), (fps.text, fps.color));
		Host.Wait(1);
		Assert.Equal(("60.00 FPS", Color.white), (fps.text, fps.color));
	}

	static void AssertBonusEndsIn(TimeSpan wait)
	{
		// The end time is parsed back from its saved text. The window reaches a minute below now
		// plus wait, because the end was set before this check and its text keeps no fractions of
		// a second.
		DateTime end = DateTime.Parse(PlayerPrefs.GetString("bonus_end_time"));
		Assert.InRange(end, DateTime.Now + wait - TimeSpan.FromMinutes(1), DateTime.Now + wait);
	}
}
