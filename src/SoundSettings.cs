/*
 * Serializable container for music and sound volume values stored as floats.
 */
using System;

[Serializable]
public class SoundSettings
{
    public float musicVolume;
    public float soundVolume;

}
