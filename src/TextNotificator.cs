using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;

/// <summary>
/// Shows a line from the "Notifications" table on its text; a later call replaces the line.
/// </summary>
public class TextNotificator : MonoBehaviour
{
    [SerializeField] private TMP_Text text;

    private void Awake()
    {
        if (text == null) text = GetComponent<TMP_Text>();
    }

    public void SetText(string key)
    {
        if (text == null) text = GetComponent<TMP_Text>();
        // An unknown key throws here, as GetEntry gives null.
        text.text = LocalizationSettings.StringDatabase.GetTable("Notifications").GetEntry(key).GetLocalizedString();
        text.enabled = true;
    }
}
