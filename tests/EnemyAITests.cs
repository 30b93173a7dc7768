/*
 * Drives each EnemyAI subclass through a small level built by Level: sight and chasing, melee and
 * ranged attacks, hurting, dying, machines exploding and bosses ending the level. Level fills the
 * enemy's fields by reflection, the way a level would, with named clips and prefabs, so the tests
 * can count played clips by field name and spawned objects by clone name. Shots are matched to
 * shoot points by distance, and Until steps frames until a condition holds or a time budget runs
 * out.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class EnemyAITests : GameTest
{
	/// <summary>
	/// Used both as the player's layer and as the bit in playerMask, so the two must stay the same.
	/// </summary>
	const int PlayerLayer = 8;

	static AudioClip[] Clip(string name) => new[] { new AudioClip { name = name } };

	/// <summary>The HUD, a player on the Player layer at playerPos (with a boss bar of his own), and an
	/// enemy of the given type at the origin, its own fields filled as a level would: shoot points,
	/// projectile "Shot", effects "Boom", clips named after their fields.</summary>
	internal static EnemyAI Level(Type type, Vector3 playerPos, Action<EnemyAI> setup = null)
	{
		Hud();
		var player = PlayerRig(playerPos);
		player.layer = PlayerLayer;
		var bar = Obj("BossBar", player).AddComponent<BossBar>();
		bar.bossBar = Obj("Bar", player, typeof(Image)).GetComponent<Image>();
		bar.bossBarBack = Obj("Back", player, typeof(Image)).GetComponent<Image>();
		bar.bossText = Text(player, "BossName");

		// Inactive while its fields are set, so the enemy wakes fully built; setup runs last
		// before activation and can override any value.
		var go = new GameObject(type.Name);
		go.SetActive(false);
		var box = go.AddComponent<BoxCollider>();
		box.center = new Vector3(0, 1, 0);
		box.size = new Vector3(1, 2, 1);
		go.AddComponent<NavMeshAgent>();
		go.AddComponent<AudioSource>();
		go.AddComponent<Animator>();
		var e = (EnemyAI)go.AddComponent(type);
		e.sightRaycastObject = Obj("Eye", go);
		e.sightRaycastObject.transform.localPosition = new Vector3(0, 1, 0);
		e.stepSource = Obj("Steps", go, typeof(AudioSource)).GetComponent<AudioSource>();
		e.sightRange = 10;
		e.attackRange = e.attackDistance = 2;
		e.playerMask = 1 << PlayerLayer;
		// ~0 sets every bit, so sight raycasts hit all layers, walls included.
		Host.Set(e, "raycastMask", (LayerMask)~0);
		e.maxHealth = 100;
		e.damage = 10;
		e.hurtTime = e.attackPreDelay = 0.1f;
		e.attackTime = 5;
		e.stepDelay = e.shakeDuration = 0.3f;
		e.shakeMagnitude = 0.1f;
		// Each public AudioClip[] field gets one clip named after the field, and Played counts
		// clips by that name.
		foreach (var f in typeof(EnemyAI).GetFields().Where(f => f.FieldType == typeof(AudioClip[])))
			f.SetValue(e, Clip(f.Name));
		int n = 0;
		foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
		{
			// Fields the subclass declares: shoot points become children, bullet fields get the
			// Shot prefab, other GameObject fields Boom, clip arrays named clips,
			// timeBeetwenAttack 0.1 and shootsCount 2.
			if (f.Name.StartsWith("shootPoint"))
			{
				var p = Obj(f.Name, go);
				// Points are spaced 0.3 apart along x in the order reflection returns them (-0.5,
				// -0.2, 0.1, 0.4), 1 up and 0.7 ahead, far enough apart to tell shots apart.
				p.transform.localPosition = new Vector3(n++ * 0.3f - 0.5f, 1, 0.7f);
				f.SetValue(e, f.FieldType == typeof(Transform) ? p.transform : p);
			}
			else if (f.Name.StartsWith("bullet")) f.SetValue(e, Prefab("Shot"));
			else if (f.FieldType == typeof(GameObject)) f.SetValue(e, Prefab("Boom"));
			else if (f.FieldType == typeof(AudioClip[])) f.SetValue(e, Clip(f.Name));
			else if (f.Name == "timeBeetwenAttack" || f.Name == "shootsCount") f.SetValue(e, f.Name == "shootsCount" ? 2f : 0.1f);
		}
		e.floorBlood = Prefab("FloorBlood");
		setup?.Invoke(e);
		go.SetActive(true);
		return e;
	}

	/// <summary>
	/// Part copies get a Rigidbody so the tests can check their thrown velocity.
	/// </summary>
	static GameObject Prefab(string name) => name == "Part" ? Host.Prefab(name, typeof(Rigidbody)) : Host.Prefab(name);

	static Transform[] All(string name) => UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == name + "(Clone)").ToArray();

	static int Played(EnemyAI e, string clip) => e.source.played.Count(c => c.name == clip);

	/// <summary>
	/// Counts 0.02 s per frame against the budget, so the default 5 s allows at most 250 frames.
	/// </summary>
	static void Until(Func<bool> done, float seconds = 5)
	{
		for (float t = 0; t < seconds && !done(); t += 0.02f) Host.Frame();
	}

	[Fact]
	public void SoldierSeesThePlayerRoarsOnceChasesToHisGroundPositionAndStrikes()
	{
		var s = Level(typeof(MeleeSoldier), new Vector3(0, 1, 6));
		var health = GameObject.FindWithTag("Player").GetComponent<HealthSystem>();
		var wall = new GameObject("Wall", typeof(BoxCollider));
		wall.transform.position = new Vector3(0, 1, 3);
		// The wall at z 3 stands between the enemy and the player at 6, so there is no chase.
		Host.Run(0.3f);
		Assert.False(s.isChased);
		Assert.Equal(Vector3.zero, s.transform.position);

		wall.SetActive(false);
		Host.Run(0.3f);
		Assert.True(s.isChased);
		Assert.True(s.animator.GetBool("Run"));
		// The destination is the player's position dropped to the ground, y 1 to 0.
		Assert.Equal(new Vector3(0, 0, 6), s.agent.destination);
		Assert.True(s.transform.position.z > 0.5f);
		Assert.Equal(1, Played(s, "raiseClips"));

		Until(() => health.health < 100);
		Assert.NotEmpty(s.stepSource.played);
		Assert.Equal(90, health.health);
		Assert.Equal(1, Played(s, "attackClips"));
		Assert.NotEqual(Vector3.zero, Camera.main.transform.localPosition);
		// With attackTime 5 the next strike comes about 5 s after the first: not within 4.8 s, but
		// within 5.3 s.
		Host.Run(4.8f);
		Assert.Equal(90, health.health);
		Host.Run(0.5f);
		Assert.Equal(80, health.health);
	}

	[Fact]
	public void APendingRaiseIsCalledOffByAHitAndByAnAttack()
	{
		var s = Level(typeof(MeleeSoldier), new Vector3(0, 1, 6), x => { x.chaseDelay = 0.3f; x.hurtTime = 0.5f; });
		Host.Frame();
		Assert.True(s.isChased);
		// A hit during the 0.3 s chaseDelay holds him in place for 0.4 s; he moves off later.
		s.TakeDamage(10);
		Host.Run(0.4f);
		Assert.Equal(Vector3.zero, s.transform.position);
		Host.Run(1f);
		Assert.True(s.transform.position.z > 0.5f);

		Host.Reset();
		// A player at 1.5, inside attackDistance 2, is attacked at once, and the pending chase
		// never sets a destination.
		s = Level(typeof(MeleeSoldier), new Vector3(0, 1, 1.5f), x => x.chaseDelay = 0.3f);
		Host.Frame();
		Assert.True(s.isChased && s.isAttack);
		Host.Run(1f);
		Assert.Equal(Vector3.zero, s.agent.destination);
	}

	[Fact]
	public void EnemiesLeftWithoutAttackClipsOrAnAgentStillFight()
	{
		var health = Level(typeof(MeleeSoldier), new Vector3(0, 1, 1.5f), x => { x.attackClips = new AudioClip[0]; x.attackTime = 0.2f; })
			.player.GetComponent<HealthSystem>();
		// attackTime 0.2 and no attack clips: two strikes in 0.6 s take 100 to 80.
		Host.Run(0.6f);
		Assert.Equal(80, health.health);

		foreach (var type in new[] { typeof(Officer), typeof(BigZombie), typeof(RocketTurret) })
		{
			Host.Reset();
			Level(type, new Vector3(0, 1, 4), x =>
			{
				x.attackRange = 5;
				x.attackClips = new AudioClip[0];
				if (type == typeof(BigZombie)) Host.Set(x, "shootSound", new AudioClip[0]);
				// With its agent destroyed and moving off, the turret must still shoot.
				if (type == typeof(RocketTurret)) { x.moving = false; UnityEngine.Object.Destroy(x.GetComponent<NavMeshAgent>()); }
			});
			Host.Run(1.5f);
			Assert.NotEmpty(All("Shot"));
			Assert.DoesNotContain(Host.Logs, l => l.type == LogType.Exception);
		}
	}

	[Theory]
	[InlineData(typeof(Drone), "shootPoint shootPoint2", 1)]
	[InlineData(typeof(Ghost), "shootPoint1 shootPoint2", 1)]
	[InlineData(typeof(Flamer), "Eye", 9)]
	[InlineData(typeof(Mech), "shootPoint1 shootPoint2", 5)]
	[InlineData(typeof(Officer), "Eye", 1)]
	[InlineData(typeof(RangedSoldier), "Eye", 3)]
	[InlineData(typeof(RocketTurret), "shootPoint shootPoint2 shootPoint3 shootPoint4", 1)]
	[InlineData(typeof(BigZombie), "shootPoint", 5)]
	[InlineData(typeof(YOU), "shootPoint", 2)]
	public void EachShooterFiresItsVolleyFromItsShootPoints(Type type, string points, int times)
	{
		var e = Level(type, new Vector3(0, 1, 4), x => x.attackRange = 5);
		// Each shot is credited to the nearest of the enemy's own transforms at the start; Steps,
		// which sits at the enemy's origin, is left out.
		var origins = e.GetComponentsInChildren<Transform>().Where(t => t.name != "Steps").Select(t => (t.name, t.position)).ToArray();
		Host.Run(1.5f);
		var shots = All("Shot").Select(s => origins.OrderBy(o => Vector3.Distance(o.position, s.position)).First().name);
		// For Drone this expects "shootPoint shootPoint2" once; for Mech, "shootPoint1
		// shootPoint2" five times over.
		Assert.Equal(string.Join(" ", Enumerable.Repeat(points, times)), string.Join(" ", shots));
		Assert.True(e.isAttack);
	}

	[Fact]
	public void RangedSoldierAndYouWalkToARandomSpotNearbyAfterTheirBurst()
	{
		foreach (var type in new[] { typeof(RangedSoldier), typeof(YOU) })
		{
			Host.Reset();
			// deactivateAgentOnMove false keeps the agent enabled so its path can be checked.
			var e = Level(type, new Vector3(0, 1, 4), x => { x.attackRange = 5; x.deactivateAgentOnMove = false; });
			Host.Run(1.5f);
			Assert.True(e.agent.enabled && e.agent.hasPath && e.agent.speed > 0);
			Assert.NotEqual(new Vector3(0, 0, 4), e.agent.destination);
			// A spot other than the player's ground position, within 7.1 of the enemy's start.
			Assert.InRange(Vector3.Distance(e.agent.destination, Vector3.zero), 0, 7.1f);
		}
	}

	[Fact]
	public void BigZombieStrikesUpCloseAndTheFanaticBlowsUpOnceOnContactOrOnDeath()
	{
		// With rangeToMelee 3 the player at 2 is struck in melee, 100 to 90, and no shot is fired.
		var z = Level(typeof(BigZombie), new Vector3(0, 1, 2), x => Host.Set(x, "rangeToMelee", 3f));
		Host.Run(0.5f);
		Assert.Equal(90, GameObject.FindWithTag("Player").GetComponent<HealthSystem>().health);
		Assert.True(z.animator.GetBool("Attack"));
		Assert.Empty(All("Shot"));

		Host.Reset();
		var f = Level(typeof(Fanatic), new Vector3(0, 1, 2), x => x.deathDelay = 0.5f);
		Host.Run(1f);
		Assert.True(f.isDead);
		Assert.Single(All("Boom"));
		// Having reached the player, the fanatic is dead, leaves a single Boom and silences its
		// source.
		Assert.Equal(0, f.source.volume);

		Host.Reset();
		f = Level(typeof(Fanatic), new Vector3(0, 1, 30), x => x.deathDelay = 0.5f);
		// Killed far from the player, it explodes only after deathDelay 0.5: no Boom at 0.4 s, one
		// at 0.6 s.
		f.TakeDamage(100);
		Host.Run(0.4f);
		Assert.Empty(All("Boom"));
		Host.Run(0.2f);
		Assert.Single(All("Boom"));
	}

	[Fact]
	public void TheWeaponsDamageIsDividedByTheDifficultyHitsHurtWithOneSoundAndEnoughShotsKill()
	{
		var e = Level(typeof(Officer), new Vector3(0, 0, -15), x =>
		{
			x.hurtTime = 0.5f;
			Host.Set(x, "hasParts", true);
			Host.Set(x, "part", Prefab("Part"));
			Host.Set(x, "partCount", 2);
			Host.Set(x, "partsForce", 100f);
		});
		Gun("Semi", "None");
		var fire = InputManager.Instance.Player.Fire;
		void Shoot() { fire.Press(); Host.Frame(); fire.Release(); Host.Run(0.3f); }
		Host.Run(0.3f);
		// Per-shot damage, read from the asserts: 5 on hard (100 to 95), 2 on nightmare (95 to
		// 93), 10 on normal (93 to 3 after nine shots).
		Difficulty.instance.currentDifficulty = DifficultyType.hard;
		Shoot();
		Assert.Equal(95, e.health);
		Assert.True(e.isHurt && e.isChased);
		Assert.True(e.animator.GetBool("Damage"));
		Assert.Single(All("Blood"));
		Difficulty.instance.currentDifficulty = DifficultyType.nightmare;
		Shoot();
		Assert.Equal(93, e.health);
		// Two hits but one hurt sound, since the second comes within the 0.5 s hurtTime; two parts
		// per hit make 4.
		Assert.Equal(1, Played(e, "hurtClips"));
		Assert.Equal(4, All("Part").Length);
		Assert.True(All("Part").All(p => p.GetComponent<Rigidbody>().velocity != Vector3.zero));
		Host.Run(0.3f);
		Assert.False(e.isHurt || e.animator.GetBool("Damage"));

		Difficulty.instance.currentDifficulty = DifficultyType.normal;
		for (int i = 0; i < 9; i++) Shoot();
		Assert.Equal(3, e.health);
		Shoot();
		Assert.True(e.isDead);
	}

	[Fact]
	public void LethalHitRunsTheDeathSequenceAndLeavesBloodOnce()
	{
		int died = 0;
		var e = Level(typeof(Drone), new Vector3(0, 1, 30), x =>
		{
			Host.Set(x, "hasParts", true);
			Host.Set(x, "part", Prefab("Part"));
			Host.Set(x, "deathCount", 2);
			Host.Set(x, "postDeathCount", 3);
			Host.Set(x, "bodyFallTime", 0.3f);
			Host.Set(x, "deathTime", 0.5f);
			x.deathDelay = 0.2f;
			x.deathAnimationName = "Die";
			((UnityEvent)Host.Get(x, "OnDeath")).AddListener(() => died++);
		});
		Host.Frame();
		// Health stops at 0 although the damage is larger; the blood and the Boom appear at once,
		// one of each.
		e.TakeDamage(150);
		Assert.Equal(0, e.health);
		Assert.True(e.isDead);
		Assert.False(e.GetComponent<Collider>().enabled || e.agent.enabled);
		Assert.Equal(1, Played(e, "deathClips"));
		Assert.Single(All("FloorBlood"));
		Assert.Single(All("Boom"));
		Host.Run(0.3f);
		Assert.Equal("Die", e.animator.state);
		// Two deathCount parts by 0.3 s, then three postDeathCount parts for 5 in all; the
		// body-fall clip comes between 0.3 and 0.6 s, and OnDeath fires after that.
		Assert.Equal(2, All("Part").Length);
		Assert.Equal(0, Played(e, "bodyFallClips"));
		Host.Run(0.3f);
		Assert.Equal(1, Played(e, "bodyFallClips"));
		Assert.Equal(0, died);
		Host.Run(0.5f);
		Assert.Equal(1, died);
		Assert.Equal(5, All("Part").Length);
		Assert.False(e.animator.enabled);

		// A dead enemy ignores further damage: no second death clip and no more blood.
		e.TakeDamage(10);
		Assert.Equal(1, Played(e, "deathClips"));
		Assert.Single(All("FloorBlood"));
	}

	[Theory]
	[InlineData(typeof(Flamer), 1)]
	[InlineData(typeof(Mech), 6)]
	[InlineData(typeof(RocketTurret), 1)]
	public void MachinesGoUpInTheirOwnExplosionsWhenTheyDie(Type type, int booms)
	{
		var e = Level(type, new Vector3(0, 1, 30));
		Host.Frame();
		e.TakeDamage(100);
		Host.Run(1);
		// Mech dies in six Booms, Flamer and RocketTurret in one each.
		Assert.Equal(booms, All("Boom").Length);
		Assert.True(e.isDead);
	}

	[Theory]
	[InlineData(typeof(YOU), 0f, 1.5f)]
	[InlineData(typeof(BigZombie), 45f, 2f)]
	public void BossShowsItsBarAndItsDeathFinishesTheLevelInSlowMotion(Type type, float wait, float slow)
	{
		var boss = Level(type, new Vector3(0, 1, 8), x => { Host.Set(x, "isBoss", true); Host.Set(x, "bossName", "Boss"); });
		var bar = GameObject.FindWithTag("Player").GetComponentInChildren<BossBar>();
		// The bar stays hidden until the boss has run two frames, then shows the bossName text.
		Assert.False(bar.bossBar.enabled || bar.bossBarBack.enabled || bar.bossText.enabled);
		Host.Frames(2);
		Assert.True(bar.bossBar.enabled && bar.bossBarBack.enabled && bar.bossText.enabled);
		Assert.Equal("Boss", bar.bossText.text);
		boss.TakeDamage(25);
		Host.Frame();
		// 25 off a maxHealth of 100 leaves a fill of 0.75.
		Assert.Equal(0.75f, bar.bossBar.fillAmount);

		boss.TakeDamage(75);
		float dead = Time.time;
		// After the lethal hit comes a pause of wait seconds (0 for YOU, 45 for BigZombie), then
		// slow motion for slow seconds; the budget of 50 covers the 45 s pause.
		Until(() => Time.timeScale < 1, 50);
		Assert.InRange(Time.time - dead, wait - 0.05f, wait + 0.05f);
		float slowed = Time.time;
		Until(() => Time.timeScale == 1);
		Assert.InRange(Time.time - slowed, slow - 0.05f, slow + 0.05f);
		Assert.True(LevelExit.instance.enemiesCanMove);
		Until(() => !LevelExit.instance.enemiesCanMove);
		// Enemies stop moving about 3 s after the pause ends, whatever the length of the slow
		// motion.
		Assert.InRange(Time.time - dead, wait + 2.95f, wait + 3.05f);
	}
}
