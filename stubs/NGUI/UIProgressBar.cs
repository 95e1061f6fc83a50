// Stand-in for the NGUI plug-in (not NGUI): bars hold a 0..1 value; nothing is drawn.
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    float mValue;

    /// <summary>The fill, clamped to 0..1 as NGUI does.</summary>
    public float value
    {
        get { return mValue; }
        set { mValue = value < 0f ? 0f : (value > 1f ? 1f : value); }
    }
}

public class UISlider : UIProgressBar
{
}

public class UIScrollBar : UISlider
{
}
