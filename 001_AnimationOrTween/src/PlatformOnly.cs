/*
 * Awake destroys the object unless its platform field is Android, so objects set to iOS are always
 * removed.
 */
using UnityEngine;
using Photon.MmoDemo.Common;

public class PlatformOnly : MonoBehaviour
{
    public enum Platforms
    {
        iOS,
        Android,
    }
    public Platforms platform;

    void Awake()
    {
        if(platform != Platforms.Android)
            Destroy(gameObject);
    }	
}
