/*
 * Splashes blood decals on nearby walls. It casts bloodCount rays fanned evenly around the
 * vertical axis, and each ray is tilted at random and raised by a random height. Where a ray hits
 * wallLayer within raycastDistance and no Blood-tagged collider lies within
 * minDistanceBetweenBlood, a random prefab is placed on the surface, spun, scaled and parented to
 * the hit object. TriggerBloodSpawn is the public entry point.
 */
using UnityEngine;

public class BloodSpawner : MonoBehaviour
{
    [Header("Blood Settings")]
    [SerializeField] private GameObject[] bloodPrefabs;
    [SerializeField] private float spawnRadius = 2f;
    [SerializeField] private int bloodCount = 16;    
    [SerializeField] private float raycastDistance = 3f; 
    [SerializeField] private LayerMask wallLayer;    
    [SerializeField] private float minDistanceBetweenBlood = 0.5f; 

    private void SpawnBlood()
    {
        // With the default 16 rays the step is 22.5 degrees, so ray i starts at i * 22.5 degrees
        // before jitter.
        float angleStep = 360f / bloodCount;

        for (int i = 0; i < bloodCount; i++)
        {
            float angle = i * angleStep;

            Vector3 direction = Quaternion.Euler(0, angle, 0) * Vector3.forward;
            direction = Quaternion.Euler(Random.Range(-15f, 15f), Random.Range(-15f, 15f), 0) * direction;

            float heightOffset = Random.Range(0f, 2f);
            Ray ray = new Ray(transform.position + new Vector3(0, heightOffset, 0), direction);

            if (Physics.Raycast(ray, out RaycastHit hit, raycastDistance, wallLayer))
            {
                Collider[] nearbyObjects = Physics.OverlapSphere(hit.point, minDistanceBetweenBlood);
                bool isClose = false;

                foreach (var obj in nearbyObjects)
                {
                    if (obj.CompareTag("Blood"))
                    {
                        isClose = true;
                        break;
                    }
                }

                if (!isClose)
                {
                    // The 0.01 push along the normal lifts the decal just off the surface, and
                    // LookRotation aligns it with the normal.
                    GameObject bloodInstance = Instantiate(bloodPrefabs[Random.Range(0, bloodPrefabs.Length)],hit.point + hit.normal * 0.01f,Quaternion.LookRotation(hit.normal));
                    bloodInstance.transform.Rotate(Vector3.forward, Random.Range(0f, 360f));

                    float scale = Random.Range(0.8f, 1.2f);
                    bloodInstance.transform.localScale *= scale;

                    // Parenting to the hit collider makes the decal follow that object if it
                    // moves.
                    bloodInstance.transform.parent = hit.collider.transform;
                }
            }
        }
    }

    public void TriggerBloodSpawn()
    {
        SpawnBlood();
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, spawnRadius);
        Gizmos.DrawWireSphere(transform.position, raycastDistance);
    }
}
