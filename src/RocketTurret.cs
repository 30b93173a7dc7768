/*
 * Enemy that fires a four-rocket volley, with one prefab per shoot point, each oriented like the
 * sight object. After the volley, AttackStable keeps the Attack animation on for attackTime, then
 * clears it and isAttack. Death spawns an explosion prefab at the turret before the base death
 * runs. The wall-blood request adds a pass that places nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;
using UnityEngine;

public class RocketTurret : EnemyAI
{
    [SerializeField]
    private GameObject bullet;
    [SerializeField]
    private GameObject bullet2;
    [SerializeField]
    private GameObject bullet3;
    [SerializeField]
    private GameObject bullet4;
    [SerializeField]
    private float timeBeetwenAttack;
    [SerializeField]
    private GameObject Explode;
     [SerializeField]
    private GameObject shootPoint;
     [SerializeField]
    private GameObject shootPoint2;
     [SerializeField]
    private GameObject shootPoint3;
     [SerializeField]
    private GameObject shootPoint4;

    public override IEnumerator Attack()
    {
        base.Attack();
        yield return new WaitForSeconds(attackPreDelay);
        // isDead is checked along with isHurt and isDeath. Each of the four shots checks them on
        // its own, and a failed check skips that shot and its pause.
        if (!isHurt && !isDeath && !isDead)
        {
            animator.SetBool("Attack", true);
            if (attackClips.Length > 0)
            {
                AudioClip clip = attackClips[Random.Range(0, attackClips.Length)];
                source.PlayOneShot(clip);
            }

            // Position comes from the matching shoot point, but rotation comes from the sight
            // object as it is at the moment of each shot.
            Instantiate(bullet, shootPoint.transform.position, sightRaycastObject.transform.rotation);
            yield return new WaitForSeconds(timeBeetwenAttack);
        }
         if (!isHurt && !isDeath && !isDead)
        {
            animator.SetBool("Attack", true);
            if (attackClips.Length > 0)
            {
                AudioClip clip = attackClips[Random.Range(0, attackClips.Length)];
                source.PlayOneShot(clip);
            }

            Instantiate(bullet2, shootPoint2.transform.position, sightRaycastObject.transform.rotation);
            yield return new WaitForSeconds(timeBeetwenAttack);
        }
         if (!isHurt && !isDeath && !isDead)
        {
            animator.SetBool("Attack", true);
            if (attackClips.Length > 0)
            {
                AudioClip clip = attackClips[Random.Range(0, attackClips.Length)];
                source.PlayOneShot(clip);
            }

            Instantiate(bullet3, shootPoint3.transform.position, sightRaycastObject.transform.rotation);
            yield return new WaitForSeconds(timeBeetwenAttack);
        }
         if (!isHurt && !isDeath && !isDead)
        {
            animator.SetBool("Attack", true);
            if (attackClips.Length > 0)
            {
                AudioClip clip = attackClips[Random.Range(0, attackClips.Length)];
                source.PlayOneShot(clip);
            }

            Instantiate(bullet4, shootPoint4.transform.position, sightRaycastObject.transform.rotation);
            yield return new WaitForSeconds(timeBeetwenAttack);
        }
        
        // The Attack animation flag stays on here and is cleared in AttackStable only after
        // attackTime.
        StartCoroutine(AttackStable());
    }
    private IEnumerator AttackStable()
    {

        yield return new WaitForSeconds(attackTime);
        animator.SetBool("Attack", false);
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
    /// <summary>
    /// Yields once and does nothing else, so this turret adds no wall decals of its own.
    /// </summary>
    private IEnumerator SpawnBlood()
    {
        yield return null;
    }
    public override IEnumerator Death()
    {
        // The explosion is spawned at the turret's position with no rotation, before base.Death is
        // called.
        Instantiate(Explode, transform.position, Quaternion.identity);
        return base.Death();
        
    }
}
