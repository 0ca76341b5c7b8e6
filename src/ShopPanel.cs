/*
 * Runs an upgrade panel that sells shield items and raises the speed and score levels, paid for
 * with coins. OnGameShop activates the panel, rebuilds every label and button state from GameData
 * in UpdateShop, and slides the panel in; Close slides it out and calls GameController.GameHome.
 * Each purchase button hands the next level's or the item's data to GameController and then calls
 * UpdateShop again, so the prices and button states follow the new coin total. The isTransition
 * flag blocks Escape and early deactivation while a tween runs.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ShopPanel : MonoBehaviour
{
	public GameObject mainPanel;
	
	public Text titleText;
	
	public Text shieldText;
	public Text shieldItemText;
	public Text shieldItemCoinText;
	public Button shieldItemPurchaseButton;
	
	public Text speedText;
	public Text speedLevelText;
	public Text speedNextLevelText;
	public Text speedNextLevelCoinText;
	public Button speedNextLevelButton;
	
	public Text scoreText;
	public Text scoreLevelText;
	public Text scoreNextLevelText;
	public Text scoreNextLevelCoinText;
	public Button scoreNextLevelButton;
	
	public Button closeButton;
	
	AudioSource sound;
	/// <summary>
	/// True from the start of a slide until its tween completes; Escape and OnGameHome are ignored
	/// during that time.
	/// </summary>
	bool isTransition = false;
	
	void Awake()
	{
		sound = GetComponent<AudioSource>();
		
		closeButton.onClick.AddListener(() => {
			Close();
		});
		
		speedNextLevelButton.onClick.AddListener(() => {
			SpeedLevelUpgrade();
		});
		
		shieldItemPurchaseButton.onClick.AddListener(() => {
			ShieldItemPurchase();
		});
		
		scoreNextLevelButton.onClick.AddListener(() => {
			ScoreLevelUpgrade();
		});
		
		// These subscriptions stay in place while the panel is inactive, so OnGameShop can
		// reactivate it; OnDestroy removes them.
		GameController.OnGameHome += OnGameHome;
		GameController.OnGameShop += OnGameShop;
	}
	
	void OnDestroy()
	{
		closeButton.onClick.RemoveAllListeners();
		speedNextLevelButton.onClick.RemoveAllListeners();
		shieldItemPurchaseButton.onClick.RemoveAllListeners();
		scoreNextLevelButton.onClick.RemoveAllListeners();
		
		GameController.OnGameHome -= OnGameHome;
		GameController.OnGameShop -= OnGameShop;
	}
	
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape) && !isTransition)
		{
			Close();
		}
	}
	
	/// <summary>
	/// The coin total is read once and compared with every price, so a button is interactable only
	/// when the total is at least that price. An example: with 120 coins and a next speed level
	/// costing 150, the speed button is disabled.
	/// </summary>
	void UpdateShop()
	{
		int currTotalCoin = GameData.Instance.GetTotalCoin();
		
		titleText.text = Localization.Instance.GetText("upgrade");
		
		shieldText.text = Localization.Instance.GetText("shield");
		shieldItemText.text = "x " + GameData.Instance.GetShieldItem().ToString();
		
		PowerupItemData shieldItemData = GameData.Instance.GetShieldItemData();
		shieldItemCoinText.text = shieldItemData.requiredCoin.ToString();
		
		if(currTotalCoin < shieldItemData.requiredCoin)
			shieldItemPurchaseButton.interactable = false;
		else
			shieldItemPurchaseButton.interactable = true;
		
		speedText.text = Localization.Instance.GetText("speed");
		PowerupData currSpeedData = GameData.Instance.GetCurrentSpeedLevelData();
		PowerupData nextSpeedData = GameData.Instance.GetNextSpeedLevelData();
		// A null next level means the current level is the highest; the panel then shows MAX and
		// --- and disables the button, but currSpeedData must still be non-null.
		if(nextSpeedData == null)
		{
			speedLevelText.text = currSpeedData.info;
			speedNextLevelText.text = "MAX";
			speedNextLevelCoinText.text = "---";
			speedNextLevelButton.interactable = false;
		}
		else
		{
			speedLevelText.text = currSpeedData.info;
			speedNextLevelText.text = nextSpeedData.info;
			speedNextLevelCoinText.text = nextSpeedData.requiredCoin.ToString();
			
			bool isEnabled = true;
			if(currTotalCoin < nextSpeedData.requiredCoin)
				isEnabled = false;
			speedNextLevelButton.interactable = isEnabled;
		}
		
		scoreText.text = Localization.Instance.GetText("score");
		PowerupData currScoreData = GameData.Instance.GetCurrentScoreLevelData();
		PowerupData nextScoreData = GameData.Instance.GetNextScoreLevelData();
		// Same highest-level handling as speed, applied to the score upgrade.
		if(nextScoreData == null)
		{
			scoreLevelText.text = currScoreData.info;
			scoreNextLevelText.text = "MAX";
			scoreNextLevelCoinText.text = "---";
			scoreNextLevelButton.interactable = false;
		}
		else
		{
			scoreLevelText.text = currScoreData.info;
			scoreNextLevelText.text = nextScoreData.info;
			scoreNextLevelCoinText.text = nextScoreData.requiredCoin.ToString();
			
			bool isEnabled = true;
			if(currTotalCoin < nextScoreData.requiredCoin)
				isEnabled = false;
			scoreNextLevelButton.interactable = isEnabled;
		}
	}
	
	/// <summary>
	/// The panel starts 900 units to the left and slides to the center in 0.4 seconds, with buttons
	/// off until OnTransInEnd.
	/// </summary>
	void OnTransInStart()
	{
		isTransition = true;
		EnableButtons(false);
		
		RectTransform main = mainPanel.GetComponent<RectTransform>();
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
		main.anchoredPosition = new Vector2(0, 0);
		
		LeanTween.move (main, new Vector2(900, 0), 0.4f).setEase(LeanTweenType.easeOutSine).setOnComplete(OnTransOutEnd);
	}

	void OnTransOutEnd()
	{
		isTransition = false;
		
		if(gameObject.activeSelf)
			gameObject.SetActive(false);
	}
	
	
	/// <summary>
	/// A panel that is sliding out stays active so that OnTransOutEnd can deactivate it after the
	/// tween.
	/// </summary>
	void OnGameHome()
	{
		if(gameObject.activeSelf && !isTransition)
			gameObject.SetActive(false);
	}
	
	void OnGameShop()
	{
		if(!gameObject.activeSelf)
			gameObject.SetActive(true);
		
		UpdateShop();
		
		OnTransInStart();
	}
	
	/// <summary>
	/// Changes enabled rather than interactable, so the affordability states set in UpdateShop are
	/// kept through a transition.
	/// </summary>
	void EnableButtons(bool enabled)
	{
		speedNextLevelButton.enabled = enabled;
		shieldItemPurchaseButton.enabled = enabled;
		scoreNextLevelButton.enabled = enabled;
		closeButton.enabled = enabled;
	}
	
	/// <summary>
	/// Starting the slide-out first sets isTransition, which keeps OnGameHome from hiding the panel
	/// before the tween finishes.
	/// </summary>
	void Close()
	{
		OnTransOutStart();
		GameController.GameHome();
	}
	
	/// <summary>
	/// These methods do not check the coin total themselves; the gate is the interactable state set
	/// in UpdateShop. The next level is fetched when clicked, and UpdateShop then shows the level
	/// after it.
	/// </summary>
	void SpeedLevelUpgrade()
	{
		if(sound != null && GameData.Instance.GetSoundOn())
			sound.Play();
		
		GameController.SpeedLevelUp(GameData.Instance.GetNextSpeedLevelData());
		
		UpdateShop();
		
		GameData.Instance.TrackSpeedUpgrade();
	}
	
	void ShieldItemPurchase()
	{
		if(sound != null && GameData.Instance.GetSoundOn())
			sound.Play();
		
		// Buying a shield passes the current item data; UpdateShop then refreshes the item count
		// and the button state.
		GameController.ShieldItemPurchase(GameData.Instance.GetShieldItemData());
		
		UpdateShop();
		
		GameData.Instance.TrackShieldPurchase();
	}
	
	void ScoreLevelUpgrade()
	{
		if(sound != null && GameData.Instance.GetSoundOn())
			sound.Play();
		
		GameController.ScoreLevelUp(GameData.Instance.GetNextScoreLevelData());
		
		UpdateShop();
		
		GameData.Instance.TrackScoreUpgrade();
	}
}
