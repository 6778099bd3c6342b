// Replaces NGUI: UIDragScrollView, which passes presses and drags on its object on to the scroll view above it. FindScrollView is public, as in the game's copy.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
    [SerializeField] UIScrollView scrollView;

    bool findScrollView;

    protected virtual void Start()
    {
        if (scrollView == null)
        {
            FindScrollView();
        }
    }

    /// <summary>Takes the scroll view in the parents (again, after the object moved), unless one was set.</summary>
    public void FindScrollView()
    {
        UIScrollView sv = NGUITools.FindInParents<UIScrollView>(transform);
        if (scrollView == null || (findScrollView && sv != scrollView))
        {
            scrollView = sv;
            findScrollView = true;
        }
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
