/*
 * Plays the game's sound effects through one persistent instance reached by the static
 * soundController field. Each effect method plays its clip with PlayOneShot on an AudioSource
 * chosen for that effect. SoundOn and SoundOff mute or unmute every source together and record the
 * choice in PlayerPrefs under the SOUND key.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundController : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance's Awake and null until that runs.
    /// </summary>
    public static SoundController soundController;

    #region AudioSource

    /// <summary>
    /// Shared by the button and drop clips; the other effects use other sources.
    /// </summary>
    public AudioSource _audio;

    public AudioSource _audioSelect;

    public AudioSource _audioClearItem;

    public AudioSource _audioClearItem_1;

    public AudioSource _audioCombo;

    public AudioSource _audioFaild;

    public AudioSource _audioPopup;

    public AudioSource _audioHighScore;

    public AudioSource _audioCounter;

    public AudioSource _audioFireWork;

    #endregion

    #region AudioClip

    public AudioClip button;

    public AudioClip tapItem;

    public AudioClip dropItem;

    public AudioClip clearItem;

    public AudioClip[] clipCombo;

    public AudioClip showPopup;

    public AudioClip hidePopup;

    public AudioClip highScore;

    public AudioClip soundLose;
    
    public AudioClip counter;
    
    public AudioClip fireWork;

    #endregion

    /// <summary>
    /// Keeps the first instance alive across scene loads and destroys the whole GameObject of any
    /// later duplicate, so the static field keeps pointing at the first one.
    /// </summary>
    void Awake()
    {
        if (soundController == null)
        {
            soundController = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void ButtonClick_1(float timeDelay = 0)
    {
        _audio.PlayOneShot(button);
    }

    public void SelectItem()
    {
        _audioSelect.PlayOneShot(tapItem);
    }

    public void DropItem()
    {
        _audio.PlayOneShot(dropItem);
    }

    public void Clear()
    {
        StartCoroutine(ClearJewel());
    }

    /// <summary>
    /// Plays the clear clip twice, 0.2 seconds apart, on two separate sources; Clear starts it as a
    /// coroutine so the WaitForSeconds delay takes effect.
    /// </summary>
    public IEnumerator ClearJewel()
    {
        _audioClearItem.PlayOneShot(clearItem);
        yield return new WaitForSeconds(0.2f);
        _audioClearItem_1.PlayOneShot(clearItem);
    }

    #region Popup
    public void ShowPopup()
    {
        _audioPopup.PlayOneShot(showPopup);
    }

    public void HidePopup()
    {
        _audioPopup.PlayOneShot(hidePopup);
    }

    #endregion
    public void SoundLose()
    {
        _audioFaild.PlayOneShot(soundLose);
    }

    /// <summary>
    /// total indexes clipCombo directly, so it must lie between 0 and clipCombo.Length - 1; with
    /// three clips, passing 3 throws IndexOutOfRangeException.
    /// </summary>
    public void Combo(int total)
    {
        _audioCombo.PlayOneShot(clipCombo[total]);
    }

    public void HighScore()
    {
        _audioHighScore.PlayOneShot(highScore);
    }
    
    public void CountScore()
    {
        _audioCounter.PlayOneShot(counter);
    }

    public void FireWork()
    {
        _audioFireWork.PlayOneShot(fireWork);
    }

    #region SoundController
    /// <summary>
    /// Unmutes all ten sources and stores ON under the SOUND key, which SoundOff overwrites with
    /// OFF.
    /// </summary>
    public void SoundOn()
    {
        _audio.mute = false;

        _audioSelect.mute = false;

        _audioClearItem.mute = false;

        _audioClearItem_1.mute = false;

        _audioCombo.mute = false;

        _audioFaild.mute = false;

        _audioPopup.mute = false;

        _audioHighScore.mute = false;

        _audioCounter.mute = false;

        _audioFireWork.mute = false;

        PlayerPrefs.SetString("SOUND", "ON");
    }

    public void SoundOff()
    {
        _audio.mute = true;

        _audioSelect.mute = true;

        _audioClearItem.mute = true;

        _audioClearItem_1.mute = true;

        _audioCombo.mute = true;

        _audioFaild.mute = true;

        _audioPopup.mute = true;

        _audioHighScore.mute = true;

        _audioCounter.mute = true;

        _audioFireWork.mute = true;

        PlayerPrefs.SetString("SOUND", "OFF");
    }
    #endregion
}
