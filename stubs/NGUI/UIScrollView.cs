// Stand-in for the NGUI plug-in (not NGUI): a scroll view moves its transform and its panel's clip offset when dragged; a UICenterOnChild under it centres the nearest child on release.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted }

    /// <summary>The axes a drag moves along.</summary>
    public Movement movement = Movement.Horizontal;

    /// <summary>The first UICenterOnChild at or under the view, or null.</summary>
    public UICenterOnChild centerOnChild
    {
        get { return GetComponentInChildren<UICenterOnChild>(); }
    }

    /// <summary>Keeps only the axes that the view moves along.</summary>
    public Vector3 Restrict(Vector3 v)
    {
        if (movement == Movement.Horizontal) v.y = 0f;
        else if (movement == Movement.Vertical) v.x = 0f;
        v.z = 0f;
        return v;
    }

    /// <summary>Moves the content: the transform by the amount, the panel's clip offset opposite.</summary>
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition = transform.localPosition + relative;
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            Vector2 co = panel.clipOffset;
            panel.clipOffset = new Vector2(co.x - relative.x, co.y - relative.y);
        }
    }

    /// <summary>A drag on the view or on something inside it.</summary>
    public void Drag(Vector2 delta)
    {
        MoveRelative(Restrict(new Vector3(delta.x, delta.y, 0f)));
    }

    /// <summary>A press or release on the view or inside it; a release recentres.</summary>
    public void Press(bool pressed)
    {
        if (pressed) return;
        UICenterOnChild center = centerOnChild;
        if (center != null) center.Recenter();
    }

    /// <summary>The centre of the visible area, in the view's own space.</summary>
    public Vector3 ViewCentre()
    {
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null) return new Vector3(panel.clipOffset.x, panel.clipOffset.y, 0f);
        Vector3 p = transform.localPosition;
        return new Vector3(-p.x, -p.y, 0f);
    }
}

/// <summary>
/// Centres the scroll view above it on one of its own children and reports it through onCenter.
/// Positions are summed local positions (no scale or rotation), which is how the client lays its
/// pages out.
/// </summary>
public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);

    /// <summary>Called with the child that was centred.</summary>
    public OnCenterCallback onCenter;

    GameObject mCentered;

    public GameObject centeredObject
    {
        get { return mCentered; }
    }

    /// <summary>The UIScrollView on this object or the nearest one above it.</summary>
    public UIScrollView scrollView
    {
        get
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                UIScrollView sv = t.GetComponent<UIScrollView>();
                if (sv != null) return sv;
            }
            return null;
        }
    }

    /// <summary>Centres the active child nearest to the view's centre.</summary>
    public void Recenter()
    {
        UIScrollView sv = scrollView;
        Vector3 centre = sv != null ? sv.ViewCentre() : Vector3.zero;
        Transform best = null;
        float bestDist = float.MaxValue;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!child.gameObject.activeSelf) continue;
            Vector3 d = PositionInView(child, sv) - centre;
            if (sv != null) d = sv.Restrict(d);
            float dist = d.x * d.x + d.y * d.y;
            if (dist < bestDist)
            {
                bestDist = dist;
                best = child;
            }
        }
        if (best != null) CenterOn(best);
    }

    /// <summary>Moves the scroll view so the target sits at its centre, then calls onCenter.</summary>
    public void CenterOn(Transform target)
    {
        if (target == null) return;
        UIScrollView sv = scrollView;
        if (sv != null)
        {
            Vector3 offset = sv.Restrict(PositionInView(target, sv) - sv.ViewCentre());
            sv.MoveRelative(new Vector3(-offset.x, -offset.y, 0f));
        }
        mCentered = target.gameObject;
        if (onCenter != null) onCenter(mCentered);
    }

    static Vector3 PositionInView(Transform t, UIScrollView sv)
    {
        Vector3 p = Vector3.zero;
        Transform stop = sv != null ? sv.transform : null;
        for (; t != null && t != stop; t = t.parent) p = p + t.localPosition;
        return p;
    }
}
