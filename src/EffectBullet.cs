/*
 * When a collider whose object has a CharacterController enters this trigger, calls SetEffect with
 * effectType and a fixed 3 on the VisualEffects found in that object's children.
 */
using UnityEngine;

public class EffectBullet : MonoBehaviour
{
    [SerializeField]  private string effectType;
    

    private void OnTriggerEnter(Collider other)
    {
        CharacterController characterController;
        if (other.TryGetComponent<CharacterController>(out characterController))
        {
            characterController.gameObject.GetComponentInChildren<VisualEffects>().SetEffect(effectType, 3f);
        }
    }
}
