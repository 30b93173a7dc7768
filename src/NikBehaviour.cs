/*
 * Owns one INikPlatform for the whole game and keeps it across scene loads. Reading Platform or
 * IsPlatformReady builds a host object on demand, whose Awake creates a NikDesktopPlatform and
 * runs its InitializeAsync, in one blocking loop in the editor and as a coroutine in builds.
 * Update forwards each frame to the platform, and the registered instance's OnDestroy shuts it
 * down and clears the statics.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// With order -9, this Update pumps the platform before scripts at the default order of 0.
/// </summary>
[DisallowMultipleComponent]
[DefaultExecutionOrder(-9)]
public class NikBehaviour : MonoBehaviour
{
	private static INikPlatform platform = null;
	private static NikBehaviour instance = null;
	/// <summary>
	/// Set once InitializeAsync ends, even after a failed sign-in or stats load, so it marks a
	/// finished attempt rather than success.
	/// </summary>
	private static bool isPlatformReady = false;
	private int frameCount = 0;

	public static INikPlatform Platform
	{
		get
		{
			return GetNikPlatformIfNull();
		}
	}

	public static bool IsPlatformReady
	{
		get
		{
			return (GetNikPlatformIfNull() != null && isPlatformReady);
		}
	}

	private static INikPlatform GetNikPlatformIfNull()
	{
		if (platform == null)
		{
			GameObject obj = new GameObject("Nik Platform Object");
			// AddComponent runs Awake at once, so platform is already set when it is returned
			// below.
			obj.AddComponent<NikBehaviour>();
		}
		return platform;
	}
	
	private IEnumerator BeginInitializeNikPlatform()
	{
		yield return null;
		Debug.Log("BeginInitializeNikPlatform start", this);
		isPlatformReady = false;
		yield return StartCoroutine(platform.InitializeAsync());
		isPlatformReady = true;
		Debug.Log("BeginInitializeNikPlatform end", this);
		yield break;
	}
	
	private void Awake()
	{
		// A duplicate removes only its own component; its OnDestroy then skips shutdown because it
		// is not the registered instance.
		if (instance != null)
		{
			Debug.LogWarning("An another instance of NikBehaviour already exists!", this);
			Debug.LogWarning("Click this line to select this instance in Scene Editor", instance);
			Destroy(this);
			return;
		}
		if (platform != null)
		{
			Debug.LogWarning("A platform instance is already initialized somewhere else! O_o?", this);
			Destroy(this);
			return;
		}
		
		instance = this;
		isPlatformReady = false;
		frameCount = Time.frameCount - 1;
		DontDestroyOnLoad(this);
		Debug.LogFormat("Assigned DontDestroyOnLoad to this", this);
		
		platform = new NikDesktopPlatform();
		
		if (Application.isEditor)
		{
			Debug.Log("Calling InitializeAsync synchronously", this);
			SteamManager steam = null;
			var e = platform.InitializeAsync();
			// Each MoveNext runs one step of InitializeAsync, which pumps the SDK itself; Awake
			// does not return until the enumerator has finished.
			while (e.MoveNext())
			{
				platform.Update();
				if (steam == null)
				{
					steam = Object.FindObjectOfType<SteamManager>();
				}
				if (steam != null)
				{
					steam.SendMessage("Update");
				}
			}
			isPlatformReady = true;
			Debug.Log("InitializeAsync synchronously done", this);
		}
		else
		{
			Debug.Log("Starting BeginInitializeNikPlatform coroutine...", this);
			StartCoroutine(BeginInitializeNikPlatform());
		}
	}

	private void Update()
	{
		frameCount = Time.frameCount;
		
		platform?.Update();
	}
	
	private void OnDestroy()
	{
		// only for scene transitions so after the main object has destroyed,
		// it might not be possible to destroy in another scene object (Awake)
		if (instance == this)
		{
			Debug.Log("Shutting down this NikBehaviour...", this);
			instance = null;
			if (platform != null)
			{
				platform.Shutdown();
				platform = null;
			}
		}
	}
	
	/// <summary>
	/// Runs after the first scene loads by default; reading IsPlatformReady here is what creates
	/// the platform.
	/// </summary>
	[RuntimeInitializeOnLoadMethod]
	public static void InitializeOnLoad()
	{
		bool isReady = IsPlatformReady;
		Debug.LogFormat(
			"Inside InitializeOnLoad: IsPlatformReady={0}",
			isReady
		);
	}
}
