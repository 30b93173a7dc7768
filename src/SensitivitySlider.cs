/*
 * Holds a private slider reference and a settings path string.
 */
using UnityEngine;
using UnityEngine.UI;

public class SensitivitySlider : MonoBehaviour
{
    Slider slider;
    string settingsPath;
}
