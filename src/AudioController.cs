/*
 * Manages game audio. It keeps separate on/off flags for music and effects, saving them to the
 * PlayerPrefs keys "Music" and "Sound". It plays named clips that it looks up in a SoundContainer,
 * and it mutes music while an ad is shown. Awake first restores the flags, which also applies mute
 * state to the sources. Then the first instance becomes the static Instance, subscribes to the ad
 * events and survives scene loads. Effects use EffectSource first and AdditionalEffectSource when
 * the first is busy with another clip. Coin pickups rise in pitch when collected in quick
 * succession, and every other effect resets pitch to 1.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AudioController : MonoBehaviour
{
    public static AudioController Instance;

    public AudioSource ButtonClick;
    public AudioSource MusicSource;
    public AudioSource EffectSource;
    public AudioSource AdditionalEffectSource;

    public SoundContainer SoundContainer;

    /// <summary>
    /// The setter mutes or unmutes the three effect sources, but not MusicSource. It writes "Sound"
    /// as 1 or 0 and saves immediately, so each assignment hits disk.
    /// </summary>
    public bool IsEnableSound
    {
        get
        {
            return _isEnableSound;
        }
        set
        {
            _isEnableSound = value;

            if (!value)
            {
                ButtonClick.mute = true;
                EffectSource.mute = true;
                AdditionalEffectSource.mute = true;
                PlayerPrefs.SetInt("Sound", 0);
            }
            else
            {
                ButtonClick.mute = false;
                EffectSource.mute = false;
                AdditionalEffectSource.mute = false;
                PlayerPrefs.SetInt("Sound", 1);
            }

            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// The setter only touches MusicSource and the "Music" key. Music that was stopped stays
    /// stopped when unmuted, because playback is started separately by EnableMusic.
    /// </summary>
    public bool IsEnableMusic
    {
        get
        {
            return _isEnableMusic;
        }
        set
        {
            _isEnableMusic = value;

            if (!value)
            {
                MusicSource.mute = true;
                PlayerPrefs.SetInt("Music", 0);
            }
            else
            {

                MusicSource.mute = false;
                PlayerPrefs.SetInt("Music", 1);
            }

            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Backing flags read directly by the effect players and by OnAdFinished, so the checks bypass
    /// the property setters.
    /// </summary>
    private bool _isEnableMusic, _isEnableSound;

    /// <summary>
    /// Time.time of the previous coin sound, used to detect a pickup streak within one second.
    /// </summary>
    private float CallPitchTime;
    private float _currentPitch;

    private void Awake()
    {
        // A missing "Music" key is treated as the first launch and both settings default to on.
        // The property setters run here, so all four AudioSource fields must already be assigned
        // when Awake runs.
        if (!PlayerPrefs.HasKey("Music"))
        {
            PlayerPrefs.SetInt("Music", 1);
            PlayerPrefs.SetInt("Sound", 1);
            IsEnableMusic = true;
            IsEnableSound = true;
        }
        else
        {
            IsEnableMusic = PlayerPrefs.GetInt("Music") == 1;
            IsEnableSound = PlayerPrefs.GetInt("Sound") == 1;
        }

        // Only the first instance subscribes to the ad events. This requires AdsManager.Instance
        // to exist before this Awake runs.
        if (Instance == null)
        {
            Instance = this;
            BraroRix.Ads.AdsManager.Instance.AdShowed += OnAdShowed;
            BraroRix.Ads.AdsManager.Instance.AdFinished += OnAdFinished;
            DontDestroyOnLoad(gameObject);
        }

    }

    /// <summary>
    /// Music is unmuted only if the user setting allows it, so the end of an ad does not override a
    /// user's mute.
    /// </summary>
    private void OnAdFinished()
    {
        if (_isEnableMusic)
        {
            MusicSource.mute = false;
        }
    }

    private void OnAdShowed()
    {
        MusicSource.mute = true;
    }

    /// <summary>
    /// Enumerable.First throws if no entry is named "GameMusic". Setting the clip does not start
    /// playback; EnableMusic does.
    /// </summary>
    public void LoadGameMusic()
    {
        var music = SoundContainer.Sounds.First(x => x.Name == "GameMusic");
        MusicSource.clip = music.Clip;
    }

    public void LoadMenuMusic()
    {
        var music = SoundContainer.Sounds.First(x => x.Name == "MenuMusic");
        MusicSource.clip = music.Clip;
    }
    /// <summary>
    /// Менеджер начинает отыгрывать.
    /// </summary>
    public void EnableMusic()
    {
        // Restoring full volume undoes any fade left by MusicVolumeDown.
        MusicSource.volume = 1;
        MusicSource.Play();
    }
    /// <summary>
    /// Менеджер прекращает отыгрывать.
    /// </summary>
    public void DisableMusic()
    {
        if (MusicSource != null)
        {
            MusicSource.Stop();
        }
    }
    /// <summary>
    /// Отыигрывает звук при нажатии кнопки.
    /// </summary>
    public void OnButtonClick()
    {
        ButtonClick.Play();
    }

    public void TurnSound()
    {
        PlaySound("Turn");
    }

    public void CrashSound()
    {
        PlaySound("Crash");
    }

    public void ReviveSound()
    {
        PlaySound("Revive");
    }

    public void PowerUpOn()
    {
        PlaySound("CollectPowerup");
    }

    public void VolumeDown()
    {
        StartCoroutine(MusicVolumeDown());
    }

    /// <summary>
    /// Fades music linearly from 1 toward 0 over about one second of frame time. At timer 0.5 the
    /// volume is 0.5. The loop ends once timer reaches 1, so the last volume set is the one from
    /// the final frame below 1. The volume is not restored here.
    /// </summary>
    private IEnumerator MusicVolumeDown()
    {
        float timer = 0.0f;
        while (timer < 1.0f)
        {
            MusicSource.volume = Mathf.Lerp(1, 0, timer);
            timer += Time.deltaTime;
            yield return null;
        }
    }

    public void PowerUpOff()
    {
        PlaySound("PowerDown");
    }

    public void CollectCoin()
    {
        PlayPitchSound("CollectCoin");
    }

    /// <summary>
    /// Stops and clears whichever effect source currently holds the named clip. Both sources are
    /// checked, since either may hold it.
    /// </summary>
    private void StopSound(string soundName)
    {
        var sound = SoundContainer.Sounds.First(x => x.Name == soundName);

        if (EffectSource.clip == sound.Clip)
        {
            EffectSource.Stop();
            EffectSource.clip = null;
        }

        if (AdditionalEffectSource.clip == sound.Clip)
        {
            AdditionalEffectSource.Stop();
            AdditionalEffectSource.clip = null;
        }

    }

    /// <summary>
    /// A call within one second of the previous one raises pitch by 0.2, capped at 3; otherwise
    /// pitch drops to 1. Coins at t=5, 5.4 and 5.9 give pitch 1, 1.2 and 1.4, and a coin at 7.5
    /// resets to 1. The streak is tracked even when sound is disabled, because the check comes
    /// before the early return.
    /// </summary>
    private void PlayPitchSound(string soundName)
    {
        Debug.Log("[PITCH] Delta: " + (Time.time - CallPitchTime));

        if (Time.time - CallPitchTime < 1.0f)
        {
            // The compound assignment inside Clamp adds 0.2 before clamping to [1, 3], so the cap
            // is reached after ten quick pickups.
            _currentPitch = Mathf.Clamp(_currentPitch += 0.2f, 1, 3);
            CallPitchTime = Time.time;
        }
        else
        {
            _currentPitch = 1;
            CallPitchTime = Time.time;
        }

        if (!_isEnableSound) return;

        var sound = SoundContainer.Sounds.First(x => x.Name == soundName);

        // If the primary source is playing a different clip, the sound goes to the second source;
        // if it is playing the same clip, the primary restarts it. When both are busy, the second
        // source's clip is replaced.
        if (EffectSource.isPlaying && EffectSource.clip != sound.Clip)
        {
            AdditionalEffectSource.clip = sound.Clip;
            AdditionalEffectSource.loop = sound.Loop;
            AdditionalEffectSource.volume = sound.Volume;
            AdditionalEffectSource.pitch = _currentPitch;
            AdditionalEffectSource.Play();
        }
        else
        {
            EffectSource.pitch = _currentPitch;
            EffectSource.clip = sound.Clip;
            EffectSource.loop = sound.Loop;
            EffectSource.volume = sound.Volume;
            EffectSource.Play();
        }
    }

  

    /// <summary>
    /// Pitch is reset to 1 on both sources even when sound is off, so a coin streak never pitches
    /// other effects. CallPitchTime is left unchanged, so a coin right after this continues from 1
    /// to 1.2.
    /// </summary>
    private void PlaySound(string soundName)
    {
        _currentPitch = 1;
        EffectSource.pitch = _currentPitch;
        AdditionalEffectSource.pitch = _currentPitch;

        if (!_isEnableSound) return;

        var sound = SoundContainer.Sounds.First(x => x.Name == soundName);

        if (EffectSource.isPlaying && EffectSource.clip != sound.Clip)
        {
            AdditionalEffectSource.clip = sound.Clip;
            AdditionalEffectSource.loop = sound.Loop;
            AdditionalEffectSource.volume = sound.Volume;
            AdditionalEffectSource.Play();
        }
        else
        {
            EffectSource.clip = sound.Clip;
            EffectSource.loop = sound.Loop;
            EffectSource.volume = sound.Volume;
            EffectSource.Play();
        }
    }
}
