/*
 * Tests for Pickup across ammo, health, armor, keys, weapons, upgrades and extra lives. Level
 * builds the HUD and player rig, gives the health system its two flash images, and adds an upgrade
 * sound and an inactive upgrade effect. Item creates an inactive trigger pickup, sets its clip and
 * the named fields through Host.Set, then activates it. Each test lays pickups where the player
 * stands, steps frames and checks stats, played clips, item log lines and notices.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PickupTests : GameTest
{
	/// <summary>
	/// A single clip goes on every pickup, so each played list can be compared against it.
	/// </summary>
	static readonly AudioClip Clip = new AudioClip { name = "pickup" };
	GameObject player, effect, music;
	HealthSystem health;
	AmmoSystem ammo;

	/// <summary>A level: HUD, a player at the origin with a pickup flash, an upgrade sound child and an upgrade effect.</summary>
	void Level()
	{
		// The music source is found as the HUD's child named Music; the upgrade test checks its
		// mute flag.
		music = Hud().transform.Find("Music").gameObject;
		player = PlayerRig();
		health = player.GetComponent<HealthSystem>();
		ammo = player.GetComponent<AmmoSystem>();
		Host.Set(health, "pickupFlash", Obj("Flash", player, typeof(Image)).GetComponent<Image>());
		Host.Set(health, "mutagenFlash", Obj("MutagenFlash", player, typeof(Image)).GetComponent<Image>());
		Obj("UpgradeSound", player, typeof(AudioSource), typeof(UpgradeSound));
		effect = Obj("Effect", player);
		effect.SetActive(false);
		Host.Set(Obj("Upgrade", player).AddComponent<UpgradeEffect>(), "effect", effect);
	}

	/// <summary>A pickup lying at the player's feet (or at x), fields set as in the inspector, woken like a scene load.</summary>
	static Pickup Item(float x, params (string field, object value)[] fields)
	{
		var go = new GameObject("Pickup");
		// Kept inactive until the fields below are set, so the Pickup's first activation already
		// sees them.
		go.SetActive(false);
		// Only x varies; a pickup at x 5 stays out of reach until the player is moved there.
		go.transform.position = new Vector3(x, 0, 0);
		go.AddComponent<BoxCollider>().isTrigger = true;
		go.AddComponent<AudioSource>();
		go.AddComponent<SpriteRenderer>();
		var pickup = go.AddComponent<Pickup>();
		Host.Set(pickup, "clip", Clip);
		// Each field is named by a string, so a misspelt name is not caught by the compiler.
		foreach (var (field, value) in fields) Host.Set(pickup, field, value);
		go.SetActive(true);
		return pickup;
	}

	/// <summary>
	/// The log is read as the text of every TMP_Text under ItemsLog, so its length counts the
	/// logged pickups.
	/// </summary>
	static string[] LogLines() => GameObject.Find("ItemsLog").GetComponentsInChildren<TMP_Text>().Select(t => t.text).ToArray();
	static string Notice() => Object.FindObjectOfType<TextNotificator>().GetComponent<TMP_Text>().text;

	[Fact]
	public void AmmoPickupGrantsBelowMaxOnceLogsAndIsGoneAfterASecond()
	{
		Level();
		// 20 bullets from an empty count give 20; countText "20" becomes the log line "20 Bullets"
		// and the HUD's bulletsText.
		var pickup = Item(0, ("isAmmo", true), ("bulletCount", 20), ("logKey", "log-bullets"), ("countText", "20"));
		Host.Frame();
		Assert.Equal(20, ammo.bullets);
		Assert.Equal(new[] { Clip }, pickup.GetComponent<AudioSource>().played);
		Assert.False(pickup.GetComponent<SpriteRenderer>().enabled);
		Assert.Equal(new[] { "20 Bullets" }, LogLines());
		Assert.Equal("20", GameObject.Find("bulletsText").GetComponent<TMP_Text>().text);
		Assert.True(GameObject.Find("Flash").GetComponent<Image>().enabled);

		// Stepping out and back in within the second grants nothing more.
		player.transform.position = new Vector3(10, 0, 0);
		Host.Frame();
		player.transform.position = Vector3.zero;
		Host.Run(0.5f);
		Assert.Equal(20, ammo.bullets);
		Assert.Single(LogLines());
		// One second after the grant the pickup object is destroyed; == null is Unity's check for
		// a destroyed object, whose C# reference still exists.
		Host.Run(0.5f);
		Assert.True(pickup == null);
	}

	[Fact]
	public void AmmoTypesAtMaxAreSkippedAndAFullPlayerLeavesThePickupLying()
	{
		Level();
		// Bullets are at 100, so the 5 bullets are skipped while the 30 fuel is taken, and only
		// "30 Fuel" is logged.
		ammo.bullets = 100;
		Item(0, ("isAmmo", true), ("bulletCount", 5), ("fuelCount", 30), ("logKey", "log-fuel"), ("countText", "30"));
		var full = Item(5, ("isAmmo", true), ("plasmaCount", 10), ("logKey", "log-plasma"), ("countText", "10"));
		ammo.plasma = 100;
		Host.Frame();
		Assert.Equal((100, 30), (ammo.bullets, ammo.fuel));
		Assert.Equal(new[] { "30 Fuel" }, LogLines());

		player.transform.position = new Vector3(5, 0, 0);
		// Standing 1.5 s on the plasma pickup with plasma at 100 takes nothing, and the pickup
		// stays visible.
		Host.Run(1.5f);
		Assert.True(full != null && full.GetComponent<SpriteRenderer>().enabled);
		ammo.plasma = 50;
		player.transform.position = Vector3.zero;
		// Walking out and back in with plasma at 50 triggers the pickup again: 50 + 10 = 60.
		Host.Frame();
		player.transform.position = new Vector3(5, 0, 0);
		Host.Frame();
		Assert.Equal(60, ammo.plasma);
	}

	[Fact]
	public void HealthIsScaledByDifficultyArmorIsNotAndBothAreRefusedWhenFull()
	{
		Level();
		var difficulty = Object.FindObjectOfType<Difficulty>();
		// The same 25-point pickup heals 50, 25 and 12 on easy, hard and nightmare; from 10 that
		// gives 60, 35 and 22.
		foreach (var (level, healed) in new[] { (DifficultyType.easy, 50), (DifficultyType.hard, 25), (DifficultyType.nightmare, 12) })
		{
			difficulty.currentDifficulty = level;
			health.health = 10;
			Item(0, ("isHealth", true), ("healthCount", 25), ("logKey", "log-health"));
			Host.Frame();
			Assert.Equal(10 + healed, health.health);
		}

		health.health = 100;
		// At full health a combined pickup still gives its armor (0 to 30) and lights the mutagen
		// flash rather than refusing.
		var both = Item(0, ("isHealth", true), ("healthCount", 25), ("armorCount", 30), ("logKey", "log-armor"));
		Host.Frame();
		Assert.Equal((100, 30), (health.health, health.armor));
		Assert.True(GameObject.Find("MutagenFlash").GetComponent<Image>().enabled);

		health.armor = 100;
		var refused = Item(0, ("isHealth", true), ("healthCount", 25), ("armorCount", 30), ("logKey", "log-armor"));
		Host.Frame();
		Assert.Empty(refused.GetComponent<AudioSource>().played);
		// With health and armor both full, the pickup plays nothing; the log keeps 4 lines, three
		// heals and one armor.
		Assert.Equal(4, LogLines().Length);
	}

	[Fact]
	public void KeysAndWeaponsAreGivenWithTheirAmmoAndSelectedWhenAllowed()
	{
		Level();
		var switching = player.GetComponentInChildren<WeaponSwitching>();
		switching.hasPistol = switching.hasShotgun = switching.hasMinigun = switching.hasRocket = switching.hasLaser = switching.hasPlasma = true;
		Item(0, ("isKey", true), ("isRedKey", true), ("logKey", "log-redKey"));
		// canChangeWeapon is static, so the finally block resets it for the tests that follow.
		try
		{
			GlobalLogic.canChangeWeapon = true;
			Item(0, ("isWeapon", true), ("flamethrower", true), ("logKey", "log-flamethrower"));
			Host.Frame();
			var keys = player.GetComponent<KeysSystem>();
			Assert.Equal((false, true, false), (keys.blueKey, keys.redKey, keys.yellowKey));
			Assert.True(switching.hasFlame);
			// With six weapons owned, the flamethrower raises maxWeaponCount to 7 and selects 7;
			// the pickup also brings 100 fuel without a fuelCount field.
			Assert.Equal((7, 7), (switching.maxWeaponCount, switching.selectedWeapon));
			Assert.Equal(100, ammo.fuel);

			// A weapon already owned gives only its ammo; without canChangeWeapon a new one is not selected.
			GlobalLogic.canChangeWeapon = false;
			ammo.fuel = 0;
			Item(0, ("isWeapon", true), ("flamethrower", true), ("logKey", "log-flamethrower"));
			Item(0, ("isWeapon", true), ("butterfly", true), ("logKey", "log-butterfly"));
			Host.Frame();
			// The second flamethrower refills fuel 0 to 100 only; the butterfly raises the count
			// to 8, but selection stays 7 and voidEnergy gets 50.
			Assert.Equal((8, 7), (switching.maxWeaponCount, switching.selectedWeapon));
			Assert.Equal((100, 50), (ammo.fuel, ammo.voidEnergy));
		}
		finally { GlobalLogic.canChangeWeapon = false; }
	}

	[Fact]
	public void UpgradesRaiseTheMaxRefillNotifyPlayTheUpgradeAndMuteTheMusicForAWhile()
	{
		Level();
		health.health = 40;
		// A 50-point upgrade raises max health from 100 to 150 and refills 40 to 150; unmuteDelay
		// 2 keeps the music muted at 1.9 s and unmuted by 2.1 s.
		Item(0, ("isHealthUpgrade", true), ("healthUpgradeCount", 50), ("unmuteDelay", 2f), ("logKey", "log-healthUpgrade"));
		Host.Frame();
		Assert.Equal((150, 150), (health.maxHealth, health.health));
		Assert.Equal("Max health increased!", Notice());
		Assert.Equal(new[] { Clip }, Object.FindObjectOfType<UpgradeSound>().GetComponent<AudioSource>().played);
		Assert.True(effect.activeSelf);
		Assert.True(music.GetComponent<AudioSource>().mute);
		Host.Run(1.9f);
		Assert.True(music.GetComponent<AudioSource>().mute);
		Host.Run(0.2f);
		Assert.False(music.GetComponent<AudioSource>().mute);

		Item(0, ("isArmorUpgrade", true), ("armorUpgradeCount", 20), ("logKey", "log-armorUpgrade"));
		Host.Frame();
		// The armor upgrade raises the maximum from 100 to 120 and fills armor to it.
		Assert.Equal((120, 120), (health.maxArmor, health.armor));
		Item(0, ("isWeaponUpgrade", true), ("bulletsUpgradeCount", 50), ("fuelUpgradeCount", 100), ("logKey", "log-weaponUpgrade"));
		Host.Frame();
		// Bullets go from 100 to 150 and fuel to 200, while the shell maximum stays at 100; the
		// notice left showing is the fuel one.
		Assert.Equal((150, 100, 200), (ammo.bulletMax, ammo.shellMax, ammo.fuelMax));
		Assert.Equal("Fuel capacity increased!", Notice());

		Item(0, ("isLive", true), ("logKey", "log-extraLive"));
		Host.Frame();
		Assert.Equal(1, player.GetComponent<LivesSystem>().lives);
		Assert.Equal("Extra life!", Notice());
	}
}
