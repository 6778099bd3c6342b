// Replaces NGUI: UIDragScrollView, which passes presses and drags on its object on to the scroll view above it. FindScrollView is public, as in the game's copy.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
    UIScrollView scrollView;

    protected virtual void Start()
    {
        FindScrollView();
    }

    /// <summary>Takes the scroll view above the object (again after the object moved to another parent).</summary>
    public void FindScrollView()
    {
        scrollView = NGUITools.FindInParents<UIScrollView>(transform);
    }

    void OnPress(bool pressed)
    {
        if (scrollView != null && enabled && NGUITools.GetActive(gameObject))
        {
            scrollView.Press(pressed);
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (scrollView != null && NGUITools.GetActive(this))
        {
            scrollView.Drag();
        }
    }
}
