using UnityEngine;

/// <summary>
/// On the player's camera: the Look action yaws the player body (the parent) and pitches the
/// camera.
/// </summary>
public class MouseLook : MonoBehaviour
{
    public static MouseLook instanse;

    // The weapon wheel turns looking off while it is open.
    public bool IsActive { get; set; } = true;

    // Degrees per unit of look delta.
    public float sensitivity = 0.1f;
    [SerializeField] private float maxPitch = 90f;

    private Transform playerBody;
    private float pitch;

    private void Awake()
    {
        instanse = this;
        playerBody = transform.parent;
    }

    private void Start()
    {
        Cursor.lockState = CursorLockMode.Locked;
    }

    private void Update()
    {
        if (!IsActive) return;

        // Look is a per-frame delta, so it is not scaled by deltaTime.
        Vector2 look = InputManager.Instance.Player.Look.ReadValue<Vector2>() * sensitivity;

        pitch = Mathf.Clamp(pitch - look.y, -maxPitch, maxPitch);
        transform.localRotation = Quaternion.Euler(pitch, 0f, 0f);

        if (playerBody != null) playerBody.Rotate(Vector3.up * look.x);
    }
}
