using System.Collections;
using UnityEngine;

/// <summary>
/// The level music; upgrades and secrets mute it so their clip is heard alone.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class BackgroundMusic : MonoBehaviour
{
    private AudioSource source;

    private void Awake()
    {
        source = GetComponent<AudioSource>();
    }

    public void Mute()
    {
        source.mute = true;
    }

    public void Unmute(float delay)
    {
        // Only the latest delay counts, so overlapping mutes end together.
        StopAllCoroutines();
        StartCoroutine(UnmuteAfter(delay));
    }

    private IEnumerator UnmuteAfter(float delay)
    {
        yield return new WaitForSeconds(delay);
        source.mute = false;
    }
}
