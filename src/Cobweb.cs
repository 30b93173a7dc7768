/*
 * Slows the player and nav-mesh enemies while they are inside this trigger, and restores their
 * speeds when they leave. The player's normal speeds are read once in Start. An enemy's speed is
 * saved when it enters and written back when it exits.
 */
using UnityEngine.AI;
using UnityEngine;

public class Cobweb : MonoBehaviour
{
    [SerializeField]
    private float walkSpeed;
    [SerializeField]
    private float RunSpeed;
    [SerializeField]
    private float EnemySpeed;
    private float standartWalkSpeed;
    private float standartRunSpeed;
    private float standartEnemySpeed;

    void Start()
    {
        standartWalkSpeed = Player.Instance.playerController.walkSpeed;
        standartRunSpeed = Player.Instance.playerController.runSpeed;
    }
    private void OnTriggerEnter(Collider other)
    {
        // Colliders with a PlayerController are handled first; EnemyAI is looked for only when
        // there is no PlayerController.
        other.TryGetComponent<PlayerController>(out PlayerController player);
        if (player != null)
        {
            // The isSlowed flag stops a repeated entry from applying the effect again while the
            // player is already slowed.
            if (player.isSlowed == false)
            {
                player.isSlowed = true;
                player.GetComponentInChildren<VisualEffects>().SetEffect("Web", 2);
                player.runSpeed = RunSpeed;
                player.walkSpeed = walkSpeed;
            }
        }else
        {
            other.TryGetComponent(out EnemyAI enemy);
            if (enemy != null)
            {
                NavMeshAgent agent = enemy.GetComponent<NavMeshAgent>();
                standartEnemySpeed = agent.speed;
                // An enemy moves at one sixth of its entry speed, so 6 becomes 1; the serialized
                // EnemySpeed value is overwritten here.
                EnemySpeed = standartEnemySpeed / 6;
                agent.speed = EnemySpeed;
            }
        }
    }
    private void OnTriggerExit(Collider other)
    {
        other.TryGetComponent<PlayerController>(out PlayerController player);
        if (player != null)
        {
            if (player.isSlowed == true)
            {
                player.isSlowed = false;
                // Speeds go back to the values read in Start, not to the values held just before
                // entry.
                player.runSpeed = standartRunSpeed;
                player.walkSpeed = standartWalkSpeed;
            }
        }else
        {
            other.TryGetComponent(out EnemyAI enemy);
            if (enemy != null)
            {
                enemy.GetComponent<NavMeshAgent>().speed = standartEnemySpeed;
            }
        }
    }
}
