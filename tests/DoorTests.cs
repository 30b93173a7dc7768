/*
 * Tests Door through interaction and trigger contact. Each door is built inactive near a player at
 * the origin, has its fields set by name as in the inspector, and is then activated; an
 * interaction is one frame with the Interaction action held. A door is judged by the Open triggers
 * its Animator receives and by the clips its AudioSource plays.
 */
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class DoorTests : GameTest
{
	/// <summary>
	/// Each clip has its own name, so the played lists show which sound came and in what order.
	/// </summary>
	static readonly AudioClip OpenClip = new AudioClip { name = "open" }, Denied = new AudioClip { name = "denied" }, SecretClip = new AudioClip { name = "secret" };
	GameObject player;

	/// <summary>The HUD and the player at the origin.</summary>
	void Level()
	{
		Hud();
		player = PlayerRig();
	}

	/// <summary>A door with its trigger box 3 m ahead, fields set as in the inspector, woken like a scene load.</summary>
	static Door MakeDoor(params (string field, object value)[] fields)
	{
		var go = new GameObject("Door");
		go.SetActive(false);
		go.transform.position = new Vector3(0, 0, 3);
		go.AddComponent<BoxCollider>().isTrigger = true;
		go.AddComponent<AudioSource>();
		var door = go.AddComponent<Door>();
		door.animator = go.AddComponent<Animator>();
		Host.Set(door, "openClip", OpenClip);
		Host.Set(door, "deniedClip", Denied);
		Host.Set(door, "secretClip", SecretClip);
		foreach (var (field, value) in fields) Host.Set(door, field, value);
		go.SetActive(true);
		return door;
	}

	static void Interact()
	{
		InputManager.Instance.Player.Interaction.Press();
		Host.Frame();
		InputManager.Instance.Player.Interaction.Release();
	}

	/// <summary>
	/// Counts every Open trigger, so a second opening would show as 2.
	/// </summary>
	static int Opened(Door door) => door.animator.triggers.FindAll(t => t == "Open").Count;
	static AudioSource Source(Component c) => c.GetComponent<AudioSource>();

	[Fact]
	public void InteractionInsideTheTriggerOpensAPlainDoorOnce()
	{
		Level();
		var door = MakeDoor();
		// The trigger box is 3 m away, so this interaction reaches nothing.
		Interact();
		Assert.Equal(0, Opened(door));

		player.transform.position = new Vector3(0, 0, 3);
		// One frame lets the trigger register the player before the interaction.
		Host.Frame();
		Interact();
		Assert.Equal(1, Opened(door));
		Assert.Equal(new[] { OpenClip }, Source(door).played);
		Host.Run(0.4f);
		Assert.True(door.GetComponent<BoxCollider>().enabled);
		// A second interaction after 0.4 s switches the collider off within 0.1 s but gives no
		// second Open trigger.
		Interact();
		Host.Run(0.1f);
		Assert.False(door.GetComponent<BoxCollider>().enabled);
		Assert.Equal(1, Opened(door));
	}

	[Fact]
	public void AKeyDoorIsDeniedWithoutItsKeyAndWithItOpensAndFadesBothShields()
	{
		Level();
		var shields = new SpriteRenderer[2];
		for (int i = 0; i < 2; i++)
		{
			var shield = new GameObject("Shield" + i);
			shields[i] = shield.AddComponent<SpriteRenderer>();
			shields[i].material = new Material();
			shield.AddComponent<DoorShield>();
		}
		var door = MakeDoor(("yellowKey", true), ("keyShieldFront", shields[0].gameObject), ("keyShieldBack", shields[1].gameObject));
		player.transform.position = new Vector3(0, 0, 3);
		Host.Frame();
		// With yellowKey set and no key in KeysSystem, the door plays only the denied clip and
		// names the key in the notification.
		Interact();
		Assert.Equal(0, Opened(door));
		Assert.Equal(new[] { Denied }, Source(door).played);
		Assert.Equal("You need the yellow key", player.GetComponentInChildren<TextNotificator>().GetComponent<TMP_Text>().text);

		player.GetComponent<KeysSystem>().yellowKey = true;
		// Once the player holds the key the same door opens, and within 1 s both shield materials
		// are nearly transparent.
		Interact();
		Assert.Equal(1, Opened(door));
		Host.Run(1f);
		Assert.All(shields, s => Assert.True(s.material.color.a < 0.01f));
	}

	[Fact]
	public void ASecretDoorCountsAtLoadAndWhenOpenedMutesTheMusicAndNotifies()
	{
		Level();
		var stats = Object.FindObjectOfType<LevelStatsCounter>();
		var music = Source(Object.FindObjectOfType<BackgroundMusic>());
		var door = MakeDoor(("SecretDoor", true), ("unmuteDelay", 1f));
		MakeDoor(("SecretDoor", true)).transform.position = new Vector3(0, 0, 9);
		// Both secret doors count towards maxSecrets as soon as they are activated, before either
		// one is found.
		Assert.Equal((2, 0), (stats.maxSecrets, stats.discoveredSecrets));

		player.transform.position = new Vector3(0, 0, 3);
		Host.Frame();
		Interact();
		Assert.Equal(1, stats.discoveredSecrets);
		// The secret clip plays before the open clip, and the music stays muted until
		// unmuteDelay's 1 s has passed.
		Assert.Equal(new[] { SecretClip, OpenClip }, Source(door).played);
		Assert.Equal("You found a secret!", player.GetComponentInChildren<TextNotificator>().GetComponent<TMP_Text>().text);
		Assert.True(music.mute);
		Host.Run(1.1f);
		Assert.False(music.mute);
	}

	[Fact]
	public void AnEnemyEnteringOpensOnlyAPlainDoor()
	{
		Level();
		var plain = MakeDoor();
		var locked = MakeDoor(("redKey", true));
		locked.transform.position = new Vector3(0, 0, -3);
		var enemy = new GameObject("Enemy");
		enemy.SetActive(false);
		enemy.transform.position = new Vector3(20, 0, 0);
		enemy.AddComponent<BoxCollider>();
		enemy.AddComponent<NavMeshAgent>();
		enemy.AddComponent<EnemyController>();
		enemy.SetActive(true);
		// The enemy wakes far away, then moves into the plain door's box and next into the red-key
		// door's box, one frame each; only the plain door opens.
		Host.Frame();
		enemy.transform.position = new Vector3(0, 0, 3);
		Host.Frame();
		enemy.transform.position = new Vector3(0, 0, -3);
		Host.Frame();
		Assert.Equal((1, 0), (Opened(plain), Opened(locked)));
	}
}
