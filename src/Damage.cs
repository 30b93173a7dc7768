/*
 * Deals damageCount through HealthSystem to any collider tagged Player that enters this trigger.
 */
using UnityEngine;

public class Damage : MonoBehaviour
{
    public int damageCount;

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            other.GetComponent<HealthSystem>().DamageDeal(damageCount, damageCount, true);
        }
    }
}
