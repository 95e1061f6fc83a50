/*
 * Base button component that turns click, press, hover, drag-over and drag-end calls into Action
 * callbacks. Each callback gets the button itself, so one handler can serve many buttons and tell
 * them apart by Team and Val.
 */
using System;
using UnityEngine;

/// <summary>
/// button回调
/// </summary>
public class BaseUIButton : MonoBehaviour
{
    public Action<BaseUIButton> onClick;
    public Action<BaseUIButton> onHover;
    public Action<BaseUIButton> onDragOver;
    public Action<BaseUIButton> onDragEnd;
    public Action<BaseUIButton> onPress;
    /// <summary>
    /// Free-form tags set by BaseNodeMap.RegButton; they start empty rather than null.
    /// </summary>
    public string Team = string.Empty;
    public string Val = string.Empty;

    protected virtual void Awake()
    {

    }

    protected virtual void Start()
    {

    }

    public virtual void OnDestroy()
    {
        // Dropping the click and hover delegates stops the destroyed button from keeping those
        // subscribers referenced.
        onClick = null;
        onHover = null;
    }

    protected virtual void OnClick()
    {
        if (onClick == null)
        {
            return;
        }

        onClick(this);
    }

    /// <summary>
    /// The press/release flag is not passed on, so subscribers receive only the button.
    /// </summary>
    protected virtual void OnPress(bool isPress)
    {
        if (onPress == null)
        {
            return;
        }
        onPress(this);
    }

    protected virtual void OnHover(bool isHover)
    {
        if (onHover == null)
        {
            return;
        }
        onHover(this);
    }

    protected virtual void OnDragOver()
    {
        if (onDragOver == null)
        {
            return;
        }

        onDragOver(this);
    }

    protected virtual void OnDragEnd()
    {
        if (onDragEnd == null)
        {
            return;
        }

        onDragEnd(this);
    }
}
