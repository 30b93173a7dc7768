/*
 * Tilts the weapon toward the current look delta. GetRotation clamps the delta to length maxTurn
 * and maps y to pitch and x to yaw, in degrees. ApplyRotation slerps localRotation a fraction
 * rotateSpeed * deltaTime of the way toward that target each frame, easing back to rest when input
 * stops.
 */
using UnityEngine;

public class WeaponSway : MonoBehaviour
{
    [SerializeField] private float rotateSpeed = 4f;
    [SerializeField] private float maxTurn = 3f;

    InputMaster controls;
    private void Awake()
    {
        controls = InputManager.Instance;
    }

    private void Update()
    {
        // The look delta is read each frame and turned into a target tilt.
        var mouse = controls.Player.Look.ReadValue<Vector2>();
        ApplyRotation(GetRotation(mouse));
    }

    private Quaternion GetRotation(Vector2 mouse)
    {
        // For example, a delta of (6, 0) with maxTurn 3 becomes (3, 0), a 3° yaw.
        mouse = Vector2.ClampMagnitude(mouse, maxTurn);

        var pitch = Quaternion.AngleAxis(-mouse.y, Vector3.right);
        var yaw = Quaternion.AngleAxis(mouse.x, Vector3.up);
        return pitch * yaw;
    }

    private void ApplyRotation(Quaternion targetRot)
    {
        transform.localRotation = Quaternion.Slerp(transform.localRotation, targetRot, rotateSpeed * Time.deltaTime);
    }
}
