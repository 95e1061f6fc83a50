// Stand-in for the publisher SDK's callback object (not the SDK): what the SDK posts reaches the
// listeners on the next frame, as a native callback would.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FNSdkCallbackUnity : MonoBehaviour
{
    public static char SeparatorChar = '&';
    public static FNSdkCallbackUnity Instance { get; private set; }

    private readonly Dictionary<string, Action<string>> listeners = new Dictionary<string, Action<string>>();
    private readonly List<KeyValuePair<string, string>> posted = new List<KeyValuePair<string, string>>();

    void Awake()
    {
        Instance = this;
    }

    public void AddListener(string evt, Action<string> handler)
    {
        Action<string> old;
        listeners.TryGetValue(evt, out old);
        listeners[evt] = old + handler;
    }

    /// <summary>
    /// The stand-in offers no platform exit dialog; it writes what it was asked, as FNSdk does.
    /// </summary>
    public bool IsSupportFunction(FNSdkSupportFunction function)
    {
        Debug.Log("[FNSdk] IsSupportFunction " + function);
        return false;
    }

    internal void Post(string evt, string msg)
    {
        posted.Add(new KeyValuePair<string, string>(evt, msg));
    }

    void Update()
    {
        List<KeyValuePair<string, string>> now = new List<KeyValuePair<string, string>>(posted);
        posted.Clear();
        foreach (KeyValuePair<string, string> p in now)
        {
            Action<string> handler;
            if (listeners.TryGetValue(p.Key, out handler) && handler != null)
            {
                handler(p.Value);
            }
        }
    }
}
