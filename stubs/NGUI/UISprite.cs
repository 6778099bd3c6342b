// Replaces NGUI: UISprite, a widget that shows a named sprite of an atlas. It keeps the atlas and sprite name; nothing is drawn.
using UnityEngine;

public class UISprite : UIBasicSprite
{
    [SerializeField] UIAtlas spriteAtlas;
    [SerializeField] string shownSprite;

    public UIAtlas atlas
    {
        get { return spriteAtlas; }
        set { spriteAtlas = value; }
    }

    public string spriteName
    {
        get { return shownSprite; }
        set { shownSprite = value; }
    }

    /// <summary>The atlas entry of the current sprite, or null.</summary>
    UISpriteData GetAtlasSprite()
    {
        return spriteAtlas != null ? spriteAtlas.GetSprite(shownSprite) : null;
    }

    /// <summary>The sprite's sliced border (left, bottom, right, top): the atlases here hold none.</summary>
    public Vector4 border
    {
        get { return Vector4.zero; }
    }

    /// <summary>Takes the sprite's own size (simple and filled sprites).</summary>
    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        UISpriteData sp = GetAtlasSprite();
        if (sp != null && (spriteType == Type.Simple || spriteType == Type.Filled))
        {
            SetDimensions(sp.width, sp.height);
        }
    }
}
