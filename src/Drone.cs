/*
 * Drives a flying enemy's ranged attack on top of EnemyAI. After attackPreDelay it fires up to two
 * bullets, one from each muzzle, aimed by the sight object's rotation. After a further attackTime
 * it clears isAttack. Hurt and WallBloodSpawn defer to the base class, and Death spawns an
 * explosion first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Flying enemy that fires once from each of two points per attack.
/// </summary>
public class Drone: EnemyAI
{
    [SerializeField] private GameObject bullet;
    /// <summary>
    /// This is the wait after each shot. With a pre-delay of 0.5 and a value of 0.3, a full volley
    /// takes 0.5 + 0.3 + 0.3 = 1.1 seconds before the cooldown begins.
    /// </summary>
    [SerializeField] private float timeBeetwenAttack;
    [SerializeField] private GameObject Explode;
    [SerializeField] private GameObject shootPoint;
    [SerializeField] private GameObject shootPoint2;
    
    public override IEnumerator Attack()
    {
        base.Attack();
        yield return new WaitForSeconds(attackPreDelay);
        // Re-checked before each shot so hurt or death cancels remaining shots.
        if (isHurt == false && isDeath == false)
        {
            animator.SetBool("Attack", true);
            if(attackClips.Length > 0)
            {
                AudioClip attackSound = attackClips[Random.Range(0, attackClips.Length)];
                source.PlayOneShot(attackSound);
            }
            Instantiate(bullet, shootPoint.transform.position, sightRaycastObject.transform.rotation);
            yield return new WaitForSeconds(timeBeetwenAttack);
        }
        if (isHurt == false && isDeath == false)
        {
            animator.SetBool("Attack", true);
            if(attackClips.Length > 0)
            {
                AudioClip attackSound = attackClips[Random.Range(0, attackClips.Length)];
                source.PlayOneShot(attackSound);
            }
            // The second shot comes from the second muzzle, alternating sides.
            Instantiate(bullet, shootPoint2.transform.position, sightRaycastObject.transform.rotation);
            yield return new WaitForSeconds(timeBeetwenAttack);
        }
        // This line is reached even when hurt or death skipped both shots, so the animation flag
        // is reset and the cooldown still starts.
        animator.SetBool("Attack", false);   
        StartCoroutine(AttackStable());
    }
    private IEnumerator AttackStable()
    {
        // The cooldown is counted from the end of the volley, not from its start.
        yield return new WaitForSeconds(attackTime);
        isAttack = false;
    }
    public override IEnumerator Hurt()
    {
        return base.Hurt();
    }
    public override IEnumerator WallBloodSpawn()
    {
        StartCoroutine(SpawnBlood());
        return base.WallBloodSpawn();
    }
    private IEnumerator SpawnBlood()
    {
        
        yield return null;
    }
    public override IEnumerator Death()
    {
        // Explosion spawns before the base death logic runs.
        Instantiate(Explode, transform.position, Quaternion.identity);
        return base.Death();
    }
}
