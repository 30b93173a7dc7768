/*
 * Tests for world objects: cobwebs slowing the player and a ghost, a billboard, a fading door
 * shield, animated textures, growing floor blood, wall blood decals and surface footsteps. Box
 * makes a placed box collider and Web adds a 2-unit trigger Cobweb on one. Set assigns named
 * fields in pairs and returns its target. Tests move objects directly, step frames or run time,
 * then check speeds, rotations, colors, textures, decals and played clips.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class SurroundingsTests : GameTest
{
	static GameObject Box(string name, Vector3 at, Vector3 size, bool trigger = false)
	{
		var go = Obj(name, null, typeof(BoxCollider));
		go.transform.position = at;
		var col = go.GetComponent<BoxCollider>();
		col.size = size;
		col.isTrigger = trigger;
		return go;
	}

	/// <summary>
	/// RunSpeed keeps the capital R of the Cobweb field it sets.
	/// </summary>
	static void Web(Vector3 at, float walk, float run)
		=> Set(Box("Cobweb", at, new Vector3(2, 2, 2), true).AddComponent<Cobweb>(), "walkSpeed", walk, "RunSpeed", run);

	[Fact]
	public void ACobwebSlowsThePlayerOnceAndAnEnemyToASixthUntilTheyLeave()
	{
		Hud();
		var player = PlayerRig(new Vector3(0, 1, -5));
		var pc = player.GetComponent<PlayerController>();
		var fx = Obj("Web", player.GetComponentInChildren<VisualEffects>().gameObject);
		fx.SetActive(false);
		var ghost = Obj("Ghost", null, typeof(BoxCollider), typeof(AudioSource), typeof(NavMeshAgent));
		ghost.SetActive(false);
		ghost.transform.position = new Vector3(5, 1, 5);
		var agent = ghost.GetComponent<NavMeshAgent>();
		agent.speed = 3;
		Obj("Body", ghost, typeof(Animator));
		ghost.AddComponent<Ghost>().sightRaycastObject = Obj("Eye", ghost);
		ghost.SetActive(true);
		// The first web spans z -1 to 1 with speeds 1 and 2; the second spans z 1.5 to 3.5 with
		// speeds 3 and 4.
		Web(new Vector3(0, 1, 0), 1, 2);
		Web(new Vector3(0, 1, 2.5f), 3, 4);
		Host.Frame();

		player.transform.position = new Vector3(0, 1, 0);
		ghost.transform.position = new Vector3(0, 1, 0.5f);
		Host.Frame();
		Assert.True(pc.isSlowed);
		Assert.Equal((1f, 2f), (pc.walkSpeed, pc.runSpeed));
		Assert.True(fx.activeSelf);
		// The ghost's speed drops from 3 to 0.5, a sixth, while the player takes the web's walk
		// and run speeds.
		Assert.Equal(0.5f, agent.speed);
		// Moving on toward the second web leaves the first web's speeds in place; a slowed player
		// is not slowed again.
		player.transform.position = new Vector3(0, 1, 1.2f);
		Host.Frame();
		Assert.Equal((1f, 2f), (pc.walkSpeed, pc.runSpeed));

		player.transform.position = ghost.transform.position = new Vector3(0, 1, -5);
		Host.Frame();
		Assert.False(pc.isSlowed);
		// Out of both webs, the player returns to 5 and 8 and the ghost to 3; the web effect stays
		// on until some time within 2 s.
		Assert.Equal((5f, 8f), (pc.walkSpeed, pc.runSpeed));
		Assert.Equal(3f, agent.speed);
		Host.Run(2f);
		Assert.False(fx.activeSelf);
	}

	[Fact]
	public void ABillboardStandsUprightTowardThePlayerAndAShieldFadesOut()
	{
		var player = PlayerRig(new Vector3(3, 1, 3));
		var board = Obj("Board", null, typeof(Billboard));
		board.transform.position = new Vector3(0, 4, 0);
		var shield = Obj("Shield");
		var sprite = shield.AddComponent<SpriteRenderer>();
		sprite.material = new Material { color = new Color(1, 0, 0, 0.5f) };
		var door = shield.AddComponent<DoorShield>();

		Host.Frame();
		// From (0, 4, 0) the player at (3, 1, 3) lies at 45° of yaw, and the board stays upright
		// despite the height difference.
		Assert.Equal(45f, board.transform.eulerAngles.y, 3);
		Assert.True(board.transform.up == Vector3.up);
		// DoorShield makes the sprite opaque red at the start, from a material color of alpha 0.5.
		Assert.Equal(new Color(1, 0, 0, 1), sprite.color);
		player.transform.position = new Vector3(-3, 0, 0);
		Host.Frame();
		Assert.Equal(270f, board.transform.eulerAngles.y, 3);

		// The alpha is partway down after 0.2 s and near zero by 1.2 s.
		door.Fade();
		Host.Run(0.2f);
		Assert.InRange(sprite.material.color.a, 0.1f, 0.9f);
		Host.Run(1f);
		Assert.True(sprite.material.color.a <= 0.001f);
	}

	[Fact]
	public void AnimatedTextureShowsEachFrameForTheRatePlusItsDelayAndFloorBloodGrowsToItsMaximum()
	{
		var pack = ScriptableObject.CreateInstance<TextureAnimationPack>();
		Texture2D a = new Texture2D(), b = new Texture2D(), c = new Texture2D();
		pack.frames = new[] { new TextureAnimationPack.Frame { texture = a }, new TextureAnimationPack.Frame { texture = b, delay = 0.1f } };
		var other = ScriptableObject.CreateInstance<TextureAnimationPack>();
		other.frames = new[] { new TextureAnimationPack.Frame { texture = c } };
		var material = new Material();
		Material Screen(TextureAnimationPack animation)
		{
			var renderer = Obj("Screen", null, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
			renderer.material = material;
			renderer.gameObject.AddComponent<AnimatedTexture>().animation = animation;
			return renderer.material;
		}
		// The second screen animates c from the same starting material; the checks find only a or
		// b in shown.
		var shown = Screen(pack);
		Screen(other);
		var pool = Obj("Pool");
		Set(pool.AddComponent<FloorBlood>(), "minimum", 1f, "maximum", 1.25f, "smooth", 0.1f, "time", 0.1f);

		Host.Run(0.1f);
		Assert.Same(a, shown.mainTexture);
		Assert.Equal(Vector3.one, pool.transform.localScale);
		Host.Run(0.1f);
		Assert.Same(b, shown.mainTexture);
		Host.Run(0.1f);
		Assert.Same(b, shown.mainTexture);
		// a gives way to b between 0.1 and 0.2 s, and b back to a between 0.3 and 0.44 s, so b,
		// with its 0.1 delay, stays longer.
		Host.Run(0.14f);
		Assert.Same(a, shown.mainTexture);
		Host.Run(1f);
		// The pool keeps scale one at 0.1 s and ends at 1.3 on every axis.
		Assert.True(pool.transform.localScale == new Vector3(1.3f, 1.3f, 1.3f));
	}

	[Fact]
	public void BloodLandsOnWallsInTheFanParentedAndSpaced()
	{
		var wall = Box("Wall", new Vector3(0, 2, 2.5f), new Vector3(20, 4, 1));
		wall.layer = 8;
		Box("Floor", new Vector3(0, -0.5f, 0), new Vector3(20, 1, 20));
		var decal = Host.Prefab("Decal", typeof(SphereCollider));
		decal.tag = "Blood";
		decal.GetComponent<SphereCollider>().radius = 0.01f;
		// The mask 1 << 8 selects only layer 8, the wall's, so the floor gets no blood.
		var spawner = Set(Obj("Enemy").AddComponent<BloodSpawner>(), "bloodPrefabs", new[] { decal }, "wallLayer", (LayerMask)(1 << 8), "minDistanceBetweenBlood", 1f);

		spawner.TriggerBloodSpawn();
		var spots = Object.FindObjectsOfType<GameObject>().Where(g => g.name == "Decal(Clone)").Select(g => g.transform).ToArray();
		Assert.InRange(spots.Length, 2, 4);
		// The wall's front face is at z 2; each decal sits 0.01 in front of it, faces back toward
		// the spawner and is parented to the wall.
		Assert.All(spots, s => Assert.True(s.parent == wall.transform && Mathf.Abs(s.position.z - 1.99f) < 1e-4f && s.forward == Vector3.back));
		// Every pair of decals lies more than minDistanceBetweenBlood (1) apart.
		Assert.All(spots, s => Assert.All(spots, o => Assert.True(s == o || Vector3.Distance(s.position, o.position) > 1f)));
	}

	[Fact]
	public void FootstepsPlayTheClipsOfTheSurfaceWhileThePlayerMoves()
	{
		var player = PlayerRig(new Vector3(0, 1, -5));
		var feet = Obj("Feet", player, typeof(AudioSource));
		feet.transform.localPosition = new Vector3(0, -0.5f, 0);
		var stone = Clips(1);
		var metal = Clips(2);
		// The feet sit 0.5 below the player's center; the floor's top is at y 0.
		Set(feet.AddComponent<FootSteps>(), "defaultFootsteps", stone, "metalFootsteps", metal, "delay", 0.3f);
		var played = feet.GetComponent<AudioSource>().played;
		Box("Floor", new Vector3(0, -0.5f, -5), new Vector3(20, 1, 10));
		// The stone floor covers z -10 to 0 and the Metal plate z 0 to 10.
		Box("Plate", new Vector3(0, -0.5f, 5), new Vector3(20, 1, 10)).tag = "Metal";

		Host.Run(0.5f);
		Assert.Empty(played);
		InputManager.Instance.Player.Move.Set(new Vector2(0, 1));
		Host.Frames(2);
		// Standing still plays nothing; within two frames of moving, the first step plays
		// stone[0].
		Assert.Same(stone[0], Assert.Single(played));
		Host.Run(0.2f);
		// 0.2 s later there is still one step, since the delay is 0.3.
		Assert.Single(played);
		Host.Run(1.2f);
		// After 1.4 s of walking at 5 units a second from z -5, the player is past z 0, so the
		// last step is a metal clip; the total comes to 4 to 6.
		Assert.Contains(played.Last(), metal);
		int count = played.Count;
		Assert.InRange(count, 4, 6);
		InputManager.Instance.Player.Move.Set(Vector2.zero);
		Host.Run(1f);
		Assert.Equal(count, played.Count);
	}
}
