/*
 * Tracks hit points for a breakable object, applies each hit through a coroutine that can wait
 * first, and swaps sprites or mesh materials as health crosses fractions of the maximum. When
 * health reaches zero, or when DestroyObject is called from outside, it fires the inspector event,
 * turns off rendering, collision and navigation blocking, and can spawn physics debris, up to two
 * loot items and an explosion. The inspector flags choose which of these steps run, so each
 * enabled flag needs its matching reference assigned.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class Destructive : MonoBehaviour
{   
    [SerializeField] private bool fixRotation;

    [SerializeField] private bool hasDamagedSprite;
    [SerializeField] private bool hasObstacleNavMesh;

    [SerializeField] private int health;
    /// <summary>
    /// Set equal to health in Awake; Damage lowers it and may drive it below zero.
    /// </summary>
    [SerializeField] private int currentHealth;

    [Header("Parts Settings")]
    [SerializeField] private bool hasParts;
    [SerializeField] private float partsForce;
    [SerializeField] private int partCount;
    [SerializeField] private float partRadius;
    [SerializeField] private GameObject part;

    [SerializeField] private bool hasMesh;
    [SerializeField] private bool hasObstacle;
    [SerializeField] private bool hasDamagedTexture;
    [SerializeField] private bool hasVeryDamagedTexture;

    [SerializeField] private GameObject dropObject;
    [SerializeField] private GameObject twoDropObject;
    [SerializeField] private GameObject explosionObject;

    [Space(10)]
    [SerializeField] private bool hasSprite = true;
    [SerializeField] private SpriteRenderer spriteRenderer;
    [SerializeField] private Sprite damagedSprite;
    [SerializeField] private Sprite destroyedSprite;
    [SerializeField] private Material damagedMaterial;
    [SerializeField] private Material veryDamagedMaterial;
    [SerializeField] private NavMeshObstacle obstacle;
    [SerializeField] private Transform lootPoint;
    [SerializeField] private Transform lootPointTwo;
    [SerializeField] private bool hasDrop;
    [SerializeField] private bool hasTwoDrop;
    [SerializeField] private bool hasExplosion;

    [Header("Audio")]
    [SerializeField] private bool hasSound;
    [SerializeField] private AudioSource source;
    [SerializeField] private AudioClip[] hurtSound;

    [SerializeField] private UnityEvent OnDestroy;

    void Awake()
    {
        currentHealth = health;

        // Replaces any inspector-assigned renderer with the first SpriteRenderer found on this
        // object or its children.
        spriteRenderer = gameObject.GetComponentInChildren<SpriteRenderer>();

        if(hasSound)
        {
            source = GetComponent<AudioSource>();
        }
        if (hasObstacle)
        {
            obstacle = GetComponent<NavMeshObstacle>();
        }
        // With no prefab assigned, the first drop is switched off so DestroyObject skips it.
        if (dropObject == null)
        {
            hasDrop = false;
        }
    }

    //Урон без задержки
    public void TakeDamageSimple(int count)
    {
        StartCoroutine(Damage(count, 0));
    }

    //Урон с задержкой
    public void TakeDamage(int count, float delay)
    {
        StartCoroutine(Damage(count, delay));
    }

    //Нанесение урона разрушаемому объекту
    IEnumerator Damage(int count, float delay)
    {
        // A zero delay still yields, so the hit lands on a later frame rather than inside the
        // caller.
        yield return new WaitForSeconds(delay);

        
        // Checked after the wait, so hits still pending when the object dies are ignored instead
        // of running DestroyObject again.
        if (currentHealth > 0)
        {
            if (hasSound)
            {
                AudioClip hurtClip = hurtSound[Random.Range(0, hurtSound.Length)];
                source.PlayOneShot(hurtClip);
            }

            currentHealth -= count;

            // Thresholds use integer division: with health 5, health / 2 is 2, so the damaged
            // sprite appears once currentHealth drops below 2.
            if (currentHealth < health / 2 && hasDamagedSprite == true)
            {
                spriteRenderer.sprite = damagedSprite;
            }

            if (currentHealth < health / 2 && hasDamagedTexture == true)
            {
                if (damagedMaterial != null)
                {
                    gameObject.GetComponent<MeshRenderer>().material = damagedMaterial;
                }
            }

            // Runs after the half-health check, so below a third the very damaged material
            // replaces the damaged one in the same hit.
            if (currentHealth < health / 3 && hasVeryDamagedTexture == true)
            {
                if (veryDamagedMaterial != null)
                {
                    gameObject.GetComponent<MeshRenderer>().material = veryDamagedMaterial;
                }
            }
            if (currentHealth <= 0)
            {
                DestroyObject();
            }
        }
    }
    
    //Уничтожение объекта
    public void DestroyObject()
    {
        // Listeners run before any visual change or spawning.
        OnDestroy?.Invoke();

        if (hasSprite == true)
        {
            spriteRenderer.sprite = destroyedSprite;
        }

        if (hasMesh == true)
        {
            gameObject.GetComponent<MeshRenderer>().enabled = false;
        }

        if (hasObstacle == true)
        {
            obstacle.enabled = false;
        }

        // Turning off the collider stops further physical hits; the object must have a Collider.
        gameObject.GetComponent<Collider>().enabled = false;

        if (hasParts == true)
        {
            // Runs partCount + 1 times, so partCount 3 spawns four pieces.
            for (int i = 0; i < partCount + 1; i++)
            {
                SpawnParts();
            }
        }

        if (hasDrop == true)
        {
            // Loot lands within 0.1 units of lootPoint on x and z, at its height.
            GameObject loot = Instantiate(dropObject, new Vector3(lootPoint.position.x + Random.Range(-0.1f, 0.1f), lootPoint.position.y, lootPoint.position.z + Random.Range(-0.1f, 0.1f)), Quaternion.identity);
            if (fixRotation == true)
            {
                // Turns the loot toward the first PlayerController found in the scene.
                loot.transform.LookAt(FindObjectOfType<PlayerController>().transform);
            }
        }
        if (hasTwoDrop == true)
        {
            GameObject loot = Instantiate(twoDropObject, new Vector3(lootPointTwo.position.x + Random.Range(-0.1f, 0.1f), lootPointTwo.position.y, lootPointTwo.position.z + Random.Range(-0.1f, 0.1f)), Quaternion.identity);
            if (fixRotation == true)
            {
                loot.transform.LookAt(FindObjectOfType<PlayerController>().transform);
            }
        }
        if (hasExplosion == true)
        {
            GameObject explosion = Instantiate(explosionObject, transform.position, Quaternion.identity);
            if (fixRotation == true)
            {
                explosion.transform.LookAt(FindObjectOfType<PlayerController>().transform);
            }
        }
        if (hasObstacleNavMesh == true)
        {
            GetComponent<NavMeshObstacle>().enabled = false;
        }
    }
    
    //Спавнит осколки
    void SpawnParts()
    {
        // Pieces appear within 1 unit on x and z and 0.5 to 1.5 units above the object's pivot.
        Vector3 spawnPos = new Vector3(transform.position.x + Random.Range(-1.0f, 1.0f), transform.position.y + Random.Range(0.0f, 1.0f) + 0.5f, transform.position.z + Random.Range(-1.0f, 1.0f));
        GameObject brokenPart = Instantiate(part, spawnPos, Quaternion.EulerRotation(Random.Range(0, 360), Random.Range(0, 360), Random.Range(0, 360)));
       
        // Pushes each piece away from the object's position; the part prefab needs a Rigidbody,
        // and the upward modifier of 5 lifts the pieces.
        brokenPart.GetComponent<Rigidbody>().AddExplosionForce(partsForce, transform.position, partRadius, 5.0f);
    }
}
