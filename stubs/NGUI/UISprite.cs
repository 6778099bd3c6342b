// Replaces NGUI: UISprite, a widget that shows a named sprite of an atlas. It keeps the atlas and sprite name; nothing is drawn.
using UnityEngine;

public class UISprite : UIBasicSprite
{
    [SerializeField] UIAtlas mAtlas;
    [SerializeField] string mSpriteName;

    public UIAtlas atlas
    {
        get { return mAtlas; }
        set { if (mAtlas != value) { mAtlas = value; MarkAsChanged(); } }
    }

    public string spriteName
    {
        get { return mSpriteName; }
        set { if (mSpriteName != value) { mSpriteName = value; MarkAsChanged(); } }
    }

    /// <summary>The atlas entry of the current sprite, or null.</summary>
    public UISpriteData GetAtlasSprite()
    {
        return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
    }

    public override Vector4 border
    {
        get
        {
            UISpriteData sp = GetAtlasSprite();
            return sp != null ? new Vector4(sp.borderLeft, sp.borderBottom, sp.borderRight, sp.borderTop) : Vector4.zero;
        }
    }

    /// <summary>Takes the sprite's own size (simple and filled sprites).</summary>
    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        UISpriteData sp = GetAtlasSprite();
        if (sp != null && (mType == Type.Simple || mType == Type.Filled))
        {
            SetDimensions(sp.width, sp.height);
        }
    }
}
