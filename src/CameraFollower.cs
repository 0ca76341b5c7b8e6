/*
 * Moves the orthographic camera upward during play, easing its climb speed, horizontal follow of
 * the target and zoom, and cycles the background and gradient colours. Touch start and touch up
 * switch between PLAY and PAUSE and set the speed and zoom targets. LateUpdate eases toward those
 * targets, and home or continue reset it to IDLE. Game over and shield depletion shake it with
 * LeanTween.
 */
using UnityEngine;

public class CameraFollower : MonoBehaviour
{
    /// <summary>
    /// Defaults to IDLE, the enum's first member, so the camera holds still until the first touch.
    /// </summary>
    private State state;
    public GameObject target;
    public GameObject gradient;
    private float speedStart = 1.7f;
    /// <summary>
    /// Multiplier from the current speed level; with a factor of 1.5 the climb speed target is 1.7
    /// × 1.5 = 2.55 units per second.
    /// </summary>
    private float speedFactor = 1f;
    private float speed;
    private float speedTarget;
    private float speedEasing = 2f;
    private Vector3 position;
    private Camera cameraMain;
    private float cameraSizeTo;
    private SpriteRenderer gradientSpriteRenderer;
    private float cameraSize;
    /// <summary>
    /// Seconds spent in PLAY since the last colour cycle reset; it does not advance while paused or
    /// idle.
    /// </summary>
    private float colorTime;
    /// <summary>
    /// One flag per colour step, so each tween starts only once per 90-second cycle.
    /// </summary>
    private bool changedColor0;
    private bool changedColor1;
    private bool changedColor2;
    private bool changedColor3;
    private bool changedColor4;
    private bool changedColor5;
    private bool changedColor6;
    private bool changedColor7;
    private Color bgColor0 = new Color32(150, 70, 255, 255);
    private Color bgColor1 = new Color32(60, 120, 230, 255);
    private Color bgColor2 = new Color32(10, 180, 180, 255);
    private Color bgColor3 = new Color32(10, 180, 50, 255);
    private Color bgColor4 = new Color32(180, 180, 10, 255);
    private Color bgColor5 = new Color32(220, 140, 10, 255);
    private Color bgColor6 = new Color32(240, 50, 50, 255);
    private Color bgColor7 = new Color32(245, 90, 220, 255);
    private Color gColor0 = new Color32(100, 230, 255, 200);
    private Color gColor1 = new Color32(100, 255, 180, 200);
    private Color gColor2 = new Color32(210, 255, 100, 200);
    private Color gColor3 = new Color32(255, 255, 100, 200);
    private Color gColor4 = new Color32(100, 255, 200, 200);
    private Color gColor5 = new Color32(255, 80, 80, 200);
    private Color gColor6 = new Color32(210, 100, 200, 200);
    private Color gColor7 = new Color32(100, 120, 255, 200);

    private void Awake()
    {
        cameraMain = GetComponent<Camera>();
        gradientSpriteRenderer = gradient.GetComponent<SpriteRenderer>();
        GameController.OnGameHome += OnGameHome;
        GameController.OnGameContinue += OnGameContinue;
        GameController.OnGameOver += OnGameOver;
        GameController.OnLevelShieldDeplete += OnLevelShieldDeplete;
        GameController.OnPlayerTouchStart += OnPlayerTouchStart;
        GameController.OnPlayerTouchUp += OnPlayerTouchUp;
    }

    private void OnDestroy()
    {
        GameController.OnGameHome -= OnGameHome;
        GameController.OnGameContinue -= OnGameContinue;
        GameController.OnGameOver -= OnGameOver;
        GameController.OnLevelShieldDeplete -= OnLevelShieldDeplete;
        GameController.OnPlayerTouchStart -= OnPlayerTouchStart;
        GameController.OnPlayerTouchUp -= OnPlayerTouchUp;
    }

    /// <summary>
    /// Full reset for the home screen: it cancels any running tweens on this object so an
    /// unfinished colour fade or shake cannot overwrite the restored first colours.
    /// </summary>
    private void Init()
    {
        speedFactor = GameData.Instance.GetCurrentSpeedLevelData().factor;
        cameraSizeTo = 6f;
        speed = 0f;
        speedTarget = 0f;
        gradientSpriteRenderer.color = gColor0;
        cameraMain.backgroundColor = bgColor0;
        colorTime = 0f;
        changedColor0 = false;
        changedColor1 = false;
        changedColor2 = false;
        changedColor3 = false;
        changedColor4 = false;
        changedColor5 = false;
        changedColor6 = false;
        changedColor7 = false;
        position.Set(0f, 0f, -10f);
        transform.position = position;
        LeanTween.cancel(gameObject);
    }

    /// <summary>
    /// Unlike Init, this keeps the current colours, colour timer and step flags, so a continued
    /// game resumes the colour cycle where it was.
    /// </summary>
    private void InitContinue()
    {
        speedFactor = GameData.Instance.GetCurrentSpeedLevelData().factor;
        cameraSizeTo = 6f;
        speed = 0f;
        speedTarget = 0f;
        position.Set(0f, 0f, -10f);
        transform.position = position;
    }

    private void OnGameHome()
    {
        Init();
        state = State.IDLE;
    }

    private void OnGameContinue()
    {
        InitContinue();
        state = State.IDLE;
    }

    private void OnGameOver()
    {
        state = State.IDLE;
        // Shakes by rotating around the local x axis with an easeShake curve, repeated twice.
        LeanTween.rotateAroundLocal(gameObject, Vector3.right, 0.5f, 0.12f).setEase(LeanTweenType.easeShake).setLoopClamp().setRepeat(2);
    }

    private void LateUpdate()
    {
        // Zoom is eased every frame, even when idle, so a zoom started by touch up still finishes
        // after the state changes.
        cameraSize = cameraMain.orthographicSize;
        if (cameraSize != cameraSizeTo)
        {
            // With t = 10·deltaTime, at 60 fps each frame closes about a sixth of the gap to the
            // target size.
            cameraMain.orthographicSize = Mathf.Lerp(cameraSize, cameraSizeTo, 10f*Time.deltaTime);
        }
        if (state == State.IDLE)
        {
            return;
        }
        // The speed eases exponentially toward speedTarget. In PAUSE the target is 0, so the
        // camera keeps climbing while it slows down.
        speed = Mathf.Lerp(speed, speedTarget, speedEasing*Time.deltaTime);
        // x drifts toward the target's x, y climbs by the current speed, and z stays at -10 so the
        // camera stays in front of the 2D scene.
        position.Set(Mathf.Lerp(transform.position.x, target.transform.position.x, Time.deltaTime*0.8f), transform.position.y + speed*Time.deltaTime, -10f);
        transform.position = position;
        if (state == State.PAUSE)
        {
            return;
        }
        colorTime += Time.deltaTime;
        // The else-if chain starts at most one colour step per frame. Every 10 s the background
        // and gradient fade to the next colour over 0.6 s: 0→1 at 10 s and 6→7 at 70 s. At 80 s
        // they fade back to colour 0, and past 90 s the timer and flags reset, so the next step
        // comes 10 s later.
        if (colorTime > 10f && !changedColor1)
        {
            changedColor1 = true;
            LeanTween.value(gameObject, updateColor, bgColor0, bgColor1, 0.6f).setEase(LeanTweenType.easeOutQuad);
            LeanTween.value(gameObject, updateGradientColor, gColor0, gColor1, 0.6f).setEase(LeanTweenType.easeOutQuad);
        }
        else if (colorTime > 20f && !changedColor2)
        {
            changedColor2 = true;
            LeanTween.value(gameObject, updateColor, bgColor1, bgColor2, 0.6f).setEase(LeanTweenType.easeOutQuad);
            LeanTween.value(gameObject, updateGradientColor, gColor1, gColor2, 0.6f).setEase(LeanTweenType.easeOutQuad);
        }
        else if (colorTime > 30f && !changedColor3)
        {
            changedColor3 = true;
            LeanTween.value(gameObject, updateColor, bgColor2, bgColor3, 0.6f).setEase(LeanTweenType.easeOutQuad);
            LeanTween.value(gameObject, updateGradientColor, gColor2, gColor3, 0.6f).setEase(LeanTweenType.easeOutQuad);
        }
        else if (colorTime > 40f && !changedColor4)
        {
            changedColor4 = true;
            LeanTween.value(gameObject, updateColor, bgColor3, bgColor4, 0.6f).setEase(LeanTweenType.easeOutQuad);
            LeanTween.value(gameObject, updateGradientColor, gColor3, gColor4, 0.6f).setEase(LeanTweenType.easeOutQuad);
        }
        else if (colorTime > 50f && !changedColor5)
        {
            changedColor5 = true;
            LeanTween.value(gameObject, updateColor, bgColor4, bgColor5, 0.6f).setEase(LeanTweenType.easeOutQuad);
            LeanTween.value(gameObject, updateGradientColor, gColor4, gColor5, 0.6f).setEase(LeanTweenType.easeOutQuad);
        }
        else if (colorTime > 60f && !changedColor6)
        {
            changedColor6 = true;
            LeanTween.value(gameObject, updateColor, bgColor5, bgColor6, 0.6f).setEase(LeanTweenType.easeOutQuad);
            LeanTween.value(gameObject, updateGradientColor, gColor5, gColor6, 0.6f).setEase(LeanTweenType.easeOutQuad);
        }
        else if (colorTime > 70f && !changedColor7)
        {
            changedColor7 = true;
            LeanTween.value(gameObject, updateColor, bgColor6, bgColor7, 0.6f).setEase(LeanTweenType.easeOutQuad);
            LeanTween.value(gameObject, updateGradientColor, gColor6, gColor7, 0.6f).setEase(LeanTweenType.easeOutQuad);
        }
        else if (colorTime > 80f && !changedColor0)
        {
            changedColor0 = true;
            LeanTween.value(gameObject, updateColor, bgColor7, bgColor0, 0.6f).setEase(LeanTweenType.easeOutQuad);
            LeanTween.value(gameObject, updateGradientColor, gColor7, gColor0, 0.6f).setEase(LeanTweenType.easeOutQuad);
        }
        else if (colorTime > 90f)
        {
            colorTime = 0f;
            changedColor0 = false;
            changedColor1 = false;
            changedColor2 = false;
            changedColor3 = false;
            changedColor4 = false;
            changedColor5 = false;
            changedColor6 = false;
            changedColor7 = false;
        }
    }

    private void updateColor(Color color)
    {
        cameraMain.backgroundColor = color;
    }

    private void updateGradientColor(Color color)
    {
        gradientSpriteRenderer.color = color;
    }

    /// <summary>
    /// The depleted object is not used; every depletion triggers the same shake, shorter and weaker
    /// than the game-over one.
    /// </summary>
    private void OnLevelShieldDeplete(GameObject go)
    {
        LeanTween.rotateAroundLocal(gameObject, Vector3.right, 0.3f, 0.1f).setEase(LeanTweenType.easeShake).setLoopClamp().setRepeat(2);
    }

    private void OnPlayerTouchStart()
    {
        state = State.PLAY;
        cameraSizeTo = 5.5f;
        speedTarget = speedStart*speedFactor;
        // Easing is slower when speeding up.
        speedEasing = 2f;
    }

    private void OnPlayerTouchUp()
    {
        state = State.PAUSE;
        cameraSizeTo = 6f;
        speedTarget = 0f;
        // A higher easing when stopping makes the camera slow down twice as fast as it sped up.
        speedEasing = 4f;
    }

    private enum State
    {
        IDLE,
        PLAY,
        PAUSE
    }
}
