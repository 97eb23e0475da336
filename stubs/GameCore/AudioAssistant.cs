// Stand-in for the match-3 engine library's AudioAssistant (library not available): sound is not
// played; the assistant keeps the track, the last sound and the volumes the game sets.
using Yurowm.GameCore;
public class AudioAssistant : MonoBehaviourAssistant<AudioAssistant>
{
    public static string track = "";
    public static string lastShot = "";

    public bool mute;
    public float sfxVolume = 1;
    public float musicVolume = 1;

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
        sfxVolume = volume;
    }

    public void ChangeMusicVolume(float volume)
    {
        musicVolume = volume;
    }
}
