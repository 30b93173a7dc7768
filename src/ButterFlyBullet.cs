/*
 * Keeps spawning bullets from this object's position, each turned to a random yaw between 0 and
 * 360 degrees. canSpawn stops a new Spawn from starting until the previous one has waited out
 * delay, so a bullet appears about once every delay seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class ButterFlyBullet : MonoBehaviour
{
    [SerializeField] private float delay;
    [SerializeField] private GameObject bullet;
    
    private bool canSpawn = true;
    void FixedUpdate()
    {
        if(canSpawn)
        {
            StartCoroutine(Spawn());
        }
    }
    private IEnumerator Spawn()
    {
        canSpawn = false;
        GameObject tempBullet = Instantiate(bullet, transform.position, Quaternion.identity);
        float yaw = Random.Range(0f, 360f);
        Vector3 rotation = new Vector3(0f, yaw, 0f);
        tempBullet.transform.Rotate(rotation);
        yield return new WaitForSeconds(delay);
        canSpawn = true;
    }
}
