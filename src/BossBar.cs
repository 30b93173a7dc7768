using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD's boss health bar; the boss enemies switch its parts on and fill it.
/// </summary>
public class BossBar : MonoBehaviour
{
    public static BossBar instance;

    public Image bossBar;
    public Image bossBarBack;
    public TMP_Text bossText;

    private void Awake()
    {
        instance = this;
    }
}
