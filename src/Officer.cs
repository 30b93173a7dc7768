/*
 * Ranged enemy that fires one projectile per attack. After attackPreDelay it spawns the bullet
 * prefab at the sight object. After a pause it drops the Attack animation flag, and it clears
 * isAttack after attackTime more. Being hurt or dying during the windup skips the shot. A
 * wall-blood request runs six scatter passes of three short rays each.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;
using UnityEngine;

public class Officer : EnemyAI
{
    [SerializeField]
    private GameObject bullet;
    [SerializeField]
    private float timeBeetwenAttack;
    public override IEnumerator Attack()
    {
        base.Attack();
        yield return new WaitForSeconds(attackPreDelay);
        // The state is checked after the delay, so a hit taken during the windup cancels the shot,
        // but the cleanup below still runs.
        if (!isHurt && !isDeath)
        {
            animator.SetBool("Attack", true);
            if (attackClips.Length > 0)
            {
                AudioClip clip = attackClips[Random.Range(0, attackClips.Length)];
                source.PlayOneShot(clip);
            }
            // The bullet takes the sight object's rotation, so it starts moving the way that
            // object faces.
            Instantiate(bullet, sightRaycastObject.transform.position, sightRaycastObject.transform.rotation);
            yield return new WaitForSeconds(timeBeetwenAttack);
        }
        animator.SetBool("Attack", false);
        // Cleanup runs as a separate coroutine, so isAttack stays set for attackTime after the
        // animation flag drops.
        StartCoroutine(AttackStable());
    }
    private IEnumerator AttackStable()
    {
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
        StartCoroutine(SpawnBlood());
        StartCoroutine(SpawnBlood());
        StartCoroutine(SpawnBlood());
        StartCoroutine(SpawnBlood());
        StartCoroutine(SpawnBlood());
        return base.WallBloodSpawn();
    }
    private IEnumerator SpawnBlood()
    {
        RaycastHit hit;
        // The ray start moves by up to 1 unit in x and in height around y = 1, and z stays fixed.
        // Three 3-unit rays, to each side and forward, place random decals facing out from the
        // surface and parented to the object they hit.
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
}
