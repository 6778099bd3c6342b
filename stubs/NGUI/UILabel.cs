// Replaces NGUI: UILabel, a text widget. It keeps its text and settings, and sizes itself to the text as its overflow method says (see NGUIText for the metrics); nothing is drawn.
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Overflow
    {
        ShrinkContent,
        ResizeFreely,
        ResizeHeight,
    }

    [SerializeField] string textValue = "";
    [SerializeField] int textSize = 16;
    [SerializeField] Object ttf;
    [SerializeField] Overflow overflowMode = Overflow.ShrinkContent;
    [SerializeField] NGUIText.Alignment textAlignment = NGUIText.Alignment.Automatic;

    string shownText;

    public string text
    {
        get { return textValue; }
        set
        {
            if (value == null)
            {
                value = "";
            }
            if (textValue != value)
            {
                textValue = value;
                ProcessText();
            }
        }
    }

    public int fontSize
    {
        get { return textSize; }
        set
        {
            if (textSize != value)
            {
                textSize = value;
                ProcessText();
            }
        }
    }

    /// <summary>The dynamic font (a UnityEngine.Object: the engine stand-in has no Font type).</summary>
    public Object trueTypeFont
    {
        get { return ttf; }
    }

    public Overflow overflowMethod
    {
        get { return overflowMode; }
        set
        {
            if (overflowMode != value)
            {
                overflowMode = value;
                ProcessText();
            }
        }
    }

    public NGUIText.Alignment alignment
    {
        get { return textAlignment; }
        set { textAlignment = value; }
    }

    /// <summary>The text as printed: wrapped to the label's width (markup kept).</summary>
    public string processedText
    {
        get
        {
            if (shownText == null)
            {
                ProcessText();
            }
            return shownText;
        }
    }

    /// <summary>
    /// Wraps the text and, for ResizeFreely and ResizeHeight, resizes the label to fit it.
    /// </summary>
    void ProcessText()
    {
        NGUIText.dynamicFont = ttf;
        NGUIText.fontSize = textSize;
        NGUIText.fontScale = 1f;
        NGUIText.rectWidth = overflowMode == Overflow.ResizeFreely ? 1000000 : width;
        NGUIText.Update(false);
        shownText = NGUIText.WrapText(textValue);
        Vector2 size = NGUIText.CalculatePrintedSize(shownText);
        if (overflowMode == Overflow.ResizeFreely)
        {
            SetDimensions(Mathf.CeilToInt(size.x), Mathf.CeilToInt(size.y));
        }
        else if (overflowMode == Overflow.ResizeHeight)
        {
            SetDimensions(width, Mathf.CeilToInt(size.y));
        }
    }
}
