using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// An action button of the match screen: pressing it, or its mapped key, holds the virtual button
/// Name until it is let go. While CanStrenth is off (an action that cannot be charged) a press is
/// a tap: the button is let go again on the next frame, whatever the finger does.
/// </summary>
public class NGUIButtonHandler : MonoBehaviour
{
    public string Name;
    public KeyCode mapkey;
    public bool CanStrenth = true;
    private bool isDown;
    /// <summary>
    /// The frame of a tap's press, waiting for its release; -1 when none waits.
    /// </summary>
    private int tapFrame = -1;

    private void OnPress(bool isPress)
    {
        if (isPress)
        {
            this.Press();
        }
        else
        {
            this.Release();
        }
    }
    private void Update()
    {
        if (Input.GetKeyDown(this.mapkey))
        {
            this.Press();
        }
        else if (Input.GetKeyUp(this.mapkey))
        {
            this.Release();
        }
        if (this.tapFrame >= 0 && Time.frameCount > this.tapFrame)
        {
            this.Release();
        }
    }
    private void Press()
    {
        if (this.isDown)
        {
            return;
        }
        this.isDown = true;
        this.tapFrame = this.CanStrenth ? -1 : Time.frameCount;
        CrossPlatformInputManager.SetButtonDown(this.Name);
    }
    private void Release()
    {
        this.tapFrame = -1;
        if (!this.isDown)
        {
            return;
        }
        this.isDown = false;
        CrossPlatformInputManager.SetButtonUp(this.Name);
    }
}
