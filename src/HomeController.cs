/*
 * Runs the home screen. On start it hides the banner ad, applies the saved sound and music
 * choices, and starts background music. The settings button, or Escape, slides the music, sound,
 * rate and exit buttons along x. They move out from a shared settings point to their own spots, or
 * back again. CheckMove blocks new toggles for 0.4 s, which is longer than any slide takes. The
 * sound and music buttons flip their flags and icons, where sprite index 1 means on and 0 means
 * off.
 */
using System.Collections;
using System.Collections.Generic;
using BRIRARA_Lib;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HomeController : MonoBehaviour
{
    /// <summary>
    /// vtSetting is the point every panel button slides from and back to. The other vectors are
    /// each button's open spot, and only their x is animated.
    /// </summary>
    public Vector2 vtSetting;
    public Vector2 vtExit;
    public Vector2 vtRate;
    public Vector2 vtSound;
    public Vector2 vtMusic;
    public RectTransform rtExit;
    public RectTransform rtRate;
    public RectTransform rtSound;
    public RectTransform rtMusic;
    public Image imgSound;
    public Sprite[] spriteSound;
    public Image imgMusic;
    public Sprite[] spriteMusic;
    private bool isSetting = false;
    private bool isSound = true;
    private bool isMusic = true;
    private bool isMoving = false;

    private void Start()
    {
        BRIRARA_Lib.brirara_Lib.googleMobileAdsController.HideBanner();
        SettingSound_Music();
        MusicController.musicController.PlayBackground();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ButtonSetting();
        }
    }

    /// <summary>
    /// Any stored value other than exactly "ON" counts as off, including a key that was never set.
    /// </summary>
    public void SettingSound_Music()
    {
        if (PlayerPrefs.GetString("SOUND").Equals("ON"))
        {
            imgSound.sprite = spriteSound[1];
            isSound = true;
            SoundController.soundController.SoundOn();
        }
        else
        {
            imgSound.sprite = spriteSound[0];
            isSound = false;
            SoundController.soundController.SoundOff();
        }
        if (PlayerPrefs.GetString("MUSIC").Equals("ON"))
        {
            imgMusic.sprite = spriteMusic[1];
            isMusic = true;
            MusicController.musicController.MusicOn();
        }
        else
        {
            imgMusic.sprite = spriteMusic[0];
            isMusic = false;
            MusicController.musicController.MusicOff();
        }
    }

    #region Button

    public void ButtonPlay()
    {
        SoundController.soundController.ButtonClick_1();
        SceneManager.LoadSceneAsync(Units.GAMEPLAY_SCENE);
    }

    public void ButtonSetting()
    {
        // Without this guard, a second press mid-slide would start coroutines that fight over the
        // same anchoredPosition.
        if (isMoving) return;

        SoundController.soundController.ButtonClick_1();
        // Started before the branch, so the lock covers both opening and closing.
        StartCoroutine(CheckMove());
        if (!isSetting)
        {
            isSetting = true;
            // The delays and durations add up to the same end time for all four buttons: 0+0.25,
            // 0.05+0.2, 0.1+0.15 and 0.15+0.1 each reach 0.25 s.
            StartCoroutine(MoveTo(rtMusic, vtSetting, vtMusic, 0.25f));
            StartCoroutine(MoveTo(rtSound, vtSetting, vtSound, 0.2f, 0.05f));
            StartCoroutine(MoveTo(rtRate, vtSetting, vtRate, 0.15f, 0.1f));
            StartCoroutine(MoveTo(rtExit, vtSetting, vtExit, 0.1f, 0.15f));
        }
        else
        {
            isSetting = false;
            // Closing uses no delays. All four start together, so exit arrives first at 0.1 s and
            // music last at 0.25 s.
            StartCoroutine(MoveTo(rtExit, vtExit, vtSetting, 0.1f));
            StartCoroutine(MoveTo(rtRate, vtRate, vtSetting, 0.15f));
            StartCoroutine(MoveTo(rtSound, vtSound, vtSetting, 0.2f));
            StartCoroutine(MoveTo(rtMusic, vtMusic, vtSetting, 0.25f));
        }
    }

    /// <summary>
    /// Only x is interpolated, and y is held at start.y. Lerp clamps its factor at 1, so the final
    /// frame, where time passes timeMove, lands exactly on end.x. For example, with timeMove 0.25
    /// and time 0.1, the button is 40% of the way. If timeMove is 0, the loop never runs and the
    /// button is not moved.
    /// </summary>
    public IEnumerator MoveTo(RectTransform rt, Vector2 start, Vector2 end, float timeMove, float timeDelay = 0)
    {
        yield return new WaitForSeconds(timeDelay);
        float time = 0;
        while (time < timeMove)
        {
            time += Time.deltaTime;
            float xTransform = Mathf.Lerp(start.x, end.x, time / timeMove);
            rt.anchoredPosition = new Vector2(xTransform, start.y);
            yield return null;
        }
    }

    public IEnumerator CheckMove()
    {
        isMoving = true;
        yield return new WaitForSeconds(0.4f);
        isMoving = false;
    }

    public void ButtonExit()
    {
        SoundController.soundController.ButtonClick_1();
        Application.Quit();
    }

    public void ButtonRate()
    {
        SoundController.soundController.ButtonClick_1();
        brirara_Lib.Rate();
    }

    public void ButtonSound()
    {
        SoundController.soundController.ButtonClick_1();
        if (isSound)
        {
            isSound = false;
            imgSound.sprite = spriteSound[0];
            SoundController.soundController.SoundOff();
        }
        else
        {
            isSound = true;
            imgSound.sprite = spriteSound[1];
            SoundController.soundController.SoundOn();
        }
    }

    public void ButtonMusic()
    {
        SoundController.soundController.ButtonClick_1();
        if (isMusic)
        {
            isMusic = false;
            imgMusic.sprite = spriteMusic[0];
            MusicController.musicController.MusicOff();
        }
        else
        {
            isMusic = true;
            imgMusic.sprite = spriteMusic[1];
            MusicController.musicController.MusicOn();
        }
    }

    #endregion
}
