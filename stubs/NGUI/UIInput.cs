// Stand-in for the NGUI plug-in (not NGUI): an input field holds its text; typing is set by the player program.
using UnityEngine;

public class UIInput : MonoBehaviour
{
    string mValue = "";

    /// <summary>The text; read back as set (null is kept as "").</summary>
    public string value
    {
        get { return mValue; }
        set { mValue = value ?? ""; }
    }
}
