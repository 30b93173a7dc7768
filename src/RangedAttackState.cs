/*
 * Ranged attack step. Entering it stops the agent, sets the Attack animator bool and fires one
 * volley through RangeAttack right away. Once AttackCooldown seconds pass it hands over to
 * AvoidanceState, so ranged enemies alternate between shooting and dodging.
 */
using UnityEngine;

public class RangedAttackState : EnemyStateBase
{
    private float attackTimer;
    private bool canAttack = true;

    public RangedAttackState(EnemyController controller) : base(controller) { }

    public override void Enter()
    {
        canAttack = true;
        attackTimer = 0f;
        controller.Animator.SetBool("Attack", true);
        controller.agent.enabled = false;

        if(canAttack)
        controller.RangeAttack();
    }

    public override void Update()
    {
      

        // A dead enemy returns here, so the cooldown never runs out and it never moves on to
        // AvoidanceState.
        if (controller.GetCurrentHealth() <= 0)
        {
            return;
        }

        attackTimer += Time.deltaTime;

        if(attackTimer >= controller.AttackCooldown)
        { 
           
            canAttack = true;
            controller.ChangeState(controller.AvoidanceState);
            attackTimer = 0f;
        }
        else
        {
            canAttack = false;
        }
    }

    public override void Exit()
    {
        

        controller.Animator.SetBool("Attack", false);
        controller.agent.enabled = true;
    }
}
