/*
 * Checks that each ammo type is capped at 100 and floored at zero, and that the HUD text follows
 * the count.
 */
using UnityEngine;
using Xunit;

public class AmmoTests : GameTest
{
	[Fact]
	public void AmmoAddCapsEachTypeAndTheSubtractionFloorsAtZero()
	{
		Hud();
		var ammo = PlayerRig().GetComponent<AmmoSystem>();
		ammo.bullets = 95;
		ammo.AmmoAdd(10, "Bullets");
		ammo.AmmoAdd(30, "Fuel");
		Assert.Equal(100, ammo.bullets);
		Assert.Equal(30, ammo.fuel);
		Assert.Equal("30", GameObject.Find("fuelText").GetComponent<TMPro.TMP_Text>().text);

		ammo.shells = 3;
		ammo.AmmoSubtract(5, "Shells");
		Assert.Equal(0, ammo.shells);
		Assert.Equal("0", GameObject.Find("shellsText").GetComponent<TMPro.TMP_Text>().text);

		// Unknown type names change no count, so all four keep the values set above.
		ammo.AmmoAdd(50, "Flame");
		ammo.AmmoSubtract(50, "Arrows");
		Assert.Equal(new[] { 100, 0, 30, 0 }, new[] { ammo.bullets, ammo.shells, ammo.fuel, ammo.rockets });
	}
}
