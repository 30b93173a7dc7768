/*
 * Drives a flame projectile that grows and weakens over time. Every delay seconds it loses
 * damageIncreaser damage and grows its transform by scale and its box collider by scaleCollider,
 * and it is destroyed once damage reaches zero or below. It also fades its sprite along curve and
 * slows the projectile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Flame : MonoBehaviour
{
    [SerializeField]  private Projectile projectile;
    [SerializeField]  private BoxCollider col;
    [SerializeField]  private int damageIncreaser;
    public SpriteRenderer img;
    [SerializeField] private float delay;
    [SerializeField] private float scale;
    [SerializeField]  private float scaleCollider;
    private float t;
    public AnimationCurve curve;
    private bool negatived;

    private void Start() {
        StartCoroutine(FadeIn());
    }
    private void FixedUpdate() {
        // negatived is set while a step is pending, so only one damageNegative runs at a time. For
        // example, damage 10, damageIncreaser 2 and delay 0.2 give five steps, and the flame is
        // removed after about 1 s.
        if(!negatived)
        {
            StartCoroutine(damageNegative());
        }
        if(projectile.damage <= 0)
        {
            Destroy(this.gameObject);
        }
    }
    private IEnumerator damageNegative()
    {
        negatived = true;
        yield return new WaitForSeconds(delay);
        projectile.damage -= damageIncreaser;
        transform.localScale = new Vector3(transform.localScale.x + scale, transform.localScale.y + scale, transform.localScale.z + scale);
        col.size = new Vector3(col.size.x + scaleCollider, col.size.y + scaleCollider, col.size.z + scaleCollider);
        negatived = false;
    }
    /// <summary>
    /// After 0.3 s, t counts down from 1 to 0 over about one second of frame time, and each frame
    /// alpha is set to curve at t. Speed drops by 0.01 per frame, so the total slowdown depends on
    /// the frame rate.
    /// </summary>
    private IEnumerator FadeIn()
    {
        yield return new WaitForSeconds(0.3f);
        var t = 1f;
        while (t > 0f)
        {
            t -= Time.deltaTime;
            var a = curve.Evaluate(t);
            img.color = new Color(img.color.r, img.color.g, img.color.b, a);
            projectile.speed -= 0.01f;
            yield return 0;
        }
    }
}
