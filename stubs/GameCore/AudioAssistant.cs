// Stand-in for the match-3 engine library's AudioAssistant (library not available): sound is not
// played; the assistant keeps the track and the last sound, and keeps the volumes and mute the game
// sets in PlayerPrefs, so that they hold after a restart (the game never sets them at start).
using UnityEngine;
using Yurowm.GameCore;
public class AudioAssistant : MonoBehaviourAssistant<AudioAssistant>
{
    public static string track = "";
    public static string lastShot = "";

    public bool mute
    {
        get { return PlayerPrefs.GetInt("audio.mute", 0) == 1; }
        set { PlayerPrefs.SetInt("audio.mute", value ? 1 : 0); }
    }

    public float sfxVolume
    {
        get { return PlayerPrefs.GetFloat("audio.sfx.volume", 1); }
    }

    public float musicVolume
    {
        get { return PlayerPrefs.GetFloat("audio.music.volume", 1); }
    }

    public static void Shot(string clip)
    {
        lastShot = clip;
    }

    public static void PlayTrack(string name)
    {
        track = name;
    }

    public void ChangeSFXVolume(float volume)
    {
        PlayerPrefs.SetFloat("audio.sfx.volume", volume);
    }

    public void ChangeMusicVolume(float volume)
    {
        PlayerPrefs.SetFloat("audio.music.volume", volume);
    }
}
