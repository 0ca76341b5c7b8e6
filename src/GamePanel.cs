/*
 * Keeps the in-game score while the ball climbs, and handles the continue offer. While playing,
 * each frame adds to the score the whole units the "Player"-tagged ball has risen past its best
 * height since the last start or continue. Collected coins are counted and reported through
 * GameController. On game over the best score is saved. Above the continue score, a continue is
 * offered, paid in coins when the player has enough, otherwise by a video ad if one is ready.
 * Otherwise the result follows after one second. GameController events switch between these
 * states.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamePanel : MonoBehaviour
{
	public Text scoreText;
	public Text coinText;
	
	public GameObject continuePanel;
	public Text continueText;
	public Button continueButton;
	public Button noButton;
	
	public GameObject unityAdsGO;
	private UnityAds unityAds;
	
	GameObject ball;
	float startY;
	int height;
	int score;
	int coins;
	bool isPlaying = false;
	bool isMeasured = false;
	bool isVideo = false;
	
	void Awake()
	{
		unityAds = unityAdsGO.GetComponent<UnityAds>();
		ball = GameObject.FindGameObjectWithTag("Player");
		
		continueButton.onClick.AddListener(() => {
			Continue();
		});
		
		noButton.onClick.AddListener(() => {
			Result();
		});
		
		GameController.OnGameHome += OnGameHome;
		GameController.OnGameStart += OnGameStart;
		GameController.OnGameContinue += OnGameContinue;
		GameController.OnGameOver += OnGameOver;
		GameController.OnGameResult += OnGameResult;
		GameController.OnLevelCoinCollect += OnLevelCoinCollect;
		
		continuePanel.SetActive(false);
	}
	
	void OnDestroy()
	{
		continueButton.onClick.RemoveAllListeners();
		noButton.onClick.RemoveAllListeners();
		
		GameController.OnGameHome -= OnGameHome;
		GameController.OnGameStart -= OnGameStart;
		GameController.OnGameContinue -= OnGameContinue;
		GameController.OnGameOver -= OnGameOver;
		GameController.OnGameResult -= OnGameResult;
		GameController.OnLevelCoinCollect -= OnLevelCoinCollect;
	}
	
	void Update()
	{
		if(isPlaying)
		{
			// The start is measured here, after every start/continue listener has placed the ball.
			if(!isMeasured)
			{
				startY = ball.transform.position.y;
				isMeasured = true;
			}
			
			// Worked example: startY 2.0 and ball at 5.7 give climb 3. With height 1, the score
			// gains 2 and height becomes 3. Falling back never lowers the score, and a drop below
			// the start gives 0 or less, which adds nothing.
			int climb = (int)(ball.transform.position.y - startY);
			if(climb > height)
			{
				score += climb - height;
				height = climb;
				UpdateText();
			}
		}
		
		// Escape while the continue offer is showing declines it, the same as the No button.
		if(Input.GetKeyDown(KeyCode.Escape) && continuePanel.activeSelf)
		{
			Result();
		}
	}
	
	void UpdateText()
	{
		scoreText.text = score.ToString();
		coinText.text = coins.ToString();
	}
	
	void OnGameHome()
	{
		if(gameObject.activeSelf)
			gameObject.SetActive(false);
	}
	
	void OnGameStart()
	{
		if(!gameObject.activeSelf)
			gameObject.SetActive(true);
		
		// The run starts from the current score level's factor, cast down to a whole number (2.9
		// becomes 2), not from zero. The coin count restarts at 0.
		score = (int)GameData.Instance.GetCurrentScoreLevelData().factor;
		coins = 0;
		GameController.CurCoinSet(coins);
		
		OnGameContinue();
	}
	
	void OnGameContinue()
	{
		isPlaying = true;
		// Clearing isMeasured and height makes the next Update measure from wherever the ball now
		// is, so a continue counts new climbing only. The score is kept.
		isMeasured = false;
		height = 0;
		
		UpdateText();
	}
	
	void OnGameOver()
	{
		isPlaying = false;
		
		GameController.BestScore(score);
		
		// Coins take priority: 120 coins against a cost of 100 gives a coin continue, while 80
		// coins gives a video continue, and only if an ad is ready. Either way the score must
		// reach the continue score.
		bool isCoin = GameData.Instance.GetTotalCoin() >= GameData.Instance.GetContinueCoin();
		if(score >= GameData.Instance.GetContinueScore() && (isCoin || unityAds.IsUnityAdReady()))
		{
			isVideo = !isCoin;
			continueText.text = Localization.Instance.GetText("continue") + ": " + (isVideo ? Localization.Instance.GetText("watch_video") : GameData.Instance.GetContinueCoin().ToString());
			continuePanel.SetActive(true);
			
			if(isVideo)
				GameController.GameContinueVideo();
			else
				GameController.GameContinueCoin();
		}
		else
		{
			// Result is invoked by name, one second later, while the panel stays visible.
			Invoke("Result", 1f);
		}
	}
	
	void OnGameResult()
	{
		if(gameObject.activeSelf)
			gameObject.SetActive(false);
	}
	
	void OnLevelCoinCollect(GameObject go)
	{
		coins++;
		GameController.CurCoinSet(coins);
		
		UpdateText();
	}
	
	void Continue()
	{
		if(isVideo)
		{
			unityAds.ShowUnityAd(VideoAdCallback);
		}
		else
		{
			// The continue cost is deducted from the saved total before the game resumes. Nothing
			// in this method checks that the total still covers it.
			GameController.TotalCoinSet(GameData.Instance.GetTotalCoin() - GameData.Instance.GetContinueCoin());
			GameContinue("coin");
		}
	}
	
	void VideoAdCallback(string result)
	{
		// Any other result string leaves the offer on screen, so the player can still decline.
		if(result == "Finished")
			GameContinue("video");
	}
	
	void GameContinue(string type)
	{
		continuePanel.SetActive(false);
		// The continue is recorded with type "coin" or "video" before GameController.GameContinue
		// is raised.
		GameData.Instance.TrackContinue(type);
		GameController.GameContinue();
	}
	
	void Result()
	{
		continuePanel.SetActive(false);
		GameController.GameResult();
	}
}
