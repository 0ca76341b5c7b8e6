/*
 * Plays looping background music while the player holds a touch and fades it out when the touch is
 * released, driven entirely by GameController events. Touch start and touch up set the
 * fadeIn/fadeOut flags, Update moves the volume toward its target each frame, and game start or
 * continue resets the volume to silence so the next touch fades in from zero. Home and game over
 * stop playback outright.
 */
using UnityEngine;

public class BgMusic : MonoBehaviour
{
    private AudioSource sound;
    /// <summary>
    /// Tracked volume that Update adjusts and copies to the AudioSource; it is kept here so fades
    /// continue from the last value.
    /// </summary>
    private float volume;
    private bool fadeOut;
    private bool fadeIn = true;

    private void Awake()
    {
        sound = GetComponent<AudioSource>();
        GameController.OnGameHome += OnGameHome;
        GameController.OnGameStart += OnGameStart;
        GameController.OnGameContinue += OnGameContinue;
        GameController.OnGameOver += OnGameOver;
        GameController.OnPlayerTouchStart += OnPlayerTouchStart;
        GameController.OnPlayerTouchUp += OnPlayerTouchUp;
    }

    private void Update()
    {
        // Fading runs only while the clip is playing, so once it is paused or stopped the volume
        // stays where it was left.
        if (sound.isPlaying)
        {
            // The check comes before the add, so the volume can end slightly above 0.5; from 0 the
            // fade-in takes about 0.83 s (0.5 / 0.6).
            if (fadeIn && volume < 0.5f)
            {
                volume += 0.6f*Time.deltaTime;
            }
            else if (fadeOut && volume >= 0.1f)
            {
                volume -= 1f*Time.deltaTime;
            }
            else if (fadeOut && volume < 0.1f)
            {
                sound.Pause();
            }
            sound.volume = volume;
        }
    }

    private void OnDestroy()
    {
        GameController.OnGameHome -= OnGameHome;
        GameController.OnGameStart -= OnGameStart;
        GameController.OnGameContinue -= OnGameContinue;
        GameController.OnGameOver -= OnGameOver;
        GameController.OnPlayerTouchStart -= OnPlayerTouchStart;
        GameController.OnPlayerTouchUp -= OnPlayerTouchUp;
    }

    private void OnGameHome()
    {
        if (sound.isPlaying)
        {
            sound.Stop();
        }
    }

    private void OnGameStart()
    {
        volume = 0f;
        sound.volume = volume;
    }

    private void OnGameContinue()
    {
        volume = 0f;
        sound.volume = volume;
    }

    private void OnGameOver()
    {
        if (sound.isPlaying)
        {
            sound.Stop();
        }
    }

    private void OnPlayerTouchStart()
    {
        fadeIn = true;
        fadeOut = false;
        // Playback starts only if music is enabled in GameData and nothing is playing yet.
        if (GameData.Instance.GetMusicOn() && !sound.isPlaying)
        {
            sound.loop = true;
            sound.Play();
        }
    }

    private void OnPlayerTouchUp()
    {
        fadeIn = false;
        fadeOut = true;
    }
}
