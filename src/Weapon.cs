/*
 * Runs one held gun: each frame it copies the matching AmmoSystem counter into ammo and
 * regenerates energy. On fire input, once the fire-rate gap has passed, it either raycasts through
 * Shoot or spawns projectiles through ProjectileShoot. Both paths stamp nextFire, step the camera
 * FOV toward shootZoom (CamStable eases it back) and start a camera shake. They recurse on
 * bulletLeft until bulletsPerTap pellets are out, then subtract ammoUse once and play a shot
 * sound. OnEnable clears canShoot, switching.readySwap and GlobalLogic.canChangeWeapon, and
 * WeaponReady sets all three again after timeToUp.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using TMPro;


public class Weapon : MonoBehaviour
{
	// ---------------------------------------------------
	// VARIABLES
	// ---------------------------------------------------

	[SerializeField][Header("Weapon Types")]
    _GunType gunType;
    [SerializeField]
    private _AmmoType ammoType;
    // Controls
    InputMaster controls;

    public InputManager inputManager;

    [Header("Weapon Parameters")]
    [SerializeField]
	/* Weapon Settings - Parameters */
	int damage;
	[SerializeField]
    float fireRate;
	[SerializeField]
    float range;
    /// <summary>
    /// Overwritten every Update from the AmmoSystem counter matching ammoType; for None it is never
    /// overwritten and keeps its serialized value.
    /// </summary>
    [SerializeField]
    int ammo;
    [SerializeField]
    private int ammoUse = 1;
    /// <summary>
    /// Pellets per trigger pull; 0 and 1 both give a single pellet, because bulletLeft already
    /// reaches 1 after the first one.
    /// </summary>
    [SerializeField]
	int bulletsPerTap;
	/// <summary>
	/// Pellets already fired in the current pull, reset to 0 once the pull completes.
	/// </summary>
	[SerializeField]
	int bulletLeft;
	/// <summary>
	/// Maximum random offset per world axis added to the camera's forward vector in Shoot;
	/// ProjectileShoot uses spreadX as an angle in degrees.
	/// </summary>
	[SerializeField][Space(10)]
    float spreadX;
	[SerializeField]
	private float spreadY;
	[SerializeField]
	private float spreadZ;
	[SerializeField][Space(10)]
    float shakeDuration;
	[SerializeField]
    float shakeMagnitude;
	/// <summary>
	/// Seconds after OnEnable during which this weapon cannot fire and switching stays blocked.
	/// </summary>
	[SerializeField][Space(10)]
	float timeToUp;
	/* Weapon Settings - Parameters end */


	/* Weapon Settings - Projectile */
	[Header("ProjectileSettings")]
	[SerializeField]
	bool hasProjectile;
	[SerializeField]
	GameObject projectile;
	
	/* Weapon Settings - UI */
	[Header("UI")]
    [SerializeField]
    public TMP_Text ammoText;
    [SerializeField]
    public TrailRenderer tracer;
    [SerializeField]
    public GameObject impactEffect;
	[SerializeField]
	public GameObject bloodImpactEffect;
	[SerializeField]
	public Transform shootPoint;
    [Header("Visuals")]
    [SerializeField]
    public bool hasTracer = true;
	[SerializeField]
	public LayerMask layerMask;
	[SerializeField]
	public GameObject bulletHole;
	[SerializeField]
	GameObject bloodSplash;
	[SerializeField]
	GameObject laserTracerSprite;

	// Camera Zoom
	[Header("Camera Zoom Settings")]
	[SerializeField]
	float normalZoom;
	[SerializeField]
	float shootZoom;
	[SerializeField]
	float shootSmooth;
	[SerializeField]
	float stableSmooth;
	[SerializeField]
	float stableTime;

	/* Weapon Settings - Audio */
	[Header("Audio")]
    [SerializeField]
    AudioClip[] shootSounds;
	[SerializeField]
	AudioClip nullAmmoSound;
    /// <summary>
    /// Cleared for 0.2 seconds by EmptySoundPlay, so the empty click does not repeat every frame
    /// while the fire input stays true.
    /// </summary>
    bool canPlayEmptySound = true;
	[SerializeField]
    private AudioClip reloadSound;
    [SerializeField]
    private AudioClip upSound;
    [SerializeField]
    private bool isReloadSound;
    [SerializeField]
    private float reloadDelay = 0.1f;
	[SerializeField]
	float shootVolume;
	[SerializeField]
    private float reloadVolume;
	/// <summary>
	/// Shot and empty sounds play here; reload sounds go to holderSource and the raise sound to
	/// playerSource.
	/// </summary>
	AudioSource source;
	[SerializeField]
	AudioSource holderSource;
	[SerializeField]
	AudioSource playerSource;
    [Header("Sound Detections")]
    [SerializeField]
    private bool hasSoundDetection = true;
    [SerializeField]
    private float soundRadius = 5f;
    [SerializeField]
    private SphereCollider soundCollider;
    [SerializeField]
    private float colliderStopDelay = 0.1f;

	// Crosshair
	[Header("Crosshair")]
	private Crosshair crosshair;
	private Image crosshairImage;
    [SerializeField]
    private Sprite crosshairSprite;
    [SerializeField][Header("Animations")]
	private Animator animator;
	[SerializeField]
	private string shootAnimationName;
    [SerializeField]
    private WeaponSwitching switching;

	/// <summary>
	/// Time.time of the most recent shot; both a new shot and energy regeneration need more than 1
	/// / fireRate seconds since it.
	/// </summary>
	float nextFire;
	bool canShoot;
	Camera cam;
    
    // Class
    public CameraShake cameraHolder;
    [SerializeField]
    private AmmoSystem ammoSystem;
    // Variables
    private TrailRenderer trace; // Глобальная переменная для хранения ссылки на текущий трейл
    private RaycastHit rayHit;
    // Enums
    private enum _GunType {Auto, Semi}
    enum _AmmoType
    {
	    None, Bullets, Shells, Rockets, Energy, Plasma, Fuel, VoidEnergy
    }
    
    /// <summary>
    /// Animator, inputManager, switching, ammoSystem and cameraHolder are reassigned from the
    /// hierarchy even when set in the Inspector; holderSource is looked up only if left empty. A
    /// Crosshair must exist in the scene, since its Image is read at once.
    /// </summary>
    private void Awake()
	{
		cam = Camera.main;
		controls = InputManager.Instance;
		// Sound
		source = GetComponent<AudioSource>();
		if (holderSource == null) holderSource = GetComponentInParent<AudioSource>();
		animator = GetComponent<Animator>();
		inputManager = GetComponent<InputManager>();
		switching = GetComponentInParent<WeaponSwitching>();
        ammoSystem = GetComponentInParent<AmmoSystem>();
        cameraHolder = GetComponentInParent<CameraShake>();
        crosshair = FindAnyObjectByType<Crosshair>();
        crosshairImage = crosshair.GetComponent<Image>();
	}
    
	private void Start()
	{
		canShoot = true;
        // Laser
        if (ammoType == _AmmoType.Energy)
        {
	        laserTracerSprite.SetActive(false);
        }
		// Sprites
		crosshairImage.sprite = crosshairSprite;
    }
	private void Update()
    {
        // Energy grows by one unit per frame, not per second, so at 60 fps it gains 60 units a
        // second; any shot within the fire-rate gap pauses it.
        if (ammoSystem.energy < ammoSystem.energyMax && Time.time - nextFire > 1f / fireRate && !GlobalLogic.isPaused)
        {
            ammoSystem.energy++;
        }

        if (ammoType == _AmmoType.Bullets)
        {
            ammo = ammoSystem.bullets;
        }

        if (ammoType == _AmmoType.Shells)
        {
            ammo = ammoSystem.shells;
        }

        if (ammoType == _AmmoType.Rockets)
        {
            ammo = ammoSystem.rockets;
        }
        
        if (ammoType == _AmmoType.Energy)
        {
            ammo = ammoSystem.energy;
        }
        
        if (ammoType == _AmmoType.Plasma)
        {
            ammo = ammoSystem.plasma;
        }
        
        if (ammoType == _AmmoType.Fuel)
        {
            ammo = ammoSystem.fuel;
        }
        
        if (ammoType == _AmmoType.VoidEnergy)
        {
            ammo = ammoSystem.voidEnergy;
        }

        // Firing is blocked while the weapon is being raised (canShoot false) or while the game is
        // paused.
        if (canShoot && !GlobalLogic.isPaused)
        {
	        // Auto guns fire on inputManager.fire and Semi guns on inputManager.firePress; both
	        // need strictly more than 1 / fireRate seconds since the last shot, so fireRate 8
	        // means a gap over 0.125 s.
	        if (gunType == _GunType.Auto && inputManager.fire && Time.time - nextFire > 1f / fireRate)
	        {
		        // With ammo 2 and ammoUse 3 this fails; a None weapon still fires through the next
		        // branch, and any other type plays the empty click.
		        if (ammo >= ammoUse)
		        {
			        animator.Play(shootAnimationName);
			        if (!hasProjectile)
			        {
				        Shoot();
			        }
			        else
			        {
				        ProjectileShoot();
			        }
		        }
		        else if (ammoType == _AmmoType.None)
		        {
			        animator.Play(shootAnimationName);
			        if (!hasProjectile)
			        {
				        Shoot();

			        }
			        else
			        {
				        ProjectileShoot();
			        }
		        }
		        else if (canPlayEmptySound)
		        {
			        StartCoroutine(EmptySoundPlay());
		        }
	        }

	        if (gunType == _GunType.Semi && inputManager.firePress && Time.time - nextFire > 1f / fireRate)
	        {
		        if (ammo >= ammoUse)
		        {
			        // Semi shots cross-fade into the animation over 0.05 s, where Auto shots
			        // restart it with Play.
			        animator.CrossFadeInFixedTime(shootAnimationName, 0.05f);
			        if (!hasProjectile)
			        {
				        Shoot();
			        }
			        else
			        {
				        ProjectileShoot();
			        }
		        }
		        else if (ammoType == _AmmoType.None)
		        {
			        animator.CrossFadeInFixedTime(shootAnimationName, 0.05f);
			        if (!hasProjectile)
			        {
				        Shoot();

			        }
			        else
			        {
				        ProjectileShoot();
			        }
		        }
		        else if (canPlayEmptySound)
		        {
			        StartCoroutine(EmptySoundPlay());
		        }
	        }
	        
        }
        
        
        
        // The label refreshes every frame, even while paused or unable to fire.
        ammoText.SetText(ammo + ""); 
    }
	/// <summary>
	/// WaitForSeconds uses scaled time, so with the weapon wheel's time scale of 0.05 the 0.2 s
	/// lockout lasts 4 real seconds.
	/// </summary>
	IEnumerator EmptySoundPlay()
	{
		canPlayEmptySound = false;
		source.PlayOneShot(nullAmmoSound);
		yield return new WaitForSeconds(0.2f);
		canPlayEmptySound = true;
	}
	/// <summary>
	/// Each pellet repeats the sound-collider, zoom, shake and raycast steps, while ammo and the
	/// shot sound are charged once per pull.
	/// </summary>
	public void Shoot()
	{
		nextFire = Time.time;
		// Sound Detection
		if (hasSoundDetection)
		{
			// Each pellet schedules its own turn-off after colliderStopDelay.
			soundCollider.enabled = true;
			StartCoroutine(ShootSoundColliderStop());
		}
        
        // One Lerp step toward shootZoom: with shootSmooth 10 at 60 fps, t is about 0.17, so the
        // FOV moves a sixth of the way per pellet.
        cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, shootZoom ,shootSmooth * Time.deltaTime);
		StartCoroutine(CamStable());
		StartCoroutine(cameraHolder.Shake(shakeDuration, shakeMagnitude));
		// Сalculation of random vector spread
		float spreadValueX = Random.Range(-spreadX, spreadX);
		float spreadValueY = Random.Range(-spreadY, spreadY);
		float spreadValueZ = Random.Range(-spreadZ, spreadZ);

		// Compute the ray direction with the random spread offset
		Vector3 rayDirection = cam.transform.forward + new Vector3(spreadValueX, spreadValueY, spreadValueZ);

		// Shoot the ray
		RaycastHit rayHit;
		// Only colliders on layerMask within range count; on a miss nothing is spawned and no
		// tracer is drawn.
		if (Physics.Raycast(cam.transform.position, rayDirection, out rayHit, range, layerMask))
		{
			// Check if the ray hits an enemy
			if (rayHit.collider.GetComponent<Enemy>() != null && (rayHit.collider.GetComponent<Door>() == null))
			{
				// Enemy objects without a Door get blood on every hit, but take damage only while
				// isDeath is false.
				Instantiate(bloodImpactEffect, rayHit.point, Quaternion.identity);
				
				// Damaging enemies
				if (rayHit.collider.GetComponent<Enemy>().isDeath == false)
				{
					rayHit.collider.gameObject.GetComponent<Enemy>().Hurt(damage);
				}
			}
			else if (rayHit.collider.GetComponent<Destructive>() != null)
			{
				// Destructive objects take the same damage and get the generic impact effect.
				rayHit.collider.GetComponent<Destructive>().TakeDamageSimple(damage);
				// Spawn the impact effect
				Instantiate(impactEffect, rayHit.point, Quaternion.identity);
			}
			else
			{
				// Neither Enemy nor Destructive: EnemyController is tried first, then EnemyAI, and
				// anything else counts as a plain surface.
				if (rayHit.collider.TryGetComponent(out EnemyController enemy))
				{
					enemy.TakeDamage(damage);
					if (enemy.hasBlood)
					{
						Instantiate(bloodImpactEffect, rayHit.point, Quaternion.identity);
						Instantiate(bloodSplash, rayHit.point, Quaternion.LookRotation(rayHit.normal));
					}
					else
					{
						Instantiate(impactEffect, rayHit.point, Quaternion.identity);
					}
				}
				else if (rayHit.collider.TryGetComponent(out EnemyAI enemyAI))
				{
					enemyAI.TakeDamage(damage);
					Instantiate(enemyAI.hasBlood ? bloodImpactEffect : impactEffect, rayHit.point, Quaternion.identity);
				}
				else
				{
					Instantiate(impactEffect, rayHit.point, Quaternion.identity);
					// The hole faces along the surface normal and is parented to the hit collider,
					// so it follows that object when it moves.
					Instantiate(bulletHole, rayHit.point, Quaternion.LookRotation(rayHit.normal))
						.transform.parent = rayHit.collider.transform;
				}
			}
			if (hasTracer)
			{
				// The trail spawns at the muzzle, AddPosition records that start point, and moving
				// it to the hit point makes it span muzzle to impact.
				trace = Instantiate(tracer, shootPoint.position, Quaternion.identity);
				trace.AddPosition(shootPoint.position);
				trace.transform.parent = shootPoint.transform;
				trace.transform.position = rayHit.point;
				
				
				trace.transform.parent = shootPoint.transform;
				trace.transform.LookAt(rayHit.point);

			}
		}
		// With bulletsPerTap 6, calls one to five raise bulletLeft to 1..5 and recurse; the sixth
		// sets it to 6, resets it to 0 and charges ammo, so the unwinding calls see 0 and charge
		// nothing.
		bulletLeft++;
		if (bulletLeft < bulletsPerTap)
		{
			Shoot();
		}
		if (bulletLeft >= bulletsPerTap)
		{
			bulletLeft = 0;
			if (ammoType == _AmmoType.Bullets)
			{
				// The string names the AmmoSystem pool; VoidEnergy passes "Void".
				ammoSystem.AmmoSubtract(ammoUse, "Bullets");
				ShootSound();
			}
			
			if (ammoType == _AmmoType.Shells)
			{
				ammoSystem.AmmoSubtract(ammoUse, "Shells");
				ShootSound();
			}
			
			if (ammoType == _AmmoType.Rockets)
            {
                ammoSystem.AmmoSubtract(ammoUse, "Rockets");
                ShootSound();
            }
            
            if (ammoType == _AmmoType.Energy)
            {
                ammoSystem.AmmoSubtract(ammoUse, "Energy");
                ShootSound();
            }
            
            if (ammoType == _AmmoType.Plasma)
            {
                ammoSystem.AmmoSubtract(ammoUse, "Plasma");
                ShootSound();
            }
            
            if (ammoType == _AmmoType.Fuel)
            {
                ammoSystem.AmmoSubtract(ammoUse, "Fuel");
                ShootSound();
            }
            
            if (ammoType == _AmmoType.VoidEnergy)
            {
                ammoSystem.AmmoSubtract(ammoUse, "Void");
                ShootSound();
            }
            
			if (ammoType == _AmmoType.None)
			{
				// Weapons with no ammo type still play a shot sound but charge nothing.
				ShootSound();
			}
		}
		
	}

	// Laser
	public IEnumerator laserStable()

	{
		yield return new WaitForSeconds(0.05f);
		laserTracerSprite.SetActive(false);
	}
	/// <summary>
	/// Spawns one projectile per pellet at shootPoint with an angular spread, using the same
	/// bulletLeft recursion and once-per-pull charge as Shoot; it neither raycasts nor enables the
	/// sound collider.
	/// </summary>
	public void ProjectileShoot()
	{
		nextFire = Time.time;

		// Сalculation of random vector spread
		Instantiate(projectile, shootPoint.transform.position, CalculateProjectileSpread(shootPoint.transform.rotation, spreadX));

		cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, shootZoom, shootSmooth * Time.deltaTime);
		StartCoroutine(CamStable());
		StartCoroutine(cameraHolder.Shake(shakeDuration, shakeMagnitude));
		float spreadValueX = Random.Range(-spreadX, spreadX);
		float spreadValueY = Random.Range(-spreadY, spreadY);
		float spreadValueZ = Random.Range(-spreadZ, spreadZ);

		// Compute the ray direction with the random spread offset
		Vector3 rayDirection = cam.transform.forward + new Vector3(spreadValueX, spreadValueY, spreadValueZ);
		bulletLeft++;
		if (bulletLeft < bulletsPerTap)
		{
			ProjectileShoot();
		}
		if (bulletLeft >= bulletsPerTap)
		{
			bulletLeft = 0;
			if (ammoType == _AmmoType.Bullets)
			{
				ammoSystem.AmmoSubtract(ammoUse, "Bullets");
				ShootSound();
			}
			
			if (ammoType == _AmmoType.Shells)
			{
				ammoSystem.AmmoSubtract(ammoUse, "Shells");
				ShootSound();
			}
			
			if (ammoType == _AmmoType.Rockets)
            {
                ammoSystem.AmmoSubtract(ammoUse, "Rockets");
                ShootSound();
            }
            
            if (ammoType == _AmmoType.Energy)
            {
                ammoSystem.AmmoSubtract(ammoUse, "Energy");
                ShootSound();
            }
            
            if (ammoType == _AmmoType.Plasma)
            {
                ammoSystem.AmmoSubtract(ammoUse, "Plasma");
                ShootSound();
            }
            
            if (ammoType == _AmmoType.Fuel)
            {
                ammoSystem.AmmoSubtract(ammoUse, "Fuel");
                ShootSound();
            }
            
            if (ammoType == _AmmoType.VoidEnergy)
            {
                ammoSystem.AmmoSubtract(ammoUse, "Void");
                ShootSound();
            }
			if (ammoType == _AmmoType.None)
			{
				ShootSound();
			}
		}
		
	}
	/// <summary>
	/// Adds random Euler offsets in degrees: pitch within a quarter of maxSpread, yaw within the
	/// full value, roll unchanged. For example, maxSpread 8 gives pitch ±2° and yaw ±8°.
	/// </summary>
	private Quaternion CalculateProjectileSpread(Quaternion originalRotation, float maxSpread)
	{
		float spreadValueX = Random.Range(-maxSpread, maxSpread)/4;
		float spreadValueY = Random.Range(-maxSpread, maxSpread);

		// Rotate the original rotation with the random spread angle
		Quaternion spreadRotation = Quaternion.Euler(originalRotation.eulerAngles + new Vector3(spreadValueX, spreadValueY, 0f));

		return spreadRotation;
	}

	// FOV LOGIC
	private IEnumerator CamStable()
	{
		// Every shot starts its own instance, so during rapid fire several can ease the FOV toward
		// normalZoom at once; each stops within 0.01 of it.
		yield return new WaitForSeconds(stableTime);
		while (Mathf.Abs(cam.fieldOfView - normalZoom) > 0.01f)
		{
			cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, normalZoom, stableSmooth * Time.deltaTime);
			yield return null;
		}
	}

	IEnumerator ShootSoundColliderStop()
	{
		yield return new WaitForSeconds(colliderStopDelay);
		soundCollider.enabled = false;
	}

    private void ShootSound()
	{
		// The int overload of Random.Range excludes its upper bound, so every index from 0 to
		// Length - 1 can come up; an empty array throws.
		AudioClip clip = shootSounds[Random.Range(0, shootSounds.Length)];
		source.PlayOneShot(clip, shootVolume);
		if (isReloadSound)
		{
			// Scheduled by method name, so ReloadSoundPlay must keep this exact name.
			Invoke("ReloadSoundPlay", reloadDelay);
		}
	}
	void ReloadSoundPlay()
	{
		holderSource.PlayOneShot(reloadSound, reloadVolume);
	}
	// WEAPON UP LOGIC
    void OnEnable()
    {
	    // Runs each time WeaponSwitching activates this child; on the first enable it runs after
	    // Awake, so crosshairImage is already set.
	    playerSource.PlayOneShot(upSound, 1f);
	    // NOT READY
	    canShoot = false;
		switching.readySwap = false;
		GlobalLogic.canChangeWeapon = false;
    	// Started by name, so WeaponReady must keep this exact name.
    	StartCoroutine("WeaponReady");

    	// Crosshair change
		crosshairImage.sprite = crosshairSprite;
    }
    /// <summary>
    /// If the object is deactivated before timeToUp passes, Unity stops this coroutine; the next
    /// OnEnable starts a fresh one.
    /// </summary>
    IEnumerator WeaponReady()
    {
    	yield return new WaitForSeconds(timeToUp);
    	canShoot = true;
		switching.readySwap = true;
		GlobalLogic.canChangeWeapon = true;

    }
}
