// Replaces NGUI: UITexture, a widget that shows a whole texture. It keeps the texture and material; nothing is drawn.
using UnityEngine;

public class UITexture : UIBasicSprite
{
    [SerializeField] Texture mTexture;

    public override Texture mainTexture
    {
        get { return mTexture != null ? mTexture : base.mainTexture; }
        set
        {
            if (mTexture != value)
            {
                mTexture = value;
                MarkAsChanged();
            }
        }
    }

    /// <summary>Takes the texture's size.</summary>
    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        Texture tex = mainTexture;
        if (tex != null && mType == Type.Simple)
        {
            SetDimensions(tex.width, tex.height);
        }
    }
}
