/*
 * Registers a GameObject as a GiantUIButton, adding the component only when it is absent.
 */
using UnityEngine;

public class BaseNodeMap
{
    /// <summary>
    /// button注册
    /// </summary>
    public GiantUIButton RegButton(GameObject button, string team = "", string val = "")
    {
        if (button == null)
        {
            return null;
        }

        GiantUIButton bsbtn = button.GetComponent<GiantUIButton>();
        if (bsbtn == null)
        {
            bsbtn = button.AddComponent<GiantUIButton>();
        }
        // Team and Val are overwritten even on an existing component, and both default to empty
        // strings.
        bsbtn.Team = team;
        bsbtn.Val = val;

        return bsbtn;
    }
}
