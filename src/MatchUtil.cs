/*
 * Match helpers: skin lookup by seat, projection of world points onto the NGUI UI, a sector hit
 * test, NPC renaming, a defence check and resetting all players and the ball. FieldSize holds the
 * pitch size and is replaced by SceneMgr from the scene config when a match scene loads.
 */
using UnityEngine;
using TsiU;

public class MatchUtil
{
    public static Vector2 FieldSize = new Vector2(33.2f, 46.2f);
    /// <summary>
    /// Off-screen UI position returned when a point cannot be shown.
    /// </summary>
    public static readonly Vector3 OutUI = new Vector3(-100, -100, 0);

    private static string[] SKINNAMES =
    {
        "Match/Player2",
        "Match/Player1",
        "Match/Player3",
        "Match/Player0"
    };

    public static string GetPlayerModel(int pos)
    {
        // Seats wrap over the four skins: seat 5 gets index 1, Match/Player1.
        return SKINNAMES[pos % SKINNAMES.Length];
    }

    public static Vector3 Scene2UI(Vector3 pos)
    {
        Camera match = Singleton<Game.MatchCameraManager>.Instance.MainCamera;
        if (match == null)
        {
            return OutUI;
        }

        // A point behind the match camera, with negative local z, is sent to OutUI instead of
        // being projected.
        Vector3 loc = match.transform.worldToLocalMatrix.MultiplyPoint(pos);
        if (loc.z < 0)
        {
            return OutUI;
        }

        // Match-camera screen pixels are turned back into world space of the NGUI UI camera, with
        // depth set to 0.
        Vector3 screenPos = match.WorldToScreenPoint(pos);
        screenPos.z = 0;
        return UICamera.currentCamera.ScreenToWorldPoint(screenPos);
    }

    /// <summary>
    /// True when point is within distance of target and within half of angle from forward: angle 90
    /// allows 45 degrees either side. Distance is measured in full 3D.
    /// </summary>
    public static bool PointInSector(Vector3 point, Vector3 target, Vector3 forward, float angle, float distance)
    {
        Vector3 disV = point - target;
        float forwardAngle = Vector3.Angle(disV, forward);
        float dis = Vector3.Distance(point, target);
        if (dis > distance)
        {
            return false;
        }

        if (forwardAngle > angle / 2)
        {
            return false;
        }

        return true;
    }

    public static void GenerateNPCName(message.p_user_info info)
    {
        if (!info.is_npc)
            return;
        string oldName = info.name;
        // Only NPCs are renamed, from config by player_id and id.
        info.name =
            ConfigManager.GetNPCName(info.player_id, (int)info.id);
    }

    /// <summary>
    /// True only when the holder is not on the self team, the self player is up in the half the
    /// team attacks and the ball is in the team's own half. The halves split at FieldSize.y / 2,
    /// which is 23.1 by default. Home sides attack toward high z (own the low-z half).
    /// </summary>
    public static bool InBeattack()
    {
        if (Singleton<MatchData>.Instance.IsSelfTeam(
                    Singleton<MatchData>.Instance.CurrentHolder))
            return false;

        Vector3 desPos = TSingleton<Game.MatchPlayerManager>.instance.SelfPlayer.transform.position;
        Vector3 ball = Game.Ball.instance.transform.position;
        ball.y = 0;

        bool inMyField = false;
        if (Singleton<MatchData>.Instance.IsHome)
            inMyField = desPos.z > MatchUtil.FieldSize.y / 2;
        else
            inMyField = desPos.z < MatchUtil.FieldSize.y / 2;

        if (!inMyField)
            return false;

        if (Singleton<MatchData>.Instance.IsHome)
            return ball.z < MatchUtil.FieldSize.y / 2;
        else
            return ball.z > MatchUtil.FieldSize.y / 2;

    }

    public static void StopAllPlayer()
    {
        // Players with indices 0 to Total - 1 are reset, skipping missing ones, then the ball is
        // reset where it lies.
        for (int i = 0; i < Singleton<MatchData>.Instance.Total; ++i)
        {
            Game.MatchPlayer player = TSingleton<Game.MatchPlayerManager>.instance.GetPlayer(i);
            if (player == null)
                continue;
            player.Reset();
        }
        Game.Ball.instance.Reset(Game.Ball.instance.transform.position);
    }

    public static string GetPlatform()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return "ios";
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            return "android";
        }

        // Any other platform, the editor included, counts as win.
        return "win";
    }
}
