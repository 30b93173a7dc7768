/*
 * An empty component that adds no behaviour to its object.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class GpuInstancingEnabler : MonoBehaviour
{
}
