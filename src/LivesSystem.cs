using UnityEngine;

/// <summary>
/// The player's extra lives; an extra-life pickup adds one.
/// </summary>
public class LivesSystem : MonoBehaviour
{
    public int lives;
}
