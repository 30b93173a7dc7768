using System.Collections;
using UnityEngine;

/// <summary>
/// Shows the upgrade effect object for a moment when an upgrade is picked up.
/// </summary>
public class UpgradeEffect : MonoBehaviour
{
    [SerializeField] private GameObject effect;
    [SerializeField] private float duration = 0.5f;

    public void Upgrade()
    {
        if (effect == null) return;
        // A second upgrade during the effect restarts it.
        StopAllCoroutines();
        StartCoroutine(Show());
    }

    private IEnumerator Show()
    {
        effect.SetActive(true);
        yield return new WaitForSeconds(duration);
        effect.SetActive(false);
    }
}
