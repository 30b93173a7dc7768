/*
 * Enemy death state. Entering it triggers the death animation, turns off the collider and
 * NavMeshAgent, stops running coroutines, plays a random death clip and then runs the controller's
 * death logic. Update and Exit are empty.
 */
using UnityEngine;

public class DeathState : EnemyStateBase
{
    public DeathState(EnemyController controller) : base(controller) { }

    public override void Enter()
    {
        controller.Animator.SetTrigger("OnDeath");
        controller.GetComponent<Collider>().enabled = false;
        controller.agent.enabled = false;
        controller.StopAllCoroutines();

        if(controller.deathClips != null && controller.deathClips.Length > 0)
        {
            AudioClip deathClip = controller.deathClips[Random.Range(0, controller.deathClips.Length)];
            if (deathClip)
            {
                controller.source.PlayOneShot(deathClip);
            }
        }
        // Death and BodyFall run after StopAllCoroutines, so the coroutines they start are not
        // cancelled by it.
        controller.Death();
        controller.BodyFall();
    }

    public override void Update()
    {
        
    }

    public override void Exit()
    {
        
    }

}
