/*
 * Runs the home-screen panel. It wires the sound and music toggles and the shop, leaderboard and
 * bonus buttons to GameController calls. It also reacts to GameController's static events by
 * sliding the logo, button panel and best-score label in or out with LeanTween. While isTransition
 * or isPopup is set, Escape is ignored, and while a slide runs, the popup events are ignored. A
 * slide-in ends by checking for a new bonus, which either starts the bonus flow or signals ready
 * and re-enables the controls. Opening the leaderboard connects to the game service first when
 * needed and finishes in OnPlayerConnected.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomePanel : MonoBehaviour
{
    public Button nextLevelButton;
    public Button prevLevelButton;
    public Text levelText;
    public Text bestscoreText;
    public Image logo;
    public RectTransform buttonPanel;
    public Toggle soundToggle;
    public Toggle musicToggle;
    public Button shopButton;
    public Button shop2Button;
    public Button leaderboardButton;
    public Button bonusButton;
    /// <summary>
    /// isTransition is true while a slide runs, isPopup while a bonus or exit popup is shown, and
    /// isStart once TrackGameStart has run.
    /// </summary>
    private bool isTransition, isPopup, isStart;

    void NextLevel()
    {
        GameData.Instance.NextLevel();
        levelText.text = "Level " + GameData.Instance.GetLevel();
    }

    void PrevLevel()
    {
        GameData.Instance.PrevLevel();
        levelText.text = "Level " + GameData.Instance.GetLevel();
    }

    void Awake()
    {
        GameData.Instance.GetNotification();
		// Listeners are attached before isOn is assigned below, so restoring a saved value that
		// differs from the toggle's scene state fires ChangeSound or ChangeMusic and passes the
		// setting to GameController.
		soundToggle.onValueChanged.AddListener((status) => { 
			ChangeSound(status); 
		});
		musicToggle.onValueChanged.AddListener((status) => { 
			ChangeMusic(status); 
		});
        if (GameData.Instance.GetSoundOn()) soundToggle.isOn = true;
        else soundToggle.isOn = false;
        if (GameData.Instance.GetMusicOn()) musicToggle.isOn = true;
        else musicToggle.isOn = false;
        shopButton.onClick.AddListener(() => {
            Shop();
        });
        shop2Button.onClick.AddListener(() => {
            Shop2();
        });
        leaderboardButton.onClick.AddListener(() => {
            Leaderboard();
        });
        bonusButton.onClick.AddListener(()=> {
            Bonus();
        });

        GameController.OnGameHome += OnGameHome;
        GameController.OnGameStart += OnGameStart;
        GameController.OnGameBonus += OnGameBonus;
        GameController.OnGameExit += OnGameExit;
        GameController.OnGameResume += OnGameResume;
    }

    void OnDestroy()
    {
		soundToggle.onValueChanged.RemoveAllListeners();
		musicToggle.onValueChanged.RemoveAllListeners();
		shopButton.onClick.RemoveAllListeners();
        shop2Button.onClick.RemoveAllListeners();
        leaderboardButton.onClick.RemoveAllListeners();
        bonusButton.onClick.RemoveAllListeners();

        GameController.OnGameHome -= OnGameHome;
        GameController.OnGameStart -= OnGameStart;
        GameController.OnGameBonus -= OnGameBonus;
        GameController.OnGameExit -= OnGameExit;
        GameController.OnGameResume -= OnGameResume;
        // OnPlayerConnected may still be subscribed if a connect started in Leaderboard never
        // completed, so it is removed here as well.
        UM_GameServiceManager.OnPlayerConnected -= OnPlayerConnected;
    }

    void Start()
    {
        UpdateText();
        // Invoke finds the method by its name string after one second, so renaming TrackGameStart
        // silently breaks this call.
        if (!isStart) Invoke("TrackGameStart", 1);
    }

    void TrackGameStart()
    {
        isStart = true;
        GameData.Instance.TrackGameStart();
    }

    void Update()
    {
        // Escape is ignored during slides and while a popup is up, so an exit request cannot stack
        // on an open popup.
        if (Input.GetKeyDown(KeyCode.Escape) && !isTransition && !isPopup) GameController.GameExit();
    }

    void SimulateTouch()
    {

    }

    void UpdateText()
    {
        bestscoreText.text = Localization.Instance.GetText("best_score") + ": " + GameData.Instance.GetBestScore();
    }

    void OnTransInStart()
    {
        isTransition = true;
        EnableButtons(false);

        RectTransform logoRect = logo.GetComponent<RectTransform>();
        // Each element is snapped to its off-screen start before tweening, so the slide looks the
        // same even if an earlier tween was left part-way.
        logoRect.anchoredPosition = new Vector2(0, 1000);
        LeanTween.move(logoRect, new Vector2(0, 180), 0.4f).setEase(LeanTweenType.easeOutQuad);

        buttonPanel.anchoredPosition = new Vector2(0, -200);
        // Only the 0.4s button-panel tween calls OnTransInEnd; the 0.2s best-score tween has
        // already finished by then.
        LeanTween.move(buttonPanel, new Vector2(0, 120), 0.4f).setEase(LeanTweenType.easeOutQuad).setOnComplete(OnTransInEnd);

        RectTransform bestscoreRect = bestscoreText.GetComponent<RectTransform>();
        bestscoreRect.anchoredPosition = new Vector2(0, -100);
        LeanTween.move(bestscoreRect, new Vector2(0, 20), 0.2f).setEase(LeanTweenType.easeOutQuad);
    }

    void OnTransInEnd()
    {
        isTransition = false;
        CheckBonus();
    }

    void CheckBonus()
    {
        // isTransition is already false here, so OnGameBonus, run by GameBonus, keeps the buttons
        // disabled and sets isPopup. Only the no-bonus path re-enables them.
        if (GameData.Instance.CheckNewBonus()) GameController.GameBonus();
        else 
        {
            GameController.GameReady();
            EnableButtons(true);
        }   
    }

    void OnTransOutStart(System.Action completeAction)
    {
        isTransition = true;
        EnableButtons(false);

        RectTransform logoRect = logo.GetComponent<RectTransform>();
        logoRect.anchoredPosition = new Vector2(0, 180);
        LeanTween.move(logoRect, new Vector2(0, 1000), 0.4f).setEase(LeanTweenType.easeOutQuad);

        buttonPanel.anchoredPosition = new Vector2(0, 120);
        // completeAction runs when the button panel arrives off-screen, after 0.4s.
        LeanTween.move(buttonPanel, new Vector2(0, -200), 0.4f).setEase(LeanTweenType.easeOutQuad).setOnComplete(completeAction);

        RectTransform bestscoreRect = bestscoreText.GetComponent<RectTransform>();
        bestscoreRect.anchoredPosition = new Vector2(0, 20);
        LeanTween.move(bestscoreRect, new Vector2(0, -100), 0.2f).setEase(LeanTweenType.easeOutQuad);
    }

    void OnTransOutEnd()
    {
        isTransition = false;
        // The panel is hidden only after the slide-out finishes, so the animation stays visible.
        if (gameObject.activeSelf) gameObject.SetActive(false);
    }

    void OnGameHome()
    {
        if (!gameObject.activeSelf) gameObject.SetActive(true);
        UpdateText();
        OnTransInStart();
    }

    void OnGameStart()
    {
        OnTransOutStart(OnTransOutEnd);
    }

    void OnGameBonus()
    {
        // Popup events that arrive during a slide are dropped; after a slide-in, CheckBonus sets
        // the button state instead.
        if (isTransition) return;
        EnableButtons(false);
        isPopup = true;
    }

    void OnGameResume()
    {
        if (isTransition) return;
        EnableButtons(true);
        isPopup = false;
    }

    void OnGameExit()
    {
        if (isTransition) return;
        EnableButtons(false);
        isPopup = true;
    }

    /// <summary>
    /// The Toggle and Button components themselves are enabled or disabled; the level buttons are
    /// left as they are.
    /// </summary>
    void EnableButtons(bool enabled)
    {
        musicToggle.enabled = enabled;
        soundToggle.enabled = enabled;
        shopButton.enabled = enabled;
        shop2Button.enabled = enabled;
        leaderboardButton.enabled = enabled;
        bonusButton.enabled = enabled;
    }

	void ChangeSound(bool isOn)
	{
		GameController.SoundChange(isOn);
	}

	void ChangeMusic(bool isOn)
	{
		GameController.MusicChange(isOn);
	}

    void Shop()
    {
        // GameController is told right away, while the slide-out is still running.
        OnTransOutStart(OnTransOutEnd);
        GameController.GameShop();
    }

    void Shop2()
    {
        OnTransOutStart(OnTransOutEnd);
        GameController.GameShop2();
    }

    void Bonus()
    {
        GameController.GameBonus();
    }

    void Share()
    {
        Application.OpenURL(GameData.FB_GALVITO_URL);
    }

    void Leaderboard()
    {
        if (UM_GameServiceManager.Instance.ConnectionSate == UM_ConnectionState.CONNECTED)
        {
            UM_GameServiceManager.Instance.SubmitScore(GameData.LEADBOARD_ID, GameData.Instance.GetBestScore());
            UM_GameServiceManager.Instance.ShowLeaderBoardUI(GameData.LEADBOARD_ID);
        }
        else
        {
            // Removing the handler before adding it keeps repeated taps while disconnected from
            // subscribing it twice, so the leaderboard opens once per connection.
            UM_GameServiceManager.OnPlayerConnected -= OnPlayerConnected;
            UM_GameServiceManager.OnPlayerConnected += OnPlayerConnected;
            UM_GameServiceManager.Instance.Connect();
        }
    }

    void OnPlayerConnected()
    {
        // The handler removes itself, so a later reconnection does not reopen the leaderboard
        // unasked.
        UM_GameServiceManager.OnPlayerConnected -= OnPlayerConnected;
        Debug.Log("Player Connected");
        UM_GameServiceManager.Instance.SubmitScore(GameData.LEADBOARD_ID, GameData.Instance.GetBestScore());
        UM_GameServiceManager.Instance.ShowLeaderBoardUI(GameData.LEADBOARD_ID);
    }

    void OnPlayerDisconnected()
    {
        Debug.Log("Player Disconnected");
    }
}
