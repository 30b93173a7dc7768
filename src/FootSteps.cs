/*
 * Plays a footstep sound chosen by the ground under the object while its parent PlayerController's
 * CharacterController is moving. Update casts a ray one unit down, maps the hit collider's tag to
 * a clip array and starts FootstepPlay, whose canStep flag limits steps to one per delay seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FootSteps : MonoBehaviour
{
    [SerializeField]
    private AudioSource source;
    [SerializeField]
    private GameObject player;
    [SerializeField]
    private AudioClip[] defaultFootsteps, dirtFootsteps, rockFootsteps, metalFootsteps, waterFootsteps;
    private bool canStep = true;
    [SerializeField]
    public float delay;
    public float stepsDelay = 0.5f;

    void Awake()
    {
        // Both references are replaced at start, so values set in the Inspector for source and
        // player are overwritten.
        source = GetComponent<AudioSource>();
        player = GetComponentInParent<PlayerController>().gameObject;
    }

    void Update()
    {
        Vector3 speed = player.GetComponent<CharacterController>().velocity;
        // Speeds below 0.1 units per second, and frames while a step is still waiting out its
        // delay, play nothing.
        if (speed.magnitude >= 0.1f && canStep)
        {
            RaycastHit hit;
            // Nothing plays when no collider lies within one unit below; a hit with any tag other
            // than the four listed uses defaultFootsteps.
            if (Physics.Raycast(transform.position, -Vector3.up, out hit, 1))
            {
                if (hit.collider.tag == "Dirt")
                {
                    AudioClip clip = dirtFootsteps[Random.Range(0, dirtFootsteps.Length)];
                    StartCoroutine(FootstepPlay(clip));
                }
                else if (hit.collider.tag == "Rock")
                {
                    AudioClip clip = rockFootsteps[Random.Range(0, rockFootsteps.Length)];
                    StartCoroutine(FootstepPlay(clip));
                }
                else if (hit.collider.tag == "Metal")
                {
                    AudioClip clip = metalFootsteps[Random.Range(0, metalFootsteps.Length)];
                    StartCoroutine(FootstepPlay(clip));
                }
                else if (hit.collider.tag == "Water")
                {
                    AudioClip clip = waterFootsteps[Random.Range(0, waterFootsteps.Length)];
                    StartCoroutine(FootstepPlay(clip));
                }
                else
                {
                    AudioClip clip = defaultFootsteps[Random.Range(0, defaultFootsteps.Length)];
                    StartCoroutine(FootstepPlay(clip));
                }
            }              
        }
        
    }

    private IEnumerator FootstepPlay(AudioClip clip)
    {
        // Cleared before the first yield, so it is already false when the next Update runs: with
        // delay 0.4, steps play at most every 0.4 seconds.
        canStep = false;
        source.PlayOneShot(clip);
        yield return new WaitForSeconds(delay);
        canStep = true;
        yield return null;
    }
}
