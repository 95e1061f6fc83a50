/*
 * Runs the in-match HUD. Init binds the node, turns three buttons into input handlers, adds the
 * joystick and FPS components, creates helper objects that each own part of the HUD, and
 * subscribes to half-time, ball-owner and cut-finish events. Each frame the minimap updates;
 * outside OutMatch the attack assist, clock and ping display update too. StartMatch resets the
 * helpers and starts the opening countdown, and OnMiddle starts the half-time countdown.
 */
using System;
using Game;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class UIMatch : BaseUI
{
    private MatchUINode node;
    private NGUIButtonHandler button1 = null;
    private NGUIButtonHandler button2 = null;
    private NGUIButtonHandler button3 = null;
    private NGUIJoystickFix joystickFix;
    private UIAttackAssist attackAssist;
    private UIMiniMap miniMap;
    private UIStartCountdown countdown;
    private UITimeScore timescore;
    private UIActTip acttip;
    private UIGoal goalui;
    private UIPlayerJoinTip playertipui;
    private UIAITip aitip;
    private UIReplay replay;
    private UIPanel joystickFixPanel;

    protected override void OnAwake()
    {
        this.Init();
    }
    private void Init()
    {
        this.node = new MatchUINode();
        this.node.InitListen(base.transform);
        // Each button gets a handler with an action name and a keyboard key: K, J and Space for
        // Action1 to Action3.
        this.button1 = this.node.m_Button_Button1.gameObject.AddComponent<NGUIButtonHandler>();
        this.button1.Name = "Action1";
        this.button1.mapkey = KeyCode.K;
        this.button2 = this.node.m_Button_Button2.gameObject.AddComponent<NGUIButtonHandler>();
        this.button2.Name = "Action2";
        this.button2.mapkey = KeyCode.J;
        this.button3 = this.node.m_Button_Button3.gameObject.AddComponent<NGUIButtonHandler>();
        this.button3.Name = "Action3";
        this.button3.mapkey = KeyCode.Space;
        this.joystickFix = this.node.GameObj_JoyStickFix.AddComponent<NGUIJoystickFix>();
        // The joystick's UIPanel is cached so SetJoyStickDepth can change its depth and alpha
        // later. It may be null, which SetJoyStickDepth checks.
        this.joystickFixPanel = this.node.GameObj_JoyStickFix.GetComponent<UIPanel>();
        this.node.Label_fps.gameObject.AddComponent<FPS>();
        this.HideInput();
        this.attackAssist = new UIAttackAssist(this.node);
        this.miniMap = new UIMiniMap(this.node);
        // The countdown, action-tip and goal helpers also receive this screen, while the other
        // helpers get only the node.
        this.countdown = new UIStartCountdown(this.node, this);
        this.timescore = new UITimeScore(this.node);
        this.acttip = new UIActTip(this.node, this);
        this.goalui = new UIGoal(this.node, this);
        this.playertipui = new UIPlayerJoinTip(this.node);
        this.aitip = new UIAITip(this.node);
        this.replay = new UIReplay(this.node);
        Singleton<MatchEventDispatcher>.Instance.AttachEvent(MatchEventKey.MiddleMatch, new MatchEventDispatcher.CommonEvent(this.OnMiddle));
        Singleton<MatchEventDispatcher>.Instance.AttachEvent(MatchEventKey.OwnerChange, new MatchEventDispatcher.CommonEvent(this.OnOwnerChange));
        Singleton<MatchEventDispatcher>.Instance.AttachEvent(MatchEventKey.Cut_Finish, new MatchEventDispatcher.CommonEvent(this.OnGoalFinish));
        // The FPS label is shown only when GlobalCfg.IsAgent is false.
        this.node.Label_fps.gameObject.SetActive(!GlobalCfg.IsAgent);
        this.node.m_Button_SkipWaiting.onClick = new Action<BaseUIButton>(this.OnSkipWaiting);
    }
    private void OnSkipWaiting(BaseUIButton btn)
    {
        Singleton<GameModule>.Instance.SkipGoal();
    }
    private void Update()
    {
        this.miniMap.Update();
        // The minimap keeps updating even in OutMatch; the early return stops only the other three
        // updates.
        if (Singleton<MatchManager>.Instance.currentStatus == MatchStatus.OutMatch)
        {
            return;
        }
        this.attackAssist.Update();
        this.timescore.Update();
        this.UpdateNetStat();
    }
    public void SetJoyStickDepth(int dep, float al = 0.35f)
    {
        if (this.joystickFixPanel != null)
        {
            this.joystickFixPanel.depth = dep;
            // Alpha defaults to 0.35 when only a depth is given.
            this.joystickFixPanel.alpha = al;
        }
    }
    private void UpdateNetStat()
    {
        // Ping is shown as a number and banded by colour: 100 or below uses colour 0, 101 to 200
        // uses colour 1, and above 200 uses colour 2. For example, a ping of 150 takes colour 1.
        int serverPing = Singleton<GameData>.Instance.ServerPing;
        this.node.Label_NetDelay.text = serverPing.ToString();
        if (serverPing <= 100)
        {
            this.node.Sprite_NetDelay.color = UIUtil.NetStatColor0;
        }
        else
        {
            if (serverPing <= 200)
            {
                this.node.Sprite_NetDelay.color = UIUtil.NetStatColor1;
            }
            else
            {
                this.node.Sprite_NetDelay.color = UIUtil.NetStatColor2;
            }
        }
    }
    public void ShowInput()
    {
    }
    public void HideInput()
    {
    }
    public void StartMatch(int num, bool waiting)
    {
        this.timescore.Reset();
        this.goalui.Reset();
        this.miniMap.SetMapping();
        this.aitip.Reset();
        this.node.Label_StartDesc.text = "正在进入比赛";
        // The half label follows MatchTimer.SecondHalf. The countdown is started with false here
        // and with true in MiddleMatch.
        this.node.Label_T.text = TsiU.TSingleton<MatchTimer>.instance.SecondHalf ? "下半场" : "上半场";
        this.countdown.StartCountdown(num, false);
        this.ShowOther();
        this.ShowInput();
        // The waiting tip is shown only when asked for, and the half-time and cut-finish events
        // hide it again.
        this.node.GameObj_WaitingTip.SetActive(waiting);
    }
    private void OnMiddle(MatchEventData data)
    {
        MiddleMatch((int)data.val0);
        this.node.GameObj_WaitingTip.SetActive(false);
    }
    private void OnOwnerChange(MatchEventData data)
    {
        // There are three cases for the new owner: the local player, a teammate, or the other
        // team. Only when the local player holds the ball are buttons 1 and 2 allowed to charge
        // through CanStrenth.
        if (Singleton<MatchData>.Instance.IsSelfTeam(data.val0))
        {
            if (Singleton<MatchData>.Instance.IsSelf(data.val0))
            {
                this.SetButtonStat("射门", "传球", "过人", "ic_1", "ic_2", "ic_7");
                this.button1.CanStrenth = true;
                this.button2.CanStrenth = true;
            }
            else
            {
                this.SetButtonStat("射门", "要球", "冲刺", "ic_1", "ic_5", "ic_6");
                this.button1.CanStrenth = false;
                this.button2.CanStrenth = false;
            }
        }
        else
        {
            this.SetButtonStat("抢断", "铲球", "冲刺", "ic_4", "ic_3", "ic_6");
            this.button1.CanStrenth = false;
            this.button2.CanStrenth = false;
        }
    }
    private void OnGoalFinish(MatchEventData data)
    {
        this.node.GameObj_WaitingTip.SetActive(false);
    }
    public void MiddleMatch(int num)
    {
        this.HideInput();
        this.countdown.StartCountdown(num, true);
        this.node.Label_StartDesc.text = "中场休息";
        this.node.Label_T.text = "下半场";
    }
    /// <summary>
    /// Each handler's GameObject must have children named Label and Button, holding a UILabel and a
    /// UISprite. The first three arguments set the label texts and the last three set the sprite
    /// names.
    /// </summary>
    private void SetButtonStat(string btn1txt, string btn2txt, string btn3txt, string sprite1txt, string sprite2txt, string sprite3txt)
    {
        this.button1.transform.Find("Label").GetComponent<UILabel>().text = btn1txt;
        this.button2.transform.Find("Label").GetComponent<UILabel>().text = btn2txt;
        this.button3.transform.Find("Label").GetComponent<UILabel>().text = btn3txt;
        this.button1.transform.Find("Button").GetComponent<UISprite>().spriteName = sprite1txt;
        this.button2.transform.Find("Button").GetComponent<UISprite>().spriteName = sprite2txt;
        this.button3.transform.Find("Button").GetComponent<UISprite>().spriteName = sprite3txt;
    }
    /// <summary>
    /// Hides the listed HUD groups in one call; StartMatch brings them back through ShowOther.
    /// </summary>
    public void HideOther()
    {
        this.node.GameObj_BallSign.SetActive(false);
        this.node.GameObj_Top.SetActive(false);
        this.node.GameObj_Field.SetActive(false);
        this.node.GameObj_Input.SetActive(false);
        this.node.GameObj_NetStat.SetActive(false);
        this.node.GameObj_IsOffSide.SetActive(false);
        this.node.GameObj_AttackAssist.SetActive(false);
        this.node.GameObj_ActTip.SetActive(false);
        this.node.GameObj_Title.SetActive(false);
    }
    public void ShowOther()
    {
        this.node.GameObj_BallSign.SetActive(true);
        this.node.GameObj_Top.SetActive(true);
        this.node.GameObj_Field.SetActive(true);
        this.node.GameObj_Input.SetActive(true);
        this.node.GameObj_NetStat.SetActive(true);
        this.node.GameObj_IsOffSide.SetActive(true);
        this.node.GameObj_AttackAssist.SetActive(true);
        this.node.GameObj_Title.SetActive(true);
    }
}
