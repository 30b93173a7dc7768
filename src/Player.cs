using UnityEngine;

/// <summary>
/// Gives other scripts one place to reach the player's parts.
/// </summary>
public class Player : MonoBehaviour
{
    public static Player Instance;

    public PlayerController playerController;
    public KeysSystem KeysSystem;
    public TextNotificator textNotificator;

    private void Awake()
    {
        Instance = this;
        // Each part may sit on the player itself or on a child (the HUD).
        playerController = GetComponentInChildren<PlayerController>();
        KeysSystem = GetComponentInChildren<KeysSystem>();
        textNotificator = GetComponentInChildren<TextNotificator>();
    }
}
