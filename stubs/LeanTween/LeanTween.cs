// Stand-in for the LeanTween library (not LeanTween): only delayed calls, timed by the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// delayedCall registers an action on a hidden object "~LeanTween" (kept across scene loads),
/// whose Update counts Time.deltaTime down and calls the action once.
/// </summary>
public class LeanTween : MonoBehaviour
{
    static LeanTween mRunner;
    readonly List<LTDescr> mPending = new List<LTDescr>();

    /// <summary>Calls the action once, after the given seconds of engine (scaled) time.</summary>
    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        LTDescr d = new LTDescr(delayTime, callback);
        Runner().mPending.Add(d);
        return d;
    }

    static LeanTween Runner()
    {
        if (mRunner == null)
        {
            GameObject go = new GameObject("~LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(go);
            mRunner = go.AddComponent<LeanTween>();
        }
        return mRunner;
    }

    void Update()
    {
        float dt = Time.deltaTime;
        foreach (LTDescr d in mPending.ToArray())
        {
            d.timeLeft -= dt;
            if (d.timeLeft > 0f && !d.cancelled) continue;
            mPending.Remove(d);
            if (!d.cancelled) d.action();
        }
    }
}

/// <summary>A pending delayed call.</summary>
public class LTDescr
{
    internal float timeLeft;
    internal Action action;
    internal bool cancelled;

    internal LTDescr(float delayTime, Action callback)
    {
        timeLeft = delayTime;
        action = callback;
    }

    /// <summary>Drops the call if it has not run yet.</summary>
    public LTDescr cancel()
    {
        cancelled = true;
        return this;
    }
}
