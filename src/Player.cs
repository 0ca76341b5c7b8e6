/*
 * Runs the player piece: a touch drag that only counts in the PLAY state, collisions relayed from
 * the PlayerCore child, and a looping tutorial hint for early plays. GameController Ready and
 * Resume events set PAUSE. The first touch on the player in PAUSE switches to PLAY and calls
 * GameController.GameStart. During PLAY, the touch handlers write position, and Update applies it
 * and checks the floor and obstacle flags set by the trigger handlers. Home, Over, Shop, Shop2,
 * Bonus and Exit return the player to IDLE.
 */
using UnityEngine;

public class Player : MonoBehaviour {
	public GameObject playerCore;
	public GameObject playerShell;
	public GameObject playerEffect;

	public GameObject playerHand;

	public GameObject playerTxt1;
	public GameObject playerTxt2;



	public AudioClip soundHit;
	public AudioClip soundLost;

	public AudioClip soundShield;
	public AudioClip soundCoin;

	AudioSource sound;

	bool floorOn = true;
	bool obstacleOn = false;
	/// <summary>
	/// Counts consecutive PLAY frames spent off the floor, and is reset to 0 whenever floorOn is
	/// true.
	/// </summary>
	int exitBuffer;

	State state;
	/// <summary>
	/// Remaining shield hits. It is loaded from GameData on Home and written back through
	/// GameController.ShieldItemSet on game over.
	/// </summary>
	int shield;

	SpriteRenderer playerShellRenderer;
	Color shellColor0 = new Color32(180, 255, 220, 200);
	Color shellColor1 = new Color32(180, 255, 255, 200);

	/// <summary>
	/// Offset from the player's position to the touch point, taken at touch start so dragging keeps
	/// the grip point under the finger.
	/// </summary>
	Vector3 deltaPosition;
	/// <summary>
	/// The finger that started the drag; move events from other fingers are ignored.
	/// </summary>
	int fingerIndex;
	Vector3 position;
	int playTime;

	enum State {IDLE, PLAY, PAUSE};

	void Awake () {
		playerShellRenderer = playerShell.GetComponent <SpriteRenderer> ();
		sound = GetComponent<AudioSource> ();

		playTime = GameData.Instance.GetPlayTime ();

		// BIND EVENT

		GameController.OnGameHome += OnGameHome;
		GameController.OnGameReady += OnGameReady;
		GameController.OnGameStart += OnGameStart;
		GameController.OnGameContinue += OnGameContinue;
		GameController.OnGameOver += OnGameOver;

		GameController.OnGameShop += OnGameShop;
		GameController.OnGameShop2 += OnGameShop2;
		GameController.OnGameBonus += OnGameBonus;
		GameController.OnGameExit += OnGameExit;
		GameController.OnGameResume += OnGameResume;

		// Touch Manager

		EasyTouch.On_TouchStart += On_TouchStart;
		EasyTouch.On_TouchDown += On_TouchDown;
		EasyTouch.On_Drag += On_TouchDown;
		EasyTouch.On_TouchUp += On_TouchUp;

		// inspector setting

		if (playerCore != null) {
			PlayerCore core = GetComponentInChildren <PlayerCore> ();
			core.triggerEnter2D = TriggerEnter2D;
			core.triggerStay2D = TriggerStay2D;
			core.triggerExit2D = TriggerExit2D;

			playerCore.transform.localScale = new Vector3 (0.55f, 0.55f, 1f);
			// The core starts at 0.55 and ping-pongs to 0.5 every half second as a constant pulse.
			// The shell below does the same between 0.5 and 1.6 while its alpha swings to 0.4.
			LeanTween.scale (playerCore, new Vector3 (0.5f, 0.5f, 1f), 0.5f).setEase (LeanTweenType.easeOutQuad).setLoopPingPong ();
		}

		if (playerShell != null) {
			playerShell.transform.localScale = new Vector3 (0.5f, 0.5f, 1f);
			LeanTween.scale (playerShell, new Vector3 (1.6f, 1.6f, 1f), 0.5f).setEase (LeanTweenType.easeOutQuad).setLoopPingPong ();
			SpriteRenderer spriteRenderer = playerShell.GetComponentInChildren <SpriteRenderer> ();
			Color color = spriteRenderer.color;
			color.a = 0.8f;
			spriteRenderer.color = color;
			LeanTween.alpha (playerShell, 0.4f, 0.5f).setEase (LeanTweenType.easeOutQuad).setLoopPingPong ();
		}


		if (playTime <= 3) {
			PlayIntroAnime ();
		}
	}


	// for 튜토리얼 handgesture
	Vector3 PlayerHandLPos = new Vector3(0.18f, -0.38f, 0);
	Vector3 PlayerHandLPosTo1 = new Vector3(0.14f, -0.32f, 0);
	Vector3 PlayerHandLPosTo2 = new Vector3(0.14f, 0.3f, 0);
	Vector3 PlayerHandLScale = new Vector3(1f, 1f, 1);
	Vector3 PlayerHandLScaleTo = new Vector3(0.8f, 0.8f, 1);
	Vector3 PlayerTxtScale = new Vector3(0, 0, 0);

	/// <summary>
	/// One pass of the hint: at 0.5 s the hand shrinks and dips, at 2 s it slides up, and at 3 s it
	/// returns to its start pose. That last tween calls this method again, so it loops until paused
	/// or cancelled. Each text pops in from zero scale and back once, at 0.5 s and 2 s.
	/// </summary>
	private void PlayIntroAnime ()
	{
		playerHand.SetActive (true);
		playerTxt1.SetActive (true);
		playerTxt2.SetActive (true);

		playerHand.transform.localPosition = PlayerHandLPos;
		playerHand.transform.localScale = PlayerHandLScale;

		LeanTween.scale (playerHand, PlayerHandLScaleTo, 0.5f).setEase (LeanTweenType.easeOutQuad).setDelay(0.5f);
		LeanTween.moveLocal (playerHand, PlayerHandLPosTo1, 0.5f).setEase (LeanTweenType.easeOutQuad).setDelay(0.5f);
		LeanTween.moveLocal (playerHand, PlayerHandLPosTo2, 0.5f).setEase (LeanTweenType.easeOutQuad).setDelay(2.0f);
		LeanTween.scale (playerHand, PlayerHandLScale, 0.3f).setEase (LeanTweenType.easeOutQuad).setDelay(3.0f);
		LeanTween.moveLocal (playerHand, PlayerHandLPos, 0.3f).setEase (LeanTweenType.easeOutQuad).setDelay(3.0f).setOnComplete(PlayIntroAnime);

		playerTxt1.transform.localScale = PlayerTxtScale;
		LeanTween.scale (playerTxt1, PlayerHandLScale, 0.5f).setEase (LeanTweenType.easeOutExpo).setLoopPingPong (1).setDelay(0.5f);
		playerTxt2.transform.localScale = PlayerTxtScale;
		LeanTween.scale (playerTxt2, PlayerHandLScale, 0.5f).setEase (LeanTweenType.easeOutExpo).setLoopPingPong (1).setDelay(2.0f);
	}

	private void StopIntroAnime ()
	{
		playerHand.SetActive (false);
		playerTxt1.SetActive (false);
		playerTxt2.SetActive (false);

		LeanTween.cancel(playerHand);
		LeanTween.cancel(playerTxt1);
		LeanTween.cancel(playerTxt2);

	}

	/// <summary>
	/// Hides the hint objects and freezes their tweens, so ResumeIntroAnime can continue them where
	/// they stopped.
	/// </summary>
	private void PauseIntroAnime ()
	{
		playerHand.SetActive (false);
		playerTxt1.SetActive (false);
		playerTxt2.SetActive (false);

		LeanTween.pause(playerHand);
		LeanTween.pause(playerTxt1);
		LeanTween.pause(playerTxt2);

	}

	private void ResumeIntroAnime ()
	{
		playerHand.SetActive (true);
		playerTxt1.SetActive (true);
		playerTxt2.SetActive (true);
		
		LeanTween.resume(playerHand);
		LeanTween.resume(playerTxt1);
		LeanTween.resume(playerTxt2);
		
	}

	void OnDestroy () {
		// unbind

		GameController.OnGameHome -= OnGameHome;
		GameController.OnGameReady -= OnGameReady;
		GameController.OnGameStart -= OnGameStart;
		GameController.OnGameContinue -= OnGameContinue;
		GameController.OnGameOver -= OnGameOver;

		GameController.OnGameShop -= OnGameShop;
		GameController.OnGameShop2 -= OnGameShop2;
		GameController.OnGameBonus -= OnGameBonus;
		GameController.OnGameExit -= OnGameExit;
		GameController.OnGameResume -= OnGameResume;

		// Touch Manager
		
		EasyTouch.On_TouchStart -= On_TouchStart;
		EasyTouch.On_TouchDown -= On_TouchDown;
		EasyTouch.On_Drag -= On_TouchDown;
		EasyTouch.On_TouchUp -= On_TouchUp;
	}

	void Update () {
		if (state != State.PLAY) {
			return;
		}

		// Applies the position last set by a drag; Init seeds it, so the player stays put until
		// touched.
		transform.position = position;

		// && binds tighter than ||, so an obstacle hit ends the game at once. Off the floor,
		// exitBuffer goes 1, 2, 3 and the fourth such frame ends the game, unless TriggerStay2D
		// sets floorOn again first.
		if (!floorOn && exitBuffer >= 3 || obstacleOn) {
			GameController.GameOver();
		} else if (!floorOn) {
			exitBuffer++;
		} else if (floorOn) {
			exitBuffer = 0;
		}
	}

	/// <summary>
	/// Clears the collision flags and puts the player back at (0, -1.5); called on Home and
	/// Continue.
	/// </summary>
	void Init () {
		floorOn = true;
		obstacleOn = false;
		exitBuffer = 0;

		position = new Vector2(0, -1.5f);
		transform.position = position;
	}

	void TriggerEnter2D (Collider2D other) {
		if (state != State.PLAY) {
			return;
		}

		// An obstacle costs one shield if any remain, and only ends the game without one. A
		// LevelEmpty contact ends it regardless of shield.
		if (other.gameObject.tag == "LevelObstacle") {
			if (shield > 0) {
				shield -= 1;
				GameController.LevelShieldDeplete();

				if (shield == 0) {
					playerShellRenderer.color = shellColor0;
				}

				if (sound != null && GameData.Instance.GetSoundOn ()) {
					sound.PlayOneShot (soundShield);
				}
			} else {
				obstacleOn = true;
			}
		} else if (other.gameObject.tag == "LevelEmpty") {
			obstacleOn = true;
		} else if (other.gameObject.tag == "LevelCoin") {
			other.GetComponent <LevelCoin> ().Hide ();
			GameController.LevelCoinCollect();

			if (sound != null && GameData.Instance.GetSoundOn ()) {
				sound.PlayOneShot (soundCoin);
			}
		} 
	}

	void TriggerStay2D (Collider2D other) {
		if (state != State.PLAY) {
			return;
		}

		// Floor contact is set again every frame while overlapping, which is what cancels the
		// off-floor countdown in Update.
		if (other.gameObject.tag == "LevelFloor" || other.gameObject.tag == "LevelFloorMove") {
			floorOn = true;
		}
	}

	void TriggerExit2D (Collider2D other) {
		if (state != State.PLAY) {
			return;
		}

		if (other.gameObject.tag == "LevelFloor" || other.gameObject.tag == "LevelFloorMove") {
			floorOn = false;
		}
	}

	void OnGameHome () {
		playerCore.SetActive (true);
		playerShell.SetActive (true);
		playerEffect.SetActive (true);

		// Early players see the hint again, resuming the tweens paused at game start; for others
		// it is hidden.
		if (playTime <= 3) {
			ResumeIntroAnime();
		} else {
			playerHand.SetActive (false);
			playerTxt1.SetActive (false);
			playerTxt2.SetActive (false);
		}
		// reset
		Init();
		shield = GameData.Instance.GetShieldItem ();


		if (shield > 0) {
			playerShellRenderer.color = shellColor1;
		} else {
			playerShellRenderer.color = shellColor0;
		}

		// reset
		state = State.IDLE;
	}

	void OnGameReady () {
		state = State.PAUSE;
	}

	void OnGameStart () {
		if (playTime <= 3) {
			PauseIntroAnime();
		}
	}

	/// <summary>
	/// Continuing keeps the current shield count and goes straight to PLAY, skipping the PAUSE
	/// step.
	/// </summary>
	void OnGameContinue () {
		playerCore.SetActive (true);
		playerShell.SetActive (true);
		playerEffect.SetActive (true);

		// reset
		Init();

		// restart
		state = State.PLAY;
	}

	void OnGameOver () {
		// Spawns the pooled explosion at the player's spot before hiding the core, shell and
		// effect.
		ObjectPoolManager.Instance.Spawn (PlayerExplosion.Type, transform.position);

		playerCore.SetActive (false);
		playerShell.SetActive (false);
		playerEffect.SetActive (false);

		if (sound != null && GameData.Instance.GetSoundOn ()) {
			sound.PlayOneShot (soundLost);
		}
		
		GameController.ShieldItemSet (shield);
		
		// reset
		state = State.IDLE;
	}

	void OnGameShop () {
		// reset
		state = State.IDLE;
	}

	void OnGameShop2 () {
		// reset
		state = State.IDLE;
	}

	void OnGameBonus () {
		// reset
		state = State.IDLE;
	}

	void OnGameResume () {
		state = State.PAUSE;
	}

	void OnGameExit () {
		// reset
		state = State.IDLE;
	}

	/// <summary>
	/// Ignored in IDLE. In PAUSE, touching the player starts the game and then falls into the PLAY
	/// branch, so the same touch also begins the drag.
	/// </summary>
	void On_TouchStart(Gesture gesture) {
		if (state == State.IDLE) {
			return;
		}

		if (gesture.pickedObject == gameObject) {
			if (state == State.PAUSE) {
				state = State.PLAY;
				GameController.GameStart();
			}

			if (state == State.PLAY) {
				fingerIndex = gesture.fingerIndex;
				deltaPosition = gesture.GetTouchToWorldPoint (10f) - transform.position;
			
				if (sound != null && GameData.Instance.GetSoundOn ()) {
					sound.PlayOneShot (soundHit);
				}

				GameController.PlayerTouchStart ();
			}
		}
	}
	
	/// <summary>
	/// Also registered for On_Drag, so both hold and drag events move the player; only the finger
	/// that began on the player is followed.
	/// </summary>
	void On_TouchDown(Gesture gesture) {
		if (state != State.PLAY) {
			return;
		}

		if (gesture.pickedObject == gameObject && fingerIndex == gesture.fingerIndex) {
			position = gesture.GetTouchToWorldPoint (10f) - deltaPosition;

			GameController.PlayerTouchDown ();
		}
	}

	/// <summary>
	/// Reports any release during PLAY, even from a finger that was not on the player.
	/// </summary>
	void On_TouchUp(Gesture gesture) {
		if (state != State.PLAY) {
			return;
		}

		GameController.PlayerTouchUp ();
	}
}
