/*
 * Ranged enemy that stops, fires a three-shot burst, then moves to a random nearby point before it
 * can attack again. Attack halts the nav agent and the run animation. AttackStable restores
 * agentSpeed, re-enables the agent and starts Chasing toward a point within 3 units. If the enemy
 * has a shield, the shield is sent an oversized hit when the enemy dies.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;
using UnityEngine;

public class RangedSoldier : EnemyAI
{
    [SerializeField]
    private GameObject bullet;
    [SerializeField]
    private float timeBeetwenAttack;

    [SerializeField]
    private bool hasShield;

    [SerializeField]
    private Destructive shield;

    public override IEnumerator Attack()
    {
        base.Attack();
        // Speed 0 and isAttack are set before the windup, so the enemy stands still and stays
        // flagged as attacking for the whole burst.
        agent.speed = 0;
        animator.SetBool("Run", false);
        isAttack = true;
        yield return new WaitForSeconds(attackPreDelay);
        // Each of the three shots checks isHurt and isDeath on its own. A failed check skips that
        // shot and its pause, but the later checks and the cleanup still run.
        if (!isHurt && !isDeath)
        {
            animator.SetBool("Attack", true);
            if (attackClips.Length > 0)
            {
                AudioClip clip = attackClips[Random.Range(0, attackClips.Length)];
                source.PlayOneShot(clip);
            }
            // Every bullet copies the sight object's current position and rotation, so shots
            // follow that object if it turns between them.
            Instantiate(bullet, sightRaycastObject.transform.position, sightRaycastObject.transform.rotation);
            yield return new WaitForSeconds(timeBeetwenAttack);
        }
        if (!isHurt && !isDeath)
        {
            animator.SetBool("Attack", true);
            if (attackClips.Length > 0)
            {
                AudioClip clip = attackClips[Random.Range(0, attackClips.Length)];
                source.PlayOneShot(clip);
            }
            Instantiate(bullet, sightRaycastObject.transform.position, sightRaycastObject.transform.rotation);
            yield return new WaitForSeconds(timeBeetwenAttack);
        }
        if (!isHurt && !isDeath)
        {
            animator.SetBool("Attack", true);
            if (attackClips.Length > 0)
            {
                AudioClip clip = attackClips[Random.Range(0, attackClips.Length)];
                source.PlayOneShot(clip);
            }
            Instantiate(bullet, sightRaycastObject.transform.position, sightRaycastObject.transform.rotation);
            yield return new WaitForSeconds(timeBeetwenAttack);
        }
        animator.SetBool("Attack", false);
        
        // Cleanup runs in its own coroutine, so movement resumes while isAttack stays set.
        StartCoroutine(AttackStable());
    }
    private IEnumerator AttackStable()
    {

        // A 0.1-second pause separates the end of the burst from the resumed run animation and
        // agent speed.
        yield return new WaitForSeconds(0.1f);
        animator.SetBool("Run", true);
        agent.speed = agentSpeed;
        agent.enabled = true;
        // Chasing is given a random point near the current position rather than the player's
        // position.
        StartCoroutine(Chasing(FindRandomPosition()));
        yield return new WaitForSeconds(attackTime);
        isAttack = false;
    }
    /// <summary>
    /// Moves x and z each by up to 3 units and keeps the current height. For example, from (10, 0,
    /// 5) the result lies between (7, 0, 2) and (13, 0, 8).
    /// </summary>
    public Vector3 FindRandomPosition()
    {
        var vector = new Vector3();
        vector.x = transform.position.x + Random.Range(-3f, 3f);
        vector.z = transform.position.z + Random.Range(-3f, 3f);
        vector.y = transform.position.y;
        return vector;
    }
    public override IEnumerator Hurt()
    {
        return base.Hurt();
    }
    public override IEnumerator WallBloodSpawn()
    {
        // Four scatter passes of three rays each, so these passes place at most twelve decals per
        // request.
        StartCoroutine(SpawnBlood());
        StartCoroutine(SpawnBlood());
        StartCoroutine(SpawnBlood());
        StartCoroutine(SpawnBlood());
        return base.WallBloodSpawn();
    }
    private IEnumerator SpawnBlood()
    {
        RaycastHit hit;
        Vector3 enemyPos = new Vector3(transform.position.x + Random.Range(-1f, 1f), 1 + Random.Range(-1f, 1f), transform.position.z);
        if (Physics.Raycast(enemyPos, transform.right, out hit, 3, bloodMask))
        {
            var blood = Instantiate(wallBlood[Random.Range(0, wallBlood.Length)], hit.point, Quaternion.LookRotation(hit.normal));
            blood.transform.parent = hit.collider.transform;
        }
        RaycastHit hit1;
        enemyPos = new Vector3(transform.position.x + Random.Range(-1f, 1f), 1 + Random.Range(-1f, 1f), transform.position.z);
        if (Physics.Raycast(enemyPos, -transform.right, out hit1, 3, bloodMask))
        {
            var blood = Instantiate(wallBlood[Random.Range(0, wallBlood.Length)], hit1.point, Quaternion.LookRotation(hit1.normal));
            blood.transform.parent = hit1.collider.transform;
        }
        RaycastHit hit2;
        enemyPos = new Vector3(transform.position.x + Random.Range(-1f, 1f), 1 + Random.Range(-1f, 1f), transform.position.z);
        if (Physics.Raycast(enemyPos, transform.forward, out hit2, 3, bloodMask))
        {
            var blood = Instantiate(wallBlood[Random.Range(0, wallBlood.Length)], hit2.point, Quaternion.LookRotation(hit2.normal));
            blood.transform.parent = hit2.collider.transform;
        }
        yield return null;
    }

    public override IEnumerator Death()
    {
        // The shield's TakeDamage is called with an oversized damage value and a second argument
        // of 0, before the base death runs.
        if (hasShield)
        {
            shield.TakeDamage(100000000, 0f);

        }
        return base.Death();
        
    }
}
