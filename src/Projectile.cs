/*
 * Moves a bullet straight along its forward axis and decides what a hit does. Update checks one
 * unit ahead with a ray for solid geometry, and OnTriggerEnter handles contact with characters,
 * props and walls. Every hit ends in DestroyProjectile, which spawns an optional explosion once
 * and removes the bullet. Trail sprites are spawned repeatedly for the bullet's whole life.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Projectile : MonoBehaviour
{
    [SerializeField] private bool isPlayerProjectile;
    [SerializeField] private bool hasExplode;
    [SerializeField] private bool hasBloodSplash;
    [SerializeField] private bool hasTailSprites = true;
    /// <summary>
    /// When set, only wall-type hits remove the bullet, so it passes on through characters and
    /// props.
    /// </summary>
    [SerializeField] private bool multiplyTrigger;
    [SerializeField] private bool lateSpriteActivate;
    private bool exploded;
    /// <summary>
    /// Units moved per physics step. It is not scaled by time, and Flame lowers it.
    /// </summary>
    [SerializeField] public float speed;
    /// <summary>
    /// Flame reduces this over time and destroys itself once it is zero or less.
    /// </summary>
    [SerializeField] public int damage;
    [SerializeField] private float spawnDelay;
    [SerializeField] private float beforeSpawnDelay;
    [SerializeField] private float beforeSpriteDelay;
    [SerializeField] private SpriteRenderer sprite;
    [SerializeField] private LayerMask solidMask;
    [SerializeField] private GameObject bulletImpact;
    [SerializeField] private GameObject bulletHole;
    [SerializeField] private GameObject explode;
    [SerializeField] private GameObject bloodSplash;
    [SerializeField] private GameObject tail;
    private bool canSpawnTrail;
    /// <summary>
    /// Remembers the last prop hit through the ray, so the same prop is not damaged every frame.
    /// </summary>
    private Destructive damagedProp;
    
    void Start()
    {
        StartCoroutine(SpawnTailDelay());
        if(lateSpriteActivate)
        {
            sprite.enabled = false;
            StartCoroutine(SpriteActivate());
        }
    }
    /// <summary>
    /// After beforeSpawnDelay, SpawnTail starts and re-starts itself every spawnDelay for as long
    /// as the bullet exists.
    /// </summary>
    private IEnumerator SpawnTailDelay()
    {
        yield return new WaitForSeconds(beforeSpawnDelay);
        StartCoroutine(SpawnTail());
    }
    private IEnumerator SpriteActivate()
    {
        if(lateSpriteActivate)
        {
            yield return new WaitForSeconds(beforeSpriteDelay);
            sprite.enabled = true;
        }
    }

    void FixedUpdate()
    {
        // With speed 0.5 and the default 0.02 s physics step, this is 25 units per second.
        transform.Translate(Vector3.forward * speed);
    }
    private void Update() {
        RaycastHit hit;
        
        //тайл ридея: чтобы пули улетали попроивне с землей, надо проверять коллизию через луч
        if (Physics.Raycast(transform.position, transform.forward, out hit, 1f)
            && hit.collider.GetComponent<Collider>() != null 
            && !hit.collider.CompareTag("Player")
            && hit.collider.GetComponent<EnemyAI>() == null)
            {
                // Trigger volumes do not stop the bullet, but a Destructive on them still takes
                // damage, once per bullet.
                if (!hit.collider.isTrigger)
                {
                    Debug.Log("КАСАТЕЛЬНАЯ ЕБАНАЯ");
                    StartCoroutine(DestroyProjectile(true));   
                }

                Destructive prop;
                if (hit.collider.TryGetComponent<Destructive>(out prop) && prop != damagedProp)
                {
                   prop.TakeDamage(damage, 0);
                   damagedProp = prop;
                }
            }

    }
    private void OnTriggerEnter(Collider other) {
        // Only solid colliders are handled, and the branches are tried in order. A player
        // projectile that touches the player matches the first branch but does nothing, so it
        // keeps flying.
        if(other.isTrigger == false)
        {
            if(other.GetComponent<PlayerController>()) //огонь-харт ситэмы
            {
                if(isPlayerProjectile == false) //нельзя пулять во врагов играющим за игрока
                {
                    other.GetComponent<HealthSystem>().DamageDeal(damage, damage, true);
                    EnemyController enemy;
                    other.TryGetComponent<EnemyController>(out enemy);
                    if(hasBloodSplash && enemy != null && enemy.hasBlood == true)
                    {
                        Instantiate(bloodSplash, transform.position, Quaternion.identity);
                    }
                    StartCoroutine(DestroyProjectile(false));
                }
            }

            else if(other.GetComponent<EnemyController>()) //огонь-харт ситэмы
            {
                EnemyController enemy;
                other.TryGetComponent<EnemyController>(out enemy);
                enemy.TakeDamage(damage);
                if(hasBloodSplash && enemy != null && enemy.hasBlood == true)
                {
                    Instantiate(bloodSplash, transform.position, Quaternion.identity);
                }
                StartCoroutine(DestroyProjectile(false));
            }

            else if(isPlayerProjectile && other.GetComponent<EnemyAI>())
            {
                other.GetComponent<EnemyAI>().TakeDamage(damage);
                StartCoroutine(DestroyProjectile(false));
            }

            else if(other.GetComponent<Destructive>()) //огонь-харт ситэмы
            {
                Destructive prop;
                other.TryGetComponent<Destructive>(out prop);
                prop.TakeDamage(damage, 0);
                StartCoroutine(DestroyProjectile(false));
            }

            else if(isPlayerProjectile) //если мы попали в стену и не в игрока или врага, уничтожаем обьект без харт ситэмы
            {
                StartCoroutine(DestroyProjectile(true));
            }
            // Enemy shots that hit none of the above end in this block, which treats them as wall hits.
            else if(other.GetComponent<Collider>() != null && isPlayerProjectile == false)
            {
                 Debug.Log("HAS COLLITION");
                EnemyController enemy;
                if(other.TryGetComponent<EnemyController>(out enemy))
                {
                    enemy.TakeDamage(damage);
                    StartCoroutine(DestroyProjectile(false));
                    if(hasBloodSplash && enemy != null && enemy.hasBlood == true)
                    {
                        Instantiate(bloodSplash, transform.position, Quaternion.identity);
                    }
                }
                else
                {
                    StartCoroutine(DestroyProjectile(true));
                }

                //стенки дыры и легкоуничтожаемые декорации
                
                Destructive prop;
                // Every hit that reaches this block ends in a DestroyProjectile call from it.
                if (other.TryGetComponent<Destructive>(out prop))
                {
                    prop.TakeDamage(damage, 0); //если это не триггер
                    StartCoroutine(DestroyProjectile(false));
                }
                else
                {
                    StartCoroutine(DestroyProjectile(true));
                }
            }
        }
    }
    /// <summary>
    /// Spawns a tail object at the current position when hasTailSprites is set, then waits
    /// spawnDelay and starts itself again.
    /// </summary>
    private IEnumerator SpawnTail()
    {
       if(hasTailSprites)
       {
           Instantiate(tail, transform.position, Quaternion.identity);
       }
       yield return new WaitForSeconds(spawnDelay);
       StartCoroutine(SpawnTail());
    }

    /// <summary>
    /// destroyed marks a wall-type hit, and it only matters when multiplyTrigger is set. exploded
    /// keeps a second call from spawning a second explosion, even when a single hit calls this
    /// twice.
    /// </summary>
    private IEnumerator DestroyProjectile(bool destroyed)
    {
        if(hasExplode == true && !exploded)
        {
            Instantiate(explode, transform.position, Quaternion.identity);
            exploded = true;
        }
        if(multiplyTrigger)
        {
            if(destroyed == true)
            {
                Destroy(this.gameObject);
            }
        }
        else
        {
            Destroy(this.gameObject);
        }
        yield return null;
    }
}
