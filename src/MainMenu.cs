using UnityEngine;

/// <summary>
/// Marks the main menu object; ContinueButton finds it to change its first selection.
/// </summary>
public class MainMenu : MonoBehaviour
{
}
