using UnityEngine;
using UnityEngine.AI;

public class AvoidanceState : EnemyStateBase
{
    public Vector3 targetPosition;

    public AvoidanceState(EnemyController controller) : base(controller) { }

    public override void Enter()
    {
        controller.Animator.SetBool("Run", true);
        if (controller.CanMove)
        {
            targetPosition = GetRandomNavMeshPoint(controller.transform.position, controller.avoidanceRadius);
            return;
        }
        // A fixed enemy targets its own spot, so the first Update finds it within 0.1 m and hands
        // straight back to chase.
        targetPosition = controller.transform.position;
    }

    public override void Update()
    {
        if (controller.CanMove)
        {
            controller.agent.SetDestination(targetPosition);
        }

        // Getting within 0.1 m of the dodge point ends the dodge.
        if (Vector3.Distance(controller.transform.position, targetPosition) < 0.1f)
        {
            controller.ChangeState(controller.ChaseState);
        }
        controller.PlayFootstep();
    }

    public override void Exit()
    {
        controller.Animator.SetBool("Run", false);
    }

    /// <summary>
    /// Tries up to 10 random points within searchRadius. A point counts only if it snaps to the
    /// NavMesh, lies no more than 1 m above origin and has a complete path. If none qualify, it
    /// returns origin, so the dodge ends at once.
    /// </summary>
    private Vector3 GetRandomNavMeshPoint(Vector3 origin, float searchRadius)
    {
        const int maxAttempts = 10;

        
        for (int i = 0; i < maxAttempts; i++)
        {
            Vector3 randomPoint = Random.insideUnitSphere * searchRadius + origin;
            if (NavMesh.SamplePosition(randomPoint, out NavMeshHit navMeshHit, searchRadius, NavMesh.AllAreas))
            {
                if (navMeshHit.position.y <= origin.y + 1f)
                {
                    NavMeshPath path = new NavMeshPath();
                    if (controller.agent.CalculatePath(navMeshHit.position, path) && path.status == NavMeshPathStatus.PathComplete)
                    {
                        return navMeshHit.position;
                    }
                }
            }
        }

        return origin;
    }



}
