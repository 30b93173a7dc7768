using UnityEngine;

/// <summary>
/// Marks the player's child whose AudioSource plays the upgrade clips.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class UpgradeSound : MonoBehaviour
{
}
