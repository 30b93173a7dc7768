using UnityEngine;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour
{
    [SerializeField] public Image image;

    private void Awake()
    {
        // Awake replaces any Inspector-assigned image with the first Image found on this object or
        // its children.
        image = GetComponentInChildren<Image>();
    }

    // Start is called before the first frame update
    void Start()
    {
        // Hides the loading image at scene start; this throws if Awake found no Image.
        image.enabled = false;
    }
}
