/*
 * Heavy ranged enemy that stops running, fires up to ten bullets alternating between two barrels,
 * and then clears isAttack after a further attackTime. Bullets take their position from a barrel
 * but their rotation from the sight raycast object, so both barrels fire along the same aim. On
 * death it removes its footstep audio object and mutes its main source. It then plays one smoke
 * prefab followed by five explosions spaced ExplosionDelay apart at random offsets around its
 * body. Each shot checks the inherited isHurt and isDeath flags, so the burst stops once either is
 * set.
 */
using System.Collections;
using UnityEngine;

public class Mech : EnemyAI
{
    [SerializeField] private GameObject bullet;
    [SerializeField] private float timeBeetwenAttack;
    [SerializeField] private GameObject shootPoint1;
    [SerializeField] private GameObject shootPoint2;

    [SerializeField] private GameObject explosion;
    /// <summary>
    /// Offset range per axis for each death explosion; x, y and z each get a value in
    /// [-ExplRandomRange, ExplRandomRange], a cube of side 2 × ExplRandomRange.
    /// </summary>
    [SerializeField] private float ExplRandomRange;
    [SerializeField] private GameObject smoke;

    /// <summary>
    /// Gap in seconds between consecutive death explosions, also waited after the fifth.
    /// </summary>
    [SerializeField] private float ExplosionDelay;
    public override IEnumerator Attack()
    {
        base.Attack();
        // Run is cleared and isAttack raised as soon as the caller starts the coroutine, before
        // the wind-up. The run animation therefore stops and the enemy counts as attacking even if
        // every shot is then cancelled.
        animator.SetBool("Run", false);
        isAttack = true;

        yield return new WaitForSeconds(attackPreDelay);
        // шаг 1 стрельба
        if (!isHurt && !isDeath)
        {
            // Odd steps fire from shootPoint1 and even steps from shootPoint2. Each step plays a
            // random attack clip when attackClips is non-empty and waits timeBeetwenAttack. A
            // failed check also skips its wait, so the remaining steps run and fail in the same
            // frame.
            animator.SetBool("Attack", true);
            if (attackClips.Length > 0)
            {
                AudioClip clip = attackClips[Random.Range(0, attackClips.Length)];
                source.PlayOneShot(clip);

            }
            // Position comes from the barrel but rotation from sightRaycastObject, so both barrels
            // send their bullets in one direction.
            Instantiate(bullet, shootPoint1.transform.position, sightRaycastObject.transform.rotation);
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
            Instantiate(bullet, shootPoint2.transform.position, sightRaycastObject.transform.rotation);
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
            Instantiate(bullet, shootPoint1.transform.position, sightRaycastObject.transform.rotation);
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
            Instantiate(bullet, shootPoint2.transform.position, sightRaycastObject.transform.rotation);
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
            Instantiate(bullet, shootPoint1.transform.position, sightRaycastObject.transform.rotation);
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
            Instantiate(bullet, shootPoint2.transform.position, sightRaycastObject.transform.rotation);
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
            Instantiate(bullet, shootPoint1.transform.position, sightRaycastObject.transform.rotation);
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
            Instantiate(bullet, shootPoint2.transform.position, sightRaycastObject.transform.rotation);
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
            Instantiate(bullet, shootPoint1.transform.position, sightRaycastObject.transform.rotation);
            yield return new WaitForSeconds(timeBeetwenAttack);
        }
        // шаг 10 стрельба
        if (!isHurt && !isDeath)
        {
            animator.SetBool("Attack", true);
            if (attackClips.Length > 0)
            {
                AudioClip clip = attackClips[Random.Range(0, attackClips.Length)];
                source.PlayOneShot(clip);

            }
            Instantiate(bullet, shootPoint2.transform.position, sightRaycastObject.transform.rotation);
            yield return new WaitForSeconds(timeBeetwenAttack);
        }
        // Example: attackPreDelay 1 and timeBeetwenAttack 0.15 bring a full burst here 1 + 10 ×
        // 0.15 = 2.5 s after Attack starts; AttackStable then clears isAttack attackTime seconds
        // later.
        animator.SetBool("Attack", false);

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

    public override IEnumerator Death()
    {
        // This override is not an iterator, so these steps run as soon as Death is called, before
        // the base sequence it returns is started.
        Destroy(stepSource.gameObject);
        source.volume = 0F;
        // Runs alongside the base death sequence on this component, so its later explosions only
        // appear while this GameObject stays active.
        StartCoroutine(DeathExplosions());
        return base.Death();
    }

    private IEnumerator DeathExplosions()
    {
        // The smoke uses the exact position and identity rotation; only the explosions are
        // scattered.
        Instantiate(smoke, transform.position, Quaternion.identity);
        // Each position is read from the current transform, so if the body moves during the
        // sequence, later blasts follow it.
        Vector3 spawnPos = new Vector3(transform.position.x + UnityEngine.Random.Range(-ExplRandomRange, ExplRandomRange),
            transform.position.y + UnityEngine.Random.Range(-ExplRandomRange, ExplRandomRange),
            transform.position.z + UnityEngine.Random.Range(-ExplRandomRange, ExplRandomRange));
        Instantiate(explosion, spawnPos, transform.rotation);


        // Example: ExplosionDelay 0.3 places the five blasts at 0, 0.3, 0.6, 0.9 and 1.2 s after
        // the coroutine starts.
        yield return new WaitForSeconds(ExplosionDelay);

        spawnPos = new Vector3(transform.position.x + UnityEngine.Random.Range(-ExplRandomRange, ExplRandomRange),
            transform.position.y + UnityEngine.Random.Range(-ExplRandomRange, ExplRandomRange),
            transform.position.z + UnityEngine.Random.Range(-ExplRandomRange, ExplRandomRange));
        Instantiate(explosion, spawnPos, transform.rotation);


        yield return new WaitForSeconds(ExplosionDelay);

        spawnPos = new Vector3(transform.position.x + UnityEngine.Random.Range(-ExplRandomRange, ExplRandomRange),
            transform.position.y + UnityEngine.Random.Range(-ExplRandomRange, ExplRandomRange),
            transform.position.z + UnityEngine.Random.Range(-ExplRandomRange, ExplRandomRange));
        Instantiate(explosion, spawnPos, transform.rotation);


        yield return new WaitForSeconds(ExplosionDelay);

        spawnPos = new Vector3(transform.position.x + UnityEngine.Random.Range(-ExplRandomRange, ExplRandomRange),
            transform.position.y + UnityEngine.Random.Range(-ExplRandomRange, ExplRandomRange),
            transform.position.z + UnityEngine.Random.Range(-ExplRandomRange, ExplRandomRange));
        Instantiate(explosion, spawnPos, transform.rotation);

        yield return new WaitForSeconds(ExplosionDelay);

        spawnPos = new Vector3(transform.position.x + UnityEngine.Random.Range(-ExplRandomRange, ExplRandomRange),
            transform.position.y + UnityEngine.Random.Range(-ExplRandomRange, ExplRandomRange),
            transform.position.z + UnityEngine.Random.Range(-ExplRandomRange, ExplRandomRange));
        Instantiate(explosion, spawnPos, transform.rotation);

        // This last wait keeps the coroutine alive one more ExplosionDelay after the fifth blast
        // without spawning anything, so with 0.3 it ends at 1.5 s.
        yield return new WaitForSeconds(ExplosionDelay);
    }
}
