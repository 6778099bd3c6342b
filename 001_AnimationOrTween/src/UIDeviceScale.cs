/*
 * Shrinks this object by largeDeviceScale once, on large-screen devices only.
 */
using UnityEngine;

public class UIDeviceScale : MonoBehaviour 
{
    [SerializeField] private float largeDeviceScale = 0.75f;
    void Awake()
    {
        if(Util.IsLargeScreenDevice())
            transform.localScale *= largeDeviceScale;
    }
}
