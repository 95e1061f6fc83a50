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

    /// <summary>Seconds to wait after each Play before moving.</summary>
    public float delay = 0f;

    /// <summary>UIPlayTween plays only the tweens of its own group.</summary>
    public int tweenGroup = 0;

    float mFactor;
    bool mForward = true;
    float mDelayLeft;
    bool mPlayed;

    /// <summary>0 at the start, 1 at the end; setting it samples at once.</summary>
    public float tweenFactor
    {
        get { return mFactor; }
        set
        {
            mFactor = value < 0f ? 0f : (value > 1f ? 1f : value);
            Sample(mFactor, false);
        }
    }

    /// <summary>True while moving towards the end.</summary>
    public bool isForward
    {
        get { return mForward; }
    }

    /// <summary>Plays from where it is, towards the end (true) or the start (false).</summary>
    public void Play(bool forward)
    {
        mForward = forward;
        mDelayLeft = delay;
        mPlayed = true;
        enabled = true;
    }

    public void PlayForward()
    {
        Play(true);
    }

    public void PlayReverse()
    {
        Play(false);
    }

    /// <summary>Back to the start of the current direction, sampled at once.</summary>
    public void ResetToBeginning()
    {
        mDelayLeft = delay;
        tweenFactor = mForward ? 0f : 1f;
    }

    void Start()
    {
        // A tween that is enabled from the start plays forward, as NGUI's do.
        if (!mPlayed)
        {
            mDelayLeft = delay;
            mPlayed = true;
        }
    }

    void Update()
    {
        float dt = Time.deltaTime;
        if (mDelayLeft > 0f)
        {
            mDelayLeft -= dt;
            if (mDelayLeft > 0f) return;
            dt = -mDelayLeft;
            mDelayLeft = 0f;
        }
        float step = duration > 0f ? dt / duration : 1f;
        mFactor += mForward ? step : -step;
        bool finished = mForward ? mFactor >= 1f : mFactor <= 0f;
        if (finished)
        {
            mFactor = mForward ? 1f : 0f;
            Sample(mFactor, true);
            enabled = false;
        }
        else
        {
            Sample(mFactor, false);
        }
    }

    /// <summary>Applies the tween at a factor.</summary>
    public void Sample(float factor, bool isFinished)
    {
        OnUpdate(factor, isFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);
}

/// <summary>Moves its object's local (or world) position from `from` to `to`.</summary>
public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;
    public bool worldSpace = false;

    public Vector3 value
    {
        get { return worldSpace ? transform.position : transform.localPosition; }
        set
        {
            if (worldSpace) transform.position = value;
            else transform.localPosition = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from * (1f - factor) + to * factor;
    }
}
