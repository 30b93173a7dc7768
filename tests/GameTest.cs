/*
 * Base for the test classes. Its constructor and Dispose both reset Host, so each test starts and
 * ends with a fresh scene, and the assembly attribute turns off xUnit parallelism because that one
 * scene is shared. The builders assemble what game code looks up at start: Hud makes the HUD and
 * level objects, PlayerRig makes the player and main camera and adopts an existing HUD, and Gun
 * makes a weapon under the rig's Weapons object. Hud and PlayerRig build inactive, set fields by
 * name through Host, then activate.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from an empty scene and leaves one; the builders make the parts most jobs need.</summary>
public abstract class GameTest : IDisposable
{
	protected GameTest() => Host.Reset();
	public void Dispose() => Host.Reset();

	/// <summary>An object under parent (or at the root) with the given components, waking at once.</summary>
	protected static GameObject Obj(string name, GameObject parent = null, params Type[] components)
		=> parent == null ? new GameObject(name, components) : Host.Child(parent, name, components);

	/// <summary>Sets inspector fields given as name, value pairs.</summary>
	protected static T Set<T>(T target, params object[] pairs)
	{
		// Reads name, value pairs; an odd count makes pairs[i + 1] throw IndexOutOfRangeException
		// on the last name.
		for (int i = 0; i < pairs.Length; i += 2) Host.Set(target, (string)pairs[i], pairs[i + 1]);
		return target;
	}

	/// <summary>
	/// New clips named clip0, clip1 and so on; a count of 0 gives an empty array.
	/// </summary>
	protected static AudioClip[] Clips(int count) => Enumerable.Range(0, count).Select(i => new AudioClip { name = "clip" + i }).ToArray();

	protected static TMP_Text Text(GameObject parent, string name) => Obj(name, parent, typeof(TMP_Text)).GetComponent<TMP_Text>();

	/// <summary>The HUD and level objects the game's code looks up.</summary>
	protected static GameObject Hud()
	{
		var hud = new GameObject("HUD");
		// Inactive while children and fields are added, so components such as AmmoPanel and
		// BossBar start only after their references are set.
		hud.SetActive(false);
		var panel = hud.AddComponent<AmmoPanel>();
		// Each of the seven ammo fields gets its own TMP_Text child, named after the field.
		foreach (var f in new[] { "bulletsText", "shellsText", "rocketsText", "energyText", "plasmaText", "fuelText", "voidText" })
			Host.Set(panel, f, Text(hud, f));
		// The log entry prefab is an Image with a TMP_Text child named Label, given to ItemsLog as
		// its entryPrefab.
		var entry = Host.Prefab("LogEntry", typeof(Image));
		Host.Child(entry, "Label", typeof(TMP_Text));
		Host.Set(Obj("ItemsLog", hud).AddComponent<ItemsLog>(), "entryPrefab", entry);
		Obj("Notificator", hud, typeof(TMP_Text), typeof(TextNotificator));
		var bar = Obj("BossBar", hud).AddComponent<BossBar>();
		bar.bossBar = Obj("Bar", hud, typeof(Image)).GetComponent<Image>();
		bar.bossBarBack = Obj("Back", hud, typeof(Image)).GetComponent<Image>();
		bar.bossText = Text(hud, "BossName");
		// One Level object holds LevelExit, LevelStatsCounter and Difficulty; the enemy tests
		// reach them through LevelExit.instance and FindObjectOfType.
		Obj("Level", hud, typeof(LevelExit), typeof(LevelStatsCounter), typeof(Difficulty));
		Obj("Music", hud, typeof(AudioSource), typeof(BackgroundMusic));
		Obj("Crosshair", hud, typeof(Image), typeof(Crosshair));
		Obj("EventSystem", hud, typeof(EventSystem));
		hud.SetActive(true);
		return hud;
	}

	/// <summary>A Player-tagged player with health 100/100, armor 0/100, ammo, keys, lives, a main camera holding WeaponSwitching, and the HUD if there is one.</summary>
	protected static GameObject PlayerRig(Vector3 position = default)
	{
		var player = new GameObject("Player") { tag = "Player" };
		player.SetActive(false);
		// Moves an existing HUD under the player before activation; Find sees only active objects,
		// so an inactive HUD is left where it is.
		GameObject.Find("HUD")?.transform.SetParent(player.transform);
		player.transform.position = position;
		player.AddComponent<CharacterController>();
		player.AddComponent<InputManager>();
		player.AddComponent<PlayerController>();
		var health = player.AddComponent<HealthSystem>();
		health.health = health.maxHealth = 100;
		health.maxArmor = 100;
		player.AddComponent<KeysSystem>();
		player.AddComponent<LivesSystem>();
		var ammo = player.AddComponent<AmmoSystem>();
		// Every ammo maximum is set to 100 in one chained assignment.
		ammo.bulletMax = ammo.shellMax = ammo.rocketsMax = ammo.energyMax = ammo.plasmaMax = ammo.fuelMax = ammo.voidEnergyMax = 100;
		player.AddComponent<Player>();
		// The camera hangs under a MouseLook head 1.5 m up. Tagging it MainCamera lets Camera.main
		// find it, as Gun and the enemy tests do.
		var head = Obj("Head", player, typeof(MouseLook));
		head.transform.localPosition = new Vector3(0, 1.5f, 0);
		var cam = Obj("Camera", head, typeof(Camera), typeof(CameraShake), typeof(AudioSource));
		cam.tag = "MainCamera";
		Obj("Effects", cam, typeof(VisualEffects));
		Obj("Weapons", cam, typeof(WeaponSwitching));
		player.SetActive(true);
		return player;
	}

	/// <summary>A weapon as a level holds it: the first child of WeaponSwitching, with its own InputManager bound to Fire as PlayerInput binds it.</summary>
	protected static Weapon Gun(string gunType, string ammoType, int bulletsPerTap = 1, float spread = 0)
	{
		// The player's Fire action, taken from the InputManager singleton before the gun exists.
		var fire = InputManager.Instance.Player.Fire;
		var go = Obj("Gun", GameObject.Find("Weapons"));
		// The gun stays inactive for the rest of setup and is returned that way.
		go.SetActive(false);
		go.AddComponent<AudioSource>();
		go.AddComponent<Animator>();
		var input = go.AddComponent<InputManager>();
		// The started, performed and canceled phases all go to the gun's own InputManager.
		fire.started += input.OnFire;
		fire.performed += input.OnFire;
		fire.canceled += input.OnFire;
		var w = go.AddComponent<Weapon>();
		var sphere = Obj("SoundSphere", go, typeof(SphereCollider), typeof(WeaponSoundSphere)).GetComponent<SphereCollider>();
		sphere.isTrigger = true;
		// Enum fields are set by parsing the given name into the type of the field's current
		// value, so an unknown name makes Enum.Parse throw.
		Host.Set(w, "gunType", Enum.Parse(Host.Get(w, "gunType").GetType(), gunType));
		Host.Set(w, "ammoType", Enum.Parse(Host.Get(w, "ammoType").GetType(), ammoType));
		// hasProjectile is true only when ammoType is "Rockets".
		foreach (var (f, v) in new (string, object)[] { ("damage", 10), ("fireRate", 4f), ("range", 20f), ("bulletsPerTap", bulletsPerTap),
			("spreadX", spread), ("timeToUp", 0.1f), ("shakeDuration", 0.3f), ("shakeMagnitude", 0.2f), ("normalZoom", 60f), ("shootZoom", 40f),
			("shootSmooth", 10f), ("stableSmooth", 10f), ("stableTime", 0.1f), ("shootSounds", Clips(2)), ("nullAmmoSound", new AudioClip()),
			("reloadSound", new AudioClip()), ("upSound", new AudioClip()), ("isReloadSound", true), ("soundCollider", sphere),
			("playerSource", Camera.main.GetComponent<AudioSource>()), ("crosshairSprite", new Sprite()), ("bloodSplash", Host.Prefab("Splash")),
			("projectile", Host.Prefab("Rocket")), ("hasProjectile", ammoType == "Rockets") })
			Host.Set(w, f, v);
		w.ammoText = Text(go, "AmmoText");
		w.tracer = Host.Prefab("Tracer", typeof(TrailRenderer)).GetComponent<TrailRenderer>();
		w.impactEffect = Host.Prefab("Impact");
		w.bloodImpactEffect = Host.Prefab("Blood");
		w.bulletHole = Host.Prefab("Hole");
		w.shootPoint = Obj("Muzzle", go).transform;
		w.shootPoint.localPosition = new Vector3(0.2f, -0.2f, 0.5f);
		// layerMask 1 selects only layer 0, Unity's Default layer.
		w.layerMask = 1;
		return w;
	}
}
