/*
 * A ScriptableObject asset that holds a client version string hidden from the Inspector.
 */
using UnityEngine;

public class ClientVersionDataContainer : ScriptableObject
{
    [HideInInspector]
    public string clientVersion;
}
