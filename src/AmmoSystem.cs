/*
 * Tracks seven ammo pools, each a current count paired with a serialized cap, and exposes them
 * through a static instance set in Awake. AmmoAdd and AmmoSubtract pick a pool by an exact,
 * case-sensitive type string and clamp it to its cap or to zero. Both then refresh
 * AmmoPanel.instance, so the display follows each change.
 */
using UnityEngine;

public class AmmoSystem : MonoBehaviour
{
    public int bulletMax;
    public int bullets;
    [Space(10)] public int shellMax;
    public int shells;
    [Space(10)] public int rocketsMax;
    public int rockets;
    [Space(10)] public int energyMax;
    public int energy;
    [Space(10)] public int plasmaMax;
    public int plasma;
    [Space(10)] public int fuelMax;
    public int fuel;
    [Space(10)] public int voidEnergyMax;
    public int voidEnergy;
    /// <summary>
    /// Holds the last AmmoSystem to run Awake; callers that reach it before any Awake get null.
    /// </summary>
    public static AmmoSystem instance;
    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Adds count to the pool whose name matches type and caps it at that pool's max: bullets 28,
    /// bulletMax 30 and count 5 give 30.
    /// </summary>
    public void AmmoAdd(int count, string type)
    {

        // A type string that matches no branch, such as "bullets" in lower case, leaves every pool
        // unchanged, yet the panel is still refreshed below.
        if (type == "Bullets")
        {
           bullets+=count;
            if (bullets > bulletMax) { bullets = bulletMax; }
        }

        if (type == "Shells")
        {
            shells += count;
            if (shells > shellMax) { shells = shellMax; }
        }
        if (type == "Rockets")
        {
            rockets += count;
            if (rockets > rocketsMax) { rockets = rocketsMax; }
        }
        if (type == "Energy")
        {
            energy += count;
            if (energy > energyMax) { energy = energyMax; }
        }
        if (type == "Plasma")
        {
            plasma += count;
            if (plasma > plasmaMax) { plasma = plasmaMax; }
        }
        if (type == "Fuel")
        {
            fuel+= count;
            if (fuel> fuelMax) { fuel= fuelMax; }
        }
        if (type == "Void")
        {
            voidEnergy += count;
            if (voidEnergy> voidEnergyMax) { voidEnergy= voidEnergyMax; }
        }

        // Needs an AmmoPanel to have set its instance before any ammo change is made.
        AmmoPanel.instance.Refresh();


    }

    /// <summary>
    /// Subtracts and clamps at zero: shells 3, count 5 gives 0.
    /// </summary>
    public void AmmoSubtract(int count, string type)
    {
        if (type == "Bullets")
        {
            bullets -= count;
            if (bullets < 0) { bullets = 0; }
        }

        if (type == "Shells")
        {
            shells -= count;
            if (shells < 0) { shells = 0; }
        }
        if (type == "Rockets")
        {
            rockets -= count;
            if (rockets < 0) { rockets = 0; }
        }
        if (type == "Energy")
        {
            energy-= count;
            if (energy < 0) { energy = 0; }
        }
        if (type == "Plasma")
        {
            plasma-= count;
            if (plasma< 0) { plasma= 0; }
        }
        if (type == "Fuel")
        {
            fuel-= count;
            if (fuel< 0) { fuel= 0; }
        }
        if (type == "Void")
        {
            voidEnergy-= count;
            if (voidEnergy< 0) { voidEnergy= 0; }
        }
        // Same refresh as in AmmoAdd, reached whether or not a pool changed.
        AmmoPanel.instance.Refresh();

    }

}
