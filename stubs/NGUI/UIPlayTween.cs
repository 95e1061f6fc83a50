// Stand-in for the NGUI plug-in (not NGUI): plays the UITweeners of a target object when told to; it has no triggers of its own.
using UnityEngine;

public class UIPlayTween : MonoBehaviour
{
    /// <summary>The object whose tweens are played; null means this component's own object.</summary>
    public GameObject tweenTarget;

    /// <summary>Only tweens of this group are played.</summary>
    public int tweenGroup = 0;

    /// <summary>Also play the tweens on the target's children.</summary>
    public bool includeChildren = false;

    /// <summary>Restart every tween from its beginning on each Play.</summary>
    public bool resetOnPlay = false;

    /// <summary>Restart from the beginning the tweens that are not running.</summary>
    public bool resetIfDisabled = false;

    /// <summary>
    /// Plays the target's tweens forward (true) or back (false); nothing happens when the target
    /// is inactive.
    /// </summary>
    public void Play(bool forward)
    {
        GameObject target = tweenTarget != null ? tweenTarget : gameObject;
        if (target == null || !target.activeInHierarchy) return;
        UITweener[] tweens = target.GetComponentsInChildren<UITweener>(true);
        foreach (UITweener tw in tweens)
        {
            if (tw == null || tw.tweenGroup != tweenGroup) continue;
            if (!includeChildren && tw.gameObject != target) continue;
            bool reset = resetOnPlay || (resetIfDisabled && !tw.enabled);
            tw.Play(forward);
            if (reset) tw.ResetToBeginning();
        }
    }
}
