/*
 * Cycles a renderer's main texture through the frames of a TextureAnimationPack. Update starts a
 * swap only while readyToSwapTexture is set. SwapTexture clears that flag and starts a Delay
 * coroutine, which sets it again after frameRate plus that frame's own delay, so only one timer
 * runs at a time.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class AnimatedTexture : MonoBehaviour
{
    private Renderer rend;
    private Material material;

    private float frameRate = 0.1f;
    public TextureAnimationPack animation;
    private bool readyToSwapTexture;

    private int textureIndex;

    void Start()
    {
        rend = GetComponent<Renderer>();
        if (rend) material = rend.material;
        readyToSwapTexture = true;

        if (animation) frameRate = animation.frameRate;
    }

    void Update()
    {
        if (readyToSwapTexture && rend && material && animation) SwapTexture();
    }

    private void SwapTexture()
    {
        // Wraps back to the first frame once the index passes the last one.
        if (textureIndex >= animation.frames.Length) textureIndex = 0;
        readyToSwapTexture = false;
        material.mainTexture = animation.frames[textureIndex].texture;
        StartCoroutine(Delay(animation.frames[textureIndex].delay));
        textureIndex++;
    }

    IEnumerator Delay(float delay)
    {
        yield return new WaitForSeconds(frameRate + delay);
        readyToSwapTexture = true;
    }
}
