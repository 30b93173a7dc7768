/*
 * Fades a key-shield sprite from opaque to transparent when Fade is called, by lowering its
 * material alpha in steps.
 */
using UnityEngine;

public class DoorShield : MonoBehaviour
{
    [SerializeField] private SpriteRenderer spriteRenderer;

    private void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        Color c = spriteRenderer.material.color;
        c.a = 1;
        spriteRenderer.color = c;
    }


    public void Fade()
    {
        StartCoroutine("Invisibile");
    }

    private System.Collections.IEnumerator Invisibile()
    {
        float alpha = 1;

        // Alpha falls by 0.05 every 0.025 seconds from 1 to about -0.05, roughly 21 steps over
        // about half a second.
        while (alpha >= -0.05f)
        {
            Color c = spriteRenderer.material.color;
            c.a = alpha;
            spriteRenderer.material.color = c;

            yield return new WaitForSeconds(0.025f);

            alpha -= 0.05f;
        }
    }
}
