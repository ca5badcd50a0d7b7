/*
 * Serializable settings for one audio clip: volume, pitch and looping, with source hidden from the
 * Inspector.
 */
using UnityEngine;

[System.Serializable]
public class Sound
{
    public string name;
    public AudioClip file;

    [Range(0f, 1f)]
    public float volume = 1f;
    [Range(.1f, 2f)]
    public float pitch = 1f;

    public bool loop;
    public bool isSFX;

    [HideInInspector]
    public AudioSource source;
}
