using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Marks the crosshair Image; Weapon finds it to set its weapon's crosshair sprite.
/// </summary>
[RequireComponent(typeof(Image))]
public class Crosshair : MonoBehaviour
{
}
