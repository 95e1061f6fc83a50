/*
 * Keeps per-match state for both teams, built by InitData from a login message and then patched by
 * UpdateUserInfo, UpdateGoal and UpdateEnegry. A player_id is both the index into InfoList and the
 * side marker: ids below Total / 2 are home, the rest away. SelfPlayer, chosen in InitData,
 * anchors the self and opponent team views and the defend checks against CurrentHolder. TeamInfo
 * and UserInfo are plain containers filled here, and InitData has to run before any lookup by id.
 */
using System.Collections.Generic;
using System;
using message;

public class TeamInfo
{
    public Dictionary<int, p_user_info> players = new Dictionary<int, p_user_info>();



	public int goal;

    public TeamSide TeamID;

    public m_team_statistic teamStatistic = new m_team_statistic();
}

public class UserInfo
{
    /// <summary>
    /// Stays null until InitData or UpdateUserInfo assigns an entry for this player_id.
    /// </summary>
    public p_user_info baseinfo;
    public int Goals;
    public int Energy;

    public UserInfo() {
        Goals = Energy = 0;
    }
}

/// <summary>
/// 以GM身份管理Match的数据，并存储更新相关的数据
/// </summary>
public class MatchData : Singleton<MatchData>
{
    /// <summary>
    /// 自己队伍是否是主场
    /// </summary>
    public bool IsHome;
    /// <summary>
    /// 最后一次进球数据
    /// </summary>
    public m_cutscenes_toc lastgoal;
    /// <summary>
    /// 10人或者8人
    /// </summary>
    public int Total;

    /// <summary>
    /// Player_id of the ball holder; InDefend compares its team half with the player's.
    /// </summary>
    public int CurrentHolder;

    /// <summary>
    /// 赢一个约战获取的经验
    /// </summary>
    public const int winScore = 50;
    /// <summary>
    /// 输一个约战获取的经验
    /// </summary>
    public const int loseScore = 35;
    /// <summary>
    /// 平一个约战获取的经验
    /// </summary>
    public const int flatScore = 40;

    /// <summary>
    /// 赛后获得的经验(旧版约战)
    /// </summary>
    public int curExp;
    /// <summary>
    /// 赛后获得的经验(新经验)
    /// </summary>
    public int matchEndrewardExp;
    /// <summary>
    /// 本场比赛是否获得升级
    /// </summary>
    public bool isLevelUP;

    /// <summary>
    /// Indexed directly by player_id and sized Total, so usable ids run from 0 to Total - 1.
    /// </summary>
    public UserInfo[] InfoList;

    public string IP = string.Empty;

    /// <summary>
    /// 自己队伍信息
    /// </summary>
    public TeamInfo HomeTeam = new TeamInfo();
    /// <summary>
    /// 对方队伍信息
    /// </summary>
    public TeamInfo AwayTeam = new TeamInfo();

    public List<m_player_statistic> playerStatistic = new List<m_player_statistic>();

    public static GameMode CurrentMode = GameMode.Free3v3;

    /// <summary>
    /// 是否展示AI
    /// </summary>
    public bool ShowAI = true;

    public List<string> broadcastList = new List<string>();

    /// <summary>
    /// 用于暂存查询真正队长信息的队长id。
    /// </summary>
    public int mvpPlayerID;

    #region 观战相关
    /// <summary>
    /// 观战者1级房间
    /// </summary>
    public int level = 1;
    #endregion


    /// <summary>
    /// Relies on IsHome, which InitData derives from the player's own player_id.
    /// </summary>
    public TeamInfo SelfTeam
    {
        get
        {
            if (IsHome)
            {
                return HomeTeam;
            }
            else
            {
                return AwayTeam;
            }
        }
    }

    public TeamInfo OpponentTeam {
        get {
            if (IsHome)
            {
                return AwayTeam;
            }
            else
            {
                return HomeTeam;
            }
        }
    }

	/// <summary>
	/// 初始化球员数据
	/// </summary>
	/// <param name="toc">Toc.</param>
    public void InitData(m_login_toc toc)
    {
        // Total counts every listed user, and GetPos accepts only 8 or 10.
        Total = toc.user_list.Count;

        // Every slot is filled up front so later writes by index never land on a null entry.
        InfoList = new UserInfo[Total];
        for (int i = 0; i < Total; i++) {
            InfoList[i] = new UserInfo();
        }
        ShowAI = !toc.hide_ai_icon;

        // Scores restart at zero and are rebuilt below as the sum of each listed player's goals.
        HomeTeam.goal = AwayTeam.goal = 0;
        HomeTeam.TeamID = TeamSide.Home;
        AwayTeam.TeamID = TeamSide.Away;

        // Finds the local user by user id; if no entry matches, SelfPlayer and IsHome keep their
        // previous values.
        foreach (p_user_info item in toc.user_list)
        {
            if (item.id == toc.user_id)
            {
                SelfPlayer = item;
                IsHome = IsHomeTeam(item.player_id);
                break;
            }
        }

        foreach (p_user_info item in toc.user_list)
        {
            // Out-of-range ids are skipped, so their goals count toward neither team.
            if (!IsValidPlayerId(item.player_id))
                continue;

            // With Total 10 the split is 5, so player_id 3 is home and player_id 7 is away.
            TeamSide side = IsHomeTeam(item.player_id) ? TeamSide.Home : TeamSide.Away;

            InfoList[item.player_id].baseinfo = item;

            if (side == TeamSide.Home)
            {
                HomeTeam.goal += item.goals;
            }
            else
            {
                AwayTeam.goal += item.goals;
            }
            Debuger.Log(item.player_id + "=" + item.goals);
            InfoList[item.player_id].Goals = item.goals;
            // Energy starts at each player's maximum.
            InfoList[item.player_id].Energy = item.energy_max;
        }
    }


	/// <summary>
	/// 更新球员信息
	/// </summary>
	/// <param name="newinfo">Newinfo.</param>
    public void UpdateUserInfo(p_user_info newinfo) {
        // Updates for unknown ids are dropped silently.
        if (!IsValidPlayerId(newinfo.player_id))
            return;
        InfoList[newinfo.player_id].baseinfo = newinfo;
    }

    private bool IsValidPlayerId(int playerid)
    {
        return InfoList != null && playerid >= 0 && playerid < InfoList.Length;
    }

	/// <summary>
	/// 获取球员信息
	/// </summary>
	/// <returns>The info.</returns>
	/// <param name="playerid">Playerid.</param>
    public UserInfo GetInfo(int playerid)
    {
        // Unlike the update methods there is no range check, so callers must pass an id from 0 to
        // Total - 1.
        return InfoList[playerid];
    }


    public p_user_info SelfPlayer;
    public string GetPName(int playerid) {
        // Requires that baseinfo has already been set for this id.
        return InfoList[playerid].baseinfo.name;
    }




	/// <summary>
	/// 更新进球信息
	/// </summary>
	/// <param name="playerid">Playerid.</param>
	/// <param name="teamid">0主场，1客场</param>
    public void UpdateGoal(int playerid, int teamid) {
        // Teamid 0 means home and any other value away; the team score rises even when playerid is
        // out of range.
        if (teamid == 0)
        {
            HomeTeam.goal++;
        }
        else {
            AwayTeam.goal++;
        }

        if (IsValidPlayerId(playerid))
        {
            InfoList[playerid].Goals++;
        }
    }

    public int GetGoal(int playerid) {
        return InfoList[playerid].Goals;
    }



    /// <summary>
    /// 更新能量值
    /// </summary>
    /// <param name="playerid"></param>
    /// <param name="energy"></param>
    public void UpdateEnegry(int playerid,int energy) {
        if (!IsValidPlayerId(playerid))
            return;
        InfoList[playerid].Energy = energy;
    }


    /// <summary>
    /// 是否持球人不在己方
    /// </summary>
    /// <returns></returns>
    public bool InDefend() {
        return !IsSelfTeam(CurrentHolder);
    }

    /// <summary>
    /// 是否持球人不在该球员一方
    /// </summary>
    /// <returns></returns>
    public bool InDefend(int playerid)
    {
        return !IsSelfTeam(playerid,CurrentHolder);
    }

    public bool IsSelfTeam(int playerid) {
        return IsSelfTeam(playerid,SelfPlayer.player_id);
    }
    public bool IsSelfTeam(int playerid,int playerid2)
    {
        // With Total 8 the split is 4: ids 1 and 3 share a team, while ids 3 and 4 do not.
        int percent = Total / 2;
        if (playerid2 < percent && playerid < percent) { 
        return true;
        }

        if (playerid2 >= percent && playerid >= percent)
        {
            return true;
        }
        return false;
    }

    public bool IsHomeTeam(int playerid)
    {
        // Integer division decides the split; with Total 9 it is 4, so ids 0 to 3 are home and 4
        // to 8 away.
        int percent = Total / 2;
        if (playerid < percent)
        {
            return true;
        }
        return false;
    }

	/// <summary>
	/// 是否玩家自己
	/// </summary>
	/// <returns><c>true</c>, if self was ised, <c>false</c> otherwise.</returns>
	/// <param name="playerid">Playerid.</param>
	public bool IsSelf(int playerid)
	{
		return SelfPlayer.player_id == playerid;
	}

    // ----------------- POS 布局用的 ---------------
    readonly PlayerPos[] POS0 = {
            PlayerPos.GK, PlayerPos.F, PlayerPos.M, PlayerPos.D
        };
    readonly PlayerPos[] POS1 = {
            PlayerPos.GK, PlayerPos.F, PlayerPos.M, PlayerPos.M, PlayerPos.D
        };

    /// <summary>
    /// Positions repeat per team: with 8 players id 6 gives 6 % 4 = 2 (M), and with 10 players id 5
    /// gives 5 % 5 = 0 (GK); any other Total throws.
    /// </summary>
    public PlayerPos GetPos(int playerid) {
        if (Total == 8)
        {
            return POS0[playerid % 4];
        }
        else if (Total == 10)
        {
            return POS1[playerid % 5];
        }
        else {
            throw new Exception("不支持的队形");
        }
    }

    public int GetPosNum(int playerid)
    {
        // Returns the PlayerPos enum's underlying integer.
        return (int)GetPos(playerid);
    }



    public TeamInfo GetTeam(int playerid) {
        if (IsHomeTeam(playerid))
        {
            return HomeTeam;
        }
        else {
            return AwayTeam;
        }
    }

    public TeamInfo GetOpponentTeam(int playerid)
    {
        if (IsHomeTeam(playerid))
        {
            return AwayTeam;
        }
        else
        {
            return HomeTeam;
        }
    }

    /// <summary>
    /// The home side attacks to the right and the away side to the left.
    /// </summary>
    public AttackSide GetAttackSide(int playerid) {
        TeamInfo team = GetTeam(playerid);
        if (team.TeamID == TeamSide.Home)
        {
            return AttackSide.Right;
        }
        else {
            return AttackSide.Left;
        }
    }
}
