// Replaces NGUI: UITextList, a label that shows a list of paragraphs (a chat log). As in the game's copy, Add returns the paragraph and Remove takes one out. No prefab gives it a label here: it keeps the paragraphs until they are removed.
using System.Collections.Generic;
using UnityEngine;

public class UITextList : MonoBehaviour
{
    public class Paragraph
    {
        public string text;
    }

    List<Paragraph> paragraphs = new List<Paragraph>();

    public Paragraph Add(string text)
    {
        Paragraph p = new Paragraph();
        p.text = text;
        paragraphs.Add(p);
        return p;
    }

    public void Remove(Paragraph paragraph)
    {
        paragraphs.Remove(paragraph);
    }
}
