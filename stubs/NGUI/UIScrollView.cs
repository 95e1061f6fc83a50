// Stand-in for the NGUI plug-in (not NGUI): a scroll view moves sideways, its transform and its panel's clip offset, when dragged; a UICenterOnChild under it centres the nearest child on release.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    /// <summary>
    /// A drag on the view or on something inside it, then the release: the view moves along x
    /// (NGUI's default, Horizontal) and a UICenterOnChild under it recentres.
    /// </summary>
    public void Drag(Vector2 delta)
    {
        MoveRelative(delta.x);
        UICenterOnChild center = GetComponentInChildren<UICenterOnChild>();
        if (center != null) center.Recenter();
    }

    /// <summary>Moves the content: the transform by dx, the panel's clip offset opposite.</summary>
    internal void MoveRelative(float dx)
    {
        transform.localPosition = transform.localPosition + new Vector3(dx, 0f, 0f);
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null) panel.clipOffset = new Vector2(panel.clipOffset.x - dx, panel.clipOffset.y);
    }
}

/// <summary>
/// Centres the scroll view above it on one of its own children and reports it through onCenter.
/// Positions are summed local x positions (no scale or rotation), which is how the client lays
/// its pages out.
/// </summary>
public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);

    /// <summary>Called with the child that was centred.</summary>
    public OnCenterCallback onCenter;

    /// <summary>Moves the scroll view so that the active child nearest to its centre sits there.</summary>
    public void Recenter()
    {
        UIScrollView sv = GetComponentInParent<UIScrollView>();
        if (sv == null) return;
        Transform best = null;
        float bestOffset = 0f;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!child.gameObject.activeSelf) continue;
            // The view's centre, in its own space, is at minus its own position.
            float offset = XInView(child, sv) + sv.transform.localPosition.x;
            if (best == null || Mathf.Abs(offset) < Mathf.Abs(bestOffset))
            {
                best = child;
                bestOffset = offset;
            }
        }
        if (best == null) return;
        sv.MoveRelative(-bestOffset);
        if (onCenter != null) onCenter(best.gameObject);
    }

    static float XInView(Transform t, UIScrollView sv)
    {
        float x = 0f;
        for (; t != null && t != sv.transform; t = t.parent) x += t.localPosition.x;
        return x;
    }
}
