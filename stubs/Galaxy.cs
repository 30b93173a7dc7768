// A plain stand-in for the GOG Galaxy SDK (namespace Galaxy.Api), a sign-in and achievements service;
// not the real SDK. It has only the members NikDesktopPlatform calls, written from those calls, plus
// GalaxyHost, the host's side (tests, the example): the overlay, a read-only view of what the service
// holds, and Reset. Calls queue their callbacks; GalaxyInstance.ProcessData delivers them, never the
// call itself. Sign-in always succeeds; achievements start locked.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Galaxy.Api
{
	public sealed class InitParams : IDisposable
	{
		internal string clientID;
		internal string clientSecret;
		
		public InitParams(string clientID, string clientSecret)
		{
			this.clientID = clientID;
			this.clientSecret = clientSecret;
		}
		
		public void Dispose()
		{
			clientID = null;
			clientSecret = null;
		}
	}
	
	public sealed class GalaxyID : IDisposable
	{
		private readonly ulong id;
		
		public GalaxyID(ulong id)
		{
			this.id = id;
		}
		
		public override string ToString()
		{
			return id.ToString();
		}
		
		public void Dispose()
		{
		}
	}
	
	public interface IUser : IDisposable
	{
		void SignInGalaxy(bool requireOnline, uint timeoutSeconds);
	}
	
	public interface IStats : IDisposable
	{
		void RequestUserStatsAndAchievements();
		void GetAchievement(string name, ref bool unlocked, ref uint unlockTime);
		void SetAchievement(string name);
		void StoreStatsAndAchievements();
	}
	
	public interface IFriends : IDisposable
	{
		void SetRichPresence(string key, string value);
	}
	
	public static class GalaxyInstance
	{
		public class Error : Exception
		{
			public Error(string message) : base(message)
			{
			}
		}
		
		private sealed class Service : IUser, IStats, IFriends
		{
			public void SignInGalaxy(bool requireOnline, uint timeoutSeconds)
			{
				CheckInit();
				GalaxyHost.Post(() =>
				{
					GalaxyHost.SignedIn = true;
					GalaxyHost.Deliver<IAuthListener>(l => l.OnAuthSuccess());
				});
			}
			
			public void RequestUserStatsAndAchievements()
			{
				CheckSignedIn();
				GalaxyHost.Post(() =>
				{
					GalaxyHost.StatsRetrieved = true;
					GalaxyHost.Deliver<IUserStatsAndAchievementsRetrieveListener>(
						l => l.OnUserStatsAndAchievementsRetrieveSuccess(new GalaxyID(UserId)));
				});
			}
			
			public void GetAchievement(string name, ref bool unlocked, ref uint unlockTime)
			{
				CheckStats();
				CheckName(name);
				GalaxyHost.Achievement a;
				unlocked = GalaxyHost.achievements.TryGetValue(name, out a);
				unlockTime = unlocked ? a.UnlockTime : 0u;
			}
			
			public void SetAchievement(string name)
			{
				CheckStats();
				CheckName(name);
				if (!GalaxyHost.achievements.ContainsKey(name))
				{
					uint now = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
					GalaxyHost.achievements[name] = new GalaxyHost.Achievement(now);
				}
			}
			
			public void StoreStatsAndAchievements()
			{
				CheckStats();
				foreach (GalaxyHost.Achievement a in GalaxyHost.achievements.Values)
				{
					a.Stored = true;
				}
				GalaxyHost.Post(() =>
					GalaxyHost.Deliver<IStatsAndAchievementsStoreListener>(l => l.OnUserStatsAndAchievementsStoreSuccess()));
			}
			
			public void SetRichPresence(string key, string value)
			{
				CheckSignedIn();
				if (string.IsNullOrEmpty(key))
				{
					throw new Error("SetRichPresence needs a key");
				}
				GalaxyHost.richPresence[key] = value;
				GalaxyHost.Post(() =>
					GalaxyHost.Deliver<IRichPresenceChangeListener>(l => l.OnRichPresenceChangeSuccess()));
			}
			
			public void Dispose()
			{
			}
		}
		
		private const ulong UserId = 1;
		private static readonly Service service = new Service();
		
		private static void CheckInit()
		{
			if (!GalaxyHost.Initialized)
			{
				throw new Error("Galaxy is not initialized");
			}
		}
		
		private static void CheckSignedIn()
		{
			CheckInit();
			if (!GalaxyHost.SignedIn)
			{
				throw new Error("not signed in");
			}
		}
		
		// Reading or changing achievements needs the user's stats retrieved first.
		private static void CheckStats()
		{
			CheckSignedIn();
			if (!GalaxyHost.StatsRetrieved)
			{
				throw new Error("user stats and achievements are not retrieved");
			}
		}
		
		private static void CheckName(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				throw new Error("achievement name is empty");
			}
		}
		
		public static void Init(InitParams initParams)
		{
			if (initParams == null || string.IsNullOrEmpty(initParams.clientID))
			{
				throw new Error("Init needs a client ID");
			}
			if (GalaxyHost.Initialized)
			{
				throw new Error("Galaxy is already initialized");
			}
			GalaxyHost.Initialized = true;
			GalaxyHost.IsShutDown = false;
		}
		
		public static IUser User()
		{
			CheckInit();
			return service;
		}
		
		public static IStats Stats()
		{
			CheckInit();
			return service;
		}
		
		public static IFriends Friends()
		{
			CheckInit();
			return service;
		}
		
		/// <summary>Delivers the callbacks queued before this call; ones queued meanwhile wait for the next.</summary>
		public static void ProcessData()
		{
			CheckInit();
			for (int n = GalaxyHost.pending.Count; n > 0 && GalaxyHost.pending.Count > 0; n--)
			{
				GalaxyHost.pending.Dequeue()();
			}
		}
		
		/// <summary>Ends the session: signed out, queued callbacks dropped. Achievements and rich presence stay with the service.</summary>
		public static void Shutdown(bool unload)
		{
			GalaxyHost.pending.Clear();
			GalaxyHost.Initialized = false;
			GalaxyHost.IsShutDown = true;
			GalaxyHost.SignedIn = false;
			GalaxyHost.StatsRetrieved = false;
			GalaxyHost.OverlayVisible = false;
		}
	}
	
	// Listener callback types, as the code overrides them.
	
	public abstract class IAuthListener
	{
		public enum FailureReason { Undefined, ConnectionFailure }
		public abstract void OnAuthSuccess();
		public abstract void OnAuthFailure(FailureReason failureReason);
		public abstract void OnAuthLost();
	}
	
	public abstract class IUserStatsAndAchievementsRetrieveListener
	{
		public enum FailureReason { Undefined, ConnectionFailure }
		public abstract void OnUserStatsAndAchievementsRetrieveSuccess(GalaxyID userID);
		public abstract void OnUserStatsAndAchievementsRetrieveFailure(GalaxyID userID, FailureReason failureReason);
	}
	
	public abstract class IStatsAndAchievementsStoreListener
	{
		public enum FailureReason { Undefined, ConnectionFailure }
		public abstract void OnUserStatsAndAchievementsStoreSuccess();
		public abstract void OnUserStatsAndAchievementsStoreFailure(FailureReason failureReason);
	}
	
	public abstract class IRichPresenceChangeListener
	{
		public enum FailureReason { Undefined, ConnectionFailure }
		public abstract void OnRichPresenceChangeSuccess();
		public abstract void OnRichPresenceChangeFailure(FailureReason failureReason);
	}
	
	// Global listeners: registered when made, dropped on Dispose.
	
	public abstract class GlobalAuthListener : IAuthListener, IDisposable
	{
		protected GlobalAuthListener() { GalaxyHost.listeners.Add(this); }
		public void Dispose() { GalaxyHost.listeners.Remove(this); }
	}
	
	public abstract class GlobalUserStatsAndAchievementsRetrieveListener : IUserStatsAndAchievementsRetrieveListener, IDisposable
	{
		protected GlobalUserStatsAndAchievementsRetrieveListener() { GalaxyHost.listeners.Add(this); }
		public void Dispose() { GalaxyHost.listeners.Remove(this); }
	}
	
	public abstract class GlobalStatsAndAchievementsStoreListener : IStatsAndAchievementsStoreListener, IDisposable
	{
		protected GlobalStatsAndAchievementsStoreListener() { GalaxyHost.listeners.Add(this); }
		public void Dispose() { GalaxyHost.listeners.Remove(this); }
	}
	
	public abstract class GlobalRichPresenceChangeListener : IRichPresenceChangeListener, IDisposable
	{
		protected GlobalRichPresenceChangeListener() { GalaxyHost.listeners.Add(this); }
		public void Dispose() { GalaxyHost.listeners.Remove(this); }
	}
	
	public abstract class GlobalOverlayVisibilityChangeListener : IDisposable
	{
		protected GlobalOverlayVisibilityChangeListener() { GalaxyHost.listeners.Add(this); }
		public abstract void OnOverlayVisibilityChanged(bool overlayVisible);
		public void Dispose() { GalaxyHost.listeners.Remove(this); }
	}
	
	/// <summary>
	/// Not part of the SDK: the host's side of the stand-in, for tests and the example.
	/// </summary>
	public static class GalaxyHost
	{
		/// <summary>An unlocked achievement: when (unix seconds) and whether it has been stored since.</summary>
		public sealed class Achievement
		{
			public uint UnlockTime { get; }
			public bool Stored { get; internal set; }
			
			internal Achievement(uint unlockTime)
			{
				UnlockTime = unlockTime;
			}
		}
		
		internal static readonly Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();
		internal static readonly Dictionary<string, string> richPresence = new Dictionary<string, string>();
		internal static readonly List<object> listeners = new List<object>();
		internal static readonly Queue<Action> pending = new Queue<Action>();
		
		/// <summary>Unlocked achievements by name; an achievement not in here is locked.</summary>
		public static IReadOnlyDictionary<string, Achievement> Achievements { get; } = new ReadOnlyDictionary<string, Achievement>(achievements);
		public static IReadOnlyDictionary<string, string> RichPresence { get; } = new ReadOnlyDictionary<string, string>(richPresence);
		
		public static bool Initialized { get; internal set; }
		/// <summary>True after Shutdown, until the next Init or Reset.</summary>
		public static bool IsShutDown { get; internal set; }
		public static bool SignedIn { get; internal set; }
		public static bool StatsRetrieved { get; internal set; }
		public static bool OverlayVisible { get; internal set; }
		/// <summary>Global listeners made and not yet disposed.</summary>
		public static int ListenerCount { get { return listeners.Count; } }
		
		/// <summary>Opens the overlay; overlay listeners hear of it on the next ProcessData.</summary>
		public static void OpenOverlay()
		{
			SetOverlay(true);
		}
		
		/// <summary>Closes the overlay; overlay listeners hear of it on the next ProcessData.</summary>
		public static void CloseOverlay()
		{
			SetOverlay(false);
		}
		
		/// <summary>Forgets everything: session, achievements, rich presence, listeners, queued callbacks.</summary>
		public static void Reset()
		{
			achievements.Clear();
			richPresence.Clear();
			listeners.Clear();
			pending.Clear();
			Initialized = false;
			IsShutDown = false;
			SignedIn = false;
			StatsRetrieved = false;
			OverlayVisible = false;
		}
		
		private static void SetOverlay(bool visible)
		{
			if (!Initialized)
			{
				throw new InvalidOperationException("the overlay exists only while Galaxy is initialized");
			}
			if (OverlayVisible == visible)
			{
				return;
			}
			OverlayVisible = visible;
			Post(() => Deliver<GlobalOverlayVisibilityChangeListener>(l => l.OnOverlayVisibilityChanged(visible)));
		}
		
		internal static void Post(Action callback)
		{
			pending.Enqueue(callback);
		}
		
		// Calls every listener of type T still registered when its turn comes.
		internal static void Deliver<T>(Action<T> call) where T : class
		{
			foreach (object l in listeners.ToArray())
			{
				T t = l as T;
				if (t != null && listeners.Contains(l))
				{
					call(t);
				}
			}
		}
	}
}
