// Replaces NGUI: UITexture, a widget that shows a whole texture. It keeps the texture and material; nothing is drawn.
using UnityEngine;

public class UITexture : UIBasicSprite
{
    [SerializeField] Texture shownTexture;

    public override Texture mainTexture
    {
        get { return shownTexture != null ? shownTexture : base.mainTexture; }
        set { shownTexture = value; }
    }

    /// <summary>Takes the texture's size.</summary>
    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        Texture tex = mainTexture;
        if (tex != null && spriteType == Type.Simple)
        {
            SetDimensions(tex.width, tex.height);
        }
    }
}
