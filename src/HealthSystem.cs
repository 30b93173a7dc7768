using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's health and armor. Armor takes hits first while it lasts.
/// </summary>
public class HealthSystem : MonoBehaviour
{
    public int health;
    public int maxHealth;
    public int armor;
    public int maxArmor;

    [Header("Pickup Flash")]
    [SerializeField] private Image pickupFlash;
    [SerializeField] private Image mutagenFlash;
    [SerializeField] private float flashTime = 0.1f;

    /// <summary>
    /// With useArmor, up to armorDamage is taken from armor and health loses the rest of
    /// healthDamage; e.g. armor 5 and a hit of 10 leave 0 armor and take 5 health.
    /// </summary>
    public void DamageDeal(int healthDamage, int armorDamage, bool useArmor)
    {
        if (useArmor && armor > 0)
        {
            int absorbed = Mathf.Min(armor, armorDamage);
            armor -= absorbed;
            // Only the share of the hit that armor did not absorb goes to health.
            healthDamage = Mathf.Max(0, healthDamage - absorbed);
        }
        health -= healthDamage;
        if (health < 0) health = 0;
        if (armor < 0) armor = 0;
    }

    public void Heal(int count)
    {
        health += count;
        if (health > maxHealth) health = maxHealth;
    }

    public void ArmorDeal(int count)
    {
        armor += count;
        if (armor > maxArmor) armor = maxArmor;
    }

    // Started by name from Pickup.
    private IEnumerator Pickup()
    {
        yield return Flash(pickupFlash);
    }

    private IEnumerator MutagenPickup()
    {
        // Falls back to the ordinary flash when no armor flash is set.
        yield return Flash(mutagenFlash != null ? mutagenFlash : pickupFlash);
    }

    private IEnumerator Flash(Image image)
    {
        if (image == null) yield break;
        image.enabled = true;
        yield return new WaitForSeconds(flashTime);
        image.enabled = false;
    }
}
