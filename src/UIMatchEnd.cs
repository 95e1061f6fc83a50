using System;
using System.Collections.Generic;
using System.Globalization;
using message;
using UnityEngine;

/// <summary>
/// The match-end screen, filled from what GameModule.onMatchEnd stores in MatchData: both scores,
/// the experience gained rolling up, the experience bar of the level (curExp is the experience
/// within the level after the match), the level and a level-up sign, the MVP and a statistics row
/// per player. Its button leaves the match for the login screen. Rebuilt for every match end.
/// </summary>
public class UIMatchEnd : BaseUI
{
    /// <summary>
    /// Distance between two statistics rows, in UI units.
    /// </summary>
    private const float RowHeight = 40f;
    private MatchEndUINode node;

    protected override void OnAwake()
    {
        base.OnAwake();
        IsDestroy = true;
        this.node = new MatchEndUINode();
        this.node.InitListen(base.transform);
        this.node.m_Button_Quit.onClick = new Action<BaseUIButton>(this.OnQuitClick);
        this.node.GameObj_StatItem.SetActive(false);
    }
    protected override void OnOpen()
    {
        base.OnOpen();
        MatchData data = Singleton<MatchData>.Instance;
        this.node.Label_SelfScore.text = data.SelfTeam.goal.ToString();
        this.node.Label_OpponentScore.text = data.OpponentTeam.goal.ToString();
        this.node.Label_Lv.text = "Lv." + data.level;
        this.node.GameObj_LevelUp.SetActive(data.isLevelUP);
        this.node.Label_MvpName.text = GetName(data.mvpPlayerID);
        base.StartCoroutine(GameUtil.RollNumLableAnimation(this.node.Label_Exp, 0, data.matchEndrewardExp, "+"));
        this.ShowExpBar(data);
        this.ShowStatistics(data.playerStatistic);
    }
    /// <summary>
    /// The bar rolls up to curExp over the level's EXP: from curExp minus the gain, or from 0 after
    /// a level-up. With no config row for the level it stays empty.
    /// </summary>
    private void ShowExpBar(MatchData data)
    {
        PlayerLevelConfig.LvExp exp = ConfigManager.GetPlayerLevelConfigByLev(data.level);
        if (exp == null || exp.EXP <= 0)
        {
            this.node.Slider_Exp.value = 0;
            return;
        }
        int from = data.isLevelUP ? 0 : Mathf.Max(0, data.curExp - data.matchEndrewardExp);
        this.node.Slider_Exp.value = (float)from / exp.EXP;
        base.StartCoroutine(GameUtil.RollSliderAnimation(this.node.Slider_Exp, data.curExp - from, from, exp.EXP));
    }
    private void ShowStatistics(List<m_player_statistic> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            m_player_statistic stat = list[i];
            GameObject row = UnityEngine.Object.Instantiate(this.node.GameObj_StatItem) as GameObject;
            row.name = "StatItem" + i;
            row.transform.parent = this.node.Trans_StatList;
            row.transform.localPosition = this.node.GameObj_StatItem.transform.localPosition + new Vector3(0, -RowHeight * i, 0);
            row.transform.localScale = Vector3.one;
            row.SetActive(true);
            SetRowText(row, "Label_Name", GetName(stat.player_id));
            SetRowText(row, "Label_Goals", stat.goals.ToString());
            SetRowText(row, "Label_Assists", stat.assists.ToString());
            SetRowText(row, "Label_Intercepts", stat.intercepts.ToString());
            SetRowText(row, "Label_Steals", stat.steals.ToString());
            // The score comes x100, e.g. 750 shows "7.5".
            SetRowText(row, "Label_Score", (stat.score / 100f).ToString("0.0", CultureInfo.InvariantCulture));
        }
    }
    private static void SetRowText(GameObject row, string child, string text)
    {
        row.transform.Find(child).GetComponent<UILabel>().text = text;
    }
    /// <summary>
    /// The name of a player id of this match, or empty when the id is not one.
    /// </summary>
    private static string GetName(int playerId)
    {
        UserInfo[] infos = Singleton<MatchData>.Instance.InfoList;
        if (infos == null || playerId < 0 || playerId >= infos.Length || infos[playerId].baseinfo == null)
        {
            return string.Empty;
        }
        return infos[playerId].baseinfo.name;
    }
    private void OnQuitClick(BaseUIButton btn)
    {
        AudioManager.Instance.PlaySoundOnce("ui_closenotice", 1f);
        Game.MatchManager.Instance.QuitMatch();
    }
}
