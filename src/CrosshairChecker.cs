/*
 * Holds a UI toggle reference and a crosshair flag, initially false.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrosshairChecker : MonoBehaviour
{
    public Toggle toggle;

    bool hasCross = false;

}
