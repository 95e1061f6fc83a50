// Stand-in for the NGUI plug-in (not NGUI): a panel holds its depth, alpha and clip offset; nothing is drawn or clipped.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    public int depth { get; set; }

    public float alpha { get; set; } = 1f;

    /// <summary>Offset of the clip area; a scroll view moves it opposite to its transform.</summary>
    public Vector2 clipOffset { get; set; }
}
