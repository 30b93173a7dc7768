/*
 * Runs an explosion once, on spawn. It can play a random clip, damages everything found in a
 * sphere of radius, and then plays a sprite flip-book before removing itself. Player, enemy and
 * prop types are checked separately, so one object can be hit through several of these components.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent (typeof (AudioSource))]
public class Explosion : MonoBehaviour
{
    [SerializeField] private float destroyDelay = 1f;
    [SerializeField] private float delay = 0.1f;
    
    [SerializeField] private int enemyDamage;
    [SerializeField] private int playerDamage;
    [SerializeField] private float shakeDuration;
    [SerializeField] private float shakeMagnitude;
    [SerializeField] private float radius;
    [SerializeField] private GameObject bloosSplash;
    [SerializeField] private SpriteRenderer render;
    [Header("Animation")]
    [SerializeField] private Sprite[] frames;
    [Header("Sounds")]
    [SerializeField] bool hasSound;
    [SerializeField] private AudioSource source;
    [SerializeField] private AudioClip[] clip;
    private bool exploded;

    private void Start()
    {
        // With hasSound set, clip needs at least one entry. A null entry just means no sound
        // plays.
        if(hasSound)
        {
            source = GetComponent<AudioSource>();
            AudioClip clipSound = clip[Random.Range(0, clip.Length)];
            if(clipSound != null)
            {
                source.PlayOneShot(clipSound);
            }
        }
        render = GetComponentInChildren<SpriteRenderer>();
        // With both damage values at zero, the explosion is only a visual and does no overlap
        // check.
        if(enemyDamage > 0 || playerDamage > 0)
        {
            // Every collider in the radius is checked, but an object with several colliders is
            // damaged only once.
            Collider[] cols = Physics.OverlapSphere(transform.position, radius);
            HashSet<GameObject> damaged = new HashSet<GameObject>();
            foreach(Collider col in cols)
            {
                if(!damaged.Add(col.gameObject)) continue;
                PlayerController player = col.GetComponent<PlayerController>();
                EnemyController enemy = col.GetComponent<EnemyController>();
                Destructive destructive = col.GetComponent<Destructive>();
                EnemyAI enemyAI = col.GetComponent<EnemyAI>();
                if(player)
                {
                    player.GetComponent<HealthSystem>().DamageDeal(playerDamage, playerDamage, true);
                    StartCoroutine(player.GetComponentInChildren<CameraShake>().Shake(0.0f, 0f));
                    // Both shakes are started in the same frame, the zero-length one first.
                    StartCoroutine(player.GetComponentInChildren<CameraShake>().Shake(shakeDuration, shakeMagnitude));

                }
                if(enemy)
                {
                    enemy.TakeDamage(enemyDamage);
                    if(enemy.hasBlood == true)
                    {
                        // The four splashes are stacked from 1.25 down to 0.5 units above the
                        // enemy's origin, each with a random rotation.
                        Instantiate(bloosSplash, enemy.transform.position + new Vector3(0f, 1.25f, 0f), Random.rotation);
                        Instantiate(bloosSplash, enemy.transform.position + new Vector3(0f, 1f, 0f), Random.rotation);
                        Instantiate(bloosSplash, enemy.transform.position + new Vector3(0f, 0.75f, 0f), Random.rotation);
                        Instantiate(bloosSplash, enemy.transform.position + new Vector3(0f, 0.5f, 0f), Random.rotation);
                    }
                }
                if(enemyAI)
                {
                    enemyAI.TakeDamage(enemyDamage);
                }
                if(destructive)
                {
                    // Props take enemyDamage, with 0.3 as the second argument.
                    destructive.TakeDamage(enemyDamage, 0.3f);
                }
            }
        }
        StartCoroutine(deactivateExplode());
        StartCoroutine(ExplodeAnim());
    }
    /// <summary>
    /// Disables the first Collider on this object 0.05 s after spawning, so any contact through it
    /// is limited to that short window.
    /// </summary>
    private IEnumerator deactivateExplode()
    {
        yield return new WaitForSeconds(0.05f);
        GetComponent<Collider>().enabled = false;
    }
    /// <summary>
    /// Each frame is shown for delay seconds, and then the object is destroyed destroyDelay later.
    /// For example, 8 frames at 0.1 s and a destroyDelay of 1 give a lifetime of about 1.8 s.
    /// </summary>
    private IEnumerator ExplodeAnim()
        {
             for(int i = 0; i < frames.Length;i++)
            {
                if(render)
                {
                    render.sprite = frames[i];
                }
                yield return new WaitForSeconds(delay);
            }
            if(render)
            {
                render.sprite = null;
            }
            Destroy(this.gameObject, destroyDelay);
        }
}
