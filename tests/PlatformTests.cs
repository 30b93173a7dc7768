/*
 * Tests for the desktop platform layer behind NikBehaviour, with Galaxy's side read through
 * GalaxyHost. Each test gets its own temporary directory as Application.persistentDataPath,
 * removed on dispose. Tests start the game with Host.StartGame, and Ready steps frames until
 * sign-in finishes. The tests cover single-instance startup, file storage, achievement unlock and
 * storing, pause requests from the overlay and gamepad, rich presence, shutdown and re-creation,
 * and the debug panel.
 */
using System;
using System.IO;
using System.Linq;
using Galaxy.Api;
using Unity.XGamingRuntime;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class PlatformTests : GameTest, IDisposable
{

	/// <summary>
	/// xUnit makes a new instance per test, so each test gets a fresh directory.
	/// </summary>
	readonly string dir = Directory.CreateTempSubdirectory("platform").FullName;

	public PlatformTests() => Application.persistentDataPath = dir;

	/// <summary>
	/// Dispose() here resolves to the Dispose inherited from GameTest; this method is reachable
	/// only through IDisposable, so it does not call itself.
	/// </summary>
	void IDisposable.Dispose()
	{
		Dispose();
		Application.persistentDataPath = null;
		Directory.Delete(dir, true);
	}

	/// <summary>Runs frames of the started game until the platform is ready.</summary>
	static NikDesktopPlatform Ready()
	{
		// Gives sign-in at most 10 frames; the assert fails the test if the platform is still not
		// ready.
		for (int i = 0; i < 10 && !NikBehaviour.IsPlatformReady; i++) Host.Frame();
		Assert.True(NikBehaviour.IsPlatformReady);
		return (NikDesktopPlatform)NikBehaviour.Platform;
	}

	/// <summary>
	/// Counts captured log messages containing the text anywhere, not exact matches.
	/// </summary>
	static int Logged(string message) => Host.Logs.Count(l => l.message.Contains(message));

	[Fact]
	public void AtStartThePlatformObjectSignsInAndLoadsAchievements()
	{
		Host.StartGame();
		Assert.NotNull(GameObject.Find("Nik Platform Object").GetComponent<NikBehaviour>());
		Assert.False(NikBehaviour.IsPlatformReady);
		Host.Frame();
		// A second start while the first waits for sign-in waits for it and signs in no more.
		var host = GameObject.Find("Nik Platform Object").GetComponent<NikBehaviour>();
		// This second InitializeAsync starts while the first is still waiting for sign-in.
		host.StartCoroutine(NikBehaviour.Platform.InitializeAsync());
		Host.Frames(5);
		Assert.True(NikBehaviour.IsPlatformReady);
		Assert.Equal(0, Logged("GOG Galaxy: Error"));
		Assert.True(GalaxyHost.SignedIn && GalaxyHost.StatsRetrieved);
		// Five listeners and one completion log show that the two starts together signed in only
		// once.
		Assert.Equal(5, GalaxyHost.ListenerCount);
		Assert.Equal(1, Logged("InitializeAsync complete"));

		// A second NikBehaviour is refused and the first platform stays.
		var platform = NikBehaviour.Platform;
		var other = new GameObject("Other").AddComponent<NikBehaviour>();
		Host.Frame();
		// The extra component is destroyed within a frame, logging "already exists" once.
		Assert.True(other == null);
		Assert.Same(platform, NikBehaviour.Platform);
		Assert.Equal(1, Logged("already exists"));
	}

	[Fact]
	public void SaveFilesAreWrittenReadAndDeletedUnderPersistentDataPath()
	{
		Host.StartGame();
		var early = NikBehaviour.Platform;
		early.WriteFileString("early.txt", "x");
		// Before readiness, both the write and the read are refused with a warning each, so no
		// file appears and the read returns null.
		Assert.Null(early.ReadFileString("early.txt"));
		Assert.False(File.Exists(Path.Combine(dir, "early.txt")));
		Assert.Equal(2, Host.Logs.Count(l => l.type == LogType.Warning && l.message.Contains("uninitialized call")));

		var platform = Ready();
		// The text contains non-ASCII characters, so this checks that the file on disk matches
		// what was written.
		platform.WriteFileString("save.txt", "grüße");
		Assert.Equal("grüße", File.ReadAllText(Path.Combine(dir, "save.txt")));
		Assert.Equal("grüße", platform.ReadFileString("save.txt"));

		platform.WriteFileBytes("bad.bin", new byte[] { 0x61, 0xFF, 0xFE });
		Assert.Equal(new byte[] { 0x61, 0xFF, 0xFE }, platform.ReadFileBytes("bad.bin"));
		// These bytes come back unchanged as bytes, but ReadFileString returns null for them.
		Assert.Null(platform.ReadFileString("bad.bin"));

		platform.DeleteFile("save.txt");
		// Deleting a file that never existed must not throw.
		platform.DeleteFile("never.txt");
		Assert.False(File.Exists(Path.Combine(dir, "save.txt")));
		Assert.Null(platform.ReadFileString("save.txt"));
		Assert.Null(platform.ReadFileBytes("save.txt"));
	}

	[Fact]
	public void AnAchievementUnlocksOnceAndIsStoredOnTheNextUpdate()
	{
		Host.StartGame();
		// Before readiness, state is Unknown and an unlock sends nothing to Galaxy.
		Assert.Equal(NikAchievementState.Unknown, NikBehaviour.Platform.GetAchievement("ACH_A"));
		NikBehaviour.Platform.SetAchievement("ACH_A");
		Assert.Empty(GalaxyHost.Achievements);

		var platform = Ready();
		Assert.Equal(NikAchievementState.Locked, platform.GetAchievement("ACH_A"));
		platform.SetAchievement("ACH_A");
		// The unlock shows locally at once, but Galaxy stores it only on the next frame's update.
		Assert.Equal(NikAchievementState.Unlocked, platform.GetAchievement("ACH_A"));
		Assert.False(GalaxyHost.Achievements["ACH_A"].Stored);
		Host.Frame();
		Assert.True(GalaxyHost.Achievements["ACH_A"].Stored);
		// One store at a time: an unlock made while one runs goes with the next; a repeated unlock sends nothing.
		platform.SetAchievement("ACH_C");
		Host.Frame();
		Assert.False(GalaxyHost.Achievements["ACH_C"].Stored);
		Host.Frame();
		Assert.True(GalaxyHost.Achievements["ACH_C"].Stored);
		platform.SetAchievement("ACH_A");
		platform.SetAchievement("ACH_C");
		Host.Frames(3);
		// Across the whole test only two stores ran, one for ACH_A and one for ACH_C; the repeated
		// unlocks added none.
		Assert.Equal(2, Logged("call StoreStatsAndAchievements"));
		Assert.Equal(2, Logged("store stats is complete"));

		// The Achievement component, its OnStart wired to its own GetAchievement as in a level.
		var obj = new GameObject("Trophy");
		// Inactive until the listener is added, so OnStart fires with GetAchievement attached;
		// ACH_B is sent only on later frames, not at activation.
		obj.SetActive(false);
		var ach = obj.AddComponent<Achievement>();
		ach.AchivementName = "ACH_B";
		ach.OnStart.AddListener(ach.GetAchievement);
		obj.SetActive(true);
		Assert.False(GalaxyHost.Achievements.ContainsKey("ACH_B"));
		Host.Frames(2);
		Assert.True(GalaxyHost.Achievements["ACH_B"].Stored);
		Assert.Equal(NikAchievementState.Unlocked, platform.GetAchievement("ACH_B"));
	}

	[Fact]
	public void TheOverlayOpeningOrTheGamepadGoingAwayAsksForOnePause()
	{
		Host.StartGame();
		var platform = Ready();
		GalaxyHost.OpenOverlay();
		Host.Frame();
		// An overlay opening gives one pause request, and reading it clears it, so the second read
		// is false.
		Assert.True(platform.ShouldPause());
		Assert.False(platform.ShouldPause());
		GalaxyHost.CloseOverlay();
		Host.Frame();
		Assert.False(platform.ShouldPause());

		Gamepad.current = new Gamepad();
		Host.Frame();
		Gamepad.current = new Gamepad();
		Host.Frame();
		Assert.False(platform.ShouldPause());
		Gamepad.current = null;
		Host.Frame();
		Host.Run(0.9f);
		Assert.True(platform.ShouldPause());

		// Unread, the request lapses after a second of real time, the game's time stopped or not.
		Time.timeScale = 0;
		GalaxyHost.OpenOverlay();
		Host.Frame();
		Host.Run(1.1f);
		// With timeScale 0 and the request unread for 1.1 s, it has lapsed, and the lapse is
		// logged once.
		Assert.False(platform.ShouldPause());
		Assert.Equal(1, Logged("Nothing handled shouldPause"));
	}

	[Fact]
	public void RichPresenceIsSetOnlyAfterSignIn()
	{
		Host.StartGame();
		var platform = (NikDesktopPlatform)NikBehaviour.Platform;
		// Before sign-in, rich presence is refused; after sign-in, the value reaches Galaxy under
		// its key.
		Assert.False(platform.GalaxySetRichPresence("status", "early"));
		Ready();
		Assert.True(platform.GalaxySetRichPresence("status", "In the menu"));
		Assert.Equal("In the menu", GalaxyHost.RichPresence["status"]);
		Assert.False(platform.GalaxySetRichPresence("", "x"));
	}

	[Fact]
	public void DestroyingThePlatformObjectShutsTheServiceDown()
	{
		Host.StartGame();
		var platform = Ready();
		UnityEngine.Object.Destroy(GameObject.Find("Nik Platform Object"));
		Host.Frame();
		// Destroying the object shuts Galaxy down and removes all listeners; the old platform then
		// reports no pause.
		Assert.True(GalaxyHost.IsShutDown);
		Assert.False(GalaxyHost.Initialized);
		Assert.Equal(0, GalaxyHost.ListenerCount);
		Assert.False(platform.ShouldPause());
		// Asked for again, the platform is made anew and starts again.
		Assert.NotSame(platform, NikBehaviour.Platform);
		Host.Frames(5);
		Assert.True(NikBehaviour.IsPlatformReady && GalaxyHost.SignedIn);
		Assert.Equal(5, GalaxyHost.ListenerCount);
	}

	[Fact]
	public void TheTestPanelButtonsUnlockWriteReadAndDelete()
	{
		Host.StartGame();
		new GameObject("Panel", typeof(NikExampleObjectBehaviour));
		Host.Frame();
		Assert.Contains("Is platform ready? False", GUILayout.labels);
		Assert.Contains("Test Achievement State: Unknown", GUILayout.labels);
		Ready();
		Host.Frame();
		Assert.Contains("Test Achievement State: Locked", GUILayout.labels);

		var file = Path.Combine(dir, "savedata.txt");
		// Each pass names one button and runs a frame, in the order unlock, write, read.
		foreach (var button in new[] { "Unlock Test Achievement", "Write Test Cross-platform File", "Read Test Cross-platform File" })
		{
			GUILayout.clicked = button;
			Host.Frame();
		}
		Assert.True(GalaxyHost.Achievements.ContainsKey("ACH_APINAMEHERE"));
		Assert.Equal("Test contents of a test cross-platform text file", File.ReadAllText(file));
		Assert.Equal(1, Logged("File contents: Test contents of a test cross-platform text file"));
		// Cleared so the label checks below see only what the delete frame drew.
		GUILayout.labels.Clear();
		GUILayout.clicked = "Delete Test Cross-platform File";
		Host.Frame();
		Assert.False(File.Exists(file));
		Assert.Contains("Is platform ready? True", GUILayout.labels);
		Assert.Contains("Test Achievement State: Unlocked", GUILayout.labels);
		GUILayout.clicked = "Read Test Cross-platform File";
		Host.Frame();
		// After the delete, the read button logs that the file is missing.
		Assert.Equal(1, Logged("File does not exist!"));
	}

	/// <summary>
	/// The number given to CreateInstance is the one EditionNumber reports.
	/// </summary>
	[Fact]
	public void AnEditionAssetKeepsItsNumber() => Assert.Equal(3, GdkEditionAsset.CreateInstance(3).EditionNumber);
}
