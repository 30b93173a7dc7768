/*
 * Waiting state with the NavMeshAgent disabled. It switches to chase when the player is visible
 * and within DetectionRange, and also, without sight, for a spawned enemy that has already found
 * the player.
 */
using UnityEngine;

public class IdleState : EnemyStateBase
{
    public IdleState(EnemyController controller) : base(controller) { }

    public override void Enter()
    {
        controller.agent.enabled = false;
    }

    public override void Update()
    {
        if (controller.CanSeePlayer() && controller.DistanceToPlayer <= controller.DetectionRange)
        {
            controller.ChangeState(controller.ChaseState);
        }

        if (!controller.CanSeePlayer() && controller.enemyFinded && controller.isSpawnedEnemy)
        {
            controller.ChangeState(controller.ChaseState);
        }
    }

    public override void Exit()
    {
        controller.agent.enabled = true;
    }
}
