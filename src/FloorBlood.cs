/*
 * Makes a blood decal grow after it appears. It starts at a uniform scale of minimum and adds
 * smooth on every axis every time seconds until any axis reaches maximum.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FloorBlood : MonoBehaviour
{
    [SerializeField] private float minimum = 10f;
    [SerializeField] private float maximum = 20f;
    [SerializeField] private float smooth = 0.1f;
    [SerializeField] private float time = 0.5f;
    void Start()
    {
        transform.localScale = new Vector3(minimum, minimum, minimum);
        StartCoroutine(Resize());
    }

    private IEnumerator Resize()
    {
        yield return new WaitForSeconds(time);
        // With the defaults 10, 20, 0.1 and 0.5, it takes about 100 steps, roughly 50 s, to stop
        // growing.
        if(transform.localScale.x < maximum && transform.localScale.z < maximum && transform.localScale.y < maximum)
        {
            transform.localScale = new Vector3(transform.localScale.x + smooth, transform.localScale.y + smooth, transform.localScale.z + smooth);   
            StartCoroutine(Resize());
        }
        else
        {
            StopCoroutine(Resize());
        }
    }
}
