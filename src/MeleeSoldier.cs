/*
 * Melee enemy. An attack waits attackPreDelay, then casts a ray from the sight object. A Player
 * hit plays a sound, deals damage and shakes the camera. The attack flag is cleared after
 * attackTime. A wall-blood request runs eight scatter passes, and each casts three short rays that
 * stick decals on nearby surfaces.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;
using UnityEngine;

public class MeleeSoldier : EnemyAI
{

    public override IEnumerator Attack()
    {
        base.Attack();
        animator.SetBool("Attack", true);
        yield return new WaitForSeconds(attackPreDelay);
        RaycastHit hit;
        // The first thing hit within attackDistance must be tagged Player, so any other collider
        // in front blocks the strike.
        if (Physics.Raycast(sightRaycastObject.transform.position, sightRaycastObject.transform.forward, out hit, attackDistance) && hit.collider.CompareTag("Player"))
        {
            Debug.Log(hit.collider.tag);
            if (attackClips.Length > 0)
            {
                AudioClip clip = attackClips[Random.Range(0, attackClips.Length)];
                source.PlayOneShot(clip);
            }
            hit.collider.GetComponent<HealthSystem>().DamageDeal(damage, damage, true);
            StartCoroutine(hit.collider.GetComponentInChildren<CameraShake>().Shake(shakeDuration, shakeMagnitude));
        }
        // isAttack stays set for attackTime after the strike, whether or not it landed.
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
        // Each SpawnBlood pass does all its raycasts right away, because its only yield comes
        // after them.
        StartCoroutine(SpawnBlood());
        StartCoroutine(SpawnBlood());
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
        // The ray start moves by up to 1 unit in x and in height around y = 1; z keeps the enemy's
        // own value.
        Vector3 enemyPos = new Vector3(transform.position.x + Random.Range(-1f, 1f), 1 + Random.Range(-1f, 1f), transform.position.z);
        // Rays reach 3 units to the right, to the left and forward. Each hit spawns a random decal
        // that faces out along the surface normal and is parented to the hit object, so it moves
        // with that object.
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
