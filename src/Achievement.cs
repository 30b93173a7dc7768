/*
 * Runs a configurable UnityEvent on Start and reports achievements by name to
 * NikBehaviour.Platform, using either the serialized name or one passed in.
 */
using UnityEngine;
using UnityEngine.Events;

public class Achievement : MonoBehaviour
{
    public string AchivementName;
    public UnityEvent OnStart;

    void Start()
    {
        OnStart?.Invoke();
    }
    public void GetAchievement()
    {
        GetAchievementByName(AchivementName);
    }

    public void GetAchievementByName(string name)
    {
        NikBehaviour.Platform.SetAchievement(name);
    }
}
