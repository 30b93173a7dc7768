/*
 * Drives one enemy through a state machine of idle, chase, avoidance, melee, ranged, hurt and
 * death states. All of them are built in Awake with a reference back to this controller. Each
 * frame Update forwards to the current state unless LevelExit has frozen enemies, and while a
 * boss-bar or boss enemy is chased it fills the shared BossBar with the localized name and health
 * fraction. The states call back into this class for movement, sight checks, attacks, sounds and
 * footsteps, and TakeDamage picks between HurtState and DeathState. LevelStatsCounter gets the
 * enemy total on Start and the kill count on Death.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Localization.Settings;

public class EnemyController : MonoBehaviour
{
    [SerializeField] public bool isRanged = false;
    [SerializeField] public bool isBoss = false;
    [SerializeField] public bool hasBossBar = false;
    [Header("Setup")]
    [SerializeField] public bool hasBlood = true;
    [SerializeField] public bool hasImpactSounds = false;
    [SerializeField] private string bossNameKey;

    [SerializeField] public bool CanMove = true;

    [Header("Health Stats")]
    [SerializeField] private float maxHealth = 100f;
    [SerializeField] public float HurtDuration = 0.5f;
    /// <summary>
    /// Percent chance, 0 to 100, that a non-lethal hit interrupts into HurtState; TakeDamage
    /// compares it with Random.Range(0, 100).
    /// </summary>
    [SerializeField, Range(0f, 100f)] public float hurtChance = 50f;
    [SerializeField] public float timeToBodyFall = 0.3f;
    /// <summary>
    /// Serialized so it can be watched in the inspector, but Awake overwrites it with maxHealth.
    /// </summary>
    [SerializeField] private float currentHealth;

    [Header("Attack Stats")]
    [SerializeField] public float AttackRange = 2f;
    [SerializeField] public float AttackCooldown = 2f;
    /// <summary>
    /// Seconds that PreFire waits after RangeAttack before the volley starts.
    /// </summary>
    [SerializeField] public float attackPreDelay = 0.1f; 
    [SerializeField] private GameObject attackOrigin;

    [Header("Melee Stats")]
    [SerializeField] private int attackDamage = 10;
    [SerializeField] public float shakeDuration = 0.3f;
    [SerializeField] public float shakeMagnitude = 0.1f;

    /// <summary>
    /// Search radius that AvoidanceState uses when it picks a random NavMesh point to dodge to.
    /// </summary>
    [SerializeField] public float avoidanceRadius = 5f;

    [Header("Ranged Stats")]
    [SerializeField] private GameObject projectile;
    /// <summary>
    /// Shots fired from each entry of shootPositions per volley, fireRate seconds apart; Fire then
    /// waits timeBeetweenShots before moving to the next position.
    /// </summary>
    [SerializeField] private int shootCount = 1;
    [SerializeField] private float fireRate = 0.1f;
    [SerializeField] private float spread = 0.1f;
    [SerializeField] public float reloadTime = 0.5f;
    [SerializeField] private GameObject[] shootPositions;
    [SerializeField] private float timeBeetweenShots;

    [Header("Detection Stats")]
    [SerializeField] public float DetectionRange = 10f;
    [SerializeField] public LayerMask detectionMask;

    [Header("Deviation Stats")]
    public float deviationStrength = 2f;
    public float deviationChangeInterval = 1f;
    /// <summary>
    /// Starts at zero, so the first MoveTowardsPlayer call picks an offset at once.
    /// </summary>
    private float deviationTimer = 0f;
    private Vector3 deviationOffset;

    [Header("Death")]
    [SerializeField] private bool hasExplosion;
    [SerializeField] private GameObject explosionObject;
    /// <summary>
    /// SpawnExplosions compares its int counter with this value, so a fractional count rounds up:
    /// 2.5 gives three explosions, at i = 0, 1 and 2.
    /// </summary>
    [SerializeField] private float explosionSpawnCount = 1;
    [SerializeField] private float explosionSpawnRadius = 0.5f;
    [SerializeField] private float explosionSpawnDelay = 0.5f;
    [SerializeField] private Vector3 explosionSpawnOffset = Vector3.up;

    [Header("Sound")]
    [SerializeField] public AudioClip[] hurtClips;
    [SerializeField] public AudioClip[] impactClips;
    [SerializeField] public AudioClip[] deathClips;
    [SerializeField] public AudioClip[] bodyFallClips;
    [SerializeField] public AudioClip[] meleeClips;
    [SerializeField] public AudioClip[] rangeClips;
    [SerializeField] public AudioClip[] shotgunClips;
    [SerializeField] public AudioClip[] reloadClips;
    [SerializeField] public AudioClip[] raiseClips;

    [SerializeField] public AudioClip[] footsteps;
    [SerializeField] private AudioSource footstepSource;
    [Header("Footsteps")]
    [SerializeField] private float footstepDelay = 0.35f;


    [Header("Events")]
    [SerializeField] private UnityEngine.Events.UnityEvent OnDeath;
    [SerializeField] private UnityEngine.Events.UnityEvent OnAttack;

    [Header("Components")]
    [SerializeField] public Animator Animator;
    public UnityEngine.AI.NavMeshAgent agent;
    [SerializeField] public AudioSource source;
    [SerializeField] public BloodSpawner bloodSpawner;

    private IEnemyState currentState;
    private Transform player;
    /// <summary>
    /// Set by ChaseState on entry and cleared when the chase gives up; it gates the raise sound and
    /// the boss bar.
    /// </summary>
    [HideInInspector] public bool isChased;
    /// <summary>
    /// Set true by ChaseState.Enter; together with isSpawnedEnemy it lets IdleState resume a chase
    /// without sight.
    /// </summary>
    [HideInInspector] public bool enemyFinded;
    /// <summary>
    /// Keeps PlayFootstep from starting a second Footstep coroutine while one is waiting.
    /// </summary>
    private bool stepped;
    public bool isSpawnedEnemy;
    private LevelStatsCounter statsCounter;

    public IdleState IdleState { get; private set; }
    public ChaseState ChaseState { get; private set; }
    public AvoidanceState AvoidanceState { get; private set; }
    public MeleeAttackState MeleeAttackState { get; private set; }
    public RangedAttackState RangedAttackState { get; private set; }
    public HurtState HurtState { get; private set; }
    public DeathState DeathState { get; private set; }
    /// <summary>
    /// Measured to the player Transform that Awake finds by the Player tag.
    /// </summary>
    public float DistanceToPlayer => Vector3.Distance(transform.position, player.position);

    /// <summary>
    /// Builds every state before Start enters IdleState, so each state can reach the others through
    /// the controller's properties from its first Enter.
    /// </summary>
    void Awake()
    {
        statsCounter = FindObjectOfType<LevelStatsCounter>();
        agent = GetComponent<UnityEngine.AI.NavMeshAgent>();
        player = GameObject.FindGameObjectWithTag("Player").transform;
        currentHealth = maxHealth;
        IdleState = new IdleState(this);
        ChaseState = new ChaseState(this);
        AvoidanceState = new AvoidanceState(this);
        MeleeAttackState = new MeleeAttackState(this);
        RangedAttackState = new RangedAttackState(this);
        HurtState = new HurtState(this);
        DeathState = new DeathState(this);
    }

    void Start()
    {
        ChangeState(IdleState);
        // Each enemy adds itself to the level's enemy total; Death later adds to the kill count.
        statsCounter.maxEnemies++;
    }

    void Update()
    {
        // While enemiesCanMove is false, state updates, the timers the states advance and the
        // boss-bar refresh all pause.
        if (!LevelExit.instance.enemiesCanMove)
        {
            return;
        }
        currentState?.Update();

        BossBar bossBar = BossBar.instance;

        if (hasBossBar && isChased)
        {
            bossBar.bossBar.enabled = true;
            bossBar.bossText.enabled = true;
            bossBar.bossBarBack.enabled = true;

            // The name is looked up by bossNameKey in the Bosses string table on every frame the
            // bar is shown.
            string text = LocalizationSettings.StringDatabase.GetTable("Bosses").GetEntry(bossNameKey).GetLocalizedString();


            bossBar.bossText.text = text ?? string.Empty;


            // Fill is the health fraction: 25 of 100 health gives 0.25.
            bossBar.bossBar.fillAmount = currentHealth / maxHealth;
        }

        if (isBoss && isChased)
        {
            bossBar.bossBar.enabled = true;
            bossBar.bossText.enabled = true;
            bossBar.bossBarBack.enabled = true;

            string text = LocalizationSettings.StringDatabase.GetTable("Bosses").GetEntry(bossNameKey).GetLocalizedString();


            bossBar.bossText.text = text ?? string.Empty;


            bossBar.bossBar.fillAmount = currentHealth / maxHealth;
        }
    }
    public void ChangeStateToChase()
    {
        ChangeState(ChaseState);
    }
    /// <summary>
    /// The old state's Exit runs before the new state's Enter, so flags such as the Run animator
    /// bool are cleared before the next state sets its own; passing the current state makes it exit
    /// and re-enter.
    /// </summary>
    public void ChangeState(IEnemyState newState)
    {
        currentState?.Exit();
        currentState = newState;
        currentState?.Enter();
    }

    public bool CanSeePlayer()
    {
        // Casts from the enemy's pivot toward the player against detectionMask, up to
        // DetectionRange. The player counts as seen only if the first hit carries a
        // PlayerController, so any masked obstacle in between blocks sight.
        Vector3 directionToPlayer = (player.position - transform.position).normalized;
        if (Physics.Raycast(transform.position, directionToPlayer, out RaycastHit hit, DetectionRange, detectionMask))
        {
            if (hit.transform.TryGetComponent<PlayerController>(out var playerController))
            {
                return true;
            }
        }
        return false;
    }

    public void MoveTowardsPlayer()
    {
        if (agent.isOnNavMesh)
        {
            agent.isStopped = false;

            // The timer counts down only while the agent is on the NavMesh and chasing, so the
            // offset changes every deviationChangeInterval seconds of movement.
            deviationTimer -= Time.deltaTime;
            if (deviationTimer <= 0f)
            {
                PickNewDeviation();
            }

            // Aiming at a point offset from the player, instead of at the player, makes the
            // approach path wander.
            Vector3 targetPosition = player.position + deviationOffset;
            agent.SetDestination(targetPosition);
        }
    }

    private void PickNewDeviation()
    {
        // The offset is flat on y: with strength 2, x falls in [-2, 2] and z in [-1, 1].
        deviationOffset = new Vector3(
            Random.Range(-deviationStrength, deviationStrength),
            0,
            Random.Range(-deviationStrength, deviationStrength) / 2
        );
        deviationTimer = deviationChangeInterval;
    }

    public void StopMoving()
    {
        if (agent.isOnNavMesh)
        {
            agent.isStopped = true;
        }
    }

    /// <summary>
    /// OnAttack fires even when the strike misses. A hit needs the player within AttackRange and a
    /// ray from attackOrigin's forward whose first hit within AttackRange is a Player-tagged
    /// collider.
    /// </summary>
    public void MeleeAttack()
    {
        OnAttack?.Invoke();
        if (DistanceToPlayer <= AttackRange)
        {
            Ray ray = new Ray(attackOrigin.transform.position, attackOrigin.transform.forward);
            
            if (Physics.Raycast(ray, out RaycastHit hit, AttackRange))
            {
                if (hit.collider.CompareTag("Player"))
                {
                    Debug.Log(hit.collider.tag);
                    if(meleeClips != null && meleeClips.Length > 0)
                    {
                        AudioClip meleeClip = meleeClips[Random.Range(0, meleeClips.Length)];

                        source.PlayOneShot(meleeClip);
                    }

                    // The Player-tagged object is expected to carry a HealthSystem and a
                    // CameraShake in its children.
                    hit.collider.GetComponent<HealthSystem>().DamageDeal(attackDamage, attackDamage, true);

                    StartCoroutine(hit.collider.GetComponentInChildren<CameraShake>().Shake(shakeDuration, shakeMagnitude));
                }
            }
        }
    }

    /// <summary>
    /// Chains PreFire, which waits attackPreDelay seconds and then starts Fire.
    /// </summary>
    public void RangeAttack()
    {
        OnAttack?.Invoke();
        StartCoroutine(PreFire());
    }

    private IEnumerator PreFire()
    {
        yield return new WaitForSeconds(attackPreDelay);
        StartCoroutine(Fire());
    }

    private IEnumerator Fire()
    {
        if (shotgunClips != null && shotgunClips.Length > 0)
        {
            AudioClip shotgunClip = shotgunClips[Random.Range(0, shotgunClips.Length)];
            source.PlayOneShot(shotgunClip);
        }
        // Reload runs alongside the volley, so its sound plays reloadTime seconds after firing
        // begins, not after the last shot.
        StartCoroutine(Reload());
        // With two positions, shootCount 3, fireRate 0.1 and timeBeetweenShots 0.5, projectiles
        // leave at 0, 0.1, 0.2, 0.8, 0.9 and 1.0 seconds.
        for (int j = 0; j < shootPositions.Length; j++)
        {
            for (int i = 0; i < shootCount; i++)
            {
                Shoot(shootPositions[j].transform);
                yield return new WaitForSeconds(fireRate);
            }

            yield return new WaitForSeconds(timeBeetweenShots);
        }

        
    }

    private IEnumerator Reload()
    {
        yield return new WaitForSeconds(reloadTime);
        if (reloadClips != null && reloadClips.Length > 0)
        {
            AudioClip reloadClip = reloadClips[Random.Range(0, reloadClips.Length)];
            source.PlayOneShot(reloadClip);
        }
    }

    /// <summary>
    /// Plays a random range clip, then spawns the projectile at the shot transform with a randomly
    /// spread rotation.
    /// </summary>
    void Shoot(Transform shootTransform)
    {
        if(rangeClips != null & rangeClips.Length > 0)
        {
            AudioClip rangeClip = rangeClips[Random.Range(0, rangeClips.Length)];
            source.PlayOneShot(rangeClip);
        }

        Quaternion spreadRotation = CalculateSpread(shootTransform.rotation, spread);
        Instantiate(projectile, shootTransform.position, spreadRotation);
    }

    // Метод для вычисления случайного угла с учетом spread
    private Quaternion CalculateSpread(Quaternion originalRotation, float maxSpread)
    {
        // Угол по горизонтали
        float horizontalSpread = Random.Range(-maxSpread, maxSpread) / 4;
        // The quarter-range value goes on Euler x (pitch) and this full-range value on y (yaw):
        // maxSpread 4 gives up to 1 degree of pitch and 4 degrees of yaw.
        float verticalSpread = Random.Range(-maxSpread, maxSpread);

        // Применяем случайный угол к направлению выстрела
        Vector3 newDirection = originalRotation.eulerAngles + new Vector3(horizontalSpread, verticalSpread, 0);
        return Quaternion.Euler(newDirection);
    }

    /// <summary>
    /// Health is reduced without a clamp, so it can go below zero. At zero or below the enemy
    /// enters DeathState; otherwise hurtChance decides whether the hit interrupts into HurtState.
    /// </summary>
    public void TakeDamage(float damage)
    {
        currentHealth -= damage;
        if (hasImpactSounds)
        {
            PlayImpactSounds();
        }
        if (currentHealth <= 0)
        {
            ChangeState(DeathState);
        }
        else
        {
            if (Random.Range(0f, 100f) < hurtChance)
            {
                ChangeState(HurtState);
            }
        }
    }

    public void PlayImpactSounds()
    {
        if (impactClips != null && impactClips.Length > 0)
        {
            AudioClip impactClip = impactClips[Random.Range(0, impactClips.Length)];
            source.PlayOneShot(impactClip);
        }
    }

    public void BodyFall()
    {
        StartCoroutine(BodyFallCoroutine());
    }

    public IEnumerator BodyFallCoroutine()
    {
        yield return new WaitForSeconds(timeToBodyFall);
        if (bodyFallClips != null && bodyFallClips.Length > 0)
        {
            AudioClip bodyFall = bodyFallClips[Random.Range(0, bodyFallClips.Length)];
            source.PlayOneShot(bodyFall);
        }
    }

    /// <summary>
    /// Counts the kill and starts explosions if enabled. For a boss it calls LevelExit.LevelFinish
    /// by name through MonoBehaviour.Invoke six seconds later, and then it raises OnDeath.
    /// </summary>
    public void Death()
    {
        statsCounter.killedEnemies++;
        if (hasExplosion)
        {
            StartCoroutine(SpawnExplosions());
        }

        if (isBoss)
        {
            FindObjectOfType<LevelExit>().Invoke("LevelFinish", 6);
        }

        OnDeath?.Invoke();
    }

    IEnumerator SpawnExplosions()
    {
        for (int i = 0; i < explosionSpawnCount; i++)
        {
            Instantiate(explosionObject, transform.position + CalculateRandomExplosionPosition() + explosionSpawnOffset, Quaternion.identity);
            yield return new WaitForSeconds(explosionSpawnDelay);
        }
    }

    /// <summary>
    /// Each axis is drawn on its own within plus or minus explosionSpawnRadius, so the points fill
    /// a cube around the enemy, not a sphere.
    /// </summary>
    public Vector3 CalculateRandomExplosionPosition()
    {
        float randomX = Random.Range(-explosionSpawnRadius, explosionSpawnRadius);
        float randomY = Random.Range(-explosionSpawnRadius, explosionSpawnRadius);
        float randomZ = Random.Range(-explosionSpawnRadius, explosionSpawnRadius);

        return new Vector3(randomX, randomY, randomZ);
    }

    public void PlayFootstep()
    {
        if (!stepped)
        {
            StartCoroutine(Footstep());
        }
    }

    /// <summary>
    /// Holds stepped for footstepDelay seconds, then plays a random clip on footstepSource and
    /// releases it, so states that call PlayFootstep every frame get about one step per delay.
    /// </summary>
    public virtual IEnumerator Footstep()
    {
        stepped = true;

        yield return new WaitForSeconds(footstepDelay);

        if (footsteps != null)
        {
            AudioClip step = footsteps[Random.Range(0, footsteps.Length)];

            footstepSource.PlayOneShot(step);
        }

        stepped = false;
    }

    public float GetCurrentHealth()
    {
        return currentHealth;
    }
}
