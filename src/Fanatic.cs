/*
 * Enemy that blows itself up: its attack spawns an explosion prefab and then deals 1000 damage to
 * itself. Its death removes the footstep audio, mutes the main source and spawns a delayed
 * explosion. The Spawned flag is the state these two paths share: Attack sets it, and
 * SpawnDeathExplosion skips its blast when it is already set. WallBloodSpawn starts sixteen
 * SpawnBlood raycast bursts before handing back the base sequence.
 */
using System.Collections;
using UnityEngine;

public class Fanatic : EnemyAI
{
    [SerializeField] public GameObject explosion;

    /// <summary>
    /// Becomes true once Attack has run; SpawnDeathExplosion reads it but never sets it.
    /// </summary>
    [SerializeField] bool Spawned;

    [SerializeField] private bool canScream = true;

    [SerializeField] private AudioClip runClip;

    /// <summary>
    /// Seconds Scream waits before canScream turns true again.
    /// </summary>
    [SerializeField] private float runDelay;

    public override IEnumerator Attack()
    {
        if (!Spawned)
        { Instantiate(explosion, transform.position, transform.rotation); }
        // Spawned is set before the self-damage, so a death explosion that checks the flag
        // afterwards sees it and does not repeat the blast.
        Spawned = true;
        isAttack = false;
        // Deals 1000 damage to itself through the inherited TakeDamage, after the explosion has
        // already been spawned.
        TakeDamage(1000);
        yield return null;
    }

    public override IEnumerator Hurt()
    {
        return base.Hurt();
    }

    public override IEnumerator WallBloodSpawn()
    {
        // Each SpawnBlood call runs up to its yield inside StartCoroutine, so all sixteen bursts
        // cast their rays in this frame, up to 48 rays in all.
        StartCoroutine(SpawnBlood());
        StartCoroutine(SpawnBlood());
        StartCoroutine(SpawnBlood());
        StartCoroutine(SpawnBlood());
        StartCoroutine(SpawnBlood());
        StartCoroutine(SpawnBlood());
        StartCoroutine(SpawnBlood());
        StartCoroutine(SpawnBlood());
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
    /// Casts three 3-unit rays on bloodMask: right, left and forward. Each origin has x jittered by
    /// ±1 and z unchanged. Its y is 1 ± 1 in world space, so 0 to 2, not relative to this enemy's
    /// height. Each hit gets a random wallBlood prefab facing out along the surface normal, which
    /// requires wallBlood to hold at least one prefab.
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
            // Parenting to the hit collider makes the decal move with the object it landed on.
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

    public override IEnumerator Raise()
    {
        return base.Raise();
    }

    public IEnumerator Scream()
    {
        // screaming delay after siren
        yield return new WaitForSeconds(runDelay);
        canScream = true;
    }

    public override IEnumerator Death()
    {
        // This override is not an iterator, so these steps run as soon as Death is called, before
        // the base sequence it returns is started.
        Destroy(stepSource.gameObject);
        source.volume = 0F;
        StartCoroutine(SpawnDeathExplosion());
        return base.Death();
    }

    public IEnumerator SpawnDeathExplosion()
    {
        // Waits deathDelay and then explodes at the position held at that moment, unless Attack
        // already set Spawned.
        yield return new WaitForSeconds(deathDelay);
        if (!Spawned)
        { Instantiate(explosion, transform.position, transform.rotation); }
    }
}
