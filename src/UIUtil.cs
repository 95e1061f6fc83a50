using UnityEngine;

/// <summary>
/// Shared UI helpers: net-delay colours, a player's position name, sprite and icon, reparenting.
/// </summary>
public static class UIUtil
{
    /// <summary>
    /// Net delay colours: green up to 100 ms, yellow up to 200 ms, red above.
    /// </summary>
    public static readonly Color NetStatColor0 = new Color(0f, 1f, 0f, 1f);
    public static readonly Color NetStatColor1 = new Color(1f, 1f, 0f, 1f);
    public static readonly Color NetStatColor2 = new Color(1f, 0f, 0f, 1f);

    /// <summary>
    /// The position of a player id under MatchData's formation rule.
    /// </summary>
    public static string GetPosName(int playerId)
    {
        switch (Singleton<MatchData>.Instance.GetPos(playerId))
        {
            case PlayerPos.GK:
                return "门将";
            case PlayerPos.F:
                return "前锋";
            case PlayerPos.M:
                return "中场";
            default:
                return "后卫";
        }
    }
    /// <summary>
    /// Position sprites are numbered from 1 in PlayerPos order, as the role centre's "p_0" + pos:
    /// GK "p_01", F "p_02", M "p_03", D "p_04".
    /// </summary>
    public static string GetPosSprite(int playerId)
    {
        return "p_0" + ((int)Singleton<MatchData>.Instance.GetPos(playerId) + 1);
    }
    /// <summary>
    /// The portrait of the player's model, "icon/" plus the model's file name; null when missing.
    /// </summary>
    public static Texture GetIcon(int playerId)
    {
        string model = MatchUtil.GetPlayerModel(playerId);
        string file = model.Substring(model.LastIndexOf('/') + 1);
        return Singleton<ResMgr>.Instance.GetObj("icon/" + file, true) as Texture;
    }
    /// <summary>
    /// Puts child under parent with no local offset, rotation or scale; useParentLayer also moves
    /// the child (not its children) to the parent's layer.
    /// </summary>
    public static void AddChild(Transform parent, GameObject child, bool useParentLayer)
    {
        child.transform.parent = parent;
        child.transform.localPosition = Vector3.zero;
        child.transform.localRotation = Quaternion.identity;
        child.transform.localScale = Vector3.one;
        if (useParentLayer)
        {
            child.layer = parent.gameObject.layer;
        }
    }
}
