/*
 * Tests for weapon behaviour. Each test builds a HUD and a player rig, creates a gun with the
 * `Gun` helper, drives the fire and weapon-key actions, and advances simulated time through
 * `Host`. It then checks ammo counts, hit marks, spawned effect clones, played sounds and camera
 * state. Targets are box colliders placed along +z and switched on before the first frame. Every
 * test waits about 0.3 s before its first shot, because a freshly raised weapon cannot fire.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

public class WeaponTests : GameTest
{
	readonly GameObject player;
	readonly AmmoSystem ammo;
	readonly InputAction fire = InputManager.Instance.Player.Fire;

	public WeaponTests()
	{
		// The pause flag is static and one test sets it to true, so each test resets it here
		// before anything runs.
		GlobalLogic.isPaused = false;
		Hud();
		player = PlayerRig();
		ammo = player.GetComponent<AmmoSystem>();
	}

	/// <summary>
	/// Objects are built inactive so that every component can be added and configured before Unity
	/// wakes them up. The collider is 1 deep and centred on z, so a ray from the origin hits its
	/// near face at z - 0.5. For example, a wall at 10 is hit at 9.5.
	/// </summary>
	static GameObject Box(string name, float z, params Type[] components)
	{
		var go = Obj(name);
		go.SetActive(false);
		go.transform.position = new Vector3(0, 0, z);
		go.AddComponent<BoxCollider>().size = new Vector3(4, 4, 1);
		foreach (var t in components) go.AddComponent(t);
		return go;
	}

	/// <summary>
	/// Unity gives instantiated copies the prefab name plus "(Clone)", so this counts spawned
	/// effects by name.
	/// </summary>
	static int Count(string name) => UnityEngine.Object.FindObjectsOfType<GameObject>().Count(g => g.name == name + "(Clone)");
	static int Played(Weapon w) => w.GetComponent<AudioSource>().played.Count;

	[Fact]
	public void AutoHitscanFiresAtItsRateWhileHeldAndMarksTheWall()
	{
		var gun = Gun("Auto", "Bullets");
		var wall = Box("Wall", 10);
		wall.SetActive(true);
		ammo.bullets = 20;
		Host.Run(0.3f);
		fire.Press();
		Host.Frame(0.1f);
		// After one frame of holding fire, the camera has zoomed in below its 60° field of view
		// and has moved off its rest position.
		Assert.True(Camera.main.fieldOfView < 60);
		Assert.InRange(Camera.main.transform.localPosition.magnitude, 0.001f, 0.3f);
		fire.Perform();
		Host.Run(0.9f, 0.1f);
		fire.Release();
		Host.Run(1f, 0.1f);

		// Starting from 20 bullets, ending at 16 means exactly four shots were fired across the
		// held period.
		Assert.Equal(16, ammo.bullets);
		Assert.Equal("16", GameObject.Find("bulletsText").GetComponent<TMPro.TMP_Text>().text);
		Assert.Equal("16", gun.ammoText.text);
		Assert.Equal(4, wall.transform.childCount);
		Assert.All(wall.transform.Cast<Transform>(), h => Assert.Equal(9.5f, h.position.z, 3));
		Assert.Equal(4, Count("Impact"));
		var tracer = gun.shootPoint.GetComponentInChildren<TrailRenderer>();
		Assert.Equal(4, gun.shootPoint.childCount);
		// Each tracer has a single trail point at the muzzle depth of 0.5, and the tracer itself
		// is moved to the hit point at 9.5.
		Assert.Equal((0.5f, 9.5f), (tracer.positions.Single().z, tracer.transform.position.z));
		// The four shots produced eight clips, and the second clip played is the reload sound.
		Assert.Equal(8, Played(gun));
		Assert.Same(Host.Get(gun, "reloadSound"), gun.GetComponent<AudioSource>().played[1]);
		Assert.Equal(Vector3.zero, Camera.main.transform.localPosition);
	}

	[Fact]
	public void SemiFiresOncePerPressSpendingOnceForAllRaysAndClicksWhenEmpty()
	{
		var gun = Gun("Semi", "Shells", bulletsPerTap: 8, spread: 0.05f);
		var wall = Box("Wall", 10);
		wall.SetActive(true);
		ammo.shells = 2;
		Host.Run(0.3f);
		fire.Press();
		Host.Frame();
		fire.Perform();
		Host.Run(1f);
		// One press fired eight rays but spent only one shell. Spread then scatters the hits, so
		// they land in more than one place.
		Assert.Equal(1, ammo.shells);
		Assert.Equal(8, wall.transform.childCount);
		Assert.True(wall.transform.Cast<Transform>().Select(h => h.position).Distinct().Count() > 1);

		fire.Release();
		fire.Press();
		Host.Frame();
		fire.Release();
		Host.Run(0.2f);
		Assert.Equal(0, ammo.shells);
		int played = Played(gun);
		fire.Press();
		Host.Run(0.5f);
		// Holding fire with no shells left plays three empty clicks in 0.5 s and adds no new marks
		// to the wall.
		Assert.Equal(played + 3, Played(gun));
		Assert.Same(Host.Get(gun, "nullAmmoSound"), gun.GetComponent<AudioSource>().played.Last());
		Assert.Equal(16, wall.transform.childCount);
	}

	[Fact]
	public void HitscanHurtsTheNearestTargetInRangeAndMaskAndTypeNoneNeedsNoAmmo()
	{
		var gun = Gun("Semi", "None");
		var glass = Box("Glass", 3);
		// Glass sits on layer 8 and Far sits at z = 30, and neither is ever marked. That shows the
		// layer mask and the range both filter out targets.
		glass.layer = 8;
		glass.SetActive(true);
		var zombie = Box("Zombie", 5, typeof(UnityEngine.AI.NavMeshAgent), typeof(AudioSource), typeof(EnemyController)).GetComponent<EnemyController>();
		zombie.hurtChance = 0;
		zombie.gameObject.SetActive(true);
		var soldier = Box("Soldier", 6, typeof(UnityEngine.AI.NavMeshAgent), typeof(AudioSource), typeof(Animator), typeof(Enemy)).GetComponent<Enemy>();
		foreach (var (f, v) in new (string, object)[] { ("health", 100), ("hurtSound", Clips(1)), ("impactSound", Clips(1)),
			("shootingTransform", soldier.transform), ("enemyRaycast", soldier.transform) })
			Host.Set(soldier, f, v);
		soldier.gameObject.SetActive(true);
		var crate = Box("Crate", 7, typeof(AudioSource), typeof(Destructive)).GetComponent<Destructive>();
		Host.Set(crate, "health", 30);
		crate.gameObject.SetActive(true);
		var far = Box("Far", 30);
		far.SetActive(true);
		Host.Run(0.3f);
		void Shoot() { fire.Press(); Host.Frame(); fire.Release(); Host.Run(0.3f); }

		Shoot();
		// One hit takes 10 off the zombie, from 100 to 90. It also spawns one blood and one splash
		// effect but no impact.
		Assert.Equal(90f, Host.Get(zombie, "currentHealth"));
		Assert.Equal((1, 1, 0), (Count("Blood"), Count("Splash"), Count("Impact")));
		// With blood turned off, the same hit spawns an impact instead of blood.
		zombie.hasBlood = false;
		Shoot();
		Assert.Equal((1, 1), (Count("Blood"), Count("Impact")));
		zombie.gameObject.SetActive(false);
		Shoot();
		Assert.Equal(90, Host.Get(soldier, "health"));
		Assert.Equal(2, Count("Blood"));
		soldier.gameObject.SetActive(false);
		Shoot();
		// The crate drops from 30 to 20, which is the same 10 damage per hit.
		Assert.Equal(20, Host.Get(crate, "currentHealth"));
		Assert.Equal(2, Count("Impact"));
		crate.gameObject.SetActive(false);
		Shoot();
		Assert.Equal(0, Count("Hole") + far.transform.childCount + glass.transform.childCount);
		Assert.Equal(4, gun.shootPoint.childCount);
		// Five shots played two clips each, for ten in total.
		Assert.Equal(10, Played(gun));
	}

	[Fact]
	public void ProjectileWeaponSpawnsEachTapsProjectilesWithSpreadForOneRocket()
	{
		var gun = Gun("Semi", "Rockets", bulletsPerTap: 3, spread: 8);
		ammo.rockets = 5;
		Host.Run(0.3f);
		fire.Press();
		Host.Frame();
		fire.Release();
		Host.Frame();

		var rockets = UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.name == "Rocket(Clone)").ToList();
		Assert.Equal(3, rockets.Count);
		// One tap launches three projectiles but spends only one rocket and plays one sound.
		Assert.Equal(4, ammo.rockets);
		Assert.Equal(1, Played(gun));
		foreach (var r in rockets)
		{
			Assert.Equal(0.5f, r.transform.position.z, 3);
			// Pitch stays within ±2°, while yaw uses the full ±8° spread. Every rocket gets a
			// different yaw.
			Assert.InRange(Mathf.DeltaAngle(0, r.transform.eulerAngles.x), -2.01f, 2.01f);
			Assert.InRange(Mathf.DeltaAngle(0, r.transform.eulerAngles.y), -8.01f, 8.01f);
		}
		Assert.Equal(3, rockets.Select(r => r.transform.rotation.y).Distinct().Count());
	}

	[Fact]
	public void RaisingBlocksFiringAndSwitchingForTimeToUpAndEnergyRegainsBetweenShots()
	{
		var gun = Gun("Auto", "Bullets");
		var laser = Gun("Auto", "Energy");
		var beam = Obj("Beam", laser.gameObject);
		Host.Set(laser, "laserTracerSprite", beam);
		laser.gameObject.SetActive(true);
		var switching = WeaponSwitching.instance;
		switching.hasPistol = true;
		var keys = InputManager.Instance.Player;
		ammo.bullets = 10;
		Host.Frame();
		// For one frame after the weapon is raised, neither swapping nor changing weapon is
		// allowed.
		Assert.False(switching.readySwap || GlobalLogic.canChangeWeapon);
		Assert.Same(Host.Get(gun, "crosshairSprite"), UnityEngine.Object.FindAnyObjectByType<Crosshair>().GetComponent<Image>().sprite);
		Assert.Same(Host.Get(gun, "upSound"), Camera.main.GetComponent<AudioSource>().played.Last());
		keys.SecondWeapon.Press();
		Host.Run(0.08f);
		// A weapon key pressed during the raise is ignored. By about 0.14 s swapping is unlocked.
		Assert.True(gun.gameObject.activeSelf);
		Host.Run(0.06f);
		Assert.True(switching.readySwap && GlobalLogic.canChangeWeapon);
		keys.SecondWeapon.Press();
		Host.Frames(2);
		Assert.Equal((false, true), (gun.gameObject.activeSelf, laser.gameObject.activeSelf));
		Host.Run(0.12f);
		Assert.False(beam.activeSelf);
		keys.FirstWeapon.Press();
		Host.Frames(2);
		fire.Press();
		Host.Run(0.06f);
		// Fire pressed just after switching back spends nothing until the raise has finished,
		// about 0.16 s later.
		Assert.Equal(10, ammo.bullets);
		Assert.False(switching.readySwap);
		Host.Run(0.1f);
		Assert.Equal(9, ammo.bullets);
		fire.Release();

		ammo.energy = 0;
		Host.Run(0.2f);
		// Energy stays at zero for a short delay and then starts to regain.
		Assert.Equal(0, ammo.energy);
		Host.Run(0.2f);
		int energy = ammo.energy;
		Assert.True(energy > 0);
		GlobalLogic.isPaused = true;
		fire.Press();
		Host.Run(0.5f);
		GlobalLogic.isPaused = false;
		// While paused, holding fire spends nothing and energy does not regain.
		Assert.Equal((energy, 9), (ammo.energy, ammo.bullets));
		fire.Release();
		Host.Frames(3);
		// Once fire is released, energy regains one unit per frame.
		Assert.Equal(energy + 3, ammo.energy);
	}
}
