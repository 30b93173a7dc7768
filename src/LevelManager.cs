using UnityEngine;

/// <summary>
/// Knows the saved level; currentLevel is empty when nothing is saved.
/// </summary>
public class LevelManager : MonoBehaviour
{
    public static LevelManager instance;

    public string currentLevel;

    private void Awake()
    {
        instance = this;
    }
}
