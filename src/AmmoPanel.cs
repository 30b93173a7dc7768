/*
 * Keeps the HUD's ammo counts in step with AmmoSystem. Refresh reads the counts from
 * AmmoSystem.instance and writes each one into its own text, so it needs that instance to exist
 * first. Awake publishes this panel as the static instance.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// The HUD's ammo counts, one text per ammo type; AmmoSystem and Pickup refresh it.
/// </summary>
public class AmmoPanel : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it holds the panel that woke most recently.
    /// </summary>
    public static AmmoPanel instance;

    [SerializeField] private TMP_Text bulletsText;
    [SerializeField] private TMP_Text shellsText;
    [SerializeField] private TMP_Text rocketsText;
    [SerializeField] private TMP_Text energyText;
    [SerializeField] private TMP_Text plasmaText;
    [SerializeField] private TMP_Text fuelText;
    [SerializeField] private TMP_Text voidText;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Reads every count on each call, so one call brings all seven texts up to date. If AmmoSystem
    /// has no instance yet, it does nothing.
    /// </summary>
    public void Refresh()
    {
        AmmoSystem ammo = AmmoSystem.instance;
        if (ammo == null) return;
        // Texts left unset are skipped.
        Write(bulletsText, ammo.bullets);
        Write(shellsText, ammo.shells);
        Write(rocketsText, ammo.rockets);
        Write(energyText, ammo.energy);
        Write(plasmaText, ammo.plasma);
        Write(fuelText, ammo.fuel);
        Write(voidText, ammo.voidEnergy);
    }

    /// <summary>
    /// A null text is skipped. A count of 24, for example, is shown as "24".
    /// </summary>
    private void Write(TMP_Text text, int count)
    {
        if (text != null) text.text = count.ToString();
    }
}
