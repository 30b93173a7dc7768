/*
 * Lazily creates one shared, enabled InputMaster, and stores fire and run button states from input
 * action callbacks in public flags.
 */
using UnityEngine.InputSystem;
using UnityEngine;

public class InputManager : MonoBehaviour
{
	private static InputMaster instance_;

	public bool fire;
	public bool firePress;
	public bool run;

	public static InputMaster Instance
	{
		get
		{
			if (instance_ == null)
			{
				instance_ = new InputMaster();
				instance_.Enable();
			}
			return instance_;
		}
		
	}
	/// <summary>
	/// firePress is true only between the started and performed phases; fire stays true until
	/// canceled.
	/// </summary>
	public void OnFire(InputAction.CallbackContext context)
	{
		if (context.started)
		{
			fire = true;
			firePress = true;
		}
		if (context.performed)
		{
			fire = true;
			firePress = false;
		}
		if (context.canceled)
		{
			fire = false;
			firePress = false;
		}
	}
	public void OnRun(InputAction.CallbackContext context)
	{
		if(context.started)
        {
			run = true;
        }
		if(context.performed)
        {
			run = true;
        }
		if(context.canceled)
        {
			run = false;
        }
	}
}
