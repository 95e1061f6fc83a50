// Stand-in for the NGUI plug-in (not NGUI): the UI camera, and the event side that the player program drives (taps, presses and drags sent by name to the touched object's components).
using UnityEngine;

/// <summary>
/// Put on the UI camera's object with the Camera. There is no ray casting: the player program
/// names the object that is touched and calls Click / Press / Drag, which send NGUI's messages to
/// that object's components with the engine's SendMessage rules. Keys are not handled here; they
/// go through the engine's Input.
/// </summary>
public class UICamera : MonoBehaviour
{
    public enum ClickNotification { None, Always, BasedOnDelta }

    /// <summary>The touch being dispatched.</summary>
    public class MouseOrTouch
    {
        /// <summary>Whether the release sends OnClick; a drag handler may set None.</summary>
        public ClickNotification clickNotification = ClickNotification.Always;
        /// <summary>The object that was pressed, until the release.</summary>
        public GameObject pressed;
        /// <summary>The object being dragged, during a drag.</summary>
        public GameObject dragged;
        /// <summary>The whole drag so far, in pixels.</summary>
        public Vector2 totalDelta;
    }

    /// <summary>The touch of the press, drag or release being dispatched (the last one afterwards).</summary>
    public static MouseOrTouch currentTouch;

    /// <summary>The UI camera: the Camera on the UICamera's object, set in Awake.</summary>
    public static Camera currentCamera;

    /// <summary>A release after a drag of at least this many pixels is no click (BasedOnDelta).</summary>
    const float clickThreshold = 10f;

    void Awake()
    {
        currentCamera = GetComponent<Camera>();
    }

    /// <summary>Sends a message by name to the object's components, if the object is active.</summary>
    static void Notify(GameObject go, string funcName, object obj)
    {
        if (go == null || !go.activeInHierarchy) return;
        go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>A tap: OnPress(true), OnPress(false), OnClick(), in that order.</summary>
    public static void Click(GameObject go)
    {
        Press(go, true);
        Press(go, false);
    }

    /// <summary>
    /// A press (OnPress(true)) or a release (OnDragEnd() if the touch was dragging the object,
    /// then OnPress(false)). A release of the object that the current touch pressed then sends
    /// OnClick(), unless the touch's clickNotification is None, or BasedOnDelta after a drag of
    /// clickThreshold pixels or more.
    /// </summary>
    public static void Press(GameObject go, bool pressed)
    {
        if (pressed)
        {
            currentTouch = new MouseOrTouch();
            currentTouch.pressed = go;
            Notify(go, "OnPress", true);
            return;
        }

        MouseOrTouch touch = currentTouch ?? (currentTouch = new MouseOrTouch());
        if (touch.dragged == go) Notify(go, "OnDragEnd", null);
        Notify(go, "OnPress", false);
        bool click = touch.clickNotification == ClickNotification.Always
            || (touch.clickNotification == ClickNotification.BasedOnDelta && touch.totalDelta.magnitude < clickThreshold);
        if (touch.pressed == go && click) Notify(go, "OnClick", null);
        touch.pressed = null;
        touch.dragged = null;
    }

    /// <summary>
    /// The finger moves on the object by delta pixels: OnDragOver(go) on its first move, then
    /// OnDrag(delta). While the current touch holds the object pressed (Press(go, true) without
    /// its release) the finger stays down. Otherwise this is a whole drag gesture: the press
    /// first, then the move, a UIScrollView on the object or above it moving with it, then the
    /// release as in Press(go, false) (no OnClick once the drag reaches clickThreshold, or when a
    /// handler set clickNotification None).
    /// </summary>
    public static void Drag(GameObject go, Vector2 delta)
    {
        if (go == null || !go.activeInHierarchy) return;
        bool held = currentTouch != null && currentTouch.pressed == go;
        if (!held) Press(go, true);
        MouseOrTouch touch = currentTouch;
        touch.clickNotification = ClickNotification.BasedOnDelta;
        if (touch.dragged != go)
        {
            touch.dragged = go;
            Notify(go, "OnDragOver", go);
        }
        touch.totalDelta = touch.totalDelta + delta;
        Notify(go, "OnDrag", delta);
        if (held) return;
        UIScrollView sv = go.GetComponentInParent<UIScrollView>();
        if (sv != null) sv.Drag(delta);
        Press(go, false);
    }
}
