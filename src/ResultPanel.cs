/*
 * Shows the end-of-round result panel. When GameController raises its result event, the panel
 * activates, counts up score, best score and coins, fills a next-level bar, and may level the
 * player up and pay a bonus; then it slides in from below. Awake hooks the buttons, the static
 * GameController events and the Facebook plugin events, and OnDestroy unhooks them. The
 * isTransition flag is shared by the slide animations, the Escape key and the home and continue
 * handlers, so nothing closes or hides the panel mid-slide. Several steps run through Invoke with
 * fixed delays that are timed against each other.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultPanel : MonoBehaviour {
	public RectTransform mainPanel;
	public Text bestscoreText;
	public Text scoreText;
	public Text coinText;
	public Text nextlevelText;
	public Button retryButton;
	public Button shareButton;
	public Button fbButton;
	public Button twitterButton;
	public Button moreButton;
	public Button closeButton;
	public Text retryText;
	public Text moreText;
	public Slider nextLevelBar;
	public Image nextLevelFill;

	private AudioSource sound;

	/// <summary>
	/// True while the panel is being prepared or is sliding. While it is set, Escape, OnGameHome
	/// and OnGameContinue do nothing.
	/// </summary>
	private bool isTransition;
	
	/// <summary>
	/// Localized labels cached by InitData so the tween callbacks can build text without a lookup
	/// on every step.
	/// </summary>
	private string scoreStr;
	private string bestscoreStr;
	
	// Use this for initialization
	void Awake () {
		// The handlers are attached before Init is called, so OnInit and OnFocusChanged are
		// already registered when the plugin raises them.
		SA_Singleton<SPFacebook>.Instance.OnInitCompleteAction += OnInit;
        SA_Singleton<SPFacebook>.Instance.OnFocusChangedAction += OnFocusChanged;

        SA_Singleton<SPFacebook>.Instance.Init();

		sound = GetComponent<AudioSource>();

		retryButton.onClick.AddListener(() => {
			Retry();
		});
		shareButton.onClick.AddListener(() => {
			Share();
		});
		fbButton.onClick.AddListener(() => {
			Fb();
		});
		twitterButton.onClick.AddListener(() => {
			Twitter();
		});
		moreButton.onClick.AddListener(() => {
			More();
		});
		closeButton.onClick.AddListener(() => {
			Close();
		});
		
		// These are static events that outlive this component, which is why OnDestroy removes the
		// same three handlers.
		GameController.OnGameHome += OnGameHome;
		GameController.OnGameContinue += OnGameContinue;
		GameController.OnGameResult += OnGameResult;
	}

	void OnDestroy() {
		retryButton.onClick.RemoveAllListeners();
		shareButton.onClick.RemoveAllListeners();
		fbButton.onClick.RemoveAllListeners();
		twitterButton.onClick.RemoveAllListeners();
		moreButton.onClick.RemoveAllListeners();
		closeButton.onClick.RemoveAllListeners();

		SA_Singleton<SPFacebook>.Instance.OnInitCompleteAction -= OnInit;
		SA_Singleton<SPFacebook>.Instance.OnFocusChangedAction -= OnFocusChanged;

		GameController.OnGameHome -= OnGameHome;
		GameController.OnGameContinue -= OnGameContinue;
		GameController.OnGameResult -= OnGameResult;
	}
	
	// Update is called once per frame
	void Update () {
		if( Input.GetKeyDown(KeyCode.Escape) && !isTransition ) {
			Close();
		}
	}
	
	private void InitData() {
		bestscoreStr = Localization.Instance.GetText("best_score");
		scoreStr = Localization.Instance.GetText("score");
		
		// Adds this round's coins to the stored total at once; the coin tween below only animates
		// the display.
		GameController.TotalCoinSet( GameData.Instance.GetTotalCoin() + GameData.Instance.GetCurCoin() );
		
		// Each counter waits 0.6 s and runs for 0.8 s, so all of them finish 1.4 s after InitData.
		// The score tween then calls CheckBonusScore.
		LeanTween.value( gameObject, UpdateScore, 0.0f, GameData.Instance.GetCurScore(), 0.8f).setDelay(0.6f).setOnComplete( CheckBonusScore );
		LeanTween.value( gameObject, UpdateBestScore, 0.0f, GameData.Instance.GetBestScore(), 0.8f).setDelay(0.6f );
		LeanTween.value( gameObject, UpdateCoin, 0.0f, GameData.Instance.GetCurCoin(), 0.8f).setDelay(0.6f );
		
		LevelData levelData = GameData.Instance.GetNextLevelData();
		if( levelData == null ) {
			Debug.Log("--- Max Level Reached ---");
			nextlevelText.text = "MAX";
			nextLevelBar.minValue = 0.0f;
			nextLevelBar.maxValue = 1.0f;
			nextLevelBar.value = 1.0f;
		}
		else {
			nextlevelText.text = Localization.Instance.GetText("next_level");
			
			PowerupData levelScoreData = GameData.Instance.GetCurrentScoreLevelData();
			// The current score level's factor, truncated to an int, is subtracted from the round
			// score before the rest counts toward the level.
			int baseScore = (int)levelScoreData.factor;
			
			int currentScore = GameData.Instance.GetCurScore() - baseScore;
			int curLevelScore = GameData.Instance.GetLevelScore();
			int newLevelScore = currentScore + curLevelScore;
			
			int requiredScore = levelData.requiredScore;
			// Example: requiredScore 500 gives bonusScore 20 and a bar maximum of 520. With a
			// stored level score of 300 and a round score of 250 over a base of 50, newLevelScore
			// is 500. The bar then animates from 320 to 520, and because 500 >= 500 the player
			// levels up.
			int bonusScore = (int)(requiredScore * 0.04f);
			nextLevelBar.minValue = 0;
			nextLevelBar.maxValue = bonusScore + requiredScore;
			
			LeanTween.value( gameObject, UpdateLevelBar, bonusScore + curLevelScore, bonusScore + newLevelScore, 0.8f).setDelay(0.6f );
			
			Debug.Log(levelData.info + " Required Score: " + levelData.requiredScore );
			
			
			if( newLevelScore >= requiredScore ) {
				GameController.LevelSet(levelData.level);
				// The 1.4 s delay matches the end of the bar tween, so the sound, the four
				// ping-pong fades of the fill and CheckBonusLevel all start once the bar is full.
				Invoke("PlayLevelUpSound", 1.4f);
				
				RectTransform rt = nextLevelFill.GetComponent<RectTransform>();
				LeanTween.alpha(rt, 0.6f, 0.2f).setEase(LeanTweenType.easeOutQuad).setLoopPingPong(4).setDelay(1.4f);
				Debug.Log("!!Level UP!!");
				
				Invoke("CheckBonusLevel", 1.4f);
				
				GameData.Instance.TrackGameLevelup();
			}
			else {
				// Without a level-up, the combined progress is stored, and the next round's bar
				// starts from it.
				GameController.LevelScoreSet(newLevelScore);
			}
		}

		// Sets the labels to zero right away so they read correctly during the 0.6 s before the
		// counters start.
		UpdateText();
	}
	
	/// <summary>
	/// Only score bonuses are handled here, and only when the round score reaches the bonus's
	/// required score. Level bonuses are handled in CheckBonusLevel on level-up.
	/// </summary>
	private void CheckBonusScore() {
		//Check bonus
		if( GameData.Instance.CheckBonus() && !GameData.Instance.isBonusClaimed() ) {
			BonusData bonusData = GameData.Instance.GetBonusData();
			
			if(bonusData.type == GameData.BONUS_SCORE ) {
				//Check Bonus & Score
				if(GameData.Instance.GetCurScore() >= bonusData.requiredScore ) {
					//Give bonus coins
					GameController.BonusCoin(bonusData.coin);
				}
			}
		}
	}
	
	/// <summary>
	/// Called only through Invoke after a level-up. It pays level bonuses regardless of score.
	/// </summary>
	private void CheckBonusLevel() {
		if( GameData.Instance.CheckBonus() && !GameData.Instance.isBonusClaimed() ) {
			BonusData bonusData = GameData.Instance.GetBonusData();
			if(bonusData.type == GameData.BONUS_LEVEL ) {
				//Give bonus coins
				GameController.BonusCoin(bonusData.coin);
			}
		}
	}
	
	private void PlayLevelUpSound() {
		if( sound != null && GameData.Instance.GetSoundOn() ) {
			sound.Play();
		}
	}
	
	private void UpdateText() {
		coinText.text = " + 0";
		bestscoreText.text = Localization.Instance.GetText("best_score") + ": 0";
		scoreText.text = Localization.Instance.GetText("score") + ": 0";
		moreText.text = Localization.Instance.GetText("more");
		retryText.text = Localization.Instance.GetText("retry");
	}
	
	/// <summary>
	/// The tweens pass float progress, which each callback truncates to a whole number for display.
	/// </summary>
	void UpdateScore(float value) {
		scoreText.text = scoreStr + ": " + (int)value;
	}
	
	void UpdateBestScore(float value) {
		bestscoreText.text = bestscoreStr + ": " + (int)value;
	}
	
	void UpdateCoin(float value) {
		coinText.text = " + " + (int)value;
	}
	
	void UpdateLevelBar(float value) {
		nextLevelBar.value = (int)value;
	}
	
	void OnTransInStart() {
		isTransition = true;
		EnableButtons(false);
		// Starts 1200 units below centre and slides to centre over 0.4 s; the buttons stay
		// disabled until OnTransInEnd.
		mainPanel.anchoredPosition = new Vector2(0, -1200.0f);
		LeanTween.move(mainPanel, new Vector2(0, 0), 0.4f).setEase(LeanTweenType.easeOutQuad).setOnComplete( OnTransInEnd );
	}
	
	void OnTransInEnd() {
		isTransition = false;
		EnableButtons(true);
	}
	
	void OnTransOutStart() {
		isTransition = true;
		EnableButtons(false);
		mainPanel.anchoredPosition = new Vector2(0, 0);
		LeanTween.move(mainPanel, new Vector2(0, -1200.0f), 0.4f).setEase(LeanTweenType.easeOutQuad).setOnComplete( OnTransOutEnd );
	}
	
	void OnTransOutEnd() {
		isTransition = false;
		// The panel is deactivated only once the slide-out has finished.
		if( gameObject.activeSelf ) {
			gameObject.SetActive(false);
		}
	}
	
	void OnGameHome() {
		// Skipped while isTransition is set. Retry and Home call OnTransOutStart before
		// GameController.GameHome, so this handler leaves the hiding to OnTransOutEnd instead of
		// hiding the panel before it slides away.
		if( gameObject.activeSelf && !isTransition) {
			gameObject.SetActive(false);
		}
	}
	
	void OnGameContinue() {
		if( gameObject.activeSelf && !isTransition) {
			gameObject.SetActive(false);
		}
	}
	
	void OnGameResult() {
		if(!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}
		// Setting the flag before the slide-in blocks Escape and the home and continue handlers
		// during the wait. The panel is parked off-screen, InitData runs at 0.2 s and the slide-in
		// runs from 0.5 s to 0.9 s, while the counters start at 0.8 s.
		isTransition = true;
		mainPanel.anchoredPosition = new Vector2(0, -1200.0f);
		// Invoke looks these methods up by name, so renaming InitData or OnTransInStart breaks the
		// call without a compile error.
		Invoke("InitData", 0.2f);
		Invoke("OnTransInStart", 0.5f);
	}
	
	private void EnableButtons(bool enabled) {
		retryButton.enabled = enabled;
		shareButton.enabled = enabled;
		fbButton.enabled = enabled;
		moreButton.enabled = enabled;
		closeButton.enabled = enabled;
	}
	
	private void Retry() {
		OnTransOutStart();
		GameController.GameHome();
	}

	void Home() {
		OnTransOutStart();
		GameController.GameHome();
	}

	void Fb() {
		string link = "https://www.facebook.com/407964442710906";
		// The post link defaults to a Facebook page and is replaced by the store link on Android
		// and iOS.
		if( Application.platform == RuntimePlatform.Android ) {
			link = GameData.ANDROID_URL;
		}
		else if( Application.platform == RuntimePlatform.IPhonePlayer ) {
			link = GameData.IOS_URL;
		}

		SA_Singleton<SPFacebook>.Instance.PostWithAuthCheck(
			string.Empty,
			link,
			"Follow the Line EX",
			Localization.Instance.GetText("share2"),
			Localization.Instance.GetText("share1") + ": " + GameData.Instance.GetBestScore(),
			"https://cdn.example/unity/game_linerunner.png", // Image with your icon, banner, or other promo image
			string.Empty,
			string.Empty, // optional picture source, link to the image that need to be displayed in case with resource fetching
			string.Empty // TargetID, could be email, facebook friend id, or any other targeting string
            );
		
		
		// Tracked as soon as the post is requested, not when a post is confirmed.
		GameData.Instance.TrackSocial("facebook");
	}

	void Twitter() {
		Application.OpenURL("https://twitter.com/galvito");
		
		GameData.Instance.TrackSocial("twitter");
	}

	void Share() {
		string link = string.Empty;
		// On other platforms the link stays empty, so the shared text is the localized message
		// followed by a single space.
		if( Application.platform == RuntimePlatform.Android ) {
			link = GameData.ANDROID_URL;
		}
		else if( Application.platform == RuntimePlatform.IPhonePlayer ) {
			link = GameData.IOS_URL;
		}

		string shareText = Localization.Instance.GetText("share2") + " " + link;
		UM_ShareUtility.ShareMedia(Localization.Instance.GetText("share"), shareText);

		GameData.Instance.TrackSocial("share");
	}

	void More() {
		// Opens a store page only on Android or iOS; other platforms do nothing.
		if( Application.platform == RuntimePlatform.Android ) {
			Application.OpenURL("https://play.google.com/store/apps/developer?id=Galvito+Ltd");
		}
		else if( Application.platform == RuntimePlatform.IPhonePlayer ) {
			Application.OpenURL("https://itunes.apple.com/artist/galvito-ltd/id981487952");
		}
	}
	
	void Close() {
		// Both Escape and the close button end up here, sliding the panel out and returning home.
		Home();
	}

    void OnInit() {
        Debug.Log("FB init finished");
    }

    void OnFocusChanged(bool focus) {
        // Losing focus freezes scaled time by setting timeScale to 0, and regaining focus sets it
        // back to 1, replacing any other time scale in use.
        if (!focus) {
            Time.timeScale = 0;
        } else {
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// Only logs whether a Facebook post succeeded.
    /// </summary>
    void OnPostingCompleteAction(FBPostResult result) {
        if (result.IsSucceeded) {
            Debug.Log("Post!");
        } else {
            Debug.Log("No Post!");
        }
     }
}
