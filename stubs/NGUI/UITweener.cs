// Stand-in for the NGUI plug-in (not NGUI): tweens step linearly with the engine's frames (Time.deltaTime) while enabled.
using UnityEngine;

/// <summary>
/// A tween from its start (factor 0) to its end (factor 1) over duration seconds. It runs while
/// the component is enabled and its object active, and disables itself when it reaches the end.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    /// <summary>Seconds from start to end.</summary>
    public float duration = 1f;

    float mFactor;
    bool mForward = true;

    /// <summary>Plays from where it is, towards the end (true) or the start (false).</summary>
    public void Play(bool forward)
    {
        mForward = forward;
        enabled = true;
    }

    public void PlayForward()
    {
        Play(true);
    }

    /// <summary>Back to the start of the current direction, applied at once.</summary>
    public void ResetToBeginning()
    {
        mFactor = mForward ? 0f : 1f;
        OnUpdate(mFactor);
    }

    void Update()
    {
        float step = duration > 0f ? Time.deltaTime / duration : 1f;
        mFactor = Mathf.Clamp01(mFactor + (mForward ? step : -step));
        OnUpdate(mFactor);
        if (mFactor == (mForward ? 1f : 0f)) enabled = false;
    }

    /// <summary>Applies the tween at a factor.</summary>
    protected abstract void OnUpdate(float factor);
}

/// <summary>Moves its object's local position from `from` to `to`.</summary>
public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor)
    {
        transform.localPosition = from * (1f - factor) + to * factor;
    }
}
