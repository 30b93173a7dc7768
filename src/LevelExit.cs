using TMPro;
using UnityEngine;

/// <summary>
/// Ends the level: enemies stop and the finish screen shows the level's kills and secrets.
/// </summary>
public class LevelExit : MonoBehaviour
{
    public static LevelExit instance;

    // Enemies skip their updates once this is false.
    public bool enemiesCanMove = true;

    [SerializeField] private GameObject finishScreen;
    [SerializeField] private TMP_Text killsText;
    [SerializeField] private TMP_Text secretsText;

    private void Awake()
    {
        instance = this;
    }

    // Invoked by name, e.g. Invoke("LevelFinish", 3) after a boss dies.
    public void LevelFinish()
    {
        enemiesCanMove = false;
        if (finishScreen != null) finishScreen.SetActive(true);

        LevelStatsCounter stats = FindObjectOfType<LevelStatsCounter>();
        if (stats == null) return;
        // Shown as "found/total", e.g. "7/10".
        if (killsText != null) killsText.text = stats.killedEnemies + "/" + stats.maxEnemies;
        if (secretsText != null) secretsText.text = stats.discoveredSecrets + "/" + stats.maxSecrets;
    }
}
