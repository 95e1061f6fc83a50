using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// A fixed joystick: pressing it and dragging sets the virtual axes "Horizontal" and "Vertical" to
/// the drag's offset from the press point over Radius, limited to the unit circle; letting go sets
/// both back to 0.
/// </summary>
public class NGUIJoystickFix : MonoBehaviour
{
    /// <summary>
    /// The drag distance, in the units NGUI reports drags in, that gives a full axis.
    /// </summary>
    public const float Radius = 100f;
    private Vector2 offset;

    private void OnPress(bool isPress)
    {
        this.offset = Vector2.zero;
        this.SetAxes(Vector2.zero);
    }
    private void OnDrag(Vector2 delta)
    {
        this.offset += delta;
        Vector2 axes = this.offset / Radius;
        if (axes.magnitude > 1f)
        {
            axes = axes.normalized;
        }
        this.SetAxes(axes);
    }
    private void OnDragEnd()
    {
        this.offset = Vector2.zero;
        this.SetAxes(Vector2.zero);
    }
    private void SetAxes(Vector2 axes)
    {
        CrossPlatformInputManager.SetAxis("Horizontal", axes.x);
        CrossPlatformInputManager.SetAxis("Vertical", axes.y);
    }
}
