// Replaces NGUI: UIAtlas, a named list of sprites. There is no art here: the list holds whatever the start puts in it.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    [SerializeField] List<UISpriteData> spriteTable = new List<UISpriteData>();

    /// <summary>The sprite of this name, or null if the atlas has none.</summary>
    public UISpriteData GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        foreach (UISpriteData s in spriteTable)
        {
            if (s != null && s.name == name)
            {
                return s;
            }
        }
        return null;
    }
}
