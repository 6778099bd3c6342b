// Replaces NGUI: UILabel, a text widget. It keeps its text and settings, and sizes itself to the text as its overflow method says (see NGUIText for the metrics); nothing is drawn.
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Overflow
    {
        ShrinkContent,
        ClampContent,
        ResizeFreely,
        ResizeHeight,
    }

    [SerializeField] string mText = "";
    [SerializeField] int mFontSize = 16;
    [SerializeField] Object mTrueTypeFont;
    [SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
    [SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;

    string mProcessedText;

    public string text
    {
        get { return mText; }
        set
        {
            if (value == null)
            {
                value = "";
            }
            if (mText != value)
            {
                mText = value;
                ProcessText();
            }
        }
    }

    public int fontSize
    {
        get { return mFontSize; }
        set
        {
            if (mFontSize != value)
            {
                mFontSize = value;
                ProcessText();
            }
        }
    }

    /// <summary>The dynamic font (a UnityEngine.Object: the engine stand-in has no Font type).</summary>
    public Object trueTypeFont
    {
        get { return mTrueTypeFont; }
        set { mTrueTypeFont = value; }
    }

    public Overflow overflowMethod
    {
        get { return mOverflow; }
        set
        {
            if (mOverflow != value)
            {
                mOverflow = value;
                ProcessText();
            }
        }
    }

    public NGUIText.Alignment alignment
    {
        get { return mAlignment; }
        set
        {
            if (mAlignment != value)
            {
                mAlignment = value;
                MarkAsChanged();
            }
        }
    }

    /// <summary>The text as printed: wrapped to the label's width (markup kept).</summary>
    public string processedText
    {
        get
        {
            if (mProcessedText == null)
            {
                ProcessText();
            }
            return mProcessedText;
        }
    }

    /// <summary>
    /// Wraps the text and, for ResizeFreely and ResizeHeight, resizes the label to fit it.
    /// </summary>
    void ProcessText()
    {
        MarkAsChanged();
        NGUIText.dynamicFont = mTrueTypeFont;
        NGUIText.fontSize = mFontSize;
        NGUIText.fontScale = 1f;
        NGUIText.rectWidth = mOverflow == Overflow.ResizeFreely ? 1000000 : mWidth;
        NGUIText.Update(false);
        mProcessedText = NGUIText.WrapText(mText);
        Vector2 size = NGUIText.CalculatePrintedSize(mProcessedText);
        if (mOverflow == Overflow.ResizeFreely)
        {
            SetDimensions(Mathf.CeilToInt(size.x), Mathf.CeilToInt(size.y));
        }
        else if (mOverflow == Overflow.ResizeHeight)
        {
            SetDimensions(mWidth, Mathf.CeilToInt(size.y));
        }
    }

    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        ProcessText();
    }
}
