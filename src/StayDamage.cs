using UnityEngine;

/// <summary>
/// Hurts the player every damageInterval seconds while they stay in the trigger and this component
/// is enabled.
/// </summary>
public class StayDamage : MonoBehaviour
{
    [SerializeField] private int damage = 5;
    [SerializeField] private float damageInterval = 0.5f;

    private float nextDamageTime;

    private void OnTriggerStay(Collider other)
    {
        // Trigger messages reach disabled components too, so FlashingLaser's switch is checked here.
        if (!enabled) return;
        if (!other.CompareTag("Player") || Time.time < nextDamageTime) return;

        HealthSystem health = other.GetComponent<HealthSystem>();
        if (health == null) return;
        health.DamageDeal(damage, damage, true);
        nextDamageTime = Time.time + damageInterval;
    }
}
