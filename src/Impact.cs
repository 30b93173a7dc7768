/*
 * Plays a random clip from impactClips once on spawn. The array needs at least one entry, and a
 * null entry plays nothing.
 */
using UnityEngine;

public class Impact : MonoBehaviour
{
    [SerializeField] private AudioSource source;
    [SerializeField] private AudioClip[] impactClips;
    void Start()
    {
        source = GetComponent<AudioSource>();
        AudioClip impactSound = impactClips[Random.Range(0, impactClips.Length)];
        if(impactSound != null)
        {
            source.PlayOneShot(impactSound);
        }
    }
}
