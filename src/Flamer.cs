/*
 * Ranged enemy that fires a burst of up to nine bullets from its sight raycast object, then keeps
 * isAttack set for attackTime more seconds before clearing it. Each shot is gated by the inherited
 * isHurt and isDeath flags, so being hurt or killed cuts the burst short. When it dies it drops
 * one explosion prefab at a random horizontal offset. A blood request starts two SpawnBlood
 * raycast bursts. Attack and Death are both iterators, so they do their work only while the caller
 * runs them.
 */
using System.Collections;
using UnityEngine;

public class Flamer : EnemyAI
{
    [SerializeField] private GameObject bullet;
    /// <summary>
    /// Seconds waited after each shot in the burst, including the last one.
    /// </summary>
    [SerializeField] private float timeBeetwenAttack;

    [SerializeField] private GameObject Explosion;
    /// <summary>
    /// Seconds SpawnExplode keeps running after its explosion is spawned.
    /// </summary>
    [SerializeField] private float delay;

    /// <summary>
    /// Half-width of the square around this enemy where the death explosion lands; x and z each get
    /// an offset in [-ExplRandomRange, ExplRandomRange].
    /// </summary>
    [SerializeField] private float ExplRandomRange;

    public override IEnumerator Attack()
    {
        base.Attack();

        // Wind-up before the first shot; the hurt and death checks come after it, so a hit taken
        // during the wind-up cancels every shot.
        yield return new WaitForSeconds(attackPreDelay);
        // шаг 1 стрельба
        if (!isHurt && !isDeath)
        {
            // Every step repeats the same pattern: hold the Attack animator bool, play a random
            // attack clip if any exist, spawn a bullet, then wait. When a check fails its wait is
            // skipped too, so the remaining checks run in the same frame and, with the flags
            // unchanged, the burst ends at once.
            animator.SetBool("Attack", true);
            // Random.Range with int arguments excludes the upper bound, so the index stays inside
            // attackClips, and the length guard keeps an empty array from being indexed.
            if (attackClips.Length > 0)
            {
                AudioClip clip = attackClips[Random.Range(0, attackClips.Length)];
                source.PlayOneShot(clip);

            }
            // Bullets take the sight object's position and rotation, so they fly wherever that
            // object points at the moment of each shot.
            Instantiate(bullet, sightRaycastObject.transform.position, sightRaycastObject.transform.rotation);
            yield return new WaitForSeconds(timeBeetwenAttack);
        }
        // шаг 2 стрельба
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
        // шаг 3 стрельба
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
        // шаг 4 стрельба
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
        // шаг 5 стрельба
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
        // шаг 6 стрельба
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
        // шаг 7 стрельба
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
        // шаг 8 стрельба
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
        // шаг 9 стрельба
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
        // Example: attackPreDelay 0.5 and timeBeetwenAttack 0.2 bring a full nine-shot burst here
        // 0.5 + 9 × 0.2 = 2.3 s after the coroutine starts.
        animator.SetBool("Attack", false);

        // isAttack is cleared attackTime seconds after the burst, not here; with attackTime 1 and
        // the numbers above, it drops at 3.3 s.
        StartCoroutine(AttackStable());
    }

    private IEnumerator AttackStable()
    {
        // finishing attack after that time
        yield return new WaitForSeconds(attackTime);
        isAttack = false;
    }

    public override IEnumerator Hurt()
    {
        return base.Hurt();
    }

    public override IEnumerator WallBloodSpawn()
    {
        // Two bursts cast up to six rays in this frame before the base sequence is returned.
        StartCoroutine(SpawnBlood());
        StartCoroutine(SpawnBlood());
        return base.WallBloodSpawn();
    }

    /// <summary>
    /// Same three-ray pattern as the other enemies: x jitter of ±1, a world-space y of 1 ± 1, a
    /// range of 3, and hits decorated with a random wallBlood prefab parented to the hit collider.
    /// </summary>
    private IEnumerator SpawnBlood()
    {
        // create object based on raycast
        RaycastHit hit;
        // scaling ray origin
        // ray with random origin and direction
        if (Physics.Raycast(new Vector3(transform.position.x + Random.Range(-1F, 1F), 1F + Random.Range(-1F, 1F), transform.position.z), transform.right, out hit, 3f, bloodMask))
        {
            // create blood on wall
            GameObject wall =
                Instantiate(wallBlood[Random.Range(0, wallBlood.Length)], hit.point, Quaternion.LookRotation(hit.normal));
            wall.transform.parent = hit.collider.transform;
        }
        // ray left
        RaycastHit hit2;
        if (Physics.Raycast(new Vector3(transform.position.x + Random.Range(-1F, 1F), 1F + Random.Range(-1F, 1F), transform.position.z), -transform.right, out hit2, 3f, bloodMask))
        {
            // create blood on wall
            GameObject wall =
                Instantiate(wallBlood[Random.Range(0, wallBlood.Length)], hit2.point, Quaternion.LookRotation(hit2.normal));
            wall.transform.parent = hit2.collider.transform;
        }
        // ray up
        RaycastHit hit3;
        if (Physics.Raycast(new Vector3(transform.position.x + Random.Range(-1F, 1F), 1F + Random.Range(-1F, 1F), transform.position.z), transform.forward, out hit3, 3f, bloodMask))
        {
            // create blood on wall
            GameObject wall =
                Instantiate(wallBlood[Random.Range(0, wallBlood.Length)], hit3.point, Quaternion.LookRotation(hit3.normal));
            wall.transform.parent = hit3.collider.transform;
        }
        yield return null;
    }

    public override IEnumerator Death()
    {
        // The explosion spawns in the frame the caller starts running Death. The base death
        // sequence then runs nested inside this coroutine, so Death finishes only when that
        // sequence does.
        StartCoroutine(SpawnExplode());
        yield return base.Death();
    }

    private IEnumerator SpawnExplode()
    {
        // Only x and z are randomized and y stays at this enemy's height; for example,
        // ExplRandomRange 2 puts the blast anywhere in a 4 × 4 square centred on the enemy.
        Vector3 spawnPos = new Vector3(transform.position.x + UnityEngine.Random.Range(-ExplRandomRange, ExplRandomRange),
            transform.position.y,
            transform.position.z + UnityEngine.Random.Range(-ExplRandomRange, ExplRandomRange));

        Instantiate(Explosion, spawnPos, transform.rotation);
        yield return new WaitForSeconds(delay);
    }
}
