using System;
using UnityEngine;

/// <summary>
/// Tells listeners (Billboard) that the player object may have changed, e.g. after toggling
/// noclip.
/// </summary>
public class NoClipManager : MonoBehaviour
{
    public static event Action OnSimpleEvent;
}
