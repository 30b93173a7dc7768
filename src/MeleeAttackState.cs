/*
 * Stationary melee loop. With the agent off, it calls MeleeAttack each time AttackCooldown seconds
 * have built up and then restarts the timer, and it returns to chase once the player is beyond
 * AttackRange.
 */
using UnityEngine;

public class MeleeAttackState : EnemyStateBase
{
    private float attackTimer;

    public MeleeAttackState(EnemyController controller) : base(controller) { }

    public override void Enter()
    {
        // Starting at zero means the first blow comes a full cooldown after entry.
        attackTimer = 0f;
        controller.Animator.SetBool("Attack", true);
        controller.agent.enabled = false;
    }

    public override void Update()
    {

        if (controller.GetCurrentHealth() <= 0)
        {
            return;
        }

        attackTimer += Time.deltaTime;

        if (attackTimer >= controller.AttackCooldown)
        {
            controller.MeleeAttack();
            attackTimer = 0f;
        }

        if (controller.DistanceToPlayer > controller.AttackRange)
        {
            controller.ChangeState(controller.ChaseState);
        }
    }

    public override void Exit()
    {

        controller.Animator.SetBool("Attack", false);
        controller.agent.enabled = true;
    }
}
