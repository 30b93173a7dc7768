/*
 * Jitters the object's local position within plus or minus magnitude on X and Y for a time, then
 * returns it to the local origin; Update pins it to zero whenever isShaked is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    [SerializeField] private bool isShaked = true;

    void Update()
    {
        if (isShaked)
        {
            transform.localPosition = Vector3.zero;

        }
        

    }

    /// <summary>
    /// Runs only when passed to StartCoroutine; a duration of zero or less skips the loop and just
    /// resets the position.
    /// </summary>
    public IEnumerator Shake (float duration, float magnitude)
    {

        Vector3 originalPos = Vector3.zero;

        float elapsed = 0.0f;

        while (elapsed < duration)
        {
            isShaked = false;
            float x = Random.Range(-1f, 1f) * magnitude;
            float y = Random.Range(-1f, 1f) * magnitude;

            transform.localPosition = new Vector3(x, y, originalPos.z);

            elapsed += Time.deltaTime;
            isShaked = true;  
           yield return null;
        }

        transform.localPosition = Vector3.zero;
    }
}
