using UnityEngine;

/// <summary>
/// Plays sounds by name from the set whose game is GameManager.gamestyle.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public SoundSet[] soundSets;

    // Start is called before the first frame update
    void Start()
    {
        foreach (SoundSet set in soundSets)
        {
            foreach (Sound s in set.sounds)
            {
                s.source = gameObject.AddComponent<AudioSource>();
                s.source.clip = s.file;
                s.source.pitch = s.pitch;
                s.source.loop = s.loop;
            }
        }
    }

    public void PlaySound(string name)
    {
        foreach (SoundSet set in soundSets)
        {
            if (set.game != GameManager.gamestyle) { continue; }
            foreach (Sound s in set.sounds)
            {
                if (s.name == name)
                {
                    // Sound effects follow the SFX setting, everything else the music setting.
                    s.source.volume = s.volume * (s.isSFX ? Settings.sfxVolume : Settings.musicVolume);
                    s.source.Play();
                    return;
                }
            }
        }
    }
}
