using UnityEngine;

/// <summary>
/// Moves the player's CharacterController by the Move action: x strafes, y goes forward.
/// </summary>
[RequireComponent(typeof(CharacterController))]
public class PlayerController : MonoBehaviour
{
    public float walkSpeed = 5f;
    public float runSpeed = 8f;
    // Set by Cobweb while the player is inside a web, so webs don't stack.
    public bool isSlowed;

    private CharacterController controller;
    private InputManager inputManager;

    private void Awake()
    {
        controller = GetComponent<CharacterController>();
        inputManager = GetComponent<InputManager>();
    }

    private void Update()
    {
        Vector2 input = InputManager.Instance.Player.Move.ReadValue<Vector2>();
        Vector3 direction = transform.right * input.x + transform.forward * input.y;
        // Diagonal input is not faster than straight input.
        direction = Vector3.ClampMagnitude(direction, 1f);

        float speed = inputManager != null && inputManager.run ? runSpeed : walkSpeed;
        controller.Move(direction * speed * Time.deltaTime);
    }
}
