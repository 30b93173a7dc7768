/*
 * Ranged enemy whose attack fires two bullets, first from shootPoint1 and then from shootPoint2,
 * each aimed by its own shoot point's rotation. After the pair it keeps isAttack set for
 * attackTime more seconds before clearing it. Each shot is skipped once the inherited isHurt or
 * isDeath flag is set. Blood requests start six SpawnBlood raycast bursts.
 */
using System.Collections;
using UnityEngine;

public class Ghost : EnemyAI
{
    [SerializeField] private GameObject bullet;
    [SerializeField] private float timeBeetwenAttack;
    [SerializeField] private Transform shootPoint1;
    [SerializeField] private Transform shootPoint2;

    public override IEnumerator Attack()
    {
        base.Attack();

        // A hurt or death during this wind-up cancels both shots.
        yield return new WaitForSeconds(attackPreDelay);
        // шаг 1 стрельба
        if (!isHurt && !isDeath)
        {
            animator.SetBool("Attack", true);
            if (attackClips.Length > 0)
            {
                AudioClip clip = attackClips[Random.Range(0, attackClips.Length)];
                source.PlayOneShot(clip);

            }
            Instantiate(bullet, shootPoint1.transform.position, shootPoint1.transform.rotation);
            yield return new WaitForSeconds(timeBeetwenAttack);
        }
        // шаг 2 стрельба
        if (!isHurt && !isDeath)
        {
            // The Attack animator bool set by the first shot is still true here. If the first shot
            // was skipped, this one is too, since the same flags are checked again in the same
            // frame.
            if (attackClips.Length > 0)
            {
                AudioClip clip = attackClips[Random.Range(0, attackClips.Length)];
                source.PlayOneShot(clip);

            }
            // Uses shootPoint2's own position and rotation, so the two shots can leave in
            // different directions.
            Instantiate(bullet, shootPoint2.transform.position, shootPoint2.transform.rotation);
            yield return new WaitForSeconds(timeBeetwenAttack);
        }
        // Example: attackPreDelay 0.3 and timeBeetwenAttack 0.4 reach this point 0.3 + 2 × 0.4 =
        // 1.1 s after Attack starts.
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

    public override IEnumerator WallBloodSpawn()
    {
        // Six bursts cast up to eighteen rays in this frame.
        StartCoroutine(SpawnBlood());
        StartCoroutine(SpawnBlood());
        StartCoroutine(SpawnBlood());
        StartCoroutine(SpawnBlood());
        StartCoroutine(SpawnBlood());
        StartCoroutine(SpawnBlood());
        return base.WallBloodSpawn();
    }

    /// <summary>
    /// Casts right, left and forward rays of length 3 from jittered origins with a world-space y of
    /// 1 ± 1. On a hit it spawns a random wallBlood decal facing the surface normal, parented to
    /// the collider it hit.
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
}
