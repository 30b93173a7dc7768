using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The on-screen log of picked up items: one entry (icon and text) per pickup.
/// </summary>
public class ItemsLog : MonoBehaviour
{
    public static ItemsLog instance;

    [SerializeField] private GameObject entryPrefab;
    [SerializeField] private Transform content;

    private void Awake()
    {
        instance = this;
        if (content == null) content = transform;
    }

    public void SpawnItem(Sprite sprite, string text)
    {
        GameObject entry = Instantiate(entryPrefab, content);
        Image icon = entry.GetComponentInChildren<Image>();
        if (icon != null) icon.sprite = sprite;
        TMP_Text label = entry.GetComponentInChildren<TMP_Text>();
        if (label != null) label.text = text;
    }
}
