/*
 * Runs the daily-bonus popup. When GameController raises OnGameBonus, the popup shows itself,
 * fills its texts from GameData and Localization, and slides in from the left. On Close or Escape
 * it slides out to the right. The Claim button pays the bonus coins through GameController and
 * then redraws the popup. During either slide, isTransition is true and both buttons are disabled.
 * This blocks a second close and makes OnGameHome wait. GameResume is raised only after the
 * slide-out has finished.
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusPanel : MonoBehaviour
{
	public GameObject mainPanel;
	
	public Text titleText;
	public Text infoText;
	public Text coinText;
	public Text statusText;
	
	public Button claimButton;
	public Button closeButton;
	
	/// <summary>
	/// True from the start of either slide until its 0.4 s tween calls its end handler.
	/// </summary>
	bool isTransition = false;
	
	void Awake()
	{
		claimButton.onClick.AddListener(() => {
			Claim();
		});
		
		closeButton.onClick.AddListener(() => {
			OnTransOutStart();
		});
		
		// Subscribed in Awake and removed in OnDestroy rather than on enable and disable, so the
		// handlers stay attached while the panel is hidden and OnGameBonus can show it again.
		GameController.OnGameHome += OnGameHome;
		GameController.OnGameBonus += OnGameBonus;
	}
	
	void OnDestroy()
	{
		claimButton.onClick.RemoveAllListeners();
		closeButton.onClick.RemoveAllListeners();
		
		GameController.OnGameHome -= OnGameHome;
		GameController.OnGameBonus -= OnGameBonus;
	}
	
	void Update()
	{
		// Ignored while a slide runs, so holding or repeating Escape cannot start a second
		// slide-out over the first.
		if(Input.GetKeyDown(KeyCode.Escape) && !isTransition)
		{
			OnTransOutStart();
		}
	}
	
	void UpdateBonus()
	{
		BonusData bonusData = GameData.Instance.GetBonusData();
		bool isRunning = GameData.Instance.CheckBonus();
		bool isClaimed = GameData.Instance.isBonusClaimed();
		
		titleText.text = Localization.Instance.GetText("daily_bonus");
		
		// A type matching none of the three branches leaves infoText as it was from the previous
		// showing.
		if(bonusData.type == GameData.BONUS_SCORE)
			infoText.text = Localization.Instance.GetText("bonus_score") + ": " + bonusData.requiredScore;
		else if(bonusData.type == GameData.BONUS_LEVEL)
			infoText.text = Localization.Instance.GetText("bonus_level");
		else if(bonusData.type == GameData.BONUS_FREE)
			infoText.text = Localization.Instance.GetText("bonus_free");
		
		coinText.text = bonusData.coin.ToString();
		
		// Claimed is checked first, so a claimed bonus reads as claimed even while it is still
		// running.
		if(isClaimed)
			statusText.text = Localization.Instance.GetText("bonus_claimed");
		else if(isRunning)
			statusText.text = Localization.Instance.GetText("bonus_running");
		else
			statusText.text = Localization.Instance.GetText("bonus_ended");
		
		// Only a running, unclaimed BONUS_FREE bonus can be claimed here. Score and level bonuses
		// only describe their condition. For example, BONUS_SCORE with isRunning true still leaves
		// the button off.
		claimButton.interactable = bonusData.type == GameData.BONUS_FREE && isRunning && !isClaimed;
	}
	
	void OnTransInStart()
	{
		isTransition = true;
		EnableButtons(false);
		
		RectTransform main = mainPanel.GetComponent<RectTransform>();
		// The panel is placed at x = -900 before tweening to 0, so every opening starts off-screen
		// to the left, even if an earlier slide left it elsewhere.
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
		// The panel is reset to 0 first, so the exit always covers the same 900 units to the right
		// in 0.4 s.
		main.anchoredPosition = new Vector2(0, 0);
		
		LeanTween.move (main, new Vector2(900, 0), 0.4f).setEase(LeanTweenType.easeOutSine).setOnComplete(OnTransOutEnd);
	}
	
	/// <summary>
	/// GameResume is raised only here, after the slide-out, so the back key press that closed the
	/// popup cannot also reach HomePanel.Update in the same frame and open the exit popup.
	/// </summary>
	void OnTransOutEnd()
	{
		isTransition = false;
		
		// The panel is hidden before GameResume, so listeners of that event find the popup already
		// inactive.
		if(gameObject.activeSelf)
			gameObject.SetActive(false);
		
		GameController.GameResume();
	}
	
	void OnGameHome()
	{
		// During a slide this does nothing. A slide-out then finishes and hides the panel itself,
		// and a slide-in leaves it showing.
		if(gameObject.activeSelf && !isTransition)
			gameObject.SetActive(false);
	}
	
	void OnGameBonus()
	{
		if(!gameObject.activeSelf)
			gameObject.SetActive(true);
		
		UpdateBonus();
		
		OnTransInStart();
	}
	
	void EnableButtons(bool enabled)
	{
		// Turns off the Button components themselves, so clicks are dropped during slides without
		// touching the interactable state that UpdateBonus sets.
		claimButton.enabled = enabled;
		closeButton.enabled = enabled;
	}
	
	void Claim()
	{
		// UpdateBonus rereads GameData afterwards, so the status text and the button reflect
		// whatever BonusCoin changed.
		GameController.BonusCoin(GameData.Instance.GetBonusData().coin);
		
		UpdateBonus();
	}
}
