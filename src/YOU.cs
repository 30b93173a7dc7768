/*
 * Enemy that fires a spread volley. The agent stops, and after a windup shootsCount bullets spawn
 * at once, each turned by a random spread. One shot sound plays, then a second sound after a
 * delay. It then moves toward a random point within 5 units and clears isAttack after attackTime.
 * Its death halves time for a while and schedules LevelExit.LevelFinish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class YOU : EnemyAI
{
    [SerializeField]
    private bool StageTwo;
    [SerializeField]
    private Vector3 spread = new Vector3(0.1f, 0.1f, 0.1f);
    [SerializeField]
    private float shootsCount;
    [SerializeField]
    private float rangeToMelee;
    [SerializeField]
    private GameObject bullet;
    [SerializeField]
    private float timeBeetwenAttack;
    [SerializeField]
    private AudioClip[] shootSound;
    [SerializeField]
    private AudioClip[] cockSound;
    [SerializeField]
    private GameObject shootPoint;

    public override IEnumerator Attack()
    {
        base.Attack();
        // RangeAttack runs as its own coroutine; this one only waits attackTime and leaves
        // isAttack to AttackStable.
        StartCoroutine(RangeAttack());
        yield return new WaitForSeconds(attackTime);
    }
    private IEnumerator RangeAttack()
    {
        agent.enabled = false;
        agent.speed = 0;
        animator.SetBool("Attack", true);
        yield return new WaitForSeconds(attackPreDelay);
        // All bullets spawn in the same frame. shootsCount is a float, so 2.5 gives three shots (i
        // = 0, 1, 2).
        for (int i = 0; i < shootsCount; i++)
        {
            if (!isHurt && !isDeath)
            {
                GameObject spawnBullet = Instantiate(bullet, shootPoint.transform.position, sightRaycastObject.transform.rotation);
                spawnBullet.transform.Rotate(CalculateSpread());
            }
        }
        if (shootSound.Length > 0)
        {
            AudioClip clip = shootSound[Random.Range(0, shootSound.Length)];
            source.PlayOneShot(clip);
        }
        StartCoroutine(AttackStable());
    }
    /// <summary>
    /// Each axis is drawn uniformly between minus and plus its spread component. Transform.Rotate
    /// applies the result as Euler degrees, so a spread of 0.1 tilts a bullet by at most 0.1
    /// degrees on each axis.
    /// </summary>
    public Vector3 CalculateSpread()
    {
        float x = Random.Range(-spread.x, spread.x);
        float y = Random.Range(-spread.y, spread.y);
        float z = Random.Range(-spread.z, spread.z);
        return new Vector3(x, y, z);
    }
    private IEnumerator AttackStable()
    {
        // Both waits use scaled time. The second sound plays 0.35 s after the volley, and movement
        // resumes 0.5 s after that.
        yield return new WaitForSeconds(0.35f);
        if (cockSound != null)
        {
            AudioClip clip = cockSound[Random.Range(0, cockSound.Length)];
            source.PlayOneShot(clip);
        }
        yield return new WaitForSeconds(0.5f);
        animator.SetBool("Attack", false);
        agent.enabled = true;
        agent.speed = agentSpeed;
        animator.SetBool("Run", true);
        StartCoroutine(Chasing(FindRandomPosition()));
        yield return new WaitForSeconds(attackTime);
        isAttack = false;
    }
    /// <summary>
    /// Uses the integer overload of Random.Range, so the x and z offsets are whole numbers from -5
    /// to 4.
    /// </summary>
    public Vector3 FindRandomPosition()
    {
        var vector = new Vector3();
        vector.x = transform.position.x + Random.Range(-5, 5);
        vector.z = transform.position.z + Random.Range(-5, 5);
        vector.y = transform.position.y;
        return vector;
    }
    public override IEnumerator Hurt()
    {
        return base.Hurt();
    }
    public override IEnumerator WallBloodSpawn()
    {
        // Eight scatter passes of three 3-unit rays each, placing random decals parented to
        // whatever they hit.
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
        // Invoke counts scaled time. TimeStabilization keeps 0.5 speed for 1.5 scaled seconds,
        // which is 3 real seconds, and the remaining 1.5 run at normal speed. So LevelFinish fires
        // about 4.5 real seconds after death.
        FindObjectOfType<LevelExit>().Invoke("LevelFinish", 3);
        Time.timeScale = 0.5f;
        StartCoroutine(TimeStabilization());
        return base.Death();

    }
    private IEnumerator TimeStabilization()
    {
        yield return new WaitForSeconds(1.5f);
        Time.timeScale = 1;
    }
}
