/*
 * Grants the player an item when the player's collider enters this object's trigger. The item can
 * be ammo, health or armor, keys, weapons, capacity upgrades or an extra life, depending on which
 * category flags are set in the inspector. OnTriggerEnter checks each enabled category in turn.
 * For every grant that applies, it changes the player's AmmoSystem, HealthSystem, KeysSystem,
 * WeaponSwitching or LivesSystem, plays a sound, hides the sprite, adds an entry through
 * SpawnItemLog and schedules the object's destruction one second later. The isPicked flag is the
 * state shared across calls: once any grant succeeds, later trigger entries are ignored while the
 * object waits to be destroyed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

/// <summary>
/// The pickup plays its sound through its own AudioSource, which Awake fetches, so that component
/// has to exist on this object.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class Pickup : MonoBehaviour
{
    /// <summary>
    /// The category flags are checked independently rather than as alternatives, so one pickup with
    /// several flags set can grant from several categories in a single touch.
    /// </summary>
    public bool isAmmo;
    public bool isHealth;
    public bool isKey;
    public bool isWeapon;
    public bool isHealthUpgrade;
    public bool isArmorUpgrade;
    public bool isWeaponUpgrade;
    /// <summary>
    /// Becomes true on the first successful grant. It keeps the pickup from granting again during
    /// the one second before Destroy removes the object, while the collider is still active.
    /// </summary>
    bool isPicked = false;


    /// <summary>
    /// Amount added per ammo type; a value of zero or less skips that type. More than one type can
    /// be nonzero, and each one below its maximum is granted in the same touch.
    /// </summary>
    [Header("Ammo")]
    [SerializeField] int bulletCount;
    [SerializeField] int shellsCount;
    [SerializeField] int rocketCount;
    [SerializeField] int plasmaCount;
    [SerializeField] int fuelCount;
    [SerializeField] int voidCount;

    [Header("Health & Ammo")]
    [SerializeField] int healthCount;
    /// <summary>
    /// Armor is added exactly as set here, while healthCount is scaled by difficulty in
    /// OnTriggerEnter.
    /// </summary>
    [SerializeField] int armorCount;

    /// <summary>
    /// Amounts added to maxHealth and maxArmor by the two upgrade categories; the current value is
    /// then refilled with a fixed call of 1000.
    /// </summary>
    [Header("Upgrades")]
    [SerializeField] int healthUpgradeCount;
    [SerializeField] int armorUpgradeCount;

    //upgrades
    [SerializeField] int bulletsUpgradeCount;
    [SerializeField] int shellsUpgradeCount;
    [SerializeField] int rocketsUpgradeCount;
    /// <summary>
    /// Added to energyMax, the cap for the Energy ammo that the laser pickup grants.
    /// </summary>
    [SerializeField] int energyCapacityUpgradeCount;
    [SerializeField] int plasmaUpgradeCount;
    [SerializeField] int fuelUpgradeCount;


    /// <summary>
    /// Each set key flag unlocks its color on the player's KeysSystem; the pickup is consumed even
    /// if the player already holds that key.
    /// </summary>
    [Header("Key")]
    [SerializeField] bool isBlueKey;
    [SerializeField] bool isRedKey;
    [SerializeField] bool isYellowKey;

    //GIVE WEAPON SECTION
    [Header("Weapon")]
    [SerializeField] bool pistol;
    [SerializeField] bool shotgun;
    [SerializeField] bool minigun;
    [SerializeField] bool rocketLauncher;
    [SerializeField] bool laser;
    [SerializeField] bool plasma;
    [SerializeField] bool flamethrower;
    [SerializeField] bool butterfly;

    //LIVES
    [Header("Lives")]
    [SerializeField] bool isLive;

    [Header("Strings")]
    [SerializeField]
    string text;


    [Header("Audio")]
    [SerializeField] AudioSource source;
    [SerializeField] AudioClip clip;
    /// <summary>
    /// Passed to BackgroundMusic.Unmute right after the upgrade and extra-life pickups call Mute.
    /// </summary>
    [SerializeField] float unmuteDelay;


    /// <summary>
    /// Used only by SpawnItemLog: spriteUI is the icon for the item log entry, logKey selects the
    /// localized name from the PickupLog table and countText is written in front of it.
    /// </summary>
    [Header("Item Holder")]
    [SerializeField] Sprite spriteUI;
    [SerializeField] string logKey;
    [SerializeField] string countText;

    /// <summary>
    /// Disabling this renderer makes the pickup vanish at once while the object lingers for its
    /// sound.
    /// </summary>
    SpriteRenderer sprite;

    private void Awake()
    {
        // Replaces any inspector assignment with the AudioSource on this object; the sprite lookup
        // below searches this object first, then its children.
        source = GetComponent<AudioSource>();
        sprite = GetComponentInChildren<SpriteRenderer>();
    }
    /// <summary>
    /// Invoked on every player entry while isPicked is false, before any category is checked, so it
    /// also fires when the player's stats are full and nothing is granted.
    /// </summary>
    [SerializeField]
    UnityEvent OnPickup;
   

    /// <summary>
    /// The player's HealthSystem and KeysSystem are read from the collider's own object with
    /// GetComponent, while AmmoSystem, WeaponSwitching, LivesSystem, UpgradeSound and UpgradeEffect
    /// may sit on that object or its children.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {

        if (other.CompareTag("Player") && isPicked == false)
        {
            OnPickup?.Invoke();
            // Each ammo type is granted only while the player's count is below its maximum. Once a
            // type is full it is skipped, and if nothing else applies the pickup stays in place to
            // be collected later.
            if (isAmmo)
            {

                // AmmoSystem is looked up again for every read and call, so it must be present on
                // the player or one of its children.
                if (bulletCount > 0 && other.GetComponentInChildren<AmmoSystem>().bullets < other.GetComponentInChildren<AmmoSystem>().bulletMax)
                {
                    other.GetComponentInChildren<AmmoSystem>().AmmoAdd(bulletCount, "Bullets");
                    // The Pickup coroutine is started by name on the player's HealthSystem, so it
                    // runs on that component and is not stopped when this object is destroyed.
                    other.GetComponent<HealthSystem>().StartCoroutine("Pickup");
                    Debug.Log("Bullets");
                    source.PlayOneShot(clip);
                    sprite.enabled = false;
                    isPicked = true;
                    SpawnItemLog();
                    // The one-second delay lets the clip started on this object's AudioSource keep
                    // playing. Each successful branch repeats the same steps: sound, hidden
                    // sprite, isPicked, log entry and delayed destroy.
                    Destroy(gameObject, 1);

                }
                // If bullets were granted above, this branch can still run in the same call,
                // replaying the sound, adding a second log entry and calling Destroy again.
                if (shellsCount > 0 && other.GetComponentInChildren<AmmoSystem>().shells < other.GetComponentInChildren<AmmoSystem>().shellMax)
                {
                    other.GetComponentInChildren<AmmoSystem>().AmmoAdd(shellsCount, "Shells");
                    other.GetComponent<HealthSystem>().StartCoroutine("Pickup");
                    Debug.Log("Shells");
                    source.PlayOneShot(clip);
                    sprite.enabled = false;
                    isPicked = true;
                    SpawnItemLog();
                    Destroy(gameObject, 1);
                }
                if (rocketCount > 0 && other.GetComponentInChildren<AmmoSystem>().rockets < other.GetComponentInChildren<AmmoSystem>().rocketsMax)
                {
                    other.GetComponentInChildren<AmmoSystem>().AmmoAdd(rocketCount, "Rockets");
                    other.GetComponent<HealthSystem>().StartCoroutine("Pickup");
                    Debug.Log("Rockets");
                    source.PlayOneShot(clip);
                    sprite.enabled = false;
                    isPicked = true;
                    SpawnItemLog();
                    Destroy(gameObject, 1);
                }
                if (plasmaCount > 0 && other.GetComponentInChildren<AmmoSystem>().plasma < other.GetComponentInChildren<AmmoSystem>().plasmaMax)
                {
                    other.GetComponentInChildren<AmmoSystem>().AmmoAdd(plasmaCount, "Plasma");
                    other.GetComponent<HealthSystem>().StartCoroutine("Pickup");
                    Debug.Log("Plasma");
                    source.PlayOneShot(clip);
                    sprite.enabled = false;
                    isPicked = true;
                    SpawnItemLog();
                    Destroy(gameObject, 1);
                }
                if (fuelCount > 0 && other.GetComponentInChildren<AmmoSystem>().fuel < other.GetComponentInChildren<AmmoSystem>().fuelMax)
                {
                    other.GetComponentInChildren<AmmoSystem>().AmmoAdd(fuelCount, "Fuel");
                    other.GetComponent<HealthSystem>().StartCoroutine("Pickup");
                    Debug.Log("Fuel");
                    source.PlayOneShot(clip);
                    sprite.enabled = false;
                    isPicked = true;
                    SpawnItemLog();
                    Destroy(gameObject, 1);

                }
                if (voidCount > 0 && other.GetComponentInChildren<AmmoSystem>().voidEnergy < other.GetComponentInChildren<AmmoSystem>().voidEnergyMax)
                {
                    other.GetComponentInChildren<AmmoSystem>().AmmoAdd(voidCount, "Void");
                    other.GetComponent<HealthSystem>().StartCoroutine("Pickup");
                    Debug.Log("Void");
                    source.PlayOneShot(clip);
                    sprite.enabled = false;
                    isPicked = true;
                    SpawnItemLog();
                    Destroy(gameObject, 1);

                }
            }


            // Health and armor share this flag; each is granted on its own if its count is
            // positive and the player is below the matching maximum.
            if (isHealth)
            {

                // Easy doubles healing, normal and hard leave it unchanged, and any other
                // difficulty halves it. With healthCount 25: easy heals 50, hard 25, and the
                // lowest setting 12, since RoundToInt(12.5) rounds to the even value.
                float multiplier = 1;
                if (Difficulty.instance.currentDifficulty == DifficultyType.easy)
                {
                    multiplier = 2f;
                }
                else if (Difficulty.instance.currentDifficulty == DifficultyType.normal || Difficulty.instance.currentDifficulty == DifficultyType.hard)
                {
                    multiplier = 1f;
                }
                else
                {
                    multiplier = 0.5f;
                }

                // The check compares health to maxHealth before any scaling, so the pickup is
                // taken whenever any health is missing, and Heal receives the rounded, scaled
                // amount.
                if (healthCount > 0 && other.GetComponent<HealthSystem>().health < other.GetComponent<HealthSystem>().maxHealth)
                {
                    other.GetComponent<HealthSystem>().Heal(Mathf.RoundToInt(healthCount * multiplier));
                    other.GetComponent<HealthSystem>().StartCoroutine("Pickup");
                    source.PlayOneShot(clip);
                    sprite.enabled = false;
                    isPicked = true;
                    SpawnItemLog();
                    Destroy(gameObject, 1);

                }
                if (armorCount > 0 && other.GetComponent<HealthSystem>().armor < other.GetComponent<HealthSystem>().maxArmor)
                {
                    other.GetComponent<HealthSystem>().ArmorDeal(armorCount);
                    // Armor starts the MutagenPickup coroutine on the HealthSystem instead of
                    // Pickup.
                    other.GetComponent<HealthSystem>().StartCoroutine("MutagenPickup");
                    source.PlayOneShot(clip);
                    sprite.enabled = false;
                    isPicked = true;
                    SpawnItemLog();
                    Destroy(gameObject, 1);
                }

            }


            if (isKey)
            {

                // A key needs a KeysSystem on the collider's own object; without one this branch
                // does nothing and the pickup stays.
                if (isBlueKey && other.GetComponent<KeysSystem>())
                {
                    other.GetComponent<KeysSystem>().blueKey = true;
                    other.GetComponent<HealthSystem>().StartCoroutine("Pickup");
                    source.PlayOneShot(clip);
                    sprite.enabled = false;
                    isPicked = true;
                    SpawnItemLog();
                    Destroy(gameObject, 1);
                }
                if (isRedKey && other.GetComponent<KeysSystem>())
                {
                    other.GetComponent<KeysSystem>().redKey = true;
                    other.GetComponent<HealthSystem>().StartCoroutine("Pickup");
                    source.PlayOneShot(clip);
                    sprite.enabled = false;
                    isPicked = true;
                    SpawnItemLog();
                    Destroy(gameObject, 1);
                }
                if (isYellowKey && other.GetComponent<KeysSystem>())
                {
                    other.GetComponent<KeysSystem>().yellowKey = true;
                    other.GetComponent<HealthSystem>().StartCoroutine("Pickup");
                    source.PlayOneShot(clip);
                    sprite.enabled = false;
                    isPicked = true;
                    SpawnItemLog();
                    Destroy(gameObject, 1);
                }
            }

            // Weapon pickups have no fullness check: a weapon already owned still gives its fixed
            // ammo, and the pickup is always consumed. When GlobalLogic.canChangeWeapon is true, a
            // newly gained weapon becomes selectedWeapon, numbered 1 for the pistol through 8 for
            // the butterfly.
            if (isWeapon)
            {
                if (pistol)
                {

                    if (other.GetComponentInChildren<WeaponSwitching>().hasPistol == false)
                    {
                        // Guarded by the has flag above, so maxWeaponCount grows only once per
                        // weapon type.
                        other.GetComponentInChildren<WeaponSwitching>().maxWeaponCount += 1;
                        other.GetComponentInChildren<WeaponSwitching>().hasPistol = true;
                        if (GlobalLogic.canChangeWeapon)
                        {
                            other.GetComponentInChildren<WeaponSwitching>().selectedWeapon = 1;
                        }
                    }

                    // Pistol ammo is a fixed 14 bullets, not bulletCount. The other weapons
                    // likewise add fixed amounts, except the rocket launcher.
                    other.GetComponentInChildren<AmmoSystem>().AmmoAdd(14, "Bullets");
                    other.GetComponent<HealthSystem>().StartCoroutine("Pickup");
                    source.PlayOneShot(clip);
                    sprite.enabled = false;
                    isPicked = true;
                    SpawnItemLog();
                    Destroy(gameObject, 1);
                }
                if (shotgun)
                {
                    if (other.GetComponentInChildren<WeaponSwitching>().hasShotgun == false)
                    {
                        other.GetComponentInChildren<WeaponSwitching>().maxWeaponCount += 1;
                        other.GetComponentInChildren<WeaponSwitching>().hasShotgun = true;
                        if (GlobalLogic.canChangeWeapon)
                        {
                            other.GetComponentInChildren<WeaponSwitching>().selectedWeapon = 2;
                        }
                    }
                    other.GetComponentInChildren<AmmoSystem>().AmmoAdd(8, "Shells");
                    other.GetComponent<HealthSystem>().StartCoroutine("Pickup");
                    source.PlayOneShot(clip);
                    sprite.enabled = false;
                    isPicked = true;
                    SpawnItemLog();
                    Destroy(gameObject, 1);
                }
                if (minigun)
                {
                    if (other.GetComponentInChildren<WeaponSwitching>().hasMinigun == false)
                    {
                        other.GetComponentInChildren<WeaponSwitching>().maxWeaponCount += 1;
                        other.GetComponentInChildren<WeaponSwitching>().hasMinigun = true;
                        if (GlobalLogic.canChangeWeapon)
                        {
                            other.GetComponentInChildren<WeaponSwitching>().selectedWeapon = 3;
                        }
                    }
                    other.GetComponentInChildren<AmmoSystem>().AmmoAdd(50, "Bullets");
                    other.GetComponent<HealthSystem>().StartCoroutine("Pickup");
                    source.PlayOneShot(clip);
                    sprite.enabled = false;
                    isPicked = true;
                    SpawnItemLog();
                    Destroy(gameObject, 1);
                }
                if (rocketLauncher)
                {
                    if (other.GetComponentInChildren<WeaponSwitching>().hasRocket == false)
                    {
                        other.GetComponentInChildren<WeaponSwitching>().maxWeaponCount += 1;
                        other.GetComponentInChildren<WeaponSwitching>().hasRocket = true;
                        if (GlobalLogic.canChangeWeapon)
                        {
                            other.GetComponentInChildren<WeaponSwitching>().selectedWeapon = 4;
                        }
                    }
                    // The rocket launcher reuses rocketCount from the Ammo section, so that one
                    // field sets the rockets given by both the ammo and the weapon branches.
                    other.GetComponentInChildren<AmmoSystem>().AmmoAdd(rocketCount, "Rockets");
                    other.GetComponent<HealthSystem>().StartCoroutine("Pickup");
                    source.PlayOneShot(clip);

                    sprite.enabled = false;
                    isPicked = true;
                    SpawnItemLog();
                    Destroy(gameObject, 1);
                }
                if (laser)
                {
                    if (other.GetComponentInChildren<WeaponSwitching>().hasLaser == false)
                    {
                        other.GetComponentInChildren<WeaponSwitching>().maxWeaponCount += 1;
                        other.GetComponentInChildren<WeaponSwitching>().hasLaser = true;
                        if (GlobalLogic.canChangeWeapon)
                        {
                            other.GetComponentInChildren<WeaponSwitching>().selectedWeapon = 5;
                        }
                    }
                    other.GetComponentInChildren<AmmoSystem>().AmmoAdd(50, "Energy");
                    other.GetComponent<HealthSystem>().StartCoroutine("Pickup");
                    source.PlayOneShot(clip);
                    sprite.enabled = false;
                    isPicked = true;
                    SpawnItemLog();
                    Destroy(gameObject, 1);
                }
                if (plasma)
                {
                    if (other.GetComponentInChildren<WeaponSwitching>().hasPlasma == false)
                    {
                        other.GetComponentInChildren<WeaponSwitching>().maxWeaponCount += 1;
                        other.GetComponentInChildren<WeaponSwitching>().hasPlasma = true;
                        if (GlobalLogic.canChangeWeapon)
                        {
                            other.GetComponentInChildren<WeaponSwitching>().selectedWeapon = 6;
                        }
                    }
                    other.GetComponentInChildren<AmmoSystem>().AmmoAdd(50, "Plasma");
                    other.GetComponent<HealthSystem>().StartCoroutine("Pickup");
                    source.PlayOneShot(clip);
                    sprite.enabled = false;
                    isPicked = true;
                    SpawnItemLog();
                    Destroy(gameObject, 1);
                }
                if (flamethrower)
                {
                    if (other.GetComponentInChildren<WeaponSwitching>().hasFlame == false)
                    {
                        other.GetComponentInChildren<WeaponSwitching>().maxWeaponCount += 1;
                        other.GetComponentInChildren<WeaponSwitching>().hasFlame = true;
                        if (GlobalLogic.canChangeWeapon)
                        {
                            other.GetComponentInChildren<WeaponSwitching>().selectedWeapon = 7;
                        }
                    }
                    other.GetComponentInChildren<AmmoSystem>().AmmoAdd(200, "Fuel");
                    other.GetComponent<HealthSystem>().StartCoroutine("Pickup");
                    source.PlayOneShot(clip);
                    sprite.enabled = false;
                    isPicked = true;
                    SpawnItemLog();
                    Destroy(gameObject, 1);
                }
                if (butterfly)
                {
                    if (other.GetComponentInChildren<WeaponSwitching>().hasButterfly == false)
                    {
                        other.GetComponentInChildren<WeaponSwitching>().maxWeaponCount += 1;
                        other.GetComponentInChildren<WeaponSwitching>().hasButterfly = true;
                        if (GlobalLogic.canChangeWeapon)
                        {
                            other.GetComponentInChildren<WeaponSwitching>().selectedWeapon = 8;

                        }
                    }
                    other.GetComponentInChildren<AmmoSystem>().AmmoAdd(50, "Void");
                    other.GetComponent<HealthSystem>().StartCoroutine("Pickup");
                    source.PlayOneShot(clip);
                    sprite.enabled = false;
                    isPicked = true;
                    SpawnItemLog();
                    Destroy(gameObject, 1);
                }
            }

            // Upgrade pickups have no condition beyond the flag, so they are always consumed on
            // the first player touch. Their sound plays on the player's UpgradeSound AudioSource
            // rather than this object's, and the background music is muted and handed unmuteDelay.
            if (isHealthUpgrade)
            {
                // maxHealth is raised before the Heal(1000) call so the refill can reach the new
                // cap; for example, a cap of 100 raised by 25 becomes 125.
                other.GetComponent<HealthSystem>().maxHealth += healthUpgradeCount;
                other.GetComponent<HealthSystem>().Heal(1000);
                other.GetComponent<HealthSystem>().StartCoroutine("Pickup");
                // TextNotificator is found by scene search on each call, so one must be present in
                // the scene for these notifications.
                FindObjectOfType<TextNotificator>().SetText("notification-HealthUpgrade");
                other.GetComponentInChildren<UpgradeSound>().GetComponent<AudioSource>().PlayOneShot(clip);
                other.GetComponentInChildren<UpgradeEffect>().Upgrade();

                // FindObjectOfType searches the scene each time, and the result is used without a
                // null check, so a BackgroundMusic must exist in the scene.
                BackgroundMusic musicManager = FindObjectOfType<BackgroundMusic>();
                musicManager.Mute();
                musicManager.Unmute(unmuteDelay);
                sprite.enabled = false;
                isPicked = true;
                SpawnItemLog();
                Destroy(gameObject, 1);

            }

            if (isArmorUpgrade)
            {
                other.GetComponent<HealthSystem>().maxArmor += armorUpgradeCount;
                // Mirrors the health upgrade: maxArmor is raised first, then ArmorDeal(1000)
                // refills toward the new cap.
                other.GetComponent<HealthSystem>().ArmorDeal(1000);
                other.GetComponent<HealthSystem>().StartCoroutine("Pickup");
                FindObjectOfType<TextNotificator>().SetText("notification-MutagenUpgrade");
                other.GetComponentInChildren<UpgradeSound>().GetComponent<AudioSource>().PlayOneShot(clip);
                other.GetComponentInChildren<UpgradeEffect>().Upgrade();

                BackgroundMusic musicManager = FindObjectOfType<BackgroundMusic>();
                musicManager.Mute();
                musicManager.Unmute(unmuteDelay);
                sprite.enabled = false;
                isPicked = true;
                SpawnItemLog();
                Destroy(gameObject, 1);
            }

            if (isWeaponUpgrade)
            {
                // Raises each capacity by its upgrade count; counts left at zero leave that cap
                // unchanged, and current ammo is not changed here.
                other.GetComponentInChildren<AmmoSystem>().bulletMax += bulletsUpgradeCount;
                other.GetComponentInChildren<AmmoSystem>().shellMax += shellsUpgradeCount;
                other.GetComponentInChildren<AmmoSystem>().rocketsMax += rocketsUpgradeCount;
                other.GetComponentInChildren<AmmoSystem>().energyMax += energyCapacityUpgradeCount;
                other.GetComponentInChildren<AmmoSystem>().plasmaMax += plasmaUpgradeCount;
                other.GetComponentInChildren<AmmoSystem>().fuelMax += fuelUpgradeCount;
                // Each nonzero count sends its own SetText key, in the order shells, bullets,
                // energy, rockets, plasma, fuel, so an upgrade covering several types makes
                // several notification calls.
                if (shellsUpgradeCount > 0)
                {
                    FindObjectOfType<TextNotificator>().SetText("notification-shellsUpgrade");
                }
                if (bulletsUpgradeCount > 0)
                {
                    FindObjectOfType<TextNotificator>().SetText("notification-bulletsUpgrade");
                }
                if (energyCapacityUpgradeCount > 0)
                {
                    FindObjectOfType<TextNotificator>().SetText("notification-LaserUpgrade");
                }
                if (rocketsUpgradeCount > 0)
                {
                    FindObjectOfType<TextNotificator>().SetText("notification-rocketsUpgrade");
                }
                if (plasmaUpgradeCount > 0)
                {
                    FindObjectOfType<TextNotificator>().SetText("notification-PlasmaUpgrade");
                }
                if (fuelUpgradeCount > 0)
                {
                    FindObjectOfType<TextNotificator>().SetText("notification-FlameUpgrade");
                }
                other.GetComponent<HealthSystem>().StartCoroutine("Pickup");
                other.GetComponentInChildren<UpgradeSound>().GetComponent<AudioSource>().PlayOneShot(clip);
                other.GetComponentInChildren<UpgradeEffect>().Upgrade();

                BackgroundMusic musicManager = FindObjectOfType<BackgroundMusic>();
                musicManager.Mute();
                musicManager.Unmute(unmuteDelay);
                sprite.enabled = false;
                isPicked = true;
                SpawnItemLog();
                Destroy(gameObject, 1);
            }

            if (isLive)
            {
                // Adds one life on the LivesSystem found on the player or its children; unlike the
                // upgrades, no UpgradeEffect is played.
                other.GetComponentInChildren<LivesSystem>().lives += 1;
                FindObjectOfType<TextNotificator>().SetText("notification-extraLive");
                other.GetComponent<HealthSystem>().StartCoroutine("Pickup");
                other.GetComponentInChildren<UpgradeSound>().GetComponent<AudioSource>().PlayOneShot(clip);


                BackgroundMusic musicManager = FindObjectOfType<BackgroundMusic>();
                musicManager.Mute();
                musicManager.Unmute(unmuteDelay);
                sprite.enabled = false;
                isPicked = true;
                SpawnItemLog();
                Destroy(gameObject, 1);
            }


        }

    }

    /// <summary>
    /// Called after every grant. It builds the item-log text and refreshes the ammo panel so the
    /// display shows the new counts.
    /// </summary>
    public void SpawnItemLog()
    {
        // Looks up logKey in the PickupLog string table and returns its text for the currently
        // selected locale.
        string localizedLog = LocalizationSettings.StringDatabase.GetTable("PickupLog").GetEntry(logKey).GetLocalizedString();
        // countText comes first, with a single space: a countText of "+20" and a localized name of
        // "Shells" give "+20 Shells".
        string text = countText + " " + localizedLog;
        ItemsLog.instance.SpawnItem(spriteUI, text);
        // Refreshed for every pickup category, not only ammo.
        AmmoPanel.instance.Refresh();
    }
}
