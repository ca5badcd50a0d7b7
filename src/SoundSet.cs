/*
 * Serializable group of Sound entries under one game label.
 */
using UnityEngine;

[System.Serializable]
public class SoundSet
{
    public string game;
    public Sound[] sounds;
}
