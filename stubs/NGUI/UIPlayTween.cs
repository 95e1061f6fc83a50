// Stand-in for the NGUI plug-in (not NGUI): plays the UITweeners of its own object when told to; it has no triggers of its own.
using UnityEngine;

public class UIPlayTween : MonoBehaviour
{
    /// <summary>Restart every tween from its beginning on each Play.</summary>
    public bool resetOnPlay = false;

    /// <summary>Restart from the beginning the tweens that are not running.</summary>
    public bool resetIfDisabled = false;

    /// <summary>
    /// Plays the object's tweens forward (true) or back (false); nothing happens when the object
    /// is inactive.
    /// </summary>
    public void Play(bool forward)
    {
        if (!gameObject.activeInHierarchy) return;
        foreach (UITweener tw in GetComponents<UITweener>())
        {
            bool reset = resetOnPlay || (resetIfDisabled && !tw.enabled);
            tw.Play(forward);
            if (reset) tw.ResetToBeginning();
        }
    }
}
