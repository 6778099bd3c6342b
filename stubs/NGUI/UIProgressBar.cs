// Replaces NGUI: UIProgressBar, a 0..1 value shown by its foreground widget (fill amount of a filled sprite, else its width or height against the background); runs onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
    public enum FillDirection
    {
        LeftToRight,
        RightToLeft,
        BottomToTop,
        TopToBottom,
    }

    /// <summary>The bar whose onChange list is running (null otherwise).</summary>
    public static UIProgressBar current;

    public List<EventDelegate> onChange = new List<EventDelegate>();
    /// <summary>If above 1, the value snaps to this many steps.</summary>
    public int numberOfSteps = 0;

    [SerializeField] protected UIWidget mBG;
    [SerializeField] protected UIWidget mFG;
    [SerializeField] protected float mValue = 1f;
    [SerializeField] protected FillDirection mFill = FillDirection.LeftToRight;

    Transform mTrans;

    public Transform cachedTransform
    {
        get
        {
            if (mTrans == null)
            {
                mTrans = transform;
            }
            return mTrans;
        }
    }

    public UIWidget backgroundWidget
    {
        get { return mBG; }
        set { mBG = value; }
    }

    public UIWidget foregroundWidget
    {
        get { return mFG; }
        set { mFG = value; }
    }

    public FillDirection fillDirection
    {
        get { return mFill; }
        set { mFill = value; ForceUpdate(); }
    }

    public float value
    {
        get
        {
            if (numberOfSteps > 1)
            {
                return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
            }
            return mValue;
        }
        set
        {
            float before = this.value;
            mValue = Mathf.Clamp01(value);
            if (before != this.value)
            {
                ForceUpdate();
                if (current == null)
                {
                    current = this;
                    EventDelegate.Execute(onChange);
                    current = null;
                }
            }
        }
    }

    /// <summary>Shows the value on the foreground widget.</summary>
    public void ForceUpdate()
    {
        if (mFG == null)
        {
            return;
        }
        float v = value;
        bool inverted = mFill == FillDirection.RightToLeft || mFill == FillDirection.TopToBottom;
        UIBasicSprite sprite = mFG as UIBasicSprite;
        if (sprite != null && sprite.type == UIBasicSprite.Type.Filled)
        {
            sprite.invert = inverted;
            sprite.fillAmount = v;
        }
        else if (mBG != null)
        {
            if (mFill == FillDirection.LeftToRight || mFill == FillDirection.RightToLeft)
            {
                mFG.width = Mathf.RoundToInt(mBG.width * v);
            }
            else
            {
                mFG.height = Mathf.RoundToInt(mBG.height * v);
            }
        }
    }

    protected virtual void Start()
    {
        ForceUpdate();
    }
}
