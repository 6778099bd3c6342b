/*
 * Shows or hides this object at start by the lighting controller's dynamic-light setting, when a
 * controller exists.
 */
using UnityEngine;

public class DynamicLight : MonoBehaviour
{
    private void Start()
    {
        if (LightingController.Instance != null)
        {
            Init();
        }
    }

    private void Init()
    {
        gameObject.SetActive(LightingController.Instance.ShouldUseDynamicLights());
    }
}
