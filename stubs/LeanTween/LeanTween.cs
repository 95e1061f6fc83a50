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
        if (mPending.Count == 0) return;
        float dt = Time.deltaTime;
        List<LTDescr> due = null;
        for (int i = mPending.Count - 1; i >= 0; i--)
        {
            LTDescr d = mPending[i];
            if (d.cancelled)
            {
                mPending.RemoveAt(i);
                continue;
            }
            d.timeLeft -= dt;
            if (d.timeLeft <= 0f)
            {
                mPending.RemoveAt(i);
                if (due == null) due = new List<LTDescr>();
                due.Insert(0, d);
            }
        }
        if (due == null) return;
        foreach (LTDescr d in due)
        {
            if (d.cancelled) continue;
            d.cancelled = true;
            if (d.action != null) d.action();
        }
    }

    void OnDestroy()
    {
        if (mRunner == this) mRunner = null;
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
