/*
 * Halts a FenceMover entering this trigger: zeroes its speed, then disables the component.
 */
using UnityEngine;

public class WallMoverDisabler : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.TryGetComponent(out FenceMover mover) && mover != null)
        {
            mover.speed = 0f;
            mover.enabled = false;
        }
    }
}
