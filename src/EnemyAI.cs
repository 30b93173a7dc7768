/*
 * Provides the shared behaviour of an enemy that subclasses complete by overriding the virtual
 * coroutines; Attack and WallBloodSpawn do nothing here. Each frame Update aims a sight object at
 * the player, uses sphere checks and rays to start Idle, Raise (which leads to Chasing) or Attack,
 * and refreshes a boss bar. TakeDamage is the entry for hits: it scales damage by difficulty and
 * runs either Hurt or the Death, BodyFall and Dead sequence. The flags isAttack, isHurt, isDeath
 * and isChased are shared by these coroutines and gate what Update may start.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using Random = UnityEngine.Random;

[SelectionBase]
public abstract class EnemyAI : MonoBehaviour 
{  
  //========HEALTH_PROPTRTIES========\\
  [SerializeField, Header("Enemy Properties")] public int health;
  [SerializeField] public int maxHealth;
  [HideInInspector] public bool isHurt;
  [HideInInspector] public bool isDeath;
  /// <summary>
  /// isDeath is set by TakeDamage when health reaches 0. isDead is set inside Death after its sound
  /// and blood have started, which keeps a repeated Death from playing them again.
  /// </summary>
  [HideInInspector] public bool isDead;
  [SerializeField] public float hurtTime;
  [SerializeField] private float deathTime;
  [SerializeField] private float bodyFallTime;
  [SerializeField] public float deathDelay;
  /// <summary>
  /// When false, the agent is neither fetched in Awake nor toggled by these methods.
  /// </summary>
  public bool moving = true;
  [SerializeField] public bool moveOnAttack = false;
  
  //========PLAYER_CHASING========\\
  [SerializeField, Header("Player Chasing")] public float sightRange;
  public bool playerInSightRange;
  public bool playerInAtackRange;
  [SerializeField] public float attackRange;
  [SerializeField] public GameObject sightRaycastObject;
  [SerializeField] public LayerMask playerMask;
  [SerializeField] public float chaseDelay;
  /// <summary>
  /// Set by the first Raise or by Hurt and never cleared here. Once set, Raise restarts every frame
  /// the player is in sight range, and a boss bar stays shown.
  /// </summary>
  [HideInInspector] public bool isChased;
  [SerializeField] LayerMask raycastMask;

  //========ATTACK_PROPERIES========\\
  [SerializeField, Header("Attack Properties")] public int damage;
  [SerializeField] public float attackDistance;
  [SerializeField] public float attackPreDelay;
  [SerializeField] public float attackTime;
  [SerializeField] public float shakeDuration;
  [SerializeField] public float shakeMagnitude;
  [SerializeField] public bool isAttack;  
  
  //========SOUND========\\
  [SerializeField, Header("Sound")] public AudioClip[] hurtClips;
  [SerializeField] public AudioClip[] deathClips;
  [SerializeField] public AudioClip[] bodyFallClips;
  [SerializeField] public AudioClip[] attackClips;
  [SerializeField] public AudioClip[] raiseClips;
  
  //========BLOOD========\\
  [SerializeField, Header("Blood Effects")] public GameObject floorBlood;
  [SerializeField] public GameObject[] wallBlood;
  [SerializeField] public LayerMask bloodMask;
  
  //========PART_SETTINGS========\\
  [SerializeField, Header("PartSettings")] private bool hasParts;
  [SerializeField] private float partsForce;
  [SerializeField] private int partCount;
  [SerializeField] private int deathCount;
  [SerializeField] private int postDeathCount;
  [SerializeField] private float partRadius;
  [SerializeField] private GameObject part;
  
  //========FOOTSTEPS========\\
  [SerializeField, Header("Footsteps")] public AudioSource stepSource;
  [SerializeField] public bool stepped;
  [SerializeField] public AudioClip[] footsteps;
  [SerializeField] public float stepDelay;
    
  //========REFERENCES========\\
  [SerializeField, Header("Animations")] public string deathAnimationName;
  [SerializeField] public NavMeshAgent agent;
  [HideInInspector] public GameObject player;
  
  [HideInInspector] public Animator animator;
  
  private Collider myCollider;
  [HideInInspector] public AudioSource source;
  [HideInInspector] private LevelStatsCounter statsCounter;
  
  //========BOSS_SETTINGS========\\
  [SerializeField, Header("Boss Settings")] private bool isBoss;
  [SerializeField] private string bossName;
  [SerializeField] private BossBar bar;
  private GameObject playerGO;
  [SerializeField, Header("Events")] private UnityEvent OnDeath;
  
  [HideInInspector] public float agentSpeed;
  public bool hasBlood = true;
  /// <summary>
  /// When true, Idle clears the Run bool and, for moving enemies, disables the agent. Chasing turns
  /// it back on.
  /// </summary>
  public bool deactivateAgentOnMove = true;
  

  /// <summary>
  /// Requires a PlayerController and a LevelStatsCounter in the scene. A boss also needs a BossBar
  /// under the player, which stays hidden until Update sees isChased.
  /// </summary>
  private void Awake()
  { 
    statsCounter = FindObjectOfType<LevelStatsCounter>();
    playerGO = FindObjectOfType<PlayerController>().gameObject;
    
    
    if (isBoss)
    {
      bar = playerGO.GetComponentInChildren<BossBar>();
      bar.bossBar.enabled = false;
      bar.bossText.enabled = false;
      bar.bossBarBack.enabled = false;
    }
    
    source = GetComponent<AudioSource>();
    myCollider = GetComponent<Collider>();
    // Enemies that do not move keep whatever agent was assigned in the Inspector.
    if (moving)
    {
      agent = GetComponent<NavMeshAgent>();
    }
    player = FindObjectOfType<PlayerController>().gameObject;
    
    animator = GetComponentInChildren<Animator>();
  }

  // Start is called before the first frame update
  private void Start()
  {
    // Health always starts full, whatever value was serialized.
    health = maxHealth;
    if (agent != null) { agentSpeed = agent.speed; }
  }


  // Update is called once per frame
  private void Update()
  {
    // LevelExit.instance must exist from the first frame.
    if (!LevelExit.instance.enemiesCanMove)
    {
      return;
    }  //--------------- ПАУЗА ИГРЫ ДЛЯ ВРАГА ЕСЛИ ПОБЕДА
    
    
    //=============RAYCAST_TO_PLAYER=============\\
    
    sightRaycastObject.transform.LookAt(player.transform.position);

    //==============PLAYER_SEARCH==============\\
    
    playerInSightRange = Physics.CheckSphere(transform.position, sightRange, playerMask) && !isAttack && !isHurt && !isDeath;

    // playerInSightRange already includes !isAttack, !isHurt and !isDeath, so during an attack, a
    // hurt or death this takes the else branch and starts Idle.
    if (playerInSightRange)
    {
      // This test holds only before the player has been noticed. Once isChased is true it fails,
      // and the else-if starts Raise every frame without any ray, so the chase follows the player
      // even without line of sight.
      if (Physics.Raycast(sightRaycastObject.transform.position, sightRaycastObject.transform.forward, out RaycastHit hit, sightRange, raycastMask) && !isChased && !isHurt && !isDeath) //then you see the player normal
      {
        if (hit.collider.CompareTag("Player"))
        {
          StartCoroutine("Raise");
        }
      }
      else if (isChased)
      {
        // Each frame's Raise waits chaseDelay, then calls Chasing with the player's position at
        // that moment, so the destination trails the player by about chaseDelay.
        StartCoroutine("Raise");
      }
    }
    else //if player not in the sight range (looks like idle state)
    {
      // Runs every frame while the player is out of range or the enemy is busy. Idle has no wait,
      // so it finishes in the same frame.
      StartCoroutine(Idle());
    }
    
    //===============ATTACK_PRE_START===============\\
    
    playerInAtackRange = Physics.CheckSphere(transform.position, attackRange, playerMask) && !isAttack && !isHurt && !isDeath;
    if (playerInAtackRange)
    {
      // Unlike the sight ray, this ray uses no layer mask, so any collider in between blocks the
      // attack.
      if (Physics.Raycast(sightRaycastObject.transform.position, sightRaycastObject.transform.forward, out RaycastHit hit2, attackRange) && hit2.collider.CompareTag("Player"))
      {
        Debug.Log(hit2.collider.name);
        // Nothing in this class clears isAttack, and while it is true both sphere results stay
        // false.
        isAttack = true; //then starting to attack
        // Raise is started by name, so stopping it by name ends every pending Raise.
        if (moving) { StopCoroutine("Raise"); }
        StartCoroutine(Attack()); 
      }
    }
    
    //==============BOSS_BAR==============\\
    if (isBoss && isChased)
    {
      bar.bossBar.enabled = true;
      bar.bossText.enabled = true;
      bar.bossBarBack.enabled = true;
      bar.bossText.text = bossName;
      // For example, health 30 of 120 gives a fill of 0.25. The float cast keeps integer division
      // from truncating it to 0.
      bar.bossBar.fillAmount = (float)health/maxHealth;
    }
  }
  
  //=============INGAME_ENUMERATORS=============\\'
  
  public virtual IEnumerator Idle() //isnt moving, reseting velocity of agent
  {
    if (deactivateAgentOnMove)
    {
      animator.SetBool("Run", false);
    }
    if (moving && deactivateAgentOnMove)
    {
      agent.enabled = false;
    }

    yield return null;
  }

  public virtual IEnumerator Raise() //start chasing waiting some time
  {
    if (!isChased)
    {
      AudioClip roar = raiseClips[Random.Range(0, raiseClips.Length)];
      source.PlayOneShot(roar);
    }

    isChased = true;
    yield return new WaitForSeconds(chaseDelay);
    StartCoroutine(Chasing(CalculatePlayerPosition()));
    yield return null;
  }

  /// <summary>
  /// Drops the height to 0, so the destination is the player's x and z on the plane y = 0. A player
  /// at (3, 1.8, -2) gives (3, 0, -2).
  /// </summary>
  public Vector3 CalculatePlayerPosition() //calculate player position on the ground level
  {
    Vector3 groundPosition;
    groundPosition.y = 0;
    groundPosition.x = player.transform.position.x;
    groundPosition.z = player.transform.position.z;
    return groundPosition;
  }

  public virtual IEnumerator Chasing(Vector3 pos) //chasing the player
  {
    animator.SetBool("Run", true);
    if (!stepped)
    {
      StartCoroutine(Footstep());
    }
    if (moving)
    {
      // The agent is turned back on here because Idle may have disabled it.
      agent.enabled = true;
      agent.SetDestination(pos);
    }

    yield return null;
  }

  public virtual IEnumerator Attack() //template for attacking
  {
    yield return null;
  }

  public void TakeDamage(int damageValue) //healthmodification
  {
    StartCoroutine(WallBloodSpawn());
    // Damage is divided by the difficulty modifier and rounded, so 10 with a modifier of 1.5
    // becomes 7. Difficulty.instance must exist.
    damageValue = Mathf.RoundToInt((float)damageValue / Difficulty.instance.GetModifier());
    health -= damageValue;
    if (health <= 0)
    {
      // TakeDamage has no death guard, so a later call starts Death again. isDead inside Death
      // keeps the death sound and floor blood from repeating, because FloorBloodSpawn checks it
      // before Death sets it.
      health = 0;
      isDeath = true;
      StartCoroutine(Death());
    }
    else
    {
      StartCoroutine(Hurt());
    }
  }

  public virtual IEnumerator Hurt() //chill out while taking bullet in the brain
  {
    if (!isDeath && !isDead)
    {
      if (!isChased) { isChased = true;}
      if (hasParts)
      {
        for (int i = 0; i < partCount; i++)
        {
          SpawnParts();
        }
      }
      // isHurt is passed before it is set below, so the hurt clip plays only when the enemy was
      // not already hurting.
      StartCoroutine(PlayHurtSound(isHurt));
      isHurt = true;
      animator.SetBool("Damage", true);
      StopCoroutine("Raise");
      StopCoroutine(Chasing(CalculatePlayerPosition()));
      StopCoroutine(Attack());
      Debug.Log("КАРУТИНА СТАРТАНУЛА");
      // For hurtTime seconds the Damage bool stays on, and Update treats the player as out of
      // range.
      yield return new WaitForSeconds(hurtTime);
      animator.SetBool("Damage", false);
      isHurt = false;

      yield return null;
    }
  }

  public virtual IEnumerator PlayHurtSound(bool canPlay) //playing hurt sounds
  {
    if (!canPlay)
    {
      AudioClip clip = hurtClips[Random.Range(0, hurtClips.Length)];
      source.PlayOneShot(clip);
    }

    yield return null;
  }

  public virtual IEnumerator Death()
  {
    // With the collider off, rays and sphere checks no longer find the body during the dying
    // sequence.
    myCollider.enabled = false;
    if (moving)
    {
      agent.enabled = false;
    }

    if (!isDead)
    {
      AudioClip clip = deathClips[Random.Range(0, deathClips.Length)];
      source.PlayOneShot(clip);
    }
    StartCoroutine(FloorBloodSpawn());
    isDead = true;
    // Timing from the start of Death: parts and the death clip come after deathDelay, the
    // body-fall sound bodyFallTime later, and Dead a further deathTime later. With 0.2, 0.5 and 1
    // seconds these land at 0.2, 0.7 and 1.7.
    yield return new WaitForSeconds(deathDelay);
    if (hasParts)
    {
      for (int i = 0; i < deathCount; i++)
      {
        SpawnParts();
      }
    }
    animator.SetBool("Damage", false);
    animator.SetBool("Run", false);
    animator.SetBool("Death", false);
    animator.Play(deathAnimationName);
    yield return new WaitForSeconds(bodyFallTime);
    StartCoroutine(BodyFall());
    yield return new WaitForSeconds(deathTime);
    StartCoroutine(Dead());
  }

  public virtual IEnumerator Dead()
  {
    if (hasParts)
    {
      for (int i = 0; i < postDeathCount; i++)
      {
        SpawnParts();
      }
    }
    // Disabling the animator freezes the body in its last pose before OnDeath listeners run.
    animator.enabled = false;
    if (moving)
    {
      agent.enabled = false;
    }
    OnDeath?.Invoke();
    yield return null;
  }

  public virtual IEnumerator FloorBloodSpawn()
  {
    if (!isDead)
    {
      Instantiate(floorBlood, transform.position, transform.rotation);
    }
    yield return null;
  }

  public virtual IEnumerator Footstep()
  {
    stepped = true;
    yield return new WaitForSeconds(stepDelay);
    // An unassigned footsteps array skips the clip, but stepped is still cleared so steps can
    // start again.
    if (footsteps != null)
    {
      AudioClip baseMoveSound = footsteps[Random.Range(0, footsteps.Length)];
      stepSource.PlayOneShot(baseMoveSound);
    }
    stepped = false;
  }
  
  public virtual IEnumerator BodyFall() //after 5 sec body cant sound
  {
    AudioClip fall = bodyFallClips[Random.Range(0, bodyFallClips.Length)];
    // Disabling the source after five seconds also cuts off any clip started on it later.
    source.PlayOneShot(fall);
    yield return new WaitForSeconds(5f);
    source.enabled = false;
  }

  /// <summary>
  /// TakeDamage starts this on every hit. Subclasses that want wall blood override it.
  /// </summary>
  public virtual IEnumerator WallBloodSpawn()
  {
    yield return null;
  }

  public virtual void SpawnParts() //spawning random meat and force
  {
    // Pieces appear within 1 unit on x and z and 0.5 to 1.5 units above the enemy, each with a
    // random rotation.
    Vector3 spawnPosition = new Vector3(transform.position.x + Random.Range(-1f, 1f), transform.position.y + Random.Range(0,1f) + 0.5f, transform.position.z + Random.Range(-1f, 1f));
    GameObject meat = Instantiate(part, spawnPosition, Quaternion.EulerRotation(Random.Range(0, 360), Random.Range(0, 360), Random.Range(0, 360)));
    // The part prefab needs a Rigidbody. The push comes from the enemy's centre with partRadius
    // reach and an upward modifier of 5.
    meat.GetComponent<Rigidbody>().AddExplosionForce(partsForce, transform.position, partRadius, 5f);
  }
}
