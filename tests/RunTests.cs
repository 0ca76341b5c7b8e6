/*
 * Tests for a climbing run driven frame by frame. Each test seeds PlayerPrefs and sometimes
 * Random, calls Start, Touch, Restart, Back or Click, then advances time with Host.Step or
 * Host.Wait and checks scene objects, saved data, analytics events and ads. Steering always goes
 * through HoldAt, which turns a target world x into moves of finger 0. SteerOff and
 * SteerIntoNextObstacle build on HoldAt to end a run or to hit an obstacle. Pieces and
 * PreparedPieces read LevelGenerator's lists by field name and strip "(Clone)", so pooled copies
 * compare by their prefab name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Cloud.Analytics;
using UnityEngine.UI;
using Xunit;
using Random = UnityEngine.Random;

public class RunTests : Fresh
{
	static Vector3 At { get { return Ball.transform.position; } }

	/// <summary>
	/// Tests treat playerCore being deactivated as the run having ended.
	/// </summary>
	static bool Playing { get { return Find<Player>().playerCore.activeSelf; } }

	/// <summary>
	/// Reads the number shown on screen, so int.Parse throws if the label holds anything but
	/// digits.
	/// </summary>
	static int Score { get { return int.Parse(Find<GamePanel>().scoreText.text); } }

	/// <summary>
	/// First throws if no object has this name; activeInHierarchy is false when a parent is
	/// inactive.
	/// </summary>
	static bool Shown(string name) { return Host.Objects.First(g => g.name == name).activeInHierarchy; }

	/// <summary>
	/// Moves the held finger a frame at a time so the ball goes to world x and stays there, until done or the
	/// frames run out. The finger moves at most 0.3 a frame: a ball no longer under the finger is dropped.
	/// </summary>
	static void HoldAt(float x, Func<bool> done = null, int frames = 3000)
	{
		// done is checked before each frame, so if it is already true on entry no frame runs.
		for (int i = 0; i < frames && (done == null || !done()); i++)
		{
			Camera camera = Camera.main;
			// Each step is clamped, e.g. ball at 0 with target 3 gives to = 0.3, while ball at 1.0
			// with target 1.1 gives to = 1.1.
			float to = At.x + Math.Clamp(x - At.x, -0.3f, 0.3f);
			// Screen x is 360 plus the world offset from the camera times 640/orthographicSize,
			// e.g. offset 0.3 at size 6 gives 392; y stays at 480.
			EasyTouch.Move(0, 360 + (to - camera.transform.position.x) * 640 / camera.orthographicSize, 480);
			Host.Step(1f / 60);
		}
	}

	/// <summary>Ends the run off the line from wherever the ball is; Fall() drops the ball when the camera has drifted.</summary>
	static void SteerOff() { HoldAt(3, () => !Playing); }

	static void SteerIntoNextObstacle()
	{
		// Picks the lowest active obstacle more than 1 unit above the ball; First throws if there
		// is none.
		Vector3 obstacle = Host.Objects.Where(g => g.tag == "LevelObstacle" && g.activeInHierarchy && g.transform.position.y > At.y + 1)
			.Select(g => g.transform.position).OrderBy(p => p.y).First();
		// Centres the ball until it is 1.2 below the obstacle, then moves it to the obstacle's
		// side until it passes the obstacle or the run ends, then recentres for 10 frames.
		HoldAt(0, () => At.y > obstacle.y - 1.2f);
		HoldAt(obstacle.x > 0 ? 1 : -1, () => At.y > obstacle.y + 0.5f || !Playing);
		HoldAt(0, frames: 10);
	}

	static List<string> Pieces(string list)
	{
		// Reads a private list by name and maps each entry to its prefab name.
		return Field<List<GameObject>>(Find<LevelGenerator>(), list).Select(g => g.name.Replace("(Clone)", "")).ToList();
	}

	/// <summary>
	/// Sorted by name, so the result does not depend on spawn order.
	/// </summary>
	static List<string> PreparedPieces { get { return Pieces("currLevelItems").Concat(Pieces("liveLevelItems")).OrderBy(n => n).ToList(); } }

	[Fact]
	public void StartShowsTheBestScoreBuildsTheSavedLevelAndTracksTheStart()
	{
		PlayerPrefs.SetInt("best_score", 77);
		PlayerPrefs.SetInt("level", 2);
		Start();
		Assert.Equal("BEST: 77", Find<HomePanel>().bestscoreText.text);
		Assert.Equal(new[] { "Level1", "Level2", "Level3", "Level4", "LevelExtra" }, PreparedPieces);
		Assert.Equal(new Vector3(0, -1.5f, 0), At);
		Assert.True(Find<Player>().playerHand.activeSelf);
		GameObject cache = Find<TextCache>().gameObject;
		Assert.False(cache.activeSelf);
		Assert.StartsWith("1234567890", cache.GetComponent<Text>().text);
		Assert.DoesNotContain(UnityAnalytics.Events, e => e.StartsWith("gameStart"));
		// The gameStart event is not sent during Start; it appears after 0.1 s.
		Host.Wait(0.1f);
		Assert.Contains(UnityAnalytics.Events, e => e.StartsWith("gameStart playTime=1 bestScore=77 coin=0 level=level_2"));
	}

	[Fact]
	public void TutorialHandShowsForTheFirstThreePlaysOnly()
	{
		Start();
		Touch();
		Assert.False(Find<Player>().playerHand.activeSelf);
		// The first Touch hides the hand, the third play shows it again, and the fourth does not.
		Restart();
		Restart();
		Assert.True(Find<Player>().playerHand.activeSelf);
		Restart();
		Assert.False(Find<Player>().playerHand.activeSelf);
	}

	[Fact]
	public void RunClimbsCollectsCoinsRecyclesPiecesAndEndsOffTheLine()
	{
		// A fixed seed makes the piece order and coin layout the same on every run.
		Random.InitState(1);
		PlayerPrefs.SetInt("shield_item", 1);
		Start();
		Touch();
		Host.Wait(1);
		Assert.True(Shown("GamePanel"));
		Assert.False(Shown("HomePanel"));
		Assert.True(At.y > -1.2f);
		Assert.True(Find<BgMusic>().GetComponent<AudioSource>().isPlaying);
		Steer(420);
		Assert.True(At.x > 0.3f);
		GameObject start = Field<GameObject>(Find<LevelGenerator>(), "startLevelItem");
		// The start piece is deactivated once the ball has passed it.
		HoldAt(0, () => !start.activeSelf);
		Assert.Equal(4, Pieces("liveLevelItems").Count);
		Assert.True(Data.GetCurCoin() > 0);
		// No active coin is left below the ball, so each one passed has been collected or
		// recycled.
		Assert.DoesNotContain(Host.Objects, g => g.tag == "LevelCoin" && g.activeInHierarchy && g.transform.position.y < At.y - 0.5f);
		Assert.Equal(Data.GetCurCoin().ToString(), Find<GamePanel>().coinText.text);
		SteerOff();
		Assert.False(Playing);
		Assert.Contains(Host.Objects, g => g.activeInHierarchy && g.GetComponent<PlayerExplosion>() != null);
		Assert.False(Find<BgMusic>().GetComponent<AudioSource>().isPlaying);
		// No obstacle was hit, so the shield count is unchanged.
		Assert.Equal(1, PlayerPrefs.GetInt("shield_item"));
	}

	[Fact]
	public void CameraZoomsAndCyclesColoursObstaclesMoveAndTheMusicFadesWithTheFinger()
	{
		Random.InitState(3);
		Start();
		Camera camera = Camera.main;
		Color firstColour = camera.backgroundColor;
		AudioSource music = Find<BgMusic>().GetComponent<AudioSource>();
		Transform obstacle = Host.Objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<LevelObject>())
			.First(o => o != null && (o.moving || o.rotating)).transform;
		// Position and rotation are summed so that either kind of motion changes the value.
		Vector3 obstacleAt = obstacle.localPosition + obstacle.eulerAngles;
		Touch();
		HoldAt(0, frames: 60);
		// The precision argument compares to one decimal place.
		Assert.Equal(5.5f, camera.orthographicSize, 1);
		Assert.Equal(0.5f, music.volume, 1);
		Assert.NotEqual(obstacleAt, obstacle.localPosition + obstacle.eulerAngles);
		HoldAt(0, frames: 560);
		Assert.True(Playing);
		Assert.NotEqual(firstColour, camera.backgroundColor);
		// After the finger lifts, the music stops and the zoom goes back to 6 within a second.
		EasyTouch.Lift(0);
		Host.Wait(1);
		Assert.False(music.isPlaying);
		Assert.Equal(6f, camera.orthographicSize, 1);
	}

	[Fact]
	public void ScoreStartsAtTheUpgradeBonusGrowsWithTheClimbAndIsKept()
	{
		PlayerPrefs.SetInt("score_level", 2);
		Start();
		Touch();
		// score_level 2 starts the score at 12; it then grows by whole units climbed from y =
		// -1.5, e.g. at y = 2.7 the score is 12 + 4 = 16.
		Assert.Equal(12, Score);
		HoldAt(0, frames: 180);
		Assert.Equal(12 + (int)(At.y + 1.5f), Score);
		Assert.True(Score > 14);
		int score = Score;
		SteerOff();
		Assert.Equal(score, Data.GetCurScore());
		Assert.Equal(score, PlayerPrefs.GetInt("best_score"));
		Host.Wait(2);
		Assert.True(Click("ResultPanel.retryButton"));
		Host.Wait(1);
		Touch();
		SteerOff();
		Assert.Equal(12, Data.GetCurScore());
		Assert.Equal(score, Data.GetBestScore());
	}

	[Fact]
	public void ContinueForCoinsKeepsScoreCoinsAndShieldsAndASkippedVideoDoesNotContinue()
	{
		Random.InitState(1);
		PlayerPrefs.SetInt("score_level", 5);
		PlayerPrefs.SetInt("coin", 40);
		PlayerPrefs.SetInt("shield_item", 1);
		Start();
		Touch();
		HoldAt(0, () => Data.GetCurCoin() > 0);
		SteerOff();
		int score = Score, coins = Data.GetCurCoin();
		Assert.True(Find<GamePanel>().continuePanel.activeSelf);
		Assert.Equal("CONTINUE: 30", Find<GamePanel>().continueText.text);
		Assert.True(Click("continueButton"));
		// Continuing costs 30 coins from the stored 40, leaving 10.
		Assert.Equal(10, Data.GetTotalCoin());
		Assert.False(Find<GamePanel>().continuePanel.activeSelf);
		Assert.True(Playing);
		Assert.Equal(new Vector3(0, -1.5f, 0), At);
		Assert.Equal(score, Score);
		// The shield count is kept across the continue.
		Assert.Equal(1, Field<int>(Find<Player>(), "shield"));
		Touch();
		HoldAt(0, frames: 90);
		Assert.True(Score > score);
		Assert.Equal(coins.ToString(), Find<GamePanel>().coinText.text);
		SteerOff();
		score = Score;
		// The second offer is a video; a skipped video leaves the run over.
		Assert.Equal("CONTINUE: WATCH VIDEO", Find<GamePanel>().continueText.text);
		Advertisement.NextResult = ShowResult.Skipped;
		Assert.True(Click("continueButton"));
		Assert.Contains("rewardedVideo", Advertisement.Shown);
		Assert.False(Playing);
		Assert.True(Click("GamePanel.noButton"));
		Host.Wait(2);
		Assert.Equal("SCORE: " + score, Find<ResultPanel>().scoreText.text);
		Assert.Equal(" + " + coins, Find<ResultPanel>().coinText.text);
		// Coins from the run are only added to the total when the result is shown.
		Assert.Equal(10 + coins, Data.GetTotalCoin());
	}

	[Fact]
	public void BelowTheContinueScoreTheResultComesWithoutAnOfferAndTheBackKeyDeclinesAnOffer()
	{
		PlayerPrefs.SetInt("coin", 40);
		Start();
		Touch();
		SteerOff();
		Assert.False(Find<GamePanel>().continuePanel.activeSelf);
		// The result panel appears between 0.9 s and 1.1 s after the run ends.
		Host.Wait(0.9f);
		Assert.False(Shown("ResultPanel"));
		Host.Wait(0.2f);
		Assert.True(Shown("ResultPanel"));
		Host.Wait(1);
		Assert.True(Click("ResultPanel.retryButton"));
		Host.Wait(1);
		Touch();
		HoldAt(0, () => Score >= 30);
		SteerOff();
		Assert.True(Find<GamePanel>().continuePanel.activeSelf);
		// Back declines the offer, so no coins are spent.
		Back();
		Assert.False(Find<GamePanel>().continuePanel.activeSelf);
		Assert.True(Shown("ResultPanel"));
		Assert.Equal(40, Data.GetTotalCoin());
	}

	[Fact]
	public void ShieldAbsorbsOneObstacleAndWithoutOneTheObstacleEndsTheRun()
	{
		PlayerPrefs.SetInt("shield_item", 1);
		Start();
		Touch();
		SteerIntoNextObstacle();
		Assert.True(Playing);
		Assert.Contains(Ball.GetComponent<AudioSource>().played, c => c.name == "shield");
		SteerOff();
		Assert.Equal(0, PlayerPrefs.GetInt("shield_item"));
		Restart();
		Touch();
		SteerIntoNextObstacle();
		Assert.False(Playing);
	}

	[Fact]
	public void FourFramesOffTheLineEndTheRunAndThreeDoNot()
	{
		Start();
		Touch();
		// At x = 1.6 the ball stays on the line. Because the finger moves at most 0.3 a frame, 1.9
		// is reached in one frame; three frames there survive, four end the run.
		HoldAt(1.6f, frames: 30);
		HoldAt(1.9f, frames: 3);
		HoldAt(1.6f, frames: 10);
		Assert.True(Playing);
		HoldAt(1.9f, frames: 4);
		HoldAt(1.6f, frames: 10);
		Assert.False(Playing);
	}

	[Fact]
	public void TouchesStartARunOnlyWhenReadyAndOnlyTheFirstFingerSteers()
	{
		// Touches while the home screen is not ready, or while the shop or exit panel is open, do
		// not start a run.
		Scene.Build();
		Host.Wait(0.2f);
		Touch();
		Host.Wait(1);
		Assert.False(Shown("GamePanel"));
		Assert.True(Click("HomePanel.shopButton"));
		Host.Wait(1);
		Touch();
		Assert.False(Shown("GamePanel"));
		Assert.True(Click("ShopPanel.closeButton"));
		Host.Wait(1);
		Back();
		Host.Wait(1);
		Touch();
		Assert.False(Shown("GamePanel"));
		Assert.True(Click("ExitPanel.noButton"));
		Host.Wait(1);
		Touch();
		Assert.True(Shown("GamePanel"));
		// A second finger's press and move leave the ball at x = 0 to two decimal places.
		EasyTouch.Press(1, 360, 1000);
		Host.Step(1f / 60);
		EasyTouch.Move(1, 320, 480);
		Host.Wait(0.1f);
		Assert.Equal(0, At.x, 2);
		Steer(420);
		Assert.True(At.x > 0.3f);
	}

	[Fact]
	public void PiecesArePreparedAroundTheLevelClampedToTheArray()
	{
		Start();
		// Without a saved level only Level1 to Level3 are prepared; a level far past the array
		// gives Level4 and Level5.
		Assert.Equal(new[] { "Level1", "Level2", "Level3", "LevelExtra" }, PreparedPieces);
		Assert.Equal(3, Pieces("liveLevelItems").Count);
		PlayerPrefs.SetInt("level", 40);
		Restart();
		Assert.Equal(new[] { "Level4", "Level5", "LevelExtra" }, PreparedPieces);
	}

	[Fact]
	public void PassedPieceGoesBackToThePoolAndIsPlacedAgainAbove()
	{
		Start();
		Touch();
		List<GameObject> live = Field<List<GameObject>>(Find<LevelGenerator>(), "liveLevelItems");
		// The lowest live piece is the first one the ball passes.
		GameObject first = live.OrderBy(g => g.transform.position.y).First();
		HoldAt(0, () => !first.activeSelf);
		Assert.DoesNotContain(first, live);
		Assert.Contains(first, Field<List<GameObject>>(Find<LevelGenerator>(), "currLevelItems"));
		float top = live.Max(g => g.transform.position.y);
		// The pooled piece comes back and is placed above the highest piece that was live.
		HoldAt(0, () => first.activeSelf);
		Assert.Contains(first, live);
		Assert.True(first.transform.position.y > top);
	}
}
