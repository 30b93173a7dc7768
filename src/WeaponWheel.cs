/*
 * Holding the wheel input opens the panel, confines the cursor, disables MouseLook and slows time
 * to 0.05. Releasing reverses each step and writes the last id passed to OnWeaponSelect into
 * WeaponSwitching.instance.selectedWeapon.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class WeaponWheel : MonoBehaviour
{
    public bool isActive;
    public GameObject firstSelected;

    /// <summary>
    /// Persists between openings, so closing without choosing reapplies the previous pick, or 0 the
    /// first time.
    /// </summary>
    private int selectedWeapon;
    public GameObject WheelPanel;
    public UnityEvent onDisableWheel;
    public UnityEvent onActivateWheel;

    public void WheelInput(InputAction.CallbackContext context)
    {
        if (context.started)
        {
            isActive = true;
            OnActivate();
        }
        if (context.canceled)
        {
            isActive = false;
            OnDeactivate();
        }
    }

    // Get the id of the weapon in the wheel
    public void OnWeaponSelect(int id)
    {
        selectedWeapon = id;
    }

    private void OnActivate()
    {
        WheelPanel.SetActive(true);

        Cursor.lockState = CursorLockMode.Confined;
        
        MouseLook.instanse.IsActive = false;

        // At 0.05 the game runs twenty times slower rather than stopping, and scaled-time waits
        // stretch by the same factor.
        Time.timeScale = 0.05f;
        onActivateWheel?.Invoke();
        EventSystem.current.SetSelectedGameObject(firstSelected);
    }

    private void OnDeactivate()
    {
        WheelPanel.SetActive(false);

        Cursor.lockState = CursorLockMode.Locked;

        EventSystem.current.SetSelectedGameObject (null);

        Time.timeScale = 1f;
        
        MouseLook.instanse.IsActive = true;
        
        // WeaponSwitching.Update corrects unowned or out-of-range ids on later frames.
        WeaponSwitching.instance.selectedWeapon = selectedWeapon;
        onDisableWheel?.Invoke();
        firstSelected.GetComponent<WeaponWheelSlot>().DisableHover();
    }
}
