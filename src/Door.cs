/*
 * Opens an animated door when the player presses the interaction input inside its trigger, or when
 * an enemy enters a door that needs no key and is not secret. Key doors check the matching colour
 * on the player's key system, show a notification and play a denial sound when it is missing, and
 * fade their key shields on success. Secret doors register with the level counter on wake and,
 * when opened, mute the music for a while and count as discovered. Opening sets a flag that blocks
 * further interaction, then turns off the box collider half a second later.
 */
using UnityEngine;

public class Door : MonoBehaviour
{
    public Animator animator;

    [SerializeField] private bool SecretDoor;
    [SerializeField] private AudioClip secretClip;
    [SerializeField] private Animation openAnimation;
    [SerializeField] private float unmuteDelay;
    [SerializeField] private bool inTrigger;

    [Header("Keys")]
    [SerializeField] private bool blueKey;
    [SerializeField] private bool redKey;
    [SerializeField] private bool yellowKey;

    [Header("Key Shield")]
    [SerializeField] private GameObject keyShieldFront;
    [SerializeField] private GameObject keyShieldBack;

    [Header("Audio")]
    [SerializeField] private AudioSource source;
    [SerializeField] private AudioClip openClip;
    [SerializeField] private AudioClip deniedClip;

    private GameObject player;
    private KeysSystem keysSystem;

    [SerializeField] private bool keyNeeded;
    private InputMaster controls;

    private LevelStatsCounter levelStatus;

    private bool interacted;

    private void Awake()
    {
        // Any key colour locks the door; this only sets keyNeeded to true and never clears a value
        // ticked in the inspector.
        if (blueKey == true || redKey == true || yellowKey == true)
        {
            keyNeeded = true;
        }

        if (SecretDoor)
        {
            levelStatus = FindObjectOfType<LevelStatsCounter>();
            // Each secret door adds one to the level total; levelStatus is only looked up here,
            // and DoorOpen uses it for secret doors.
            levelStatus.maxSecrets++;
        }
        source = GetComponent<AudioSource>();
        player = GameObject.FindGameObjectWithTag("Player");
        controls = InputManager.Instance;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            inTrigger = true;
        }
        // Enemies open doors through DoorOpen without checking interacted, so this path can run
        // again before the collider turns off.
        if (other.GetComponent<EnemyController>() && keyNeeded == false && SecretDoor == false)
        {
            DoorOpen();
        }
    }

    
    private void OnTriggerExit(Collider other)
    {
        if(other.CompareTag("Player"))
        {
            inTrigger = false;
        }
    }

    private void Update()
    {
        // triggered is true only on the frame the input fires, so holding the button opens once.
        if (controls.Player.Interaction.triggered == true && inTrigger == true && interacted == false)
        {
            if (keyNeeded == true)
            {
                // Each colour is checked on its own: a door flagged blue and red, with only the
                // blue key held, opens and still plays the red denial.
                if (blueKey == true)
                {
                    if (Player.Instance.KeysSystem.blueKey == true)
                    {
                        DoorOpen();
                        ShieldOff();
                        Debug.Log("Дверь открыта, есть ключ!");
                    }
                    else
                    {
                        Player.Instance.textNotificator.SetText("notification-blueKey");
                        source.PlayOneShot(deniedClip);
                        Debug.Log("Дверь закрыта!");
                    }
                }
                if (redKey == true)
                {
                    if (Player.Instance.KeysSystem.redKey == true)
                    {
                        Debug.Log("Дверь открыта, есть ключ!");
                        DoorOpen();
                        ShieldOff();
                    }
                    else
                    {
                        Player.Instance.textNotificator.SetText("notification-redKey");
                        source.PlayOneShot(deniedClip);
                        Debug.Log("Дверь закрыта!");
                    }
                }
                if (yellowKey == true)
                {
                    if (Player.Instance.KeysSystem.yellowKey == true)
                    {
                        Debug.Log("Дверь открыта, есть ключ!");
                        DoorOpen();
                        ShieldOff();
                    }
                    else
                    {
                        Player.Instance.textNotificator.SetText("notification-yellowKey");
                        source.PlayOneShot(deniedClip);
                        Debug.Log("Дверь закрыта!");
                    }
                }
            }
            if (keyNeeded == false)
            {
                Debug.Log("Ключ не нужон!");
                DoorOpen();
            }
        }
    }

    public void DoorOpen()
    {
        // Set first so Update ignores further presses even during the collider delay.
        interacted = true;
        if (SecretDoor)
        {
            TextNotificator notificator = FindObjectOfType<TextNotificator>();
            BackgroundMusic music = FindObjectOfType<BackgroundMusic>();

            music.Mute();
            // Mute followed by a delayed Unmute silences the music for unmuteDelay seconds while
            // the secret clip plays.
            music.Unmute(unmuteDelay);

            source.PlayOneShot(secretClip);
            notificator.SetText("notification-secret");

            levelStatus.discoveredSecrets++;
        }
        Debug.Log("Дверь открылося!");
        animator.SetTrigger("Open");
        source.PlayOneShot(openClip);
        StartCoroutine(colliderOff());
    }

    public void ShieldOff()
    {
        // Only locked doors fade shields; both shield objects need a DoorShield component.
        if (keyNeeded)
        {
            keyShieldBack.GetComponent<DoorShield>().Fade();
            keyShieldFront.GetComponent<DoorShield>().Fade();
        }
    }

    private System.Collections.IEnumerator colliderOff()
    {
        yield return new WaitForSeconds(0.5f);
        gameObject.GetComponent<BoxCollider>().enabled = false;
        // Cleared together with the collider so no presence flag stays set after the door is open.
        inTrigger = false;
    }
}
