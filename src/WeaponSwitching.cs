/*
 * Activates the child whose index equals selectedWeapon and deactivates the rest, moving that
 * index on scroll and number-key input. Start derives maxWeaponCount from the has* flags. Each
 * Update first steps the index down off unowned slots, applies it with CmdSelectWeapon and clamps
 * it, and only then reads input, so input changes appear on the next frame. All input is ignored
 * while readySwap or GlobalLogic.canChangeWeapon is false, which Weapon enforces during its raise
 * delay. WeaponWheel and WeaponWheelSlot reach this object through the static instance.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class WeaponSwitching : MonoBehaviour
{
    // BASE WEAPONS
    public int selectedWeapon = 0;

    public bool hasPistol = false;
    public bool hasShotgun = false;
    public bool hasMinigun = false;
    public bool hasRocket = false;
    public bool hasLaser = false;
    public bool hasPlasma = false;
    public bool hasFlame = false;
    public bool hasButterfly = false;

    public int maxWeaponCount = 5;


    public bool readySwap = true;

	// Controls
	InputMaster controls;

	// Singleton
	public static WeaponSwitching instance;
	/// <summary>
	/// The last WeaponSwitching to wake overwrites the static instance.
	/// </summary>
	private void Awake()
	{
		instance = this;

		controls = InputManager.Instance;
	}
	// START
	void Start()
	{
		// Each later true flag overwrites the count, so it ends as the index of the highest owned
		// slot: pistol and rocket only gives 4, and nothing owned gives 0.
		maxWeaponCount = 0;
		CmdSelectWeapon();
        
        if (hasPistol == true)
		{
			maxWeaponCount = 1;
		}
		
		if (hasShotgun == true)
		{
			maxWeaponCount = 2;
		}
		
		if (hasMinigun == true)
		{
			maxWeaponCount = 3;
		}
		
		if (hasRocket == true)
		{
			maxWeaponCount = 4;
		}
		
		if (hasLaser == true)
		{
			maxWeaponCount = 5;
		}
		
		if (hasPlasma == true)
		{
			maxWeaponCount = 6;
		}
		
		if (hasFlame == true)
		{
			maxWeaponCount = 7;
		}
		
		if (hasButterfly == true)
		{
			maxWeaponCount = 8;
		}
	}

	void Update()
	{
		// Each check moves an unowned selection down one slot, and lower slots are checked first.
		// So at slot 4 without rocket, minigun or shotgun, the index goes 3, 2, 1 over three
		// frames.
		if (hasPistol == false && selectedWeapon == 1)
		{
			selectedWeapon = 0;
		}
		
		if ((hasShotgun == false) && selectedWeapon == 2)
		{
			selectedWeapon = 1;
		}
		
		if ((hasMinigun == false) && selectedWeapon == 3)
		{
			selectedWeapon = 2;
		}
		
		if ((hasRocket == false) && selectedWeapon == 4)
		{
			selectedWeapon = 3;
		}
		
		if ((hasLaser == false) && selectedWeapon == 5)
		{
			selectedWeapon = 4;
		}
		
		if ((hasPlasma == false) && selectedWeapon == 6)
		{
			selectedWeapon = 5;
		}
		
		if ((hasFlame == false) && selectedWeapon == 7)
		{
			selectedWeapon = 6;
		}
		
		if ((hasButterfly == false) && selectedWeapon == 8)
		{
			selectedWeapon = 7;
		}
		
		CmdSelectWeapon();

		// MAX AND MIN WEAPON COUNT
		if (selectedWeapon > maxWeaponCount)
		{
			selectedWeapon = maxWeaponCount;
		}
        
		// A negative index, as scrolling down from 0 produces, wraps to maxWeaponCount on the next
		// frame.
		if (selectedWeapon < 0)
		{
            selectedWeapon = maxWeaponCount;
		}
		
		// The scroll value is read every frame, so each frame of positive scroll advances. For
		// example, owning pistol and rocket (max 4) at slot 1, the loop passes 2 and 3 and stops
		// at 4.
		if (controls.Player.WeaponSwitching.ReadValue<float>() > 0 && readySwap && GlobalLogic.canChangeWeapon)
		{
			// Scrolling up from the highest slot wraps to 0; slots not owned are skipped.
			if (selectedWeapon == maxWeaponCount)
				selectedWeapon = 0;
			else
			{
				bool[] owned = { true, hasPistol, hasShotgun, hasMinigun, hasRocket, hasLaser, hasPlasma, hasFlame, hasButterfly };
				do selectedWeapon++;
				while (selectedWeapon < maxWeaponCount && selectedWeapon < owned.Length && !owned[selectedWeapon]);
			}
		}

		// Scrolling down only decrements; later frames step down off unowned slots and wrap -1 at
		// the clamp.
		if (controls.Player.WeaponSwitching.ReadValue<float>() < 0 && readySwap && GlobalLogic.canChangeWeapon)
		{
            if (selectedWeapon < 0)
            {
                selectedWeapon = maxWeaponCount;
            }
            else
                selectedWeapon--;
		}

		// Only six slot keys exist, so slots 6 to 8 can be reached only by scrolling or the wheel;
		// every slot but 0 also needs its ownership flag and enough children.
		if (controls.Player.FirstWeapon.triggered && readySwap && GlobalLogic.canChangeWeapon)
		{
				selectedWeapon = 0;
		}

		if (controls.Player.SecondWeapon.triggered && transform.childCount >= 2 && readySwap && GlobalLogic.canChangeWeapon && hasPistol)
		{
				selectedWeapon = 1;
		}

		if (controls.Player.ThreeWeapon.triggered && transform.childCount >= 3 && readySwap && GlobalLogic.canChangeWeapon && hasShotgun)
		{
				selectedWeapon = 2;
		}

		if (controls.Player.FourWeapon.triggered && transform.childCount >= 4 && readySwap && GlobalLogic.canChangeWeapon && hasMinigun)
		{
				selectedWeapon = 3;
		}

		if (controls.Player.FiveWeapon.triggered && transform.childCount >= 5 && readySwap && GlobalLogic.canChangeWeapon && hasRocket)

		{
				selectedWeapon = 4;
		}
		if (controls.Player.SixWeapon.triggered && transform.childCount >= 6 && readySwap && GlobalLogic.canChangeWeapon && hasLaser)

		{
				selectedWeapon = 5;
		}
	}



	/// <summary>
	/// Children are matched by iteration order; if selectedWeapon is at or beyond childCount, every
	/// child is deactivated.
	/// </summary>
	void CmdSelectWeapon()
	{
		int i = 0;
		foreach (Transform _weapon in transform)
		{
			if (i == selectedWeapon)
			{
				_weapon.gameObject.SetActive(true);
			}
			else
			{
				_weapon.gameObject.SetActive(false);
			}
			i++;
		}
	}

}
