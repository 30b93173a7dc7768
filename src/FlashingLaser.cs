/*
 * After an initial delay, repeatedly hides and shows a hazard for timeout seconds each, switching
 * its collider, StayDamage, sprite and optional navmesh obstacle together, starting with the
 * hidden phase.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class FlashingLaser : MonoBehaviour
{
    private Collider coll;
    private StayDamage damage;
    private SpriteRenderer spriteRenderer;
    private NavMeshObstacle obstacle;

    [SerializeField] private float delay;
    [SerializeField] private float timeout;

    private void Awake()
    {
        coll = GetComponent<Collider>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        damage = GetComponent<StayDamage>();
        // Collider, SpriteRenderer and StayDamage must be present; the obstacle may be missing.
        obstacle = GetComponent<NavMeshObstacle>();
    }

    private void Start()
    {
        StartCoroutine(Starting());
    }

    private IEnumerator Starting()
    {
        yield return new WaitForSeconds(delay);
        StartCoroutine(Invisible());
    }

    private IEnumerator Invisible()
    {
        coll.enabled = false;
        damage.enabled = false;
        spriteRenderer.enabled = false;
        if (obstacle != null)
        {
            obstacle.enabled = false;
        }
        yield return new WaitForSeconds(timeout);
        // Each phase starts the next as a new coroutine, so the cycle runs until the object is
        // deactivated or destroyed.
        StartCoroutine(Visible());
    }
    private IEnumerator Visible()
    {
        coll.enabled = true;
        damage.enabled = true;
        spriteRenderer.enabled = true;
        if (obstacle != null)
        {
            obstacle.enabled = true;
        }
        yield return new WaitForSeconds(timeout);
        StartCoroutine(Invisible());
    }
}
