/*
 * Exercises projectiles, explosions, flames, effect bullets and destructible props, built through
 * GameTest helpers and stepped frame by frame or second by second with Host. The builders create
 * objects inactive, set their fields by name and only then activate them, so each component wakes
 * with its fields already in place. Several tests trace a shot moving a fixed distance per frame
 * along +z and check which target it has reached after a given count of frames. Copies made by
 * Instantiate are found by the "(Clone)" suffix on their names.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using Xunit;

public class CombatTests : GameTest
{
	static GameObject[] Clones(string name) => Object.FindObjectsOfType<GameObject>().Where(g => g.name == name + "(Clone)").ToArray();

	/// <summary>A trigger shot flying along +z by speed each fixed step.</summary>
	static Projectile Shot(Vector3 at, float speed, params object[] fields)
	{
		var go = Obj("Shot");
		go.transform.position = at;
		var col = go.AddComponent<SphereCollider>();
		col.isTrigger = true;
		col.radius = 0.25f;
		// The caller's pairs go in first, so the speed and the damage of 10 set below always
		// override them.
		var shot = Set(go.AddComponent<Projectile>(), fields);
		shot.speed = speed;
		shot.damage = 10;
		return shot;
	}

	static EnemyController Enemy(Vector3 at)
	{
		var go = Obj("Enemy");
		// Kept inactive while its components and hurtChance 0 are added, so EnemyController's
		// Awake runs at SetActive(true) with all of them present.
		go.SetActive(false);
		go.transform.position = at;
		go.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
		go.AddComponent<NavMeshAgent>();
		go.AddComponent<AudioSource>();
		var enemy = Set(go.AddComponent<EnemyController>(), "hurtChance", 0f);
		go.SetActive(true);
		return enemy;
	}

	/// <summary>
	/// Reads the non-public currentHealth by name; Convert.ToSingle accepts it whether it is stored
	/// as an int or a float.
	/// </summary>
	static float Health(Object o) => System.Convert.ToSingle(Host.Get(o, "currentHealth"));

	static GameObject Blast(int playerDamage, int enemyDamage, params object[] fields)
	{
		var blast = Host.Prefab("Blast", typeof(SphereCollider), typeof(AudioSource));
		Host.Child(blast, "Sprite", typeof(SpriteRenderer));
		Set(blast.AddComponent<Explosion>(), "playerDamage", playerDamage, "enemyDamage", enemyDamage, "radius", 3f, "destroyDelay", 0.5f);
		Set(blast.GetComponent<Explosion>(), fields);
		return blast;
	}

	static Destructive Prop(Vector3 at, int health, params object[] fields)
	{
		var go = Obj("Prop", null, typeof(BoxCollider), typeof(AudioSource), typeof(MeshRenderer), typeof(NavMeshObstacle));
		go.SetActive(false);
		go.transform.position = at;
		Obj("Sprite", go, typeof(SpriteRenderer));
		var prop = Set(go.AddComponent<Destructive>(), fields);
		Host.Set(prop, "health", health);
		go.SetActive(true);
		return prop;
	}

	[Fact]
	public void AnEnemyShotFliesIntoThePlayerHurtsHimAndLeavesOneExplosionAndATrail()
	{
		Hud();
		var health = PlayerRig(new Vector3(0, 1, 0)).GetComponent<HealthSystem>();
		var shot = Shot(new Vector3(0, 1, -3), 0.5f, "hasExplode", true, "explode", Blast(0, 0), "tail", Host.Prefab("Tail"), "spawnDelay", 0.05f);

		// The shot starts at z -3 and moves 0.5 per frame: four frames put it at -1, still short
		// of the player at the origin, who keeps 100.
		Host.Frames(4);
		Assert.Equal(-1f, shot.transform.position.z, 4);
		Assert.Equal(100, health.health);

		// The fifth frame brings it to -0.5 and into the player: 10 damage, the shot destroyed, a
		// single explosion and two tail copies left behind.
		Host.Frame();
		Assert.Equal(2, Clones("Tail").Length);
		Assert.Equal(90, health.health);
		Assert.False(shot);
		Assert.Single(Object.FindObjectsOfType<Explosion>());
	}

	/// <summary>Along +z at height 1: the player at 0, an enemy at 3, a prop at 6 and a wall at 9.</summary>
	static (HealthSystem, EnemyController, Destructive) Line()
	{
		Hud();
		var health = PlayerRig(new Vector3(0, 1, 0)).GetComponent<HealthSystem>();
		var enemy = Enemy(new Vector3(0, 1, 3));
		var prop = Prop(new Vector3(0, 1, 6), 100);
		Obj("Wall", null, typeof(BoxCollider)).transform.position = new Vector3(0, 1, 9);
		return (health, enemy, prop);
	}

	[Fact]
	public void APlayerShotSparesThePlayerPiercesAnEnemyAndAPropOnceEachAndStopsAtAWall()
	{
		var (health, enemy, prop) = Line();
		// From z -3.2 at 1.5 per frame the shot is at -0.2 after two frames (it passes the player,
		// who is unharmed), at 2.8 after four (the enemy), at 5.8 after six (the prop) and at 8.8
		// after eight (the wall, which ends it); each target loses 10 once.
		var shot = Shot(new Vector3(0, 1, -3.2f), 1.5f, "isPlayerProjectile", true, "multiplyTrigger", true, "hasTailSprites", false);

		Host.Frames(2);
		Assert.Equal(100, health.health);
		Assert.True(shot);
		Host.Frames(2);
		Assert.Equal(90f, Health(enemy));
		Assert.True(shot);
		Host.Frames(2);
		Assert.Equal(90f, Health(enemy));
		Assert.True(shot);
		Host.Frames(2);
		Assert.Equal(new[] { 90f, 90f }, new[] { Health(enemy), Health(prop) });
		Assert.False(shot);
	}

	[Fact]
	public void AnEnemyShotHurtsThePlayerAnEnemyAndAPropOnceEachAndOnlyAPiercingOneFliesOn()
	{
		var (health, enemy, prop) = Line();
		// Same path without isPlayerProjectile: the player is hurt at -0.2, by z 7.3 every target
		// has lost exactly 10, and the eighth frame reaches the wall.
		var shot = Shot(new Vector3(0, 1, -3.2f), 1.5f, "multiplyTrigger", true, "hasTailSprites", false);

		Host.Frames(2);
		Assert.Equal(90, health.health);
		Assert.True(shot);
		Host.Frames(2);
		Assert.Equal(90f, Health(enemy));
		Assert.True(shot);
		Host.Frames(3);
		Assert.Equal(new[] { 90, 90f, 90f }, new[] { health.health, Health(enemy), Health(prop) });
		Host.Frame();
		Assert.False(shot);

		// Without multiplyTrigger, this shot from 1.3 reaches 2.8 in one frame, takes the enemy to
		// 80 and is gone at once.
		var plain = Shot(new Vector3(0, 1, 1.3f), 1.5f, "hasTailSprites", false);
		Host.Frame();
		Assert.Equal(80f, Health(enemy));
		Assert.False(plain);
	}

	[Fact]
	public void PlayerShotsAndBlastsHurtAnEnemyAI()
	{
		var enemy = EnemyAITests.Level(typeof(Officer), new Vector3(0, 1, 30));
		// The Officer stands at the origin with the player 30 ahead; the shot from -3 at 1 per
		// frame meets it within six frames and takes 100 to 90.
		var shot = Shot(new Vector3(0, 1, -3), 1f, "isPlayerProjectile", true, "hasTailSprites", false);
		Host.Frames(6);
		Assert.Equal(90, enemy.health);
		Assert.False(shot);

		// A blast 2 from the enemy, inside radius 3, takes its enemyDamage of 30: 90 - 30 = 60.
		Object.Instantiate(Blast(0, 30), new Vector3(0, 1, 2), Quaternion.identity);
		Host.Frame();
		Assert.Equal(60, enemy.health);
	}

	[Fact]
	public void AnExplosionHurtsEverythingInItsRadiusOnceThenAnimatesAndRemovesItself()
	{
		Hud();
		var health = PlayerRig(new Vector3(2, 1, 0)).GetComponent<HealthSystem>();
		var near = Enemy(new Vector3(0, 1, -2));
		// A second collider on the near enemy, which must still be hurt only once: 100 - 30 = 70.
		near.gameObject.AddComponent<SphereCollider>();
		var far = Enemy(new Vector3(0, 1, 9));
		var prop = Prop(new Vector3(0, 0.5f, 2), 100);
		var frames = new[] { new Sprite(), new Sprite() };
		var boom = Object.Instantiate(Blast(20, 30, "shakeDuration", 0.5f, "shakeMagnitude", 0.1f, "bloosSplash", Host.Prefab("Blood"),
			"frames", frames, "hasSound", true, "clip", Clips(2)), Vector3.zero, Quaternion.identity);
		var sprite = boom.GetComponentInChildren<SpriteRenderer>();

		// In the first frame the blast at the origin hurts what lies within radius 3: the player
		// and the near enemy at about 2.2 lose 20 and 30, while the far enemy at about 9 loses
		// nothing.
		Host.Frame();
		Assert.Equal(80, health.health);
		Assert.Equal(new[] { 70f, 100f }, new[] { Health(near), Health(far) });
		Assert.Equal(4, Clones("Blood").Length);
		Assert.Same(frames[0], sprite.sprite);
		Assert.Single(boom.GetComponent<AudioSource>().played);
		Host.Frame();
		Assert.True(Camera.main.transform.localPosition != Vector3.zero);

		// By 0.2 s the blast's collider is off, and the prop, though inside the radius, is hurt
		// only between 0.2 and 0.4 s, down to 70.
		Host.Run(0.2f);
		Assert.False(boom.GetComponent<Collider>().enabled);
		Assert.Equal(100f, Health(prop));
		Host.Run(0.2f);
		Assert.Equal(70f, Health(prop));
		Assert.Null(sprite.sprite);
		Assert.True(boom);
		// Still present at about 0.4 s and gone 0.4 s later; the player was hurt once in all and
		// the camera is back at zero.
		Host.Run(0.4f);
		Assert.False(boom);
		Assert.Equal(80, health.health);
		Assert.True(Camera.main.transform.localPosition == Vector3.zero);
	}

	[Fact]
	public void ABlastWithoutDamageOnlyAnimates()
	{
		Hud();
		var health = PlayerRig(new Vector3(1, 1, 0)).GetComponent<HealthSystem>();
		var enemy = Enemy(new Vector3(-1, 1, 0));
		var frame = new Sprite();
		var boom = Object.Instantiate(Blast(0, 0, "shakeDuration", 1f, "shakeMagnitude", 0.1f, "frames", new[] { frame }), Vector3.zero, Quaternion.identity);

		// With both damages at 0 nobody is hurt and the camera does not move despite a shake of 1
		// s, yet the frame is shown and the blast removes itself.
		Host.Frame();
		Assert.Equal(100, health.health);
		Assert.Equal(100f, Health(enemy));
		Assert.True(Camera.main.transform.localPosition == Vector3.zero);
		Assert.Same(frame, boom.GetComponentInChildren<SpriteRenderer>().sprite);
		Host.Run(1f);
		Assert.False(boom);
	}

	[Fact]
	public void AFlameWeakensGrowsFadesAndGoesAtZeroDamage()
	{
		var go = Obj("Flame");
		var col = go.AddComponent<BoxCollider>();
		col.isTrigger = true;
		var shot = Set(go.AddComponent<Projectile>(), "hasTailSprites", false);
		shot.speed = 1;
		shot.damage = 10;
		var img = go.AddComponent<SpriteRenderer>();
		var flame = Set(go.AddComponent<Flame>(), "projectile", shot, "col", col, "damageIncreaser", 2, "delay", 0.1f, "scale", 0.5f, "scaleCollider", 0.25f);
		flame.img = img;
		flame.curve = AnimationCurve.Linear(0, 0, 1, 1);

		// After one 0.1 s step the damage drops by damageIncreaser, 10 - 2 = 8, the scale grows by
		// 0.5 to 1.5 and the box by 0.25 to 1.25, and the sprite is still opaque.
		Host.Run(0.16f);
		Assert.Equal(8, shot.damage);
		Assert.Equal(new Vector3(1.5f, 1.5f, 1.5f), go.transform.localScale);
		Assert.Equal(new Vector3(1.25f, 1.25f, 1.25f), col.size);
		Assert.Equal(1f, img.color.a);
		// Half a second in, the sprite has partly faded and the speed is below its starting 1; by
		// one second the object is destroyed.
		Host.Run(0.34f);
		Assert.InRange(img.color.a, 0.6f, 0.95f);
		Assert.InRange(shot.speed, 0.8f, 0.95f);
		Host.Run(0.5f);
		Assert.False(go);
	}

	[Fact]
	public void ButterFlyEffectBulletTracerAndImpact()
	{
		Hud();
		var player = PlayerRig(new Vector3(0, 1, 0));
		// An inactive Poison child under the player's VisualEffects object: the EffectBullet on
		// the player switches it on, and it is off again after about 3.4 s.
		var poison = Obj("Poison", player.GetComponentInChildren<VisualEffects>().gameObject);
		poison.SetActive(false);
		var hit = Obj("Hit", null, typeof(SphereCollider));
		hit.GetComponent<SphereCollider>().isTrigger = true;
		hit.transform.position = player.transform.position;
		Set(hit.AddComponent<EffectBullet>(), "effectType", "Poison");
		var spawner = Obj("Spawner", null, typeof(ButterFlyBullet));
		spawner.transform.position = new Vector3(5, 1, 5);
		Set(spawner.GetComponent<ButterFlyBullet>(), "delay", 0.25f, "bullet", Host.Prefab("Bullet"));
		var tracer = Obj("Tracer", null, typeof(LaserTracer));
		var clips = Clips(3);
		var impact = Obj("Impact", null, typeof(AudioSource));
		Set(impact.AddComponent<Impact>(), "impactClips", clips);

		Host.Run(0.2f);
		Assert.True(poison.activeSelf);
		Assert.True(tracer);
		Assert.Contains(Assert.Single(impact.GetComponent<AudioSource>().played), clips);
		// With delay 0.25 there is one bullet by 0.2 s and a second by 0.4 s, both at the spawner,
		// pointing up and turned to different yaws.
		Assert.Single(Clones("Bullet"));
		Host.Run(0.2f);
		Assert.False(tracer);
		var bullets = Clones("Bullet");
		Assert.Equal(2, bullets.Length);
		Assert.All(bullets, b => Assert.True(b.transform.up == Vector3.up && b.transform.position == spawner.transform.position));
		Assert.NotEqual(bullets[0].transform.eulerAngles.y, bullets[1].transform.eulerAngles.y);
		Host.Run(3f);
		Assert.False(poison.activeSelf);
	}

	[Fact]
	public void APropShowsItsDamageAndBreaksOnce()
	{
		Hud();
		PlayerRig(new Vector3(0, 1, -5));
		Sprite damaged = new Sprite(), destroyed = new Sprite();
		Material worn = new Material { name = "worn" }, wrecked = new Material { name = "wrecked" };
		var part = Host.Prefab("Part", typeof(Rigidbody));
		var prop = Prop(new Vector3(0, 0.5f, 0), 9, "hasDamagedSprite", true, "damagedSprite", damaged, "destroyedSprite", destroyed,
			"hasDamagedTexture", true, "damagedMaterial", worn, "hasVeryDamagedTexture", true, "veryDamagedMaterial", wrecked,
			"hasMesh", true, "hasObstacle", true, "hasParts", true, "partCount", 2, "partsForce", 100f, "partRadius", 5f, "part", part,
			"hasDrop", true, "dropObject", Host.Prefab("Loot"), "hasExplosion", true, "explosionObject", Host.Prefab("Boom"),
			"hasSound", true, "hurtSound", Clips(1));
		var go = prop.gameObject;
		var loot = Obj("LootPoint", go);
		loot.transform.localPosition = new Vector3(0, 1, 1);
		Host.Set(prop, "lootPoint", loot.transform);
		int broke = 0;
		((UnityEvent)Host.Get(prop, "OnDestroy")).AddListener(() => broke++);
		var sprite = go.GetComponentInChildren<SpriteRenderer>();
		var mesh = go.GetComponent<MeshRenderer>();

		// Damage is applied on the next frame: health stays at 9 until Host.Frame, then falls to
		// 4, with no sprite yet and one hurt sound.
		prop.TakeDamageSimple(5);
		Assert.Equal(9f, Health(prop));
		Host.Frame();
		Assert.Equal(4f, Health(prop));
		Assert.Null(sprite.sprite);
		Assert.Single(go.GetComponent<AudioSource>().played);
		// At 3 the damaged sprite and the worn material appear.
		prop.TakeDamageSimple(1);
		Host.Frame();
		Assert.Same(damaged, sprite.sprite);
		Assert.Equal("worn", mesh.material.name);
		// The delayed hit lands only after its 0.1 s: 3 - 1 = 2 brings in the wrecked material.
		prop.TakeDamage(1, 0.1f);
		Host.Frame();
		Assert.Equal("worn", mesh.material.name);
		Host.Run(0.1f);
		Assert.Equal("wrecked", mesh.material.name);

		// Two hits in one frame: the first takes the prop to 2 - 5 = -3 and breaks it, the second
		// changes nothing, so OnDestroy fires once.
		prop.TakeDamageSimple(5);
		prop.TakeDamageSimple(5);
		Host.Frame();
		Assert.Equal(1, broke);
		Assert.Equal(-3f, Health(prop));
		Assert.Same(destroyed, sprite.sprite);
		Assert.False(mesh.enabled || go.GetComponent<NavMeshObstacle>().enabled || go.GetComponent<Collider>().enabled);
		var parts = Clones("Part");
		// Three part copies for a partCount of 2, each thrown upward; the loot lands near the loot
		// point at (0, 1.5, 1), and the explosion copy sits at the prop's position.
		Assert.Equal(3, parts.Length);
		Assert.All(parts, p => Assert.True(p.GetComponent<Rigidbody>().velocity.y > 0));
		var drop = Assert.Single(Clones("Loot")).transform.position;
		Assert.True(Mathf.Abs(drop.x) <= 0.1f && drop.y == 1.5f && Mathf.Abs(drop.z - 1) <= 0.1f);
		Assert.True(Assert.Single(Clones("Boom")).transform.position == go.transform.position);
	}
}
