using UnityEngine;

/// <summary>
/// The level's figures: enemies and secret doors add to the maxima at load and to the counts as
/// they die or open.
/// </summary>
public class LevelStatsCounter : MonoBehaviour
{
    public int maxEnemies;
    public int killedEnemies;
    public int maxSecrets;
    public int discoveredSecrets;
}
