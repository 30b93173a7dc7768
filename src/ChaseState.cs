/*
 * Chase behaviour for EnemyController. On entry it marks the player as found and, when isChased
 * was not already set, may play a raise sound. Each frame it moves toward the player when allowed.
 * It switches to the ranged or melee attack state once the player is within AttackRange and
 * visible, and it falls back to idle when the player is both out of sight and beyond
 * DetectionRange.
 */
using UnityEngine;

public class ChaseState : EnemyStateBase
{
    public bool chaseSoundPlayed;
    public ChaseState(EnemyController controller) : base(controller) { }

    public override void Enter()
    {
        if (controller.CanMove)
        {
            controller.Animator.SetBool("Run", true);
        }
        controller.enemyFinded = true;
        if (!controller.isChased && controller.raiseClips.Length > 0)
        {
            float soundChance = 50f;
            // Random.Range over 0 to 100, compared with 50, gives roughly even odds of the raise
            // sound.
            float randomValue = Random.Range(0f, 100f);
            if (randomValue <= soundChance)
            {
                AudioClip clip = controller.raiseClips[Random.Range(0, controller.raiseClips.Length)];
                controller.source.PlayOneShot(clip);

                chaseSoundPlayed = true;
            }
        }
        
        controller.isChased = true;
    }
    public override void Update()
    {
        if (controller.GetCurrentHealth() <= 0)
        {
            return;
        }

        if (controller.CanMove)
        {
            controller.MoveTowardsPlayer();
        }

        if (controller.DistanceToPlayer <= controller.AttackRange && controller.CanSeePlayer())
        {
            if (controller.isRanged)
            {
                controller.ChangeState(controller.RangedAttackState);
            }
            else
            {
                controller.ChangeState(controller.MeleeAttackState);
            }
        }
        else if (!controller.CanSeePlayer() && controller.DistanceToPlayer > controller.DetectionRange)
        {
            controller.ChangeState(controller.IdleState);
            // Clearing isChased here lets the next chase roll for a raise sound again and stops
            // the boss bar from being refreshed.
            controller.isChased = false;
        }

        controller.PlayFootstep();
    }

    public override void Exit()
    {
        controller.Animator.SetBool("Run", false);
    }
}
