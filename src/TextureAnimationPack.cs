using System;
using UnityEngine;

/// <summary>
/// A flipbook for AnimatedTexture: each frame shows for frameRate plus its own delay.
/// </summary>
public class TextureAnimationPack : ScriptableObject
{
    public float frameRate = 0.1f;
    public Frame[] frames;

    [Serializable]
    public class Frame
    {
        public Texture2D texture;
        public float delay;
    }
}
