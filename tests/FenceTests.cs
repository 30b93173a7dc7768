/*
 * Tests FenceMover's back-and-forth travel, start delay, direction and stopping mode, and checks
 * that a WallMoverDisabler trigger halts only fences. Fence builds a fence with a collider and
 * sets its private fields by name. Near compares floats within a tolerance of a few frames of
 * travel.
 */
using UnityEngine;
using Xunit;

/// <summary>V1: FenceMover and WallMoverDisabler.</summary>
public class FenceTests : GameTest
{
	static FenceMover Fence(float speed, float distance, params (string field, object value)[] fields)
	{
		var go = new GameObject("Fence", typeof(BoxCollider));
		var mover = go.AddComponent<FenceMover>();
		mover.speed = speed;
		Host.Set(mover, "distance", distance);
		foreach (var (f, v) in fields) Host.Set(mover, f, v);
		return mover;
	}

	/// <summary>
	/// The default 0.07 allows a few frames of overshoot at speed 1.
	/// </summary>
	static void Near(float expected, float actual, float tolerance = 0.07f)
		=> Assert.True(Mathf.Abs(expected - actual) <= tolerance, $"expected {expected}, got {actual}");

	[Fact]
	public void FenceMovesAlongItsAxisAndTurnsAtStartPlusMinusDistance()
	{
		// Speed 1 and distance 2: z is 1 at 1 s and turns at +2 at 2 s. It is back at 1 at 3 s
		// with speed negative, and its lowest point over the next 200 frames is about -2 before
		// speed turns positive.
		var fence = Fence(1f, 2f);
		Host.Run(1f);
		Near(1f, fence.transform.position.z);
		Host.Run(2f); // reached +2 at 2 s, back toward -2
		Near(1f, fence.transform.position.z, 0.1f);
		Assert.True(fence.speed < 0);
		float min = 0f;
		for (int i = 0; i < 200; i++) { Host.Frame(); min = Mathf.Min(min, fence.transform.position.z); }
		Near(-2f, min); // turned at -2 (within a step or two), forward again
		Assert.True(fence.speed > 0);
		Assert.Equal(0f, fence.transform.position.x);
	}

	[Fact]
	public void FenceWaitsItsDelayAndFollowsAnXDirection()
	{
		// Nothing moves during the 1 s delay. At 2 m/s along x, the fence is near x = 2 after 2 s
		// in total, which is one second of travel.
		var fence = Fence(2f, 5f, ("delay", 1f), ("moveDirection", new Vector3(1, 0, 0)));
		Host.Run(0.9f);
		Assert.Equal(Vector3.zero, fence.transform.position);
		Host.Run(1.1f);
		Near(2f, fence.transform.position.x, 0.1f);
		Assert.Equal(0f, fence.transform.position.z);
	}

	[Fact]
	public void StoppingFenceHaltsAfterStoppingDistanceTimesSixtyTicks()
	{
		// With stoppingDistance 1, traveledDistance stops at 61 steps. At speed 1 and 0.02 s per
		// step that is z = 1.22, and the fence holds there for the next second.
		var fence = Fence(1f, 10f, ("isStopping", true), ("stoppingDistance", 1));
		Host.Run(2f);
		Assert.Equal(61, fence.traveledDistance);
		Near(1.22f, fence.transform.position.z, 0.01f);
		Host.Run(1f);
		Near(1.22f, fence.transform.position.z, 0.01f);
	}

	static GameObject Disabler(float z)
	{
		var go = new GameObject("Disabler");
		go.transform.position = new Vector3(0, 0, z);
		go.AddComponent<BoxCollider>().isTrigger = true;
		go.AddComponent<WallMoverDisabler>();
		return go;
	}

	[Fact]
	public void WallMoverDisablerHaltsAFenceThatEntersIt()
	{
		// The disabler is a unit trigger box centred at z 3, so its near face is at 2.5. The
		// fence's front face reaches it when the fence centre is at 2, where it is disabled with
		// speed 0. A fence 10 m to the side runs on to about 6, and a crate without FenceMover
		// stays active.
		Disabler(3f);
		var fence = Fence(2f, 10f);
		var far = Fence(2f, 10f);
		far.transform.position = new Vector3(10, 0, 0);
		var crate = new GameObject("Crate", typeof(BoxCollider)); // no FenceMover: left alone
		crate.transform.position = new Vector3(0, 0, 3);
		Host.Run(2f);
		Assert.False(fence.enabled);
		Assert.Equal(0f, fence.speed);
		Near(2f, fence.transform.position.z, 0.05f); // stopped at first touch of the disabler
		Host.Run(1f);
		Near(2f, fence.transform.position.z, 0.05f);
		Assert.True(far.enabled);
		Near(6f, far.transform.position.z, 0.15f);
		Assert.True(crate.activeSelf);
	}
}
