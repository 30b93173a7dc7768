using UnityEngine;

/// <summary>
/// The chosen difficulty. GetModifier divides the damage EnemyAI enemies take.
/// </summary>
public class Difficulty : MonoBehaviour
{
    public static Difficulty instance;

    public DifficultyType currentDifficulty = DifficultyType.normal;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// easy and normal 1 (full damage), hard 2 (half), nightmare 4 (a quarter).
    /// </summary>
    public int GetModifier()
    {
        switch (currentDifficulty)
        {
            case DifficultyType.hard:
                return 2;
            case DifficultyType.nightmare:
                return 4;
            default:
                return 1;
        }
    }
}
