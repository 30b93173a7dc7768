/*
 * Tests hazard components against bodies made of a CharacterController and a 100-health
 * HealthSystem. It covers Damage trigger hits, FlashingLaser switching its parts with StayDamage,
 * and where EnemyTargetLaser's line ends. Tests advance frames and read health, the switched
 * components and line positions.
 */
using UnityEngine;
using UnityEngine.AI;
using Xunit;

/// <summary>V3: Damage, FlashingLaser with StayDamage, EnemyTargetLaser.</summary>
public class HazardTests : GameTest
{
	static HealthSystem Body(string tag, Vector3 at)
	{
		// The tag is also the object's name, so "Player" and "Untagged" bodies can be told apart
		// in the scene.
		var go = new GameObject(tag) { tag = tag };
		go.transform.position = at;
		go.AddComponent<CharacterController>();
		var h = go.AddComponent<HealthSystem>();
		h.health = h.maxHealth = 100;
		return h;
	}

	static Damage Spikes(int amount)
	{
		var go = new GameObject("Spikes");
		go.AddComponent<BoxCollider>().isTrigger = true;
		var d = go.AddComponent<Damage>();
		d.damageCount = amount;
		return d;
	}

	[Fact]
	public void DamageHurtsThePlayerOncePerEntryAndNothingElse()
	{
		Spikes(10);
		var player = Body("Player", Vector3.zero);
		var other = Body("Untagged", new Vector3(0.2f, 0, 0));
		// The player loses 10 once for a single entry despite a full second of overlap, and the
		// untagged body beside it keeps 100.
		Host.Run(1f);
		Assert.Equal(90, player.health);
		Assert.Equal(100, other.health);
		// Leaving for two frames and coming back counts as a new entry: 90 becomes 80.
		player.transform.position = new Vector3(10, 0, 0);
		Host.Frames(2);
		player.transform.position = Vector3.zero;
		Host.Frames(2);
		Assert.Equal(80, player.health);
	}

	[Fact]
	public void DamageGoesToArmorFirst()
	{
		Spikes(10);
		var player = Body("Player", Vector3.zero);
		// Armor 4 absorbs the first 4 of the 10, so health ends at 94 and armor at 0.
		player.armor = player.maxArmor = 4;
		Host.Frame();
		Assert.Equal((94, 0), (player.health, player.armor));
	}

	GameObject Laser(float delay, float timeout)
	{
		var go = new GameObject("Laser", typeof(BoxCollider), typeof(StayDamage), typeof(SpriteRenderer), typeof(NavMeshObstacle));
		go.GetComponent<BoxCollider>().isTrigger = true;
		var laser = go.AddComponent<FlashingLaser>();
		Host.Set(laser, "delay", delay);
		Host.Set(laser, "timeout", timeout);
		return go;
	}

	/// <summary>
	/// Collider, StayDamage, sprite and obstacle states in that order; the laser switches all four
	/// together.
	/// </summary>
	static bool[] Switches(GameObject laser) => new[] { laser.GetComponent<BoxCollider>().enabled, laser.GetComponent<StayDamage>().enabled,
		laser.GetComponent<SpriteRenderer>().enabled, laser.GetComponent<NavMeshObstacle>().enabled };

	[Fact]
	public void FlashingLaserBlinksInItsRhythmAndHurtsOnlyWhileOnAndInside()
	{
		var laser = Laser(0.5f, 1f);
		var player = Body("Player", Vector3.zero);
		// Delay 0.5 and timeout 1 give on until 0.5 s, off until 1.5 s, then on again. The drop
		// from 100 to 95 after 0.4 s is the first hit alone.
		Host.Run(0.4f); // on during the delay: one hit at once, the next 0.5 s later
		Assert.Equal(new[] { true, true, true, true }, Switches(laser));
		Assert.Equal(95, player.health);
		Host.Run(0.4f); // off from 0.5 s to 1.5 s
		Assert.Equal(new[] { false, false, false, false }, Switches(laser));
		int atOff = player.health;
		Host.Run(0.6f);
		Assert.Equal(atOff, player.health);
		Host.Run(0.2f); // on again from 1.5 s
		Assert.Equal(new[] { true, true, true, true }, Switches(laser));
		Assert.True(player.health < atOff);
		player.transform.position = new Vector3(5, 0, 0); // outside: no more hurt
		int outside = player.health;
		Host.Run(0.8f);
		Assert.Equal(outside, player.health);
	}

	[Fact]
	public void FlashingLaserWithoutObstacleStillBlinks()
	{
		// Without a NavMeshObstacle the laser still switches its sprite: with delay 0 and timeout
		// 0.5 it is off at 0.3 s and on again at 0.8 s.
		var go = new GameObject("Laser", typeof(BoxCollider), typeof(StayDamage), typeof(SpriteRenderer));
		Host.Set(Host.Set(go.AddComponent<FlashingLaser>(), "delay", 0f), "timeout", 0.5f);
		Host.Run(0.3f);
		Assert.False(go.GetComponent<SpriteRenderer>().enabled);
		Host.Run(0.5f);
		Assert.True(go.GetComponent<SpriteRenderer>().enabled);
	}

	static GameObject Wall(float z, int layer)
	{
		var go = new GameObject("Wall") { layer = layer };
		// Walls are unit boxes at height 1 on the laser's line, so each near face is 0.5 m short
		// of its z.
		go.transform.position = new Vector3(0, 1, z);
		go.AddComponent<BoxCollider>();
		return go;
	}

	[Fact]
	public void EnemyTargetLaserEndsAtTheFirstHitOnItsLayersOrAtFullLength()
	{
		// The line starts at (0, 1, 0) and reaches 20 m along +z.
		var go = new GameObject("TargetLaser", typeof(LineRenderer), typeof(BoxCollider)) { layer = 8 }; // its own body holds the origin
		go.transform.position = new Vector3(0, 1, 0);
		var laser = go.AddComponent<EnemyTargetLaser>();
		laser.laserOrigin = go.transform;
		laser.laserDistance = 20f;
		Host.Set(laser, "lineRenderer", go.GetComponent<LineRenderer>());
		var line = go.GetComponent<LineRenderer>();
		Host.Frame();
		Assert.Equal(new Vector3(0, 1, 20), line.GetPosition(1)); // nothing on its layers: full length
		Assert.Equal(new Vector3(0, 1, 0), line.GetPosition(0));
		laser.hitLayers = 1 << 8; // its own body (layer 8) around the origin is not hit
		Wall(3, 9); // not on its layers
		var wall = Wall(6, 8);
		Wall(9, 8); // behind the first hit
		Host.Frame();
		// The wall at 6 ends the line at its near face, 5.5; the wall at 3 is on layer 9 and is
		// passed through. Disabling the first wall moves the end to the next wall's face, 9 - 0.5
		// = 8.5.
		Assert.Equal(new Vector3(0, 1, 5.5f), line.GetPosition(1));
		wall.SetActive(false);
		Host.Frame();
		Assert.Equal(new Vector3(0, 1, 8.5f), line.GetPosition(1));
		// The line always keeps just its start and end points.
		Assert.Equal(2, line.positionCount);
	}
}
