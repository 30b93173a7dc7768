/*
 * Drives one melee or ranged enemy each frame. Sphere checks and a forward ray decide whether it
 * idles, chases or attacks, and the chosen EnemyState is copied into animator bools. Attacks run
 * as coroutines gated by alreadyAttacked and attacking. ResetAttack reopens that gate after
 * timeBeetwenAttack and sends the enemy to a random patrol point. Hurt is the public entry for
 * damage: it cancels pending attacks, spawns wall blood, and either schedules recovery through
 * HurtStable or calls Death, which stops every coroutine and hands off to Dead. Awake and Dead
 * together count spawned and killed enemies in the scene's LevelStatsCounter.
 */
using System.Collections;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

public class Enemy : MonoBehaviour
{

    /// <summary>
    /// Chooses the branch AttackPlayer takes: melee runs one delayed raycast hit, ranged fires a
    /// burst of projectiles.
    /// </summary>
    private enum AttackType
    {
        melee,
        ranged
    }
    [SerializeField] AttackType attackType;
    private bool canStep = true; //footsteps only
    [Header("Ememy Setup")]
    [SerializeField] public float timeBeetwenAttack; //time between attacks
    /// <summary>
    /// Set when AttackPlayer commits to an attack and cleared only by ResetAttack, so AttackPlayer
    /// acts at most once per timeBeetwenAttack even though it is started every frame while the
    /// player is in range.
    /// </summary>
    private bool alreadyAttacked;
    [SerializeField] private float sightRange; //how far i can see
    [SerializeField] private float chaseDistance; //how far i can chase the player
    [SerializeField] public bool playerInSightRange; //detect player
    [SerializeField] public bool playerInAtackRange;
    [SerializeField] public bool playerIsVisible; //raycast
    [SerializeField] public bool isHurt; //is on hurt
    [SerializeField] public bool isDeath; //is dead

    [Header("EnemyStats")]

    [SerializeField] private int health;
    [SerializeField] private int maxHealth;
    [SerializeField] private float patrollingRange;

    //weapons
    [Header("Attack Stats")]
    [SerializeField] private int damage; //damage
    [SerializeField] private int attackDistance; //attackDistance(melee)
    [SerializeField] private float attackRange; //attack range
    [SerializeField] private float attackPreDelay;
    [SerializeField] private int shootCount; //shootCount (ranged)
    /// <summary>
    /// Projectiles fired in the current burst. RangedAttack keeps firing while this is at most
    /// shootCount, so shootCount 2 gives shots at counts 0, 1 and 2, three in all. ResetAttack puts
    /// it back to 0.
    /// </summary>
    [SerializeField] private int shootedCount; //count (ranged)
    /// <summary>
    /// False only while RangedAttack waits shootingDelay after a shot, which stops AttackPlayer
    /// from opening a second burst in that gap.
    /// </summary>
    [SerializeField] private bool readyToShoot; //readyToShoot (ranged)
    [SerializeField] private float preAttackDelay;
    [Space(10)]
    [SerializeField] private float shakeDuration; //camerashake duration
    [SerializeField] private float shakeMagnitude; //camerashake magnitude
    [SerializeField] private float shootingDelay; //delay between ranged shoots
    [SerializeField] private GameObject projectilePrefab; //prefab with script which damage the player (ranged attack)
    [SerializeField] private Transform shootingTransform; //position when instantiate projectile

    /// <summary>
    /// The die value has no branch in Update, so while it is set the animator bools keep their last
    /// values.
    /// </summary>
    private enum EnemyState
    {
        idle,
        run,
        attack,
        hurt,
        die,
        death
    }
    [Header("States")]
    [SerializeField] private EnemyState enemyState;

    [Header("Audio")]
    [SerializeField] private AudioClip[] hurtSound;
    [SerializeField] private AudioClip[] impactSound;
    [SerializeField] private AudioClip[] deathSound;
    [SerializeField] private AudioClip[] deadDropSound;
    [SerializeField] private AudioClip attackSound;
    [SerializeField] private AudioSource source;

    [Header("Blood")]
    [SerializeField] private GameObject floorBlood;
    [SerializeField] private GameObject[] wallBlood;
    [SerializeField] private LayerMask bloodMask;
    //config
    [SerializeField] public LayerMask playerMask; //enemy searching layer
    [SerializeField] private string deathAnimationName;

    [SerializeField] private NavMeshAgent agent;
    [SerializeField] private Animator animator;
    [SerializeField] private Transform enemyRaycast;
    [SerializeField] private GameObject player;

    [Header("Footsteps")]
    [SerializeField] private AudioSource footstepsSource;
    [SerializeField] AudioClip[] footsteps;
    [SerializeField] private float stepDelay;

    /// <summary>
    /// Set in Update once the player is in sight range and seen by the ray. Nothing here resets it,
    /// and it lets the enemy keep chasing after losing line of sight.
    /// </summary>
    public bool triggered; //is bot like to chase player

    /// <summary>
    /// True from the start of an attack until ResetAttack runs or a burst ends. While it is true,
    /// Update skips idle and chase, and Hurt does not switch to the hurt state.
    /// </summary>
    private bool attacking;
    [SerializeField] private LevelStatsCounter statsCounter;

    /// <summary>
    /// Needs a LevelStatsCounter and a Player-tagged object in the scene. Each enemy adds one to
    /// maxEnemies here, and Dead adds one to killedEnemies.
    /// </summary>
    void Awake()
    {   
        agent = GetComponent<NavMeshAgent>();
        animator = GetComponentInChildren<Animator>();
        player = GameObject.FindWithTag("Player");
        source = GetComponent<AudioSource>();
        statsCounter = FindObjectOfType<LevelStatsCounter>();
        statsCounter.maxEnemies++;
    }

    /// <summary>
    /// Runs in a fixed order: aim, footsteps, animator bools from the state left by the previous
    /// frame, sphere and ray checks, then behaviour selection. A state chosen here reaches the
    /// animator on the next frame.
    /// </summary>
    private void Update()
    {
        // Keeps the projectile spawn point aimed at the player, so ranged shots leave along the
        // current line to the player.
        shootingTransform.LookAt(player.transform.position); //bot heading the player

        // Footstep clears canStep until stepDelay passes, so a new step starts at most once per
        // stepDelay while the agent moves faster than 0.1.
        if (agent.velocity.magnitude > 0.1f && canStep)
        {
            StartCoroutine(Footstep());
        }
        //animation control
        if (enemyState == EnemyState.idle)
        {
            animator.SetBool("Attack", false);
            animator.SetBool("Run", false);
            animator.SetBool("Damage", false);
            animator.SetBool("Death", false);
        }
        if (enemyState == EnemyState.run)
        {
            animator.SetBool("Attack", false);
            animator.SetBool("Run", true);
            animator.SetBool("Damage", false);
            animator.SetBool("Death", false);
        }
        if (enemyState == EnemyState.attack)
        {
            animator.SetBool("Attack", true);
            animator.SetBool("Run", false);
            animator.SetBool("Damage", false);
            animator.SetBool("Death", false);
        }
        if (enemyState == EnemyState.hurt)
        {
            animator.SetBool("Attack", false);
            animator.SetBool("Run", false);
            animator.SetBool("Damage", true);
            animator.SetBool("Death", false);
        }
        if (enemyState == EnemyState.death)
        {
            animator.SetBool("Attack", false);
            animator.SetBool("Run", false);
            animator.SetBool("Damage", false);
            animator.SetBool("Death", true);
        }
        // Both checks only test whether any collider on playerMask lies within the radius. Neither
        // accounts for obstacles; the ray below does that.
        playerInSightRange = Physics.CheckSphere(transform.position, sightRange, playerMask);
        playerInAtackRange = Physics.CheckSphere(transform.position, attackRange, playerMask);

        //to chase a player if there is no obstacles
        if (Physics.Raycast(enemyRaycast.transform.position, enemyRaycast.transform.forward, out RaycastHit hit, chaseDistance))
        {
            // playerIsVisible changes only when the ray hits something within chaseDistance. When
            // the ray hits nothing, the value from an earlier frame, or the one set by Hurt,
            // stays.
            if (hit.collider.gameObject.tag == "Player")
            {
                playerIsVisible = true;
            }
            else
            {
                playerIsVisible = false;
            }
        }

        //selecting behavior
        if (!playerInSightRange && !playerInAtackRange && !isHurt && !isDeath && !attacking)
        {
            // Idle needs the player outside sight range, so it never runs in the same frame as a
            // chase or an attack. The other branches can overlap; for example, triggered is set
            // and ChasePlayer runs in the same frame.
            Idle();
        }
        if (playerInSightRange && playerIsVisible && !isHurt && !isDeath && !attacking)
        {
            triggered = true;

        }
        if (playerInSightRange && !playerInAtackRange && playerIsVisible && !isHurt && !isDeath && !attacking)
        {
            ChasePlayer();
        }
        if (playerInSightRange && !playerInAtackRange && !playerIsVisible && !isHurt && !isDeath && triggered && !attacking)
        {
            // Once triggered, the enemy keeps chasing while the player is in sight range even with
            // the ray blocked. This includes attack range, where it cannot attack without a clear
            // ray.
            ChasePlayer();
        }
        if (playerInSightRange && playerInAtackRange && !playerIsVisible  && !isHurt && !isDeath && triggered && !attacking)
        {
            ChasePlayer();
        }
        if (playerInSightRange && playerInAtackRange && playerIsVisible && !isDeath)
        {
            // This branch ignores isHurt and attacking, so AttackPlayer starts every frame the
            // player is close and visible, and alreadyAttacked inside it limits this to one attack
            // per cycle. It is started by name so Hurt can stop it by name.
            StartCoroutine("AttackPlayer");
        }
    }

    IEnumerator Footstep()
    {
        canStep = false;
        AudioClip footstepSound = footsteps[Random.Range(0, footsteps.Length)];
        footstepsSource.PlayOneShot(footstepSound);
        yield return new WaitForSeconds(stepDelay);
        canStep = true;
    }

    private void Idle()
    {
        // Setting the destination to its own position halts the agent without disabling it.
        agent.SetDestination(agent.transform.position);
        enemyState = EnemyState.idle;
    }

    private void ChasePlayer()
    {
        agent.SetDestination(player.transform.position);
        enemyState = EnemyState.run;
    }

    private IEnumerator AttackPlayer()
    {
        // The enemy stops in place on every attempt, even when alreadyAttacked turns the rest into
        // a no-op.
        agent.SetDestination(agent.transform.position);

        if (!alreadyAttacked)
        {
            if (attackType == AttackType.melee)
            {
                // The melee hit lands after attackPreDelay, while the state and sound switch at
                // once.
                StartCoroutine(PlayerMeleeDamageDeal());
                attacking = true;
                enemyState = EnemyState.attack;
                source.PlayOneShot(attackSound);

            }
            // A ranged attack begins only between shots and while shots remain. The state switches
            // to attack only after the pre-delay in RangedAttackStart.
            if (attackType == AttackType.ranged && shootedCount <= shootCount && readyToShoot)
            {
                StartCoroutine("RangedAttackStart");
                attacking = true;
            }

            // Set for both attack types, so the cooldown starts now even if neither branch above
            // fired.
            alreadyAttacked = true;
            StartCoroutine(ResetAttack());
        }
        yield return null;
    }
    private IEnumerator RangedAttackStart() //ranged attack after predelay
    {
        yield return new WaitForSeconds(attackPreDelay);
        enemyState = EnemyState.attack;
        StartCoroutine(RangedAttack());
        yield return null;
    }
    private IEnumerator ResetAttack()
    {
        // After the cooldown every attack flag is cleared and the enemy walks to a random nearby
        // point. A burst still running at this moment keeps counting from zero.
        yield return new WaitForSeconds(timeBeetwenAttack);
        animator.SetBool("Attack", false);
        alreadyAttacked = false;
        shootedCount = 0;
        attacking = false;
        enemyState = EnemyState.idle;
        Patrolling();
        
        yield return null;
    }


    private IEnumerator RangedAttack() //for multiple projectile bursts
    {
        // Each call fires one projectile, waits shootingDelay, counts the shot and starts itself
        // again. The chain ends once the count passes shootCount or the enemy is hurt, and then
        // the enemy patrols.
        if (shootedCount <= shootCount && readyToShoot && !isHurt)
        {

            source.PlayOneShot(attackSound);
            attacking = true;
            enemyState = EnemyState.attack;
            readyToShoot = false;
            Instantiate(projectilePrefab, shootingTransform.position, shootingTransform.rotation);
            yield return new WaitForSeconds(shootingDelay);
            shootedCount++;
            readyToShoot = true;
            StartCoroutine(RangedAttack());
        }
        else
        {
            enemyState = EnemyState.idle;
            attacking = false;
            Patrolling();
        }
        yield return null;
    }

    private IEnumerator PlayerMeleeDamageDeal()
    {
        yield return new WaitForSeconds(attackPreDelay);
        // After attackPreDelay the ray must reach a Player-tagged collider within attackDistance,
        // so a player who steps away during the wind-up is not hit.
        if (Physics.Raycast(enemyRaycast.transform.position, enemyRaycast.transform.forward, out RaycastHit hit, attackDistance))// melee damage deal decetor
        {
            // Being hurt during the wind-up cancels the damage. The Player collider must carry a
            // HealthSystem and have a CameraShake below it.
            if (!isHurt && hit.collider.gameObject.tag == "Player")
            {
                hit.collider.GetComponent<HealthSystem>().DamageDeal(damage, damage, true);
                StartCoroutine(hit.collider.GetComponentInChildren<CameraShake>().Shake(shakeDuration, shakeMagnitude));
            }
        }
        yield return null;
    }

    private void Patrolling()
    {
        // The patrol point is picked around the enemy. Each axis is drawn from -patrollingRange to
        // patrollingRange.
        float randomZ = Random.Range(-patrollingRange, patrollingRange);
        float randomX = Random.Range(-patrollingRange, patrollingRange);
        // The offset is added to the current position with no vertical change, and the run state
        // shows the run animation on the way there.
        agent.SetDestination(transform.position + new Vector3(randomX, 0f, randomZ));
        enemyState = EnemyState.run;
    }

    /// <summary>
    /// Blood, the impact clip and forced visibility happen on every call, even after death. Health,
    /// the hurt state and the death check apply only while alive. For example, health 10 hit by 4
    /// three times goes to 6, then 2, then -2, and the third call runs Death.
    /// </summary>
    public void Hurt(int damageCount)
    {
        // Both are started by name, so stopping them by name cancels an attack still waiting to begin.
        StopCoroutine("AttackPlayer");
        StopCoroutine("RangedAttackStart");
        WallBloodSpawn();
        AudioClip hurtClip = impactSound[Random.Range(0, impactSound.Length)];
        Debug.Log("aaaaaaicj");
        // Forcing visibility lets the next Update chase or attack even if the ray did not find the
        // player.
        playerIsVisible = true;
        if (!isDeath)
        {
            isHurt = true;
            StartCoroutine(HurtSoundPlay());
            health -= damageCount;
            source.PlayOneShot(hurtClip);
            agent.SetDestination(agent.transform.position);
            // An attack in progress keeps its animation instead of switching to the hurt one.
            if (!attacking) { enemyState = EnemyState.hurt; }
            if (health <= 0 && !isDeath)
            {
                isDeath = true;
                enemyState = EnemyState.idle;
                animator.Play(deathAnimationName);
                Death();
            }
            else { StartCoroutine(HurtStable()); }
        }
    }
    private void WallBloodSpawn() // spawn random blood on wall at not random direction
    {

        //right
        Vector3 rayOrigin = new Vector3(transform.position.x + Random.Range(-1f, 1f), 1f + Random.Range(-1f, 1f), transform.position.z);
        
        // Each ray starts from a point shifted by up to 1 on x, at a world height between 0 and 2
        // regardless of the enemy's height, and reaches 3 units against bloodMask. So one call
        // leaves zero to three decals.
        if (Physics.Raycast(rayOrigin, transform.right, out RaycastHit hit, 3f, bloodMask))
        {
            // The decal faces out along the surface normal and is parented to the hit collider, so
            // it follows that object if it moves.
            var bloodDecal = Instantiate(wallBlood[Random.Range(0, wallBlood.Length)], hit.point, Quaternion.LookRotation(hit.normal));
            bloodDecal.transform.parent = hit.collider.transform;
        }
        //left
        rayOrigin = new Vector3(transform.position.x + Random.Range(-1f, 1f), 1f + Random.Range(-1f, 1f), transform.position.z);
        if (Physics.Raycast(rayOrigin, -transform.right, out RaycastHit hit2, 3f, bloodMask))
        {
            var bloodDecal = Instantiate(wallBlood[Random.Range(0, wallBlood.Length)], hit2.point, Quaternion.LookRotation(hit2.normal));
            bloodDecal.transform.parent = hit2.collider.transform;
        }
        //forward
        rayOrigin = new Vector3(transform.position.x + Random.Range(-1f, 1f), 1f + Random.Range(-1f, 1f), transform.position.z);
        if (Physics.Raycast(rayOrigin, transform.forward, out RaycastHit hit3, 3f, bloodMask))
        {
            var bloodDecal = Instantiate(wallBlood[Random.Range(0, wallBlood.Length)], hit3.point, Quaternion.LookRotation(hit3.normal));
            bloodDecal.transform.parent = hit3.collider.transform;
        }

    }

    private IEnumerator HurtSoundPlay() //just for not multiple sound play
    {
        // The 0.1 second wait places the voice clip after the impact clip that Hurt plays at once.
        yield return new WaitForSeconds(0.1f);
        AudioClip clip = hurtSound[Random.Range(0, hurtSound.Length)];
        source.PlayOneShot(clip);
        yield return null;
    }

    private IEnumerator HurtStable() //delay before repeating agro. canceling vibration of enemy.
    {
        // After 0.1 seconds isHurt clears and the agent stops, so behaviour selection in Update
        // takes over again on the next frame.
        yield return new WaitForSeconds(0.1f);
        isHurt = false;
        enemyState = EnemyState.idle;
        Idle();
        yield return null;
    }

    private void Death()
    {
        // Pending attacks, bursts and their reset end here, before the agent and the ray go.
        StopAllCoroutines();
        // With the agent off, the corpse no longer moves or steers.
        GetComponent<NavMeshAgent>().enabled = false;
        // Dead runs after 0.45 seconds.
        StartCoroutine("Dead", 0.45f);
        AudioClip clip = deathSound[Random.Range(0, deathSound.Length)];
        source.PlayOneShot(clip);

    }

    /// <summary>
    /// Finishes the corpse after the delay. It plays the drop sound, schedules floor blood half a
    /// second later, removes the ray object, and turns off the collider and this component so
    /// Update stops. The kill is counted last.
    /// </summary>
    private IEnumerator Dead(float delay)
    {
        yield return new WaitForSeconds(delay);
        StopCoroutine(AttackPlayer());
        AudioClip clip = deadDropSound[Random.Range(0, deadDropSound.Length)];
        Invoke("FloorBloodSpawn", 0.5f);
        source.PlayOneShot(clip);
        // Update reads enemyRaycast every frame, which is why this component is disabled in the
        // same step a few lines below.
        Destroy(enemyRaycast.GameObject());
        animator.SetBool("Death", false);
        gameObject.GetComponent<Collider>().enabled = false;
        gameObject.GetComponent<Enemy>().enabled = false;
        // Pairs with the maxEnemies increment in Awake.
        statsCounter.killedEnemies++;
        yield return null;
    }

    private void FloorBloodSpawn()
    {
        // Placed at the enemy's position with no rotation. It runs through Invoke from Dead.
        Instantiate(floorBlood, transform.position, Quaternion.identity);
    }
}
