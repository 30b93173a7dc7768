using UnityEngine;

/// <summary>
/// The keys the player holds; Pickup sets them, Door reads them.
/// </summary>
public class KeysSystem : MonoBehaviour
{
    public bool blueKey;
    public bool redKey;
    public bool yellowKey;
}
