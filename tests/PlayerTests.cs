/*
 * Tests for player controls driven through InputManager's Player actions: weapon switching by key
 * and scroll, the weapon wheel, weapon sway and camera shake, and walking, running and looking.
 * Tap and Scroll hold an input for a frame, then release it and leave frames for the result to
 * apply. Each test builds the player with PlayerRig and checks shown weapons, selection, time
 * scale and transforms.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using Xunit;

public class PlayerTests : GameTest
{
	/// <summary>
	/// These are the same actions the game reads, so setting them here drives the player code.
	/// </summary>
	readonly InputMaster.PlayerActions keys = InputManager.Instance.Player;

	/// <summary>
	/// Press and release each get their own frame, so code acting on either one runs.
	/// </summary>
	static void Tap(InputAction key)
	{
		key.Press();
		Host.Frame();
		key.Release();
		Host.Frame();
	}

	/// <summary>
	/// The scroll value is held for one frame, then reset to zero for two frames so the switch
	/// settles.
	/// </summary>
	void Scroll(float value)
	{
		keys.WeaponSwitching.Set(value);
		Host.Frame();
		keys.WeaponSwitching.Set(0f);
		Host.Frames(2);
	}

	[Fact]
	public void SwitchingSelectsOwnedWeaponsOnlyWrapsAndShowsOnlyTheSelectedChild()
	{
		var switching = PlayerRig().GetComponentInChildren<WeaponSwitching>();
		// Six children W0–W5; Shown returns the index of the active one and fails unless exactly
		// one is active.
		var guns = Enumerable.Range(0, 6).Select(i => Obj("W" + i, switching.gameObject)).ToArray();
		switching.hasPistol = switching.hasShotgun = switching.hasRocket = true;
		GlobalLogic.canChangeWeapon = true;
		int Shown() => Array.IndexOf(guns, Assert.Single(guns, g => g.activeSelf));
		Host.Frame();
		// With pistol, shotgun and rocket owned, maxWeaponCount is 4 and child 0 shows.
		Assert.Equal((4, 0), (switching.maxWeaponCount, Shown()));
		// Scrolling down from 0 wraps to 4, and scrolling up from 4 wraps back to 0.
		Scroll(-1);
		Assert.Equal(4, Shown());
		Scroll(1);
		Assert.Equal(0, Shown());
		Tap(keys.ThreeWeapon);
		Assert.Equal(2, Shown());
		// From 2, scrolling up goes to 4 and skips 3.
		Scroll(1);
		Assert.Equal(4, Shown());
		Tap(keys.FourWeapon);
		Assert.Equal(4, Shown());

		// A key tap does nothing while readySwap is false, and neither keys nor scrolling do while
		// canChangeWeapon is false.
		switching.readySwap = false;
		Tap(keys.FirstWeapon);
		switching.readySwap = true;
		GlobalLogic.canChangeWeapon = false;
		Tap(keys.FirstWeapon);
		Scroll(1);
		Assert.Equal(4, Shown());
		GlobalLogic.canChangeWeapon = true;
		Tap(keys.FirstWeapon);
		Assert.Equal(0, Shown());

		// With selectedWeapon set past maxWeaponCount, child 4 is the one shown after two frames.
		switching.selectedWeapon = 8;
		Host.Frames(2);
		Assert.Equal(4, Shown());
	}

	[Fact]
	public void WheelSlowsTimeFreesTheCursorAndSelectsTheChosenWeaponOnRelease()
	{
		Hud();
		var player = PlayerRig();
		var switching = WeaponSwitching.instance;
		switching.hasPistol = switching.hasShotgun = true;
		var wheel = Obj("Wheel", null, typeof(WeaponWheel)).GetComponent<WeaponWheel>();
		wheel.WheelPanel = Obj("Panel", wheel.gameObject);
		var slots = Enumerable.Range(0, 4).Select(i => Obj("Slot" + i, wheel.WheelPanel, typeof(AudioSource), typeof(WeaponWheelSlot)).GetComponent<WeaponWheelSlot>()).ToArray();
		foreach (var slot in slots)
		{
			slot.id = Array.IndexOf(slots, slot);
			Host.Set(slot, "source", slot.GetComponent<AudioSource>());
			Host.Set(slot, "clip", new AudioClip());
			// Each slot refreshes when the wheel activates; the Press below shows the fourth slot
			// staying hidden.
			wheel.onActivateWheel.AddListener(slot.Refresh);
		}
		wheel.WheelPanel.SetActive(false);
		wheel.firstSelected = slots[0].gameObject;
		keys.WeaponWheel.started += wheel.WheelInput;
		keys.WeaponWheel.canceled += wheel.WheelInput;
		Host.Frame();

		keys.WeaponWheel.Press();
		// Opening the wheel frees the cursor inside the window, turns off mouse look and slows
		// time to 0.05.
		Assert.True(wheel.isActive && wheel.WheelPanel.activeSelf);
		Assert.Equal((CursorLockMode.Confined, false, 0.05f), (Cursor.lockState, MouseLook.instanse.IsActive, Time.timeScale));
		Assert.Same(slots[0].gameObject, EventSystem.current.currentSelectedGameObject);
		Assert.Equal(new[] { true, true, true, false }, slots.Select(s => s.gameObject.activeSelf));
		keys.Look.Set(new Vector2(50, 50));
		Host.Frame();
		// 0.001 is 0.05 × 0.02, the host's frame length, so the next frame runs at the slowed
		// scale; the look input leaves the body unturned.
		Assert.Equal(0.001f, Time.deltaTime, 5);
		Assert.Equal(Quaternion.identity, player.transform.rotation);
		keys.Look.Set(Vector2.zero);
		slots[0].OnHover();
		slots[0].OnHover();
		// A second hover keeps the scale at 1.2 but plays the hover sound again, so the sound
		// count is 2.
		Assert.Equal(1.2f, slots[0].transform.localScale.x, 4);
		Assert.Equal(2, slots[0].GetComponent<AudioSource>().played.Count);
		wheel.OnWeaponSelect(2);

		// On release the choice made by OnWeaponSelect(2) is applied, and cursor lock, mouse look,
		// time scale, selection and slot scale are restored.
		keys.WeaponWheel.Release();
		Assert.False(wheel.isActive || wheel.WheelPanel.activeSelf);
		Assert.Equal((CursorLockMode.Locked, true, 1f), (Cursor.lockState, MouseLook.instanse.IsActive, Time.timeScale));
		Assert.Null(EventSystem.current.currentSelectedGameObject);
		Assert.Equal(2, switching.selectedWeapon);
		Assert.Equal(Vector3.one, slots[0].transform.localScale);
	}

	[Fact]
	public void SwayTiltsTowardTheLookUpToMaxTurnAndEasesBackAndShakeReturnsToTheOrigin()
	{
		var cam = PlayerRig().GetComponentInChildren<Camera>().transform;
		var holder = Obj("Holder", cam.gameObject, typeof(WeaponSway)).transform;
		keys.Look.Set(new Vector2(10, 0));
		Host.Frame();
		// One frame of look x 10 tilts the holder 0.24°; held for 2 s it settles at 3° of yaw, and
		// it eases back to identity within 2 s of zero input.
		Assert.Equal(0.24f, Quaternion.Angle(holder.localRotation, Quaternion.identity), 2);
		Host.Run(2f);
		Assert.True(Quaternion.Angle(holder.localRotation, Quaternion.Euler(0, 3, 0)) < 0.01f);
		keys.Look.Set(Vector2.zero);
		Host.Run(2f);
		Assert.True(Quaternion.Angle(holder.localRotation, Quaternion.identity) < 0.01f);

		var shake = cam.GetComponent<CameraShake>();
		// A 0.1 s shake of size 0.2 offsets the camera within ±0.2 on x and y for four frames and
		// is back at the origin two frames later.
		shake.StartCoroutine(shake.Shake(0.1f, 0.2f));
		for (int i = 0; i < 4; i++)
		{
			Host.Frame();
			var p = cam.localPosition;
			Assert.True(p != Vector3.zero && Mathf.Abs(p.x) <= 0.2f && Mathf.Abs(p.y) <= 0.2f && p.z == 0);
		}
		Host.Frames(2);
		Assert.Equal(Vector3.zero, cam.localPosition);
	}

	[Fact]
	public void PlayerWalksRunsWhileRunIsHeldAndTurnsWithTheLook()
	{
		var player = PlayerRig();
		var input = player.GetComponent<InputManager>();
		// All three phases go to OnRun, so running lasts from press to release.
		keys.Run.started += input.OnRun;
		keys.Run.performed += input.OnRun;
		keys.Run.canceled += input.OnRun;
		var cam = Camera.main.transform;
		keys.Move.Set(new Vector2(1, 1));
		Host.Run(1f);
		// A diagonal input over 1 s covers 5 units, the same as straight walking, then 8 more
		// while running (13) and 5 more after release (18).
		Assert.Equal(5f, player.transform.position.magnitude, 3);
		Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
		keys.Run.Press();
		keys.Run.Perform();
		Host.Run(1f);
		Assert.Equal(13f, player.transform.position.magnitude, 3);
		keys.Run.Release();
		Host.Run(1f);
		Assert.Equal(18f, player.transform.position.magnitude, 3);

		keys.Move.Set(Vector2.zero);
		player.transform.position = Vector3.zero;
		keys.Look.Set(new Vector2(900, 30));
		Host.Frame();
		// The look input turns by 0.1 per unit: 900 gives 90° of body yaw, and 30 pitches the
		// camera to -3°.
		Assert.Equal(90f, player.transform.eulerAngles.y, 3);
		Assert.True(Quaternion.Angle(MouseLook.instanse.transform.localRotation, Quaternion.Euler(-3, 0, 0)) < 0.01f);
		keys.Look.Set(new Vector2(0, 2000));
		Host.Frame();
		// 2000 would be 200° of pitch, but the camera stops facing straight up.
		Assert.True(Vector3.Distance(Vector3.up, cam.forward) < 0.001f);
		keys.Look.Set(Vector2.zero);
		keys.Move.Set(new Vector2(0, 1));
		Host.Run(1f);
		// Forward movement follows the body's 90° yaw and ignores the camera pitch, so 1 s ends at
		// (5, 0, 0).
		Assert.True(Vector3.Distance(new Vector3(5, 0, 0), player.transform.position) < 0.001f);
	}
}
