/*
 * Grows a wheel slot by 0.1 per axis on each OnHover, and DisableHover restores the remembered
 * scale. Refresh shows the slot only when id does not exceed
 * WeaponSwitching.instance.maxWeaponCount.
 */
using UnityEngine;

public class WeaponWheelSlot : MonoBehaviour
{
    Vector3 localScaleStandart;
    public int id;

    [SerializeField]
    AudioClip clip;
    [SerializeField]
    AudioSource source;
    void Start()
    {
        localScaleStandart = transform.localScale;
    }
    public void Refresh()
    {
        // Re-captures the base scale, so calling it while hovered makes the enlarged scale the new
        // base.
        localScaleStandart = transform.localScale;

        if (id <= WeaponSwitching.instance.maxWeaponCount)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
        
    }

    public void OnHover()
    {
        // Repeated hovers add up until DisableHover resets the scale.
        transform.localScale += new Vector3(0.1f, 0.1f, 0.1f);
        source.PlayOneShot(clip);
    }

    public void DisableHover()
    {
        transform.localScale = localScaleStandart;
    }
}
