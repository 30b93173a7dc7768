/*
 * Each frame, draws a two-point line from laserOrigin along its forward direction, ending at the
 * first collider on hitLayers within laserDistance.
 */
using UnityEngine;

public class EnemyTargetLaser : MonoBehaviour
{
    public float laserDistance = 100f;
    public Transform laserOrigin;
    public LayerMask hitLayers;

    [SerializeField] private LineRenderer lineRenderer;

    private void Start()
    {
        lineRenderer.positionCount = 2;
    }

    private void Update()
    {
        Vector3 originPosition = laserOrigin.position;
        Vector3 direction = laserOrigin.forward;

        // With no hit, the line runs the full distance, for example 100 units ahead.
        Vector3 endPoint = originPosition + direction * laserDistance;

        RaycastHit hit;
        if (Physics.Raycast(originPosition, direction, out hit, laserDistance, hitLayers))
        {
            endPoint = hit.point;
        }

        lineRenderer.SetPosition(0, originPosition);
        lineRenderer.SetPosition(1, endPoint);
    }
}
