using UnityEngine;
using UnityEngine.UI;

public class ExitPanel : MonoBehaviour
{
	public GameObject mainPanel;
	
	public Text questionText;
	
	public Button yesButton;
	public Button noButton;
	
	bool isTransition = false;
	
	void Awake()
	{
		yesButton.onClick.AddListener(() => {
			Application.Quit();
		});
		
		noButton.onClick.AddListener(() => {
			OnTransOutStart();
		});
		
		GameController.OnGameHome += OnGameHome;
		GameController.OnGameExit += OnGameExit;
	}
	
	void OnDestroy()
	{
		yesButton.onClick.RemoveAllListeners();
		noButton.onClick.RemoveAllListeners();
		
		GameController.OnGameHome -= OnGameHome;
		GameController.OnGameExit -= OnGameExit;
	}
	
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape) && !isTransition)
		{
			OnTransOutStart();
		}
	}
	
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
	
	/// <summary>
	/// GameResume is raised only after the slide-out, so the back key press that closed the popup
	/// cannot make HomePanel.Update reopen it in the same frame.
	/// </summary>
	void OnTransOutEnd()
	{
		isTransition = false;
		
		if(gameObject.activeSelf)
			gameObject.SetActive(false);
		
		GameController.GameResume();
	}
	
	void OnGameHome()
	{
		if(gameObject.activeSelf && !isTransition)
			gameObject.SetActive(false);
	}
	
	void OnGameExit()
	{
		if(!gameObject.activeSelf)
			gameObject.SetActive(true);
		
		questionText.text = Localization.Instance.GetText("exit");
		
		// isTransition is set here, so the back key press that raised GameExit from HomePanel.Update
		// cannot close the popup in the same frame.
		OnTransInStart();
	}
	
	void EnableButtons(bool enabled)
	{
		yesButton.enabled = enabled;
		noButton.enabled = enabled;
	}
}
