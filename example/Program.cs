// The start: does the engine's part only. It starts the game, builds one small level from the
// game's own classes, feeds a little input and runs frames; everything printed comes from the game.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;

static class Program
{
	/// <summary>
	/// With no parent, the object is made at the scene root; otherwise it is made under the parent.
	/// The components are added in the order they are given.
	/// </summary>
	static GameObject Make(string name, GameObject parent, params Type[] components)
	{
		var go = parent == null ? new GameObject(name) : Host.Child(parent, name);
		foreach (var t in components) go.AddComponent(t);
		return go;
	}

	static TMP_Text Text(GameObject parent, string name) => Make(name, parent, typeof(TMP_Text)).GetComponent<TMP_Text>();

	/// <summary>
	/// Makes a bare collider with no renderer, so the physics and raycasts have something to hit.
	/// </summary>
	static void Box(string name, Vector3 position, Vector3 size)
	{
		var go = new GameObject(name);
		go.transform.position = position;
		go.AddComponent<BoxCollider>().size = size;
	}

	static void Main()
	{
		// Saves go into a folder under the system temp path. It is set before StartGame, so
		// anything the game reads or writes at start uses that folder.
		Application.persistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "example-save");
		Host.StartGame();
		Host.Run(0.1f);

		// The level: floor and walls.
		Box("Floor", new Vector3(0, -0.5f, 10), new Vector3(20, 1, 30));
		// The floor's top is at y 0 (centre -0.5, height 1) and runs from z -5 to 25. The wall at
		// z 25 closes its far end.
		Box("Wall", new Vector3(0, 2, 25), new Vector3(20, 4, 1));

		// The player, with the HUD under it as in a level.
		var player = new GameObject("Player") { tag = "Player" };
		// The player stays inactive while it is built, so its components' Awake runs only at
		// activation, when every part and child exists. Player.Awake relies on this to find the
		// TextNotificator under the HUD.
		player.SetActive(false);
		// A centre of y 1 puts the bottom of the capsule near the object's origin, which sits on
		// the floor.
		player.AddComponent<CharacterController>().center = new Vector3(0, 1, 0);
		var input = player.AddComponent<InputManager>();
		player.AddComponent<PlayerController>();
		var health = player.AddComponent<HealthSystem>();
		health.health = health.maxHealth = 100;
		health.maxArmor = 100;
		player.AddComponent<KeysSystem>();
		player.AddComponent<LivesSystem>();
		var ammo = player.AddComponent<AmmoSystem>();
		ammo.bulletMax = 200;
		// Starts with only a few bullets, so the pickup's change is easy to see.
		ammo.bullets = 4;
		player.AddComponent<Player>();
		var hud = Make("HUD", player);
		var panel = hud.AddComponent<AmmoPanel>();
		// Only the bullets text is given. AmmoPanel.Refresh skips the texts that are left unset.
		Host.Set(panel, "bulletsText", Text(hud, "Bullets"));
		// The root holds an Image and the Label child holds a TMP_Text. ItemsLog.SpawnItem looks
		// for both with GetComponentInChildren.
		var entry = Host.Prefab("LogEntry", typeof(Image));
		Host.Child(entry, "Label", typeof(TMP_Text));
		Host.Set(Make("ItemsLog", hud, typeof(ItemsLog)).GetComponent<ItemsLog>(), "entryPrefab", entry);
		Make("Notificator", hud, typeof(TMP_Text), typeof(TextNotificator));
		var bar = Make("BossBar", hud, typeof(BossBar)).GetComponent<BossBar>();
		bar.bossBar = Make("Bar", hud, typeof(Image)).GetComponent<Image>();
		bar.bossBarBack = Make("Back", hud, typeof(Image)).GetComponent<Image>();
		bar.bossText = Text(hud, "BossName");
		Make("Crosshair", hud, typeof(Image), typeof(Crosshair));
		// MouseLook takes its parent, the player, as the body it turns left and right, and pitches
		// this head at 1.5 units up.
		var head = Make("Head", player, typeof(MouseLook));
		head.transform.localPosition = new Vector3(0, 1.5f, 0);
		var cam = Make("Camera", head, typeof(Camera), typeof(CameraShake), typeof(AudioSource));
		cam.tag = "MainCamera";

		// The pistol, the first weapon of WeaponSwitching; PlayerInput binds Fire to its InputManager.
		var weapons = Make("Weapons", cam, typeof(WeaponSwitching));
		var gun = Make("Pistol", weapons, typeof(AudioSource), typeof(Animator));
		var gunInput = gun.AddComponent<InputManager>();
		var pistol = gun.AddComponent<Weapon>();
		var sphere = Make("SoundSphere", gun, typeof(SphereCollider), typeof(WeaponSoundSphere)).GetComponent<SphereCollider>();
		sphere.isTrigger = true;
		// The enum values are parsed from their names into the runtime type of the field's current
		// value.
		Host.Set(pistol, "gunType", Enum.Parse(Host.Get(pistol, "gunType").GetType(), "Semi"));
		Host.Set(pistol, "ammoType", Enum.Parse(Host.Get(pistol, "ammoType").GetType(), "Bullets"));
		foreach (var (field, value) in new (string, object)[] { ("damage", 30), ("fireRate", 3f), ("range", 50f), ("bulletsPerTap", 1),
			("timeToUp", 0.2f), ("normalZoom", 60f), ("shootZoom", 55f), ("shootSmooth", 10f), ("stableSmooth", 10f), ("stableTime", 0.1f),
			("shakeDuration", 0.1f), ("shakeMagnitude", 0.05f), ("shootSounds", new[] { new AudioClip { name = "shot" } }),
			("nullAmmoSound", new AudioClip { name = "click" }), ("soundCollider", sphere), ("playerSource", cam.GetComponent<AudioSource>()),
			("bloodSplash", Host.Prefab("BloodSplash")) })
			Host.Set(pistol, field, value);
		pistol.ammoText = Text(gun, "AmmoText");
		pistol.tracer = Host.Prefab("Tracer", typeof(TrailRenderer)).GetComponent<TrailRenderer>();
		pistol.impactEffect = Host.Prefab("Impact");
		pistol.bloodImpactEffect = Host.Prefab("BloodImpact");
		pistol.bulletHole = Host.Prefab("BulletHole");
		pistol.shootPoint = Make("Muzzle", gun).transform;
		// ~0 sets every bit, so every layer can be hit.
		pistol.layerMask = ~0;
		var fire = InputManager.Instance.Player.Fire;
		// All three phases are bound, so the weapon hears the press and the release alike.
		fire.started += gunInput.OnFire;
		fire.performed += gunInput.OnFire;
		fire.canceled += gunInput.OnFire;
		// PlayerController reads the run flag from this InputManager, so both started and canceled
		// are needed to turn running on and off.
		InputManager.Instance.Player.Run.started += input.OnRun;
		InputManager.Instance.Player.Run.canceled += input.OnRun;

		// The level's own objects.
		var level = new GameObject("Level");
		level.SetActive(false);
		level.AddComponent<LevelExit>();
		var stats = level.AddComponent<LevelStatsCounter>();
		level.AddComponent<Difficulty>();
		Make("Music", level, typeof(AudioSource), typeof(BackgroundMusic));
		Make("EventSystem", level, typeof(EventSystem));
		// The level wakes before the player, so its static instances already exist when the
		// player's components start.
		level.SetActive(true);
		player.SetActive(true);

		// A melee enemy in sight, down the corridor.
		var foe = new GameObject("Zombie");
		foe.SetActive(false);
		foe.transform.position = new Vector3(0, 0, 11);
		// Turned 180 degrees to face -z, toward the player, who starts 11 units away at the
		// origin.
		foe.transform.rotation = Quaternion.Euler(0, 180, 0);
		var body = foe.AddComponent<BoxCollider>();
		body.center = new Vector3(0, 1, 0);
		body.size = new Vector3(1, 2, 1);
		foe.AddComponent<NavMeshAgent>();
		var enemy = foe.AddComponent<EnemyController>();
		enemy.Animator = foe.AddComponent<Animator>();
		enemy.source = foe.AddComponent<AudioSource>();
		enemy.detectionMask = ~0;
		enemy.hurtChance = 0;
		enemy.deviationStrength = 0;
		enemy.footsteps = new[] { new AudioClip { name = "step" } };
		Host.Set(enemy, "footstepSource", enemy.source);
		var origin = Make("Origin", foe);
		origin.transform.localPosition = new Vector3(0, 1, 0);
		Host.Set(enemy, "attackOrigin", origin);
		Host.Set(enemy, "bloodSpawner", null);
		foe.SetActive(true);

		// An ammo pickup in the player's path, and a door beyond it.
		var item = new GameObject("BulletsPickup");
		item.SetActive(false);
		item.transform.position = new Vector3(0, 0, 2);
		item.AddComponent<BoxCollider>().isTrigger = true;
		item.AddComponent<AudioSource>();
		item.AddComponent<SpriteRenderer>();
		var pickup = item.AddComponent<Pickup>();
		foreach (var (field, value) in new (string, object)[] { ("isAmmo", true), ("bulletCount", 20), ("logKey", "log-bullets"), ("countText", "20"), ("clip", new AudioClip { name = "pickup" }) })
			Host.Set(pickup, field, value);
		item.SetActive(true);
		var doorObject = new GameObject("Door");
		doorObject.SetActive(false);
		// The door stands at x 4, off the x 0 line the player walks, so it is not touched until
		// the player is moved to it.
		doorObject.transform.position = new Vector3(4, 0, 3);
		doorObject.AddComponent<BoxCollider>().isTrigger = true;
		doorObject.AddComponent<AudioSource>();
		var door = doorObject.AddComponent<Door>();
		door.animator = doorObject.AddComponent<Animator>();
		Host.Set(door, "openClip", new AudioClip { name = "door" });
		doorObject.SetActive(true);

		Debug.Log("Level built; platform ready: " + NikBehaviour.IsPlatformReady);

		// Walk forward onto the pickup.
		var move = InputManager.Instance.Player.Move;
		// Forward input at the default walkSpeed of 5 for 0.5 s moves about 2.5 units, which
		// carries the player over the pickup at z 2.
		move.Set(new Vector2(0, 1));
		Host.Run(0.5f);
		move.Set(Vector2.zero);
		Host.Run(0.5f);
		Debug.Log("Picked up: " + ammo.bullets + " bullets, log: " + ItemsLog.instance.GetComponentInChildren<TMP_Text>()?.text);

		// Fire at the enemy until it dies.
		for (int shot = 0; shot < 20 && !(enemy.agent.enabled == false && enemy.GetComponent<Collider>().enabled == false); shot++)
		{
			fire.Press();
			// A single frame between Press and Release lets the started phase land before the
			// canceled one.
			Host.Frame();
			fire.Release();
			Host.Run(0.4f);
			Debug.Log("Shot " + (shot + 1) + ": enemy " + Host.Get(enemy, "currentState")?.GetType().Name + ", health " + Host.Get(enemy, "currentHealth") + ", bullets " + ammo.bullets);
		}
		Host.Run(1f);

		// Walk to the door and press Interaction.
		player.transform.position = new Vector3(4, 0, 2.5f);
		Host.Run(0.1f);
		InputManager.Instance.Player.Interaction.Press();
		Host.Frame();
		InputManager.Instance.Player.Interaction.Release();
		Host.Run(1f);
		Debug.Log("Door: " + string.Join(",", door.animator.triggers) + ", collider on: " + doorObject.GetComponent<Collider>().enabled);

		Debug.Log($"End: player health {health.health}, armor {health.armor}, bullets {ammo.bullets}; enemy {Host.Get(enemy, "currentState")?.GetType().Name}; " +
			$"enemies {stats.killedEnemies}/{stats.maxEnemies}, secrets {stats.discoveredSecrets}/{stats.maxSecrets}");
	}
}
