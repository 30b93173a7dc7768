/*
 * Keeps this object turned toward the object tagged Player, rotating only about the vertical axis,
 * and looks the player up again whenever NoClipManager raises OnSimpleEvent.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{
    public GameObject player;

    private void Awake()
    {
        UpdateTarget();
        NoClipManager.OnSimpleEvent += UpdateTarget;
    }
    private void OnDestroy()
    {
        NoClipManager.OnSimpleEvent -= UpdateTarget;
    }
    private void Update()
    {
        transform.LookAt(player.transform.position);
        transform.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0);
    }

    private void UpdateTarget()
    {
        player = GameObject.FindGameObjectWithTag("Player");
    }
}
