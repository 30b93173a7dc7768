using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Screen effects on the player: each is a child object, shown by its name for a while.
/// </summary>
public class VisualEffects : MonoBehaviour
{
    // When each shown effect goes off again.
    private readonly Dictionary<GameObject, float> hideTimes = new Dictionary<GameObject, float>();

    public void SetEffect(string name, float seconds)
    {
        foreach (Transform child in transform)
        {
            if (child.name == name)
            {
                child.gameObject.SetActive(true);
                // Setting the same effect again extends it.
                hideTimes[child.gameObject] = Time.time + seconds;
            }
        }
    }

    private void Update()
    {
        List<GameObject> done = new List<GameObject>();
        foreach (KeyValuePair<GameObject, float> pair in hideTimes)
        {
            if (Time.time >= pair.Value) done.Add(pair.Key);
        }
        foreach (GameObject effect in done)
        {
            hideTimes.Remove(effect);
            if (effect != null) effect.SetActive(false);
        }
    }
}
