/*
 * Implements INikPlatform on the GOG Galaxy SDK, plus save-file access under
 * Application.persistentDataPath. InitializeAsync signs in and waits, frame by frame, first for
 * the auth listener and then for the stats-retrieve listener to leave their Unknown state. Update
 * then pumps GalaxyInstance.ProcessData every frame and flushes queued achievement stores. It also
 * turns an overlay opening or a lost gamepad into a pause request, which ShouldPause hands out
 * once. The nested listener classes only record the latest callback in public state fields that
 * this class polls and resets, and most public methods log and return null, Unknown, false or
 * nothing until initialization has finished.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

using Galaxy.Api;

public class NikDesktopPlatform : INikPlatform
{
	/// <summary>
	/// changed is raised on every visibility notification and cleared by Update, which pauses only
	/// when visible is true.
	/// </summary>
	private class OverlayListener : GlobalOverlayVisibilityChangeListener
	{
		public bool visible = false;
		public bool changed = false;
		public override void OnOverlayVisibilityChanged(bool overlayVisible)
		{
			visible = overlayVisible;
			changed = true;
			Debug.LogFormat("GOG overlay visibility is now {0}", overlayVisible);
		}
	}
	/// <summary>
	/// Unknown is the waiting state: InitializeAsync keeps pumping while the state is still
	/// Unknown, and only Success counts as signed in.
	/// </summary>
	private class AuthListener : GlobalAuthListener
	{
		public enum State
		{
			Unknown,
			Lost,
			Success,
			Failure
		}
		
		public State state = State.Unknown;
		public IAuthListener.FailureReason lastFailure;
		
		public override void OnAuthFailure(IAuthListener.FailureReason failureReason)
		{
			lastFailure = failureReason;
			state = State.Failure;
			Debug.LogErrorFormat(
				"GOG auth failure with reason {0}",
				failureReason
			);
		}
		
		public override void OnAuthLost()
		{
			state = State.Lost;
			Debug.LogError("GOG auth state lost");
		}
		
		public override void OnAuthSuccess()
		{
			state = State.Success;
			Debug.Log("GOG auth success");
		}
	}
	private class StatsRetrieveListener : GlobalUserStatsAndAchievementsRetrieveListener
	{
		public enum State
		{
			Unknown,
			Success,
			Failure
		}
		
		public State state = State.Unknown;
		public IUserStatsAndAchievementsRetrieveListener.FailureReason lastFailure;
		
		public override void OnUserStatsAndAchievementsRetrieveFailure(GalaxyID userID, IUserStatsAndAchievementsRetrieveListener.FailureReason failureReason)
		{
			lastFailure = failureReason;
			state = State.Failure;
			Debug.LogErrorFormat(
				"GOG failed to retrieve stats for {0} with reason {1}",
				userID,
				failureReason
			);
			// Disposes the GalaxyID passed to the callback after logging it; nothing here keeps
			// it.
			if (userID != null)
			{
				userID.Dispose();
			}
			userID = null;
		}
		
		public override void OnUserStatsAndAchievementsRetrieveSuccess(GalaxyID userID)
		{
			state = State.Success;
			Debug.LogFormat("GOG retrieved stats for {0}", userID);
			if (userID != null)
			{
				userID.Dispose();
			}
			userID = null;
		}
	}
	/// <summary>
	/// Update resets state to Unknown before each store request, so a result left from an earlier
	/// store cannot end the new wait.
	/// </summary>
	private class StatsStoreListener : GlobalStatsAndAchievementsStoreListener
	{
		public enum State
		{
			Unknown,
			Success,
			Failure
		}
		
		public State state = State.Unknown;
		public IStatsAndAchievementsStoreListener.FailureReason lastFailure;
		
		public override void OnUserStatsAndAchievementsStoreFailure(IStatsAndAchievementsStoreListener.FailureReason failureReason)
		{
			lastFailure = failureReason;
			state = State.Failure;
			Debug.LogErrorFormat(
				"GOG failed to store stats with reason {0}",
				failureReason.ToString()
			);
		}
		
		public override void OnUserStatsAndAchievementsStoreSuccess()
		{
			state = State.Success;
			Debug.Log("GOG stats store success");
		}
	}
	private class PresenceListener : GlobalRichPresenceChangeListener
	{
		public enum State
		{
			Unknown,
			Failure,
			Success
		}
		
		/// <summary>
		/// Holds the latest rich presence result; GalaxySetRichPresence's return value reflects
		/// only whether the call itself threw.
		/// </summary>
		public State state = State.Unknown;
		public IRichPresenceChangeListener.FailureReason lastFailure;
		
		public override void OnRichPresenceChangeFailure(IRichPresenceChangeListener.FailureReason failureReason)
		{
			lastFailure = failureReason;
			state = State.Failure;
			Debug.LogErrorFormat(
				"GOG rich presence change failed with reason {0}",
				failureReason
			);
		}
		
		public override void OnRichPresenceChangeSuccess()
		{
			state = State.Success;
			Debug.Log("GOG rich presence change success");
		}
	}
	
	private bool isInitialized = false;
	private bool isInitializing = false;
	private NikPlatformFlags flags;
	private Encoding saveEncoding = null;
	private string savePathPrefix = null;
	/// <summary>
	/// A pending pause request; it expires after one second of unscaled time if ShouldPause does
	/// not take it first.
	/// </summary>
	private bool shouldPause = false;
	private float shouldPauseTimer = 0.0f;
	/// <summary>
	/// Gamepad seen on the previous PadShouldPause call, used to detect a disconnect.
	/// </summary>
	private Gamepad lastGamepad = null;
	
	// GOG Galaxy variables
	private IUser ifaceUser = null;
	private IStats ifaceStats = null;
	private IFriends ifaceFriends = null;
	// GOG Galaxy listener handlers
	private OverlayListener listenerOverlay = null;
	private AuthListener listenerAuth = null;
	private StatsStoreListener listenerStatsStore = null;
	private StatsRetrieveListener listenerStatsRetrieve = null;
	private PresenceListener listenerPresence = null;
	
	// GOG Galaxy variables
	private Dictionary<string, bool> achCache = null;
	private bool hasAuth = false;
	/// <summary>
	/// Set by SetAchievement when an unlock is queued; Update turns it into one
	/// StoreStatsAndAchievements call, so several unlocks between stores are sent together.
	/// </summary>
	private bool achDoStore = false;
	/// <summary>
	/// True from a store request until the store listener reports any result; no new store starts
	/// meanwhile.
	/// </summary>
	private bool achStoring = false;
	
	// Statistics
	private bool achHasStats = false;
	
	/// <summary>
	/// Example: going from pad A to pad B only updates lastGamepad, while going from pad A to no
	/// gamepad raises the pause request and restarts its timer.
	/// </summary>
	private void PadShouldPause()
	{
		Gamepad current = Gamepad.current;
		if (current != lastGamepad)
		{
			// Only the previously connected gamepad has to disconnect!
			// Otherwise the "hack" might trigger when we switch
			// between two active gamepads!
			if (current == null && lastGamepad != null)
			{
				shouldPause = true;
				shouldPauseTimer = 0.0f;
				Debug.Log("PadShouldPause: Current gamepad disconnected");
			}
			lastGamepad = current;
		}
	}
	
	public IEnumerator InitializeAsync()
	{
		// A second call waits for a running one and then does nothing, so the editor path and
		// the coroutine cannot both run sign-in.
		while (isInitializing)
		{
			yield return null;
		}
		if (isInitialized)
		{
			yield break;
		}
		isInitializing = true;
		
		shouldPause = false;
		shouldPauseTimer = 0.0f;
		// No byte order mark is written, and decoding invalid UTF-8 throws instead of substituting
		// characters.
		saveEncoding = (new UTF8Encoding(false, true));
		// Every save path passed to the file methods is combined onto this folder.
		savePathPrefix = Application.persistentDataPath;
		
		// Galaxy variables
		achCache = new Dictionary<string, bool>();
		
		// Statistics
		achHasStats = false;
		
		// GOG Galaxy variables
		achDoStore = false;
		achStoring = false;
		hasAuth = false;
		
		InitParams initParams = null;
		bool loadFailed = false;
		
		try
		{
			// must dispose it because it's a class, so need to do in a try/catch block
			initParams = new InitParams(
				"GOG_CLIENT_ID",
				"GOG_CLIENT_SECRET"
			);
			
			GalaxyInstance.Init(initParams);
			
			ifaceUser = GalaxyInstance.User();
			ifaceStats = GalaxyInstance.Stats();
			ifaceFriends = GalaxyInstance.Friends();
			
			listenerAuth = new AuthListener();
			listenerOverlay = new OverlayListener();
			listenerStatsRetrieve = new StatsRetrieveListener();
			listenerStatsStore = new StatsStoreListener();
			listenerPresence = new PresenceListener();
			
			ifaceUser.SignInGalaxy(false, 5);
			
			GalaxyInstance.ProcessData();
			
			Debug.LogFormat("GOG SignInGalaxy called, waiting for auth...");
		}
		catch (GalaxyInstance.Error err)
		{
			Debug.LogError("GOG Galaxy: Error = " + err.ToString());
			loadFailed = true;
		}
		catch {
			loadFailed = true;
		}
		
		// It's nearest we can get to deleting the original string...
		// sadly we must rely on GC for that
		if (initParams != null)
		{
			initParams.Dispose();
		}
		initParams = null;
		
		// The wait runs only if setup did not throw; each pass pumps the SDK and yields a frame so
		// the listener callbacks can arrive, and an exception breaks out with the state still
		// Unknown, which counts as failure.
		if (!loadFailed)
		{
			while (listenerAuth.state == AuthListener.State.Unknown)
			{
				try
				{
					GalaxyInstance.ProcessData();
				}
				catch (GalaxyInstance.Error err)
				{
					Debug.LogError("GOG Galaxy: Error = " + err.ToString());
					break;
				}
				catch {
					break;
				}
				yield return null;
			}
			loadFailed = (listenerAuth.state != AuthListener.State.Success);
		}
		
		if (!loadFailed)
		{
			try
			{
				// Set before the request, so hasAuth stays true even if requesting stats throws.
				hasAuth = true;
				
				ifaceStats.RequestUserStatsAndAchievements();
				
				Debug.Log("GOG call RequestUserStatsAndAchievements success, waiting for stats...");
			}
			catch (GalaxyInstance.Error err)
			{
				Debug.LogError("GOG Galaxy: Error = " + err.ToString());
				loadFailed = true;
			}
			catch {
				loadFailed = true;
			}
		}
		
		if (!loadFailed)
		{
			while (listenerStatsRetrieve.state == StatsRetrieveListener.State.Unknown)
			{
				try
				{
					GalaxyInstance.ProcessData();
				}
				catch (GalaxyInstance.Error err)
				{
					Debug.LogError("GOG Galaxy: Error = " + err.ToString());
					break;
				}
				catch {
					break;
				}
				yield return null;
			}
			loadFailed = (listenerStatsRetrieve.state != StatsRetrieveListener.State.Success);
			
			// Success here is what lets GetAchievement and SetAchievement reach the SDK.
			achHasStats = (listenerStatsRetrieve.state == StatsRetrieveListener.State.Success);
		}
		
		Debug.LogFormat("GOG loadFailed state is {0}", loadFailed);
		
		// Reached on every path, success or failure: file access works either way, while
		// achievement calls stay inert unless stats were retrieved.
		isInitialized = true;
		isInitializing = false;
		
		Debug.Log("InitializeAsync complete");
		
		yield break;
	}
	
	/// <summary>
	/// Does nothing until InitializeAsync has finished; after that NikBehaviour calls it every
	/// frame.
	/// </summary>
	public void Update()
	{
		if (!isInitialized)
		{
			return;
		}
		
		// in cases the game engine is paused, we should get the value from edtime
		float delta = Time.unscaledDeltaTime;
		// a bit of hackjob for a case we're lagging very hard
		if (delta > 1.0f)
		{
			// Example: a three-second stall adds only one second, which is still enough to expire
			// a pending pause on that frame.
			delta = 1.0f;
		}
		
		if (shouldPause)
		{
			shouldPauseTimer += delta;
			// in case 1 second comes up and that shouldPause is still true...
			if (shouldPauseTimer >= 1.0f)
			{
				// ...must be a false positive, so cancel the flag out!
				shouldPause = false;
				shouldPauseTimer = 0.0f;
				Debug.LogWarning("Nothing handled shouldPause in >=1 second! :(");
			}
		}
		else
		{
			// Just to be sure...
			shouldPauseTimer = 0.0f;
		}
		
		PadShouldPause();
		
		try
		{
			GalaxyInstance.ProcessData();
			
			achHasStats = (listenerStatsRetrieve.state == StatsRetrieveListener.State.Success);

			// Stores only once stats exist, an unlock is queued and no store is in flight; the
			// flag is cleared first, so unlocks made during the store queue the next one.
			if (achHasStats && achDoStore && !achStoring)
			{
				achDoStore = false;
				listenerStatsStore.state = StatsStoreListener.State.Unknown;
				ifaceStats.StoreStatsAndAchievements();
				achStoring = true;
				Debug.Log("GOG call StoreStatsAndAchievements success, waiting...");
			}
			
			// Success and failure both end the store, and the state is reset for the next one.
			if (achStoring && (listenerStatsStore.state != StatsStoreListener.State.Unknown))
			{
				achStoring = false;
				listenerStatsStore.state = StatsStoreListener.State.Unknown;
				Debug.Log("GOG store stats is complete");
			}
			
			if (listenerOverlay.changed)
			{
				listenerOverlay.changed = false;
				if (listenerOverlay.visible)
				{
					shouldPause = true;
					shouldPauseTimer = 0.0f;
					Debug.Log("GOG overlay triggered shouldpause");
				}
			}

		}
		catch (GalaxyInstance.Error err)
		{
			// SDK errors are logged and the rest of this frame's steps are skipped; the next
			// Update tries again.
			Debug.LogError("GOG Galaxy: Error = " + err.ToString());
		}
		catch {}
	}
	
	/// <summary>
	/// Returns null before initialization and for any read error, including a missing file.
	/// </summary>
	public byte[] ReadFileBytes(string path)
	{
		if (!isInitialized)
		{
			Debug.LogWarning("ReadFileBytes uninitialized call!");
			return null;
		}
		try
		{
			return File.ReadAllBytes(Path.Combine(savePathPrefix, path));
		}
		catch {
			return null;
		}
	}
	
	public string ReadFileString(string path)
	{
		if (!isInitialized)
		{
			Debug.LogWarning("ReadFileString uninitialized call!");
			return null;
		}
		try
		{
			byte[] fileBytes = ReadFileBytes(path);
			if (fileBytes == null)
			{
				return null;
			}
			// The decode exception from the strict encoding is caught below, so invalid UTF-8
			// returns null just like a missing file.
			return saveEncoding.GetString(fileBytes);
		}
		catch {
			return null;
		}
	}
	
	public void WriteFileBytes(string path, byte[] what)
	{
		if (!isInitialized)
		{
			Debug.LogWarning("WriteFileBytes uninitialized call!");
			return;
		}
		try
		{
			// Write errors are swallowed, and callers get no signal that the file was not saved.
			File.WriteAllBytes(Path.Combine(savePathPrefix, path), what);
		}
		catch {}
	}
	
	public void WriteFileString(string path, string what)
	{
		if (!isInitialized)
		{
			Debug.LogWarning("WriteFileString uninitialized call!");
			return;
		}
		WriteFileBytes(
			path,
			saveEncoding.GetBytes(what)
		);
	}
	
	/// <summary>
	/// File.Delete does not treat a missing file as an error, and any other failure is ignored
	/// here.
	/// </summary>
	public void DeleteFile(string path)
	{
		if (!isInitialized)
		{
			Debug.LogWarning("DeleteFile uninitialized call!");
			return;
		}
		try
		{
			File.Delete(Path.Combine(savePathPrefix, path));
		}
		catch {}
	}
	
	/// <summary>
	/// Answers from achCache first, so a name looked up once is not queried again until Shutdown
	/// drops the cache; before stats arrive, an uncached name yields Unknown, and an SDK error also
	/// yields Unknown with a warning.
	/// </summary>
	public NikAchievementState GetAchievement(string achName)
	{
		if (!isInitialized)
		{
			Debug.LogWarning("GetAchievement uninitialized call!");
			return NikAchievementState.Unknown;
		}
		
		// use cache result if avail
		if (achCache.TryGetValue(achName, out var achieved))
		{
			if (!achieved)
			{
				return NikAchievementState.Locked;
			}
			
			return NikAchievementState.Unlocked;
		}
		
		// prevent looping when not initialized yet
		if (!achHasStats)
		{
			return NikAchievementState.Unknown;
		}

		try
		{
			achieved = false;
			uint unlockTime = 0;
			
			ifaceStats.GetAchievement(achName, ref achieved, ref unlockTime);
			
			achCache[achName] = achieved;
			
			return (achieved ? NikAchievementState.Unlocked : NikAchievementState.Locked);
		}
		catch (GalaxyInstance.Error err)
		{
			Debug.LogError("GOG Galaxy: Error = " + err.ToString());
		}
		catch {}
		
		Debug.LogWarningFormat(
			"Trying to get unknown {0} achievement state...",
			achName
		);
		
		return NikAchievementState.Unknown;
	}

	/// <summary>
	/// Has no isInitialized check of its own; achHasStats is only true after InitializeAsync has
	/// retrieved stats.
	/// </summary>
	public void SetAchievement(string achName)
	{	
		try
		{
			if (!achHasStats)
			{
				return;
			}
			
			// The cache is filled from the SDK first, so an achievement that is already unlocked
			// is not set and stored again.
			if (!achCache.TryGetValue(achName, out var achieved))
			{
				achieved = false;
				uint unlockTime = 0;
			
				ifaceStats.GetAchievement(achName, ref achieved, ref unlockTime);
				
				achCache[achName] = achieved;
			}
			
			if (!achieved)
			{
				// Caching true first means repeated calls for the same name return without another
				// SDK call or store.
				achCache[achName] = true;
				ifaceStats.SetAchievement(achName);
				
				achDoStore = true;
			}
		}
		catch (GalaxyInstance.Error err)
		{
			Debug.LogError("GOG Galaxy: Error = " + err.ToString());
		}
		catch {}
	}
	
	/// <summary>
	/// Hands out each pause request once: the first call after a trigger returns true and clears
	/// it, and later calls return false until the next overlay opening or pad loss.
	/// </summary>
	public bool ShouldPause()
	{
		if (!isInitialized)
		{
			Debug.LogWarning("ShouldPause uninitialized call!");
			return false;
		}
		if (shouldPause)
		{
			shouldPause = false;
			shouldPauseTimer = 0.0f;
			Debug.Log("The game will auto-pause NOW!");
			return true;
		}
		return false;
	}
	
	public NikPlatformFlags GetFlags()
	{
		return flags;
	}
	
	public string GetGamerTag(out bool changed)
	{
		changed = false;
		if (!isInitialized)
		{
			Debug.LogWarning("GetGamerTag uninitialized call!");
			return null;
		}
		return null;
	}
	
	public byte[] GetGamerPicPng(out bool changed)
	{
		changed = false;
		if (!isInitialized)
		{
			Debug.LogWarning("GetGamerPicPng uninitialized call!");
			return null;
		}
		return null;
	}
	
	/// <summary>
	/// Listeners are disposed before the interfaces and before the SDK shutdown; clearing
	/// isInitialized at the end makes later calls return early and lets InitializeAsync run again.
	/// </summary>
	public void Shutdown()
	{
		try
		{
			Debug.Log("GOG disposing the SDK...");
			
			listenerStatsStore?.Dispose();
			listenerStatsStore = null;
			
			listenerStatsRetrieve?.Dispose();
			listenerStatsRetrieve = null;
			
			listenerAuth?.Dispose();
			listenerAuth = null;
			
			listenerOverlay?.Dispose();
			listenerOverlay = null;
			
			listenerPresence?.Dispose();
			listenerPresence = null;
			
			ifaceFriends?.Dispose();
			ifaceFriends = null;
			
			ifaceStats?.Dispose();
			ifaceStats = null;
			
			ifaceUser?.Dispose();
			ifaceUser = null;
			
			achCache?.Clear();
			achCache = null;
			
			achDoStore = false;
			achStoring = false;
			achHasStats = false;
			hasAuth = false;
			
			GalaxyInstance.Shutdown(true);
			
			// need this for successful unmanaged dealloc and memory cleanup...
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			
			shouldPause = false;
			isInitialized = false;
		}
		catch {}
		
		return;
	}
	
	/// <summary>
	/// Returns false before sign-in or on any SDK exception; true means only that the call did not
	/// throw.
	/// </summary>
	public bool GalaxySetRichPresence(string key, string value)
	{
		if (hasAuth && (ifaceFriends != null))
		{
			try
			{
				ifaceFriends.SetRichPresence(key, value);
				return true;
			}
			catch (GalaxyInstance.Error err)
			{
				Debug.LogError("GOG Galaxy: Error = " + err.ToString());
			}
			catch {}
		}
		return false;
	}
}
