/*
 * Removes its object a quarter of a second after it starts.
 */
using UnityEngine;

public class LaserTracer : MonoBehaviour
{
    void Start()
    {
        Destroy(gameObject, 0.25f);
    }

}
