// Stand-in for the NGUI plug-in (not NGUI): the UI camera, and the event side that the player program drives (taps, presses, hovers and drags sent by name to the touched object's components).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Put on the UI camera's object with the Camera. There is no ray casting: the player program
/// names the object that is touched and calls Click / Press / Hover / Drag, which send NGUI's
/// messages to that object's components with the engine's SendMessage rules. Keys are not
/// handled here; they go through the engine's Input.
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
        /// <summary>The last drag step, and the whole drag so far, in pixels.</summary>
        public Vector2 delta;
        public Vector2 totalDelta;
    }

    /// <summary>The touch of the press, drag or release being dispatched (the last one afterwards).</summary>
    public static MouseOrTouch currentTouch;

    /// <summary>A release after a drag of at least this many pixels is no click (BasedOnDelta).</summary>
    public static float clickThreshold = 10f;

    static Camera mCurrentCamera;
    static readonly List<UICamera> mList = new List<UICamera>();

    /// <summary>
    /// The UI camera: set in Awake from the Camera on this object; if that is gone, the Camera of
    /// the first enabled UICamera.
    /// </summary>
    public static Camera currentCamera
    {
        get
        {
            if (mCurrentCamera == null)
            {
                mCurrentCamera = null;
                for (int i = 0; i < mList.Count; i++)
                {
                    UICamera uc = mList[i];
                    Camera cam = uc != null ? uc.GetComponent<Camera>() : null;
                    if (cam != null)
                    {
                        mCurrentCamera = cam;
                        break;
                    }
                }
            }
            return mCurrentCamera;
        }
        set { mCurrentCamera = value; }
    }

    /// <summary>The Camera on this object.</summary>
    public Camera cachedCamera
    {
        get { return GetComponent<Camera>(); }
    }

    void Awake()
    {
        Camera cam = GetComponent<Camera>();
        if (cam != null) mCurrentCamera = cam;
    }

    void OnEnable()
    {
        if (!mList.Contains(this)) mList.Add(this);
    }

    void OnDisable()
    {
        mList.Remove(this);
    }

    /// <summary>Sends a message by name to the object's components, if the object is active.</summary>
    public static void Notify(GameObject go, string funcName, object obj)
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
    /// A press (OnPress(true)) or a release (OnPress(false)). A release of the object that the
    /// current touch pressed then sends OnClick(), unless the touch's clickNotification is None,
    /// or BasedOnDelta after a drag of clickThreshold pixels or more.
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

        MouseOrTouch touch = currentTouch;
        if (touch == null)
        {
            touch = new MouseOrTouch();
            touch.clickNotification = ClickNotification.None;
            currentTouch = touch;
        }
        bool wasPressed = touch.pressed != null && touch.pressed == go;
        if (touch.dragged != null && touch.dragged == go) Notify(go, "OnDragEnd", null);
        Notify(go, "OnPress", false);
        currentTouch = touch;
        if (wasPressed)
        {
            bool click = touch.clickNotification == ClickNotification.Always
                || (touch.clickNotification == ClickNotification.BasedOnDelta
                    && touch.totalDelta.magnitude < clickThreshold);
            if (click) Notify(go, "OnClick", null);
        }
        touch.pressed = null;
        touch.dragged = null;
    }

    /// <summary>The pointer enters (true) or leaves (false) the object: OnHover(bool).</summary>
    public static void Hover(GameObject go, bool hovered)
    {
        Notify(go, "OnHover", hovered);
    }

    /// <summary>
    /// A whole drag gesture on the object, in pixels: OnPress(true), OnDragOver(go), OnDrag(delta),
    /// OnDragEnd(), then the release as in Press(go, false) (no OnClick once the drag reaches
    /// clickThreshold, or when a handler set clickNotification None). A UIScrollView on the
    /// object or above it moves with the drag and recentres on release.
    /// While the current touch holds the object pressed (Press(go, true) without its release),
    /// the finger moves and stays down: OnDragOver(go) on its first move, then OnDrag(delta);
    /// the later Press(go, false) sends OnDragEnd() before OnPress(false).
    /// </summary>
    public static void Drag(GameObject go, Vector2 delta)
    {
        if (go == null || !go.activeInHierarchy) return;
        MouseOrTouch held = currentTouch;
        if (held != null && held.pressed != null && held.pressed == go)
        {
            held.clickNotification = ClickNotification.BasedOnDelta;
            if (held.dragged != go) { held.dragged = go; Notify(go, "OnDragOver", go); }
            held.delta = delta;
            held.totalDelta = held.totalDelta + delta;
            currentTouch = held;
            Notify(go, "OnDrag", delta);
            return;
        }
        UIScrollView sv = FindScrollView(go);

        Press(go, true);
        MouseOrTouch touch = currentTouch;
        touch.clickNotification = ClickNotification.BasedOnDelta;
        touch.dragged = go;
        if (sv != null) sv.Press(true);

        Notify(go, "OnDragOver", go);
        touch.delta = delta;
        touch.totalDelta = touch.totalDelta + delta;
        currentTouch = touch;
        Notify(go, "OnDrag", delta);
        if (sv != null) sv.Drag(delta);

        currentTouch = touch;
        Notify(go, "OnDragEnd", null);
        touch.dragged = null;
        if (sv != null) sv.Press(false);

        currentTouch = touch;
        Press(go, false);
    }

    static UIScrollView FindScrollView(GameObject go)
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            UIScrollView sv = t.GetComponent<UIScrollView>();
            if (sv != null) return sv;
        }
        return null;
    }
}
