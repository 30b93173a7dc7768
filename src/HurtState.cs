/*
 * Short stagger after a hit. Entering it sets the Damage animator bool, disables the NavMeshAgent,
 * spawns blood when enabled and plays a hurt clip. After HurtDuration seconds it moves on to
 * AvoidanceState for mobile enemies or IdleState for fixed ones, and Exit restores the flag and
 * the agent.
 */
using UnityEngine;

public class HurtState : EnemyStateBase
{
    private float hurtTimer;

    public HurtState(EnemyController controller) : base(controller) { }

    public override void Enter()
    {

        // Reset on every entry, so a new hit taken during the stagger restarts the full duration.
        hurtTimer = 0f;
        controller.Animator.SetBool("Damage", true);
        controller.agent.enabled = false;

        if(controller.hasBlood)
        {
            controller.bloodSpawner?.TriggerBloodSpawn();
        }

        if (controller.hurtClips != null && controller.hurtClips.Length > 0)
        {
            AudioClip hurtClip = controller.hurtClips[Random.Range(0, controller.hurtClips.Length)];
            controller.source.PlayOneShot(hurtClip);
        }
    }

    public override void Update()
    {
        
        hurtTimer += Time.deltaTime;

        if (hurtTimer >= controller.HurtDuration)
        {
            if (controller.CanMove)
            {
                controller.ChangeState(controller.AvoidanceState);
            }
            else
            {
                controller.ChangeState(controller.IdleState);
            }
        }
    }

    public override void Exit()
    {

        controller.Animator.SetBool("Damage", false);
        controller.agent.enabled = true;
    }
}
