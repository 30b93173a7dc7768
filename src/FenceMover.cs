/*
 * Slides an object back and forth along moveDirection after a start delay, reversing speed
 * whenever it passes distance either side of its starting coordinate, and can halt after a set
 * count of physics steps.
 */
using UnityEngine;

public class FenceMover : MonoBehaviour
{

    [SerializeField] public float speed;
    private float startingPos;

    [SerializeField] private Vector3 moveDirection = Vector3.forward;

    //На каком расстояннии пройдет платформа
    [SerializeField] private float distance;
    [SerializeField] private float delay;

    public bool isStopping;
    private bool readyToMove;
    public int stoppingDistance;
    public int traveledDistance;

    void Start()
    {
        // Only a positive x or z component sets the reference axis; if both are positive, z wins.
        if(moveDirection.x > 0)
        {
            startingPos = transform.position.x;
        }
        if (moveDirection.z > 0)
        {
            startingPos = transform.position.z;
        }

        StartCoroutine(StartDelay());
    }

    System.Collections.IEnumerator StartDelay()
    {
        yield return new WaitForSeconds(delay);
        readyToMove = true;
    }

    void FixedUpdate()
    {
        if (readyToMove == true)
        {
            // Time.deltaTime inside FixedUpdate is the fixed step, so speed is in units per
            // second; a negative speed moves against moveDirection.
            transform.position = transform.position + moveDirection * Time.deltaTime * speed;

            traveledDistance += 1;

            if (isStopping == true)
            {
                // Counts physics steps: stoppingDistance 2 stops movement after 121 steps.
                if(traveledDistance > stoppingDistance * 60)
                {
                    readyToMove = false;
                }
            }
        }

        // Bounds are checked every step, even before movement starts or after it stops.
        if (moveDirection.x > 0)
        {
            if (transform.position.x >= startingPos + distance)
            {
                speed = -speed;
            }

            if (transform.position.x <= startingPos - distance)
            {
                speed = -speed;
            }
        }

        if (moveDirection.z > 0)
        {
            if (transform.position.z >= startingPos + distance)
            {
                speed = -speed;
            }

            if (transform.position.z <= startingPos - distance)
            {
                speed = -speed;
            }
        }
    }
}
