using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Selects firstSelected in the EventSystem when the menu starts.
/// </summary>
public class SetFirstSelectedOnStart : MonoBehaviour
{
    public GameObject firstSelected;

    private void Start()
    {
        if (EventSystem.current == null) return;
        EventSystem.current.SetSelectedGameObject(firstSelected);
    }
}
