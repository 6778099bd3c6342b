/*
 * Stores serializable key/value string pairs in a ScriptableObject asset for later lookup.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LocalizationEntry
{
    public string key;
    public string value;
}

public class PreconnectDictionary : ScriptableObject
{
    public List<LocalizationEntry> dictionary;
}
