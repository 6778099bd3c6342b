// Replaces NGUI: UITextList, a label that shows a list of paragraphs (a chat log). As in the game's copy, Add returns the paragraph and Remove takes one out.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UITextList : MonoBehaviour
{
    public class Paragraph
    {
        public string text;
    }

    public UILabel textLabel;
    /// <summary>The oldest paragraphs are dropped beyond this many.</summary>
    public int paragraphHistory = 100;

    protected List<Paragraph> paragraphs = new List<Paragraph>();

    public Paragraph Add(string text)
    {
        Paragraph p = new Paragraph();
        p.text = text;
        paragraphs.Add(p);
        while (paragraphs.Count > Mathf.Max(paragraphHistory, 1))
        {
            paragraphs.RemoveAt(0);
        }
        UpdateVisibleText();
        return p;
    }

    public void Remove(Paragraph paragraph)
    {
        if (paragraphs.Remove(paragraph))
        {
            UpdateVisibleText();
        }
    }

    /// <summary>Shows the paragraphs on the label, one per line.</summary>
    protected void UpdateVisibleText()
    {
        if (textLabel == null)
        {
            return;
        }
        StringBuilder sb = new StringBuilder();
        foreach (Paragraph p in paragraphs)
        {
            if (sb.Length > 0)
            {
                sb.Append('\n');
            }
            sb.Append(p.text);
        }
        textLabel.text = sb.ToString();
    }
}
