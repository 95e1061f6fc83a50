// Stand-in for the NGUI plug-in (not NGUI): a panel holds its depth, alpha and clip offset; nothing is drawn or clipped.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    float mAlpha = 1f;

    public int depth { get; set; }

    /// <summary>0..1, clamped as NGUI does.</summary>
    public float alpha
    {
        get { return mAlpha; }
        set { mAlpha = value < 0f ? 0f : (value > 1f ? 1f : value); }
    }

    /// <summary>Offset of the clip area; a scroll view moves it opposite to its transform.</summary>
    public Vector2 clipOffset { get; set; }
}
