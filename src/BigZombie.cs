/*
 * Drives a large enemy that picks a melee strike or a ranged volley from how close the player is,
 * and ends the level some time after it dies. Attack chooses the branch, and each branch starts
 * AttackStable when it finishes, which clears the animator flags and isAttack. Death starts a long
 * timer in parallel with the base death handling; that timer calls LevelFinish, slows time and
 * later restores it. WallBloodSpawn scatters several blood decals on nearby surfaces.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BigZombie : EnemyAI
{
    [SerializeField] private float rangeToMelee;
    [SerializeField] private GameObject bullet;
    [SerializeField] private float timeBeetwenAttack;
    [SerializeField] private AudioClip[] shootSound;
    [SerializeField] private GameObject shootPoint;
    /// <summary>
    /// The player counts as in melee reach when any collider on playerMask lies within rangeToMelee
    /// of this object's centre. The chosen attack runs as its own coroutine, so the attackTime wait
    /// at the end runs alongside it and does not wait for it to finish.
    /// </summary>
    public override IEnumerator Attack()
    {
        base.Attack();

        if(Physics.CheckSphere(transform.position, rangeToMelee, playerMask))
        {
            StartCoroutine(MeleeAttack());
            Debug.Log("ЕСТЬ МИЛИ");
        }
        else
        {
            StartCoroutine(RangeAttack());
            Debug.Log("ЕСТЬ РЕНДЖ");
        }
        
        yield return new WaitForSeconds(attackTime);
    }
    /// <summary>
    /// GargantuaDeath is only started here, and base.Death supplies the iterator that is returned,
    /// so both run side by side.
    /// </summary>
    public override IEnumerator Death()
    {
        StartCoroutine(GargantuaDeath());
        return base.Death();
    }
    /// <summary>
    /// Needs a LevelExit somewhere in the scene when the timer ends. As a coroutine on this
    /// component it keeps running only while this object stays active.
    /// </summary>
    private IEnumerator GargantuaDeath()
    {
        yield return new WaitForSeconds(45f); //какое-то время с анимацией смерти, потом меняем сцену 
        FindObjectOfType<LevelExit>().Invoke("LevelFinish", 3f);
        // WaitForSeconds and Invoke both use scaled time. At a scale of 0.5, the 2 s in
        // TimeStabilization last about 4 real seconds, and the 3 s LevelFinish delay also
        // stretches until the scale returns to 1.
        Time.timeScale = 0.5f;
        StartCoroutine(TimeStabilization());
    }
    private IEnumerator TimeStabilization()
    {
        yield return new WaitForSeconds(2f);
        Time.timeScale = 1f;
    }
    /// <summary>
    /// The hit test runs only after attackPreDelay, along sightRaycastObject's forward axis up to
    /// attackDistance. Only a collider tagged Player takes damage. AttackStable is started whether
    /// or not anything was hit.
    /// </summary>
    private IEnumerator MeleeAttack()
    {
        animator.SetBool("Attack", true);
        yield return new WaitForSeconds(attackPreDelay);
        RaycastHit hit;
        if(Physics.Raycast(sightRaycastObject.transform.position, sightRaycastObject.transform.forward, out hit, attackDistance))
        {
            if(hit.collider.CompareTag("Player"))
            {
                Debug.Log(hit.collider.tag);
                if(attackClips.Length > 0)
                {
                    AudioClip attackSound = attackClips[Random.Range(0, attackClips.Length)];
                    source.PlayOneShot(attackSound);
                }
            // The player's collider is expected to carry HealthSystem and to have a CameraShake in
            // its children.
            hit.collider.GetComponent<HealthSystem>().DamageDeal(damage, damage, true);
            StartCoroutine(hit.collider.GetComponentInChildren<CameraShake>().Shake(shakeDuration, shakeMagnitude));
            }
        }        
        StartCoroutine(AttackStable());
    }
    /// <summary>
    /// Fires up to five bullets along sightRaycastObject's facing. Each shot is checked on its own,
    /// so while the enemy is hurt or dead a shot is skipped along with its wait. A later shot still
    /// fires if both flags have cleared. With attackPreDelay 0.3 and timeBeetwenAttack 0.5, an
    /// uninterrupted volley fires at 0.3, 0.8, 1.3, 1.8 and 2.3 s, then waits 0.5 s before starting
    /// AttackStable.
    /// </summary>
    private IEnumerator RangeAttack()
    {
        animator.SetBool("RangeAttack", true);
        yield return new WaitForSeconds(attackPreDelay);
        if (isHurt == false && isDeath == false)
        {
            animator.SetBool("RangeAttack", true);
            if(shootSound.Length > 0)
            {
                AudioClip attackSound = shootSound[Random.Range(0, shootSound.Length)];
                source.PlayOneShot(attackSound);
            }
            Instantiate(bullet, shootPoint.transform.position, sightRaycastObject.transform.rotation);
            yield return new WaitForSeconds(timeBeetwenAttack);
        }
        if (isHurt == false && isDeath == false)
        {
            animator.SetBool("RangeAttack", true);
            if(shootSound.Length > 0)
            {
                AudioClip attackSound = shootSound[Random.Range(0, shootSound.Length)];
                source.PlayOneShot(attackSound);
            }
            Instantiate(bullet, shootPoint.transform.position, sightRaycastObject.transform.rotation);
            yield return new WaitForSeconds(timeBeetwenAttack);
        }
        if (isHurt == false && isDeath == false)
        {
            animator.SetBool("RangeAttack", true);
            if(shootSound.Length > 0)
            {
                AudioClip attackSound = shootSound[Random.Range(0, shootSound.Length)];
                source.PlayOneShot(attackSound);
            }
            Instantiate(bullet, shootPoint.transform.position, sightRaycastObject.transform.rotation);
            yield return new WaitForSeconds(timeBeetwenAttack);
        }
        if (isHurt == false && isDeath == false)
        {
            animator.SetBool("RangeAttack", true);
            if(shootSound.Length > 0)
            {
                AudioClip attackSound = shootSound[Random.Range(0, shootSound.Length)];
                source.PlayOneShot(attackSound);
            }
            Instantiate(bullet, shootPoint.transform.position, sightRaycastObject.transform.rotation);
            yield return new WaitForSeconds(timeBeetwenAttack);
        }
        if (isHurt == false && isDeath == false)
        {
            animator.SetBool("RangeAttack", true);
            if(shootSound.Length > 0)
            {
                AudioClip attackSound = shootSound[Random.Range(0, shootSound.Length)];
                source.PlayOneShot(attackSound);
            }
            Instantiate(bullet, shootPoint.transform.position, sightRaycastObject.transform.rotation);
            yield return new WaitForSeconds(timeBeetwenAttack);
        }
        animator.SetBool("RangeAttack", false);
        StartCoroutine(AttackStable());
    }
    /// <summary>
    /// Runs after either attack and is the only place in this class that sets isAttack back to
    /// false. It clears both animator flags, so it works after either branch.
    /// </summary>
    private IEnumerator AttackStable()
    {
        yield return new WaitForSeconds(attackTime);
        animator.SetBool("RangeAttack", false);
        animator.SetBool("Attack", false);
        isAttack = false;
    }
    public override IEnumerator Hurt()
    {
        return base.Hurt();
    }
    /// <summary>
    /// Starts eight SpawnBlood coroutines, each casting up to three rays, which gives at most 24
    /// decals per call.
    /// </summary>
    public override IEnumerator WallBloodSpawn()
    {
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
    /// <summary>
    /// All three rays are cast in the first frame. Each starts up to 1 unit off along world x, at a
    /// world height between 0 and 2 that ignores the enemy's own height, and reaches 3 units
    /// against bloodMask. wallBlood needs at least one entry once a ray hits.
    /// </summary>
    private IEnumerator SpawnBlood()
    {
        RaycastHit hit;
        if(Physics.Raycast(new Vector3(transform.position.x + Random.Range(-1f, 1f),1f + Random.Range(-1f, 1f), transform.position.z), transform.right, out hit, 3f, bloodMask))
        {
            GameObject wallBloodTemp = Instantiate(wallBlood[Random.Range(0,wallBlood.Length)], hit.point, Quaternion.LookRotation(hit.normal));
            wallBloodTemp.transform.parent = hit.collider.transform; //скейлит дыры если окажется на том же месте
        }
        RaycastHit hit2;
        if(Physics.Raycast(new Vector3(transform.position.x + Random.Range(-1f, 1f),1f + Random.Range(-1f, 1f), transform.position.z), -transform.right, out hit2, 3f, bloodMask))
        {
            GameObject wallBloodTemp = Instantiate(wallBlood[Random.Range(0,wallBlood.Length)], hit2.point, Quaternion.LookRotation(hit2.normal));
            wallBloodTemp.transform.parent = hit2.collider.transform;
        }
        RaycastHit hit3;
        if(Physics.Raycast(new Vector3(transform.position.x + Random.Range(-1f, 1f),1f + Random.Range(-1f, 1f),transform.position.z), transform.forward, out hit3, 3f, bloodMask))
        {
            GameObject wallBloodTemp = Instantiate(wallBlood[Random.Range(0,wallBlood.Length)], hit3.point, Quaternion.LookRotation(hit3.normal));
            wallBloodTemp.transform.parent = hit3.collider.transform;
        }
        yield return null;
    }
}
