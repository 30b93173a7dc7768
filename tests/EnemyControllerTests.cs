/*
 * Runs EnemyController through its states in a built scene. Each test builds the HUD and a player
 * rig from GameTest, then adds an enemy through Foe. It advances frames with Host and reads the
 * private current state by name to check which state class is active. Foe keeps the object
 * inactive while its fields and the setup callback are applied, and Until polls a condition frame
 * by frame. The cases are idle to chase to melee, footsteps, ranged volleys with dodging, hurting
 * with avoidance or idling, and a boss's bar, death and level finish.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using Xunit;

public class EnemyControllerTests : GameTest
{
	/// <summary>An enemy at pos facing +z, built as a level has it: collider, agent, animator, sound, attack origin.</summary>
	static EnemyController Foe(Vector3 pos, Action<EnemyController> setup = null)
	{
		var go = new GameObject("Enemy");
		// Kept inactive until every field and the setup callback are in place, because Unity
		// defers Awake and OnEnable of added components until the object is activated.
		go.SetActive(false);
		go.transform.position = pos;
		go.AddComponent<BoxCollider>();
		go.AddComponent<NavMeshAgent>();
		var e = go.AddComponent<EnemyController>();
		e.Animator = go.AddComponent<Animator>();
		e.source = go.AddComponent<AudioSource>();
		// ~0 sets every bit, so detection covers all layers.
		e.detectionMask = ~0;
		e.deviationStrength = 0;
		e.footsteps = Clips(1);
		// The footstep source is the same AudioSource as the main one, so every clip the enemy
		// plays lands in one played list.
		Host.Set(e, "footstepSource", e.source);
		Host.Set(e, "attackOrigin", Obj("Origin", go));
		setup?.Invoke(e);
		go.SetActive(true);
		return e;
	}

	/// <summary>
	/// Reads the private currentState field so tests can check its runtime type.
	/// </summary>
	static object State(EnemyController e) => Host.Get(e, "currentState");

	static void Until(Func<bool> done, float seconds = 5)
	{
		// Each pass advances one frame and counts 0.02 s, so the default waits at most 250 frames.
		// It stops early once done is true and does not fail on timeout; the next assertion
		// catches that.
		for (float t = 0; t < seconds && !done(); t += 0.02f) Host.Frame();
	}

	/// <summary>
	/// Counts scene objects with exactly this name; instantiated prefabs carry the "(Clone)"
	/// suffix, as in "Shot(Clone)".
	/// </summary>
	static int Count(string name) => UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name == name);

	[Fact]
	public void MeleeEnemyIdlesUntilItSeesThePlayerThenChasesAndStrikesWithAShake()
	{
		Hud();
		var player = PlayerRig(new Vector3(0, 0, 12));
		var health = player.GetComponent<HealthSystem>();
		var cam = Camera.main.transform;
		var e = Foe(Vector3.zero, c => { c.AttackCooldown = 0.5f; c.meleeClips = Clips(1); });
		// With the player 12 m away the enemy stays idle, and creating it has already raised the
		// level's enemy maximum to 1.
		Host.Run(0.5f);
		Assert.IsType<IdleState>(State(e));
		Assert.Equal(1, UnityEngine.Object.FindObjectOfType<LevelStatsCounter>().maxEnemies);

		player.transform.position = new Vector3(0, 0, 6);
		// With enemiesCanMove off, the enemy neither starts chasing nor leaves the origin, even
		// with the player at 6 m.
		LevelExit.instance.enemiesCanMove = false;
		Host.Run(0.5f);
		Assert.False(e.isChased);
		Assert.Equal(Vector3.zero, e.transform.position);

		LevelExit.instance.enemiesCanMove = true;
		Host.Run(0.5f);
		Assert.IsType<ChaseState>(State(e));
		Assert.True(e.Animator.GetBool("Run"));
		// Half a second of chasing moves it between 1.5 and 2 m along +z toward the player.
		Assert.InRange(e.transform.position.z, 1.5f, 2f);

		// Waits for the first hit. The melee state then has the agent disabled and has dealt 10 of
		// 100 health. Its single melee clip has played exactly once, and the camera has been
		// shaken off its rest position.
		Until(() => health.health < 100);
		Assert.IsType<MeleeAttackState>(State(e));
		Assert.False(e.agent.enabled);
		Assert.Equal(90, health.health);
		Assert.Equal(e.meleeClips, e.source.played.Where(c => c == e.meleeClips[0]));
		Assert.NotEqual(Vector3.zero, cam.localPosition);
	}

	[Fact]
	public void AChasingEnemyStepsWithEachOfItsFootstepClips()
	{
		Hud();
		PlayerRig(new Vector3(0, 0, 9));
		var e = Foe(Vector3.zero, c => c.footsteps = Clips(2));
		Host.Run(2f);
		// Over 2 s of chasing both footstep clips must be heard; ordering by name (clip0, clip1)
		// matches the array Clips built.
		Assert.Equal(e.footsteps, e.source.played.Where(e.footsteps.Contains).Distinct().OrderBy(c => c.name));
	}

	[Fact]
	public void RangedEnemyFiresItsVolleyFromEachShootPositionThenDodgesAndFiresAgain()
	{
		Hud();
		PlayerRig(new Vector3(0, 0, 6));
		var e = Foe(Vector3.zero, c =>
		{
			c.isRanged = true;
			c.AttackRange = 8;
			c.AttackCooldown = 1;
			c.shotgunClips = Clips(1);
			c.rangeClips = Clips(1);
			c.reloadClips = Clips(1);
			var left = Obj("L", c.gameObject);
			left.transform.localPosition = new Vector3(-0.5f, 1, 0);
			Host.Set(c, "projectile", Host.Prefab("Shot"));
			Host.Set(c, "shootCount", 2);
			Host.Set(c, "timeBeetweenShots", 0.1f);
			Host.Set(c, "shootPositions", new[] { left, Obj("R", c.gameObject) });
		});
		// At 6 m the player is inside AttackRange 8, so within 0.8 s the enemy fires shootCount 2
		// from each of its two positions. That is two shots at L's world point (-0.5, 1, 0) and
		// two at R, which sits on the origin. It adds four range-clip plays, and the shotgun and
		// reload clips play once each.
		Host.Run(0.8f);
		Assert.IsType<RangedAttackState>(State(e));
		var shots = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == "Shot(Clone)").Select(t => t.position).ToArray();
		Assert.Equal(new[] { new Vector3(-0.5f, 1, 0), new Vector3(-0.5f, 1, 0), Vector3.zero, Vector3.zero }, shots);
		Assert.Equal(new[] { 1, 4, 1 }, new[] { e.shotgunClips, e.rangeClips, e.reloadClips }.Select(a => e.source.played.Count(p => p == a[0])));

		// After the volley the enemy dodges with its agent enabled toward a ground-level point
		// under 5 m away. It returns to ranged attack once it is within 0.1 m of that point.
		Until(() => State(e) is AvoidanceState);
		var dodge = e.AvoidanceState.targetPosition;
		Assert.True(e.agent.enabled);
		Assert.Equal(0, dodge.y);
		Assert.InRange(dodge.magnitude, 0.01f, 5f);
		Until(() => State(e) is RangedAttackState);
		Assert.InRange(Vector3.Distance(dodge, e.transform.position), 0, 0.1f);
		// The second volley doubles the shot count to 8.
		Host.Run(0.6f);
		Assert.Equal(8, Count("Shot(Clone)"));
	}

	[Fact]
	public void SurvivingHitsHurtByChanceThenAMobileEnemyDodgesAndAFixedOneIdles()
	{
		Hud();
		var player = PlayerRig(new Vector3(0, 0, 6));
		var e = Foe(Vector3.zero, c => { c.hurtChance = 0; c.hasImpactSounds = true; c.impactClips = Clips(1); c.hurtClips = Clips(1); });
		// A few frames let the enemy start and take up the chase before it is hit.
		Host.Frames(3);
		// With hurtChance 0, a 30 hit leaves 70 health and the chase goes on, with only the impact
		// clip played.
		e.TakeDamage(30);
		Assert.Equal(70, e.GetCurrentHealth());
		Assert.IsType<ChaseState>(State(e));
		Assert.Equal(e.impactClips, e.source.played);

		// At 100 the next hit always enters HurtState: Damage is set, the agent is off and the
		// hurt clip plays. After 0.5 s a movable enemy has moved on to AvoidanceState with Damage
		// cleared.
		e.hurtChance = 100;
		e.TakeDamage(30);
		Assert.IsType<HurtState>(State(e));
		Assert.True(e.Animator.GetBool("Damage"));
		Assert.False(e.agent.enabled);
		Assert.Equal(e.hurtClips[0], e.source.played.Last());
		Host.Run(0.5f);
		Assert.IsType<AvoidanceState>(State(e));
		Assert.False(e.Animator.GetBool("Damage"));

		// With the player moved out to 30 m and CanMove off, a hit ends in IdleState instead of a
		// dodge.
		player.transform.position = new Vector3(0, 0, 30);
		e.CanMove = false;
		e.TakeDamage(10);
		Host.Run(1f);
		Assert.IsType<IdleState>(State(e));
	}

	[Fact]
	public void BossBarShowsTheLocalizedNameAndHealthAndTheBossDeathFinishesTheLevel()
	{
		Hud();
		PlayerRig(new Vector3(0, 0, 6));
		var bar = BossBar.instance;
		// The bar parts start hidden, so the later check shows the boss turned them on.
		bar.bossBar.enabled = bar.bossBarBack.enabled = bar.bossText.enabled = false;
		int died = 0;
		var e = Foe(Vector3.zero, c =>
		{
			c.isBoss = true;
			c.hurtChance = 0;
			c.timeToBodyFall = 0.3f;
			c.deathClips = Clips(1);
			c.bodyFallClips = Clips(1);
			Host.Set(c, "bossNameKey", "boss-mech");
			Host.Set(c, "hasExplosion", true);
			Host.Set(c, "explosionObject", Host.Prefab("Boom"));
			Host.Set(c, "explosionSpawnCount", 1.5f);
			((UnityEvent)Host.Get(c, "OnDeath")).AddListener(() => died++);
		});
		// Three frames let the boss show its bar with the text "Mech" for its name key.
		Host.Frames(3);
		Assert.True(bar.bossBar.enabled && bar.bossBarBack.enabled && bar.bossText.enabled);
		Assert.Equal("Mech", bar.bossText.text);
		// 40 of 100 health taken leaves fillAmount 60 / 100 = 0.6, compared to three decimals
		// after one frame.
		e.TakeDamage(40);
		Host.Frame();
		Assert.Equal(0.6f, bar.bossBar.fillAmount, 3);

		// The remaining 60 kills it at once. DeathState turns off the collider and agent and sets
		// the OnDeath animator trigger. The OnDeath event fires once, only the death clip plays,
		// one kill is counted and one explosion spawns.
		e.TakeDamage(60);
		Assert.IsType<DeathState>(State(e));
		Assert.False(e.GetComponent<Collider>().enabled);
		Assert.False(e.agent.enabled);
		Assert.Contains("OnDeath", e.Animator.triggers);
		Assert.Equal(e.deathClips, e.source.played);
		Assert.Equal(1, UnityEngine.Object.FindObjectOfType<LevelStatsCounter>().killedEnemies);
		Assert.Equal(1, died);
		Assert.Equal(1, Count("Boom(Clone)"));
		// By 0.6 s a second explosion exists and the body-fall clip, due at timeToBodyFall 0.3, is
		// the last one played.
		Host.Run(0.6f);
		Assert.Equal(2, Count("Boom(Clone)"));
		Assert.Equal(e.bodyFallClips[0], e.source.played.Last());
		// Some seconds after the boss dies, enemiesCanMove reads true, and half a second later it
		// is false again.
		Host.Run(5f);
		Assert.True(LevelExit.instance.enemiesCanMove);
		Host.Run(0.5f);
		Assert.False(LevelExit.instance.enemiesCanMove);
	}
}
