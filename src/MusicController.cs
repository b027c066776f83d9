using UnityEngine;

/// <summary>
/// Background music. Like SoundController, the first instance is kept through scene loads, and
/// "MUSIC" keeps "ON" or "OFF" in PlayerPrefs.
/// </summary>
public class MusicController : MonoBehaviour
{
    public static MusicController musicController;

    public AudioSource _audioBackground;

    void Awake()
    {
        if (musicController == null)
        {
            musicController = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void PlayBackground()
    {
        if (!_audioBackground.isPlaying)
        {
            _audioBackground.Play();
        }
    }

    public void MusicOn()
    {
        _audioBackground.mute = false;
        PlayerPrefs.SetString("MUSIC", "ON");
    }

    public void MusicOff()
    {
        _audioBackground.mute = true;
        PlayerPrefs.SetString("MUSIC", "OFF");
    }
}
