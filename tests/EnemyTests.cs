/*
 * Tests the Enemy component. Level builds the HUD, a player on layer 8 and an inactive enemy, sets
 * all of the enemy's private fields by name through Host, and only then activates it. Tests
 * advance frames and check the agent, animator, audio sources and spawned clones. The cases cover
 * sight and chase with a melee strike, a ranged burst, hurting with wall blood, death timing with
 * the kill count and floor blood, and death during an attack.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class EnemyTests : GameTest
{
	static AudioClip Clip(string name) => new AudioClip { name = name };

	/// <summary>The HUD, a player on layer 8 at playerPos and an Enemy at the origin whose eye (ray and muzzle) is 1 m up.</summary>
	static Enemy Level(Vector3 playerPos, bool ranged = false)
	{
		Hud();
		// Layer 8 matches playerMask 1 << 8 set below, so sight checks hit the player.
		PlayerRig(playerPos).layer = 8;
		var go = new GameObject("Enemy");
		go.SetActive(false);
		// The collider centre is raised 1 m, level with the eye.
		go.AddComponent<BoxCollider>().center = new Vector3(0, 1, 0);
		go.AddComponent<NavMeshAgent>();
		go.AddComponent<AudioSource>();
		go.AddComponent<Animator>();
		var e = go.AddComponent<Enemy>();
		var eye = Obj("Eye", go).transform;
		eye.localPosition = new Vector3(0, 1, 0);
		e.playerMask = 1 << 8;
		e.timeBeetwenAttack = 3;
		// AttackType is a private nested enum, so its value (1 for ranged, 0 for melee) is built
		// by reflection from the integer. Every other field is assigned by name in one pass.
		foreach (var (field, value) in new (string, object)[] {
			("attackType", Enum.ToObject(typeof(Enemy).GetNestedType("AttackType", System.Reflection.BindingFlags.NonPublic), ranged ? 1 : 0)),
			("enemyRaycast", eye), ("shootingTransform", eye), ("sightRange", 10f), ("chaseDistance", 10f),
			("attackRange", ranged ? 8f : 3f), ("attackDistance", 3), ("attackPreDelay", 0.1f), ("damage", 10), ("health", 100),
			("shakeDuration", 0.3f), ("shakeMagnitude", 0.1f), ("shootCount", 2), ("shootingDelay", 0.2f), ("readyToShoot", true),
			("projectilePrefab", Host.Prefab("Shot")), ("floorBlood", Host.Prefab("FloorBlood")), ("wallBlood", new[] { Host.Prefab("WallBlood") }),
			("bloodMask", (LayerMask)(1 << 9)), ("deathAnimationName", "Die"), ("attackSound", Clip("attack")),
			("hurtSound", new[] { Clip("hurt") }), ("impactSound", new[] { Clip("impact") }), ("deathSound", new[] { Clip("death") }),
			("deadDropSound", new[] { Clip("drop") }), ("footsteps", new[] { Clip("step") }), ("stepDelay", 0.3f),
			("footstepsSource", Obj("Steps", go, typeof(AudioSource)).GetComponent<AudioSource>()) })
			Host.Set(e, field, value);
		// Activated only after every field is set, so the component's start-up reads the
		// configured values.
		go.SetActive(true);
		return e;
	}

	/// <summary>
	/// Finds instantiated copies by the given name plus "(Clone)", the suffix Instantiate adds.
	/// </summary>
	static Transform[] All(string name) => UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == name + "(Clone)").ToArray();

	/// <summary>
	/// Names of the clips played on the enemy's own AudioSource, in order; footsteps go to the
	/// separate Steps source instead.
	/// </summary>
	static string[] Played(Enemy e) => e.GetComponent<AudioSource>().played.Select(c => c.name).ToArray();

	[Fact]
	public void MeleeEnemyCountsItselfChasesThePlayerInSightAndStrikes()
	{
		// At 8 m the player is inside sightRange and chaseDistance 10 but outside attackRange 3,
		// so the enemy chases rather than strikes.
		var e = Level(new Vector3(0, 1, 8));
		var player = GameObject.FindWithTag("Player");
		Assert.Equal(1, UnityEngine.Object.FindObjectOfType<LevelStatsCounter>().maxEnemies);
		Host.Run(0.5f);
		Assert.True(e.triggered && e.playerIsVisible);
		Assert.Equal(player.transform.position, e.GetComponent<NavMeshAgent>().destination);
		Assert.True(e.GetComponent<Animator>().GetBool("Run"));
		Assert.Equal("step", GameObject.Find("Steps").GetComponent<AudioSource>().played[0].name);

		// Allows up to 150 frames for the first strike. Damage 10 takes health from 100 to 90,
		// with one attack sound, a camera shake and the Attack flag set.
		for (int i = 0; i < 150 && player.GetComponent<HealthSystem>().health == 100; i++) Host.Frame();
		Assert.Equal(90, player.GetComponent<HealthSystem>().health);
		Assert.Equal(new[] { "attack" }, Played(e));
		Assert.NotEqual(Vector3.zero, Camera.main.transform.localPosition);
		Assert.True(e.GetComponent<Animator>().GetBool("Attack"));
	}

	[Fact]
	public void RangedEnemyFiresABurstOfShootCountPlusOneAimedAtThePlayer()
	{
		var e = Level(new Vector3(0, 1, 6), ranged: true);
		// The first shot appears within 0.2 s. After 1.2 s in all there are shootCount 2 plus 1 =
		// 3, each at the eye (0, 1, 0) and facing +z toward the player straight ahead, with one
		// attack sound per shot.
		Host.Run(0.2f);
		Assert.Single(All("Shot"));
		Host.Run(1f);
		var shots = All("Shot");
		Assert.Equal(3, shots.Length);
		Assert.All(shots, s => Assert.True(Vector3.Distance(s.position, new Vector3(0, 1, 0)) < 0.01f && s.forward.z > 0.999f));
		Assert.Equal(new[] { "attack", "attack", "attack" }, Played(e));
	}

	[Fact]
	public void HurtSoundsAndBloodiesTheWallAndDeathCountsTheKillThenFloorBlood()
	{
		// With the player at 30 m the enemy has no target. A wall on bloodMask layer 9 stands 2 m
		// to its side, where a hit can leave blood.
		var e = Level(new Vector3(0, 1, 30));
		var wall = new GameObject("Wall", typeof(BoxCollider)) { layer = 9 };
		wall.transform.position = new Vector3(2, 1, 0);
		wall.transform.localScale = new Vector3(1, 4, 4);
		Host.Frame();
		// A 30 hit drops health to 70, parents one wall blood under the wall and plays impact at
		// once. The hurt sound follows within 0.2 s, by which time isHurt has cleared.
		e.Hurt(30);
		Assert.True(e.isHurt);
		Assert.Equal(70, Host.Get(e, "health"));
		Assert.Single(wall.GetComponentsInChildren<Transform>(), t => t.name == "WallBlood(Clone)");
		Assert.Equal(new[] { "impact" }, Played(e));
		Host.Run(0.2f);
		Assert.Equal(new[] { "impact", "hurt" }, Played(e));
		Assert.False(e.isHurt);

		// 80 more takes health past zero: death stops the agent and starts the Die animation at
		// once.
		e.Hurt(80);
		Assert.True(e.isDeath);
		Assert.False(e.GetComponent<NavMeshAgent>().enabled);
		Assert.Equal("Die", e.GetComponent<Animator>().state);
		var stats = UnityEngine.Object.FindObjectOfType<LevelStatsCounter>();
		// The enemy and its collider stay enabled through 0.4 s. By 0.5 s both are off, the kill
		// is counted and the eye child is gone.
		Host.Run(0.4f);
		Assert.True(e.enabled && e.GetComponent<Collider>().enabled);
		Assert.Equal(0, stats.killedEnemies);
		Host.Run(0.1f);
		Assert.False(e.enabled || e.GetComponent<Collider>().enabled);
		Assert.Equal(1, stats.killedEnemies);
		Assert.Equal(new[] { "impact", "hurt", "impact", "death", "drop" }, Played(e));
		Assert.Null(GameObject.Find("Eye"));
		// Floor blood appears between 0.9 and 1.1 s after death.
		Host.Run(0.4f);
		Assert.Empty(All("FloorBlood"));
		Host.Run(0.2f);
		Assert.Single(All("FloorBlood"));
	}

	[Fact]
	public void DeathCancelsTheAttackUnderWay()
	{
		var e = Level(new Vector3(0, 1, 2));
		// At 2 m the first frame already starts an attack.
		Host.Frame();
		Assert.True((bool)Host.Get(e, "attacking"));
		// Killing the enemy during the attack pre-delay leaves the player at 100 and logs no error
		// or exception over the next 4 s.
		e.Hurt(100);
		Host.Run(4f);
		Assert.DoesNotContain(Host.Logs, l => l.type == LogType.Error || l.type == LogType.Exception);
		Assert.Equal(100, GameObject.FindWithTag("Player").GetComponent<HealthSystem>().health);
	}
}
