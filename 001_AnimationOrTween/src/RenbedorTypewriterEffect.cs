/*
 * Reveals a label's processed text one character at a time on real time, from the moment Reset
 * captures the text. Each step waits 1/charsPerSecond seconds, or four times that after a period,
 * newline, ! or ?. NGUI bracket tags are jumped over in one step, and typing stops once the whole
 * text is shown.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class RenbedorTypewriterEffect : MonoBehaviour
{
    [SerializeField] private UILabel label;
    [SerializeField] private int charsPerSecond = 40;

    private string mText;
    private int mOffset = 0;
    private float mNextChar = 0f;
    
    private bool typing;

    void Update()
    {
        if (!typing) return;

        if (mOffset < mText.Length)
        {
            if (mNextChar <= RealTime.time)
            {
                // At least one character per second keeps the delay below finite.
                charsPerSecond = Mathf.Max(1, charsPerSecond);

                // Periods and end-of-line characters should pause for a longer time.
                char ch = mText[mOffset];
                bool hidden = false;

                // Skip over encoded color and style tags
                if (ch == '[')
                {
                    // A bracket closed 7 characters later, as in a [rrggbb] color tag, is jumped
                    // over whole and the shown text gets a closing [-]; a bracket closed 2
                    // characters later, as in [b], is jumped over without one.
                    if (mOffset + 7 < mText.Length && mText[mOffset + 7] == ']')
                    {
                        mOffset += 7;
                        ch = mText[mOffset];
                        hidden = true;
                    }
                    else if (mOffset + 2 < mText.Length && mText[mOffset + 2] == ']')
                    {
                        mOffset += 2;
                        ch = mText[mOffset];
                    }
                }

                float delay = 1f / charsPerSecond;
                if (ch == '.' || ch == '\n' || ch == '!' || ch == '?')
                    delay *= 4;

                mNextChar = RealTime.time + delay;
                // Example: after jumping a color tag at offset 0, mOffset goes from 7 to 8, so the
                // substring contains the whole tag.
                label.text = mText.Substring(0, ++mOffset);

                if (hidden) label.text = label.text + "[-]";
            }
        }
        else
        {
            typing = false;
        }
    }

    /// <summary>
    /// Reset the typewriter text.
    /// </summary>

    public void Reset ()
    {
        mOffset = 0;
        mNextChar = 0f;
        // Reset must run after the label's full text is set, because it copies processedText and
        // Update then overwrites label.text with prefixes of that copy.
        mText = label.processedText;
        typing = true;
    }
}
