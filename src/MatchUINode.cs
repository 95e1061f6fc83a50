/// <summary>
/// Exposes the match screen's widgets as public fields so they can be read without searching the
/// hierarchy. InitListen fills each widget field from the UIRefrence component on the given root,
/// using a string key equal to the field's own name. It then calls RegButtonEvent, which looks up
/// six button objects under keys without the "Match_" prefix. Each of those is registered through
/// the inherited RegButton, with the matching constant as its id. Both methods share the private
/// m_UIRefrence, so InitListen must fetch it before any lookup, and the button fields are set only
/// inside RegButtonEvent.
/// </summary>
public class MatchUINode : BaseNodeMap
{
    /// <summary>
    /// Ids handed to RegButton: each is the object's lookup key with "Match_" in front, so the
    /// object found under "Button_SkipGoal" is registered as "Match_Button_SkipGoal". Changing a
    /// value here changes the id the button is registered with, not which object is found.
    /// </summary>
    public const string Button_Button1 = "Match_Button_Button1";
    public const string Button_Button2 = "Match_Button_Button2";
    public const string Button_Button3 = "Match_Button_Button3";
    public const string Button_SkipGoal = "Match_Button_SkipGoal";
    public const string Button_SkipReplay = "Match_Button_SkipReplay";
    public const string Button_SkipWaiting = "Match_Button_SkipWaiting";
    /// <summary>
    /// Fetched from the root in InitListen and read again by RegButtonEvent; every public field
    /// below gets its value through it.
    /// </summary>
    private UIRefrence m_UIRefrence;
    /// <summary>
    /// The public widget fields hold values only after InitListen runs with a non-null root; with a
    /// null root they keep whatever they held before, which is null on a first call.
    /// </summary>
    public UnityEngine.GameObject GameObj_BallSign;
    public UnityEngine.GameObject GameObj_Tips;
    public UISprite Sprite_PosBg;
    public UILabel Label_Pos;
    public UILabel Label_MatchMsg;
    public UnityEngine.GameObject GameObj_Top;
    public UILabel Label_OponentTeam;
    public UILabel Label_SelfTeam;
    public UILabel Label_Score;
    public UILabel Label_Time;
    public UILabel Label_T;
    public UnityEngine.GameObject GameObj_Field;
    public UnityEngine.GameObject GameObj_Players;
    /// <summary>
    /// The twelve sprites p0 to p11 are separate fields, not an array, so code that walks them must
    /// name each one. p8 to p11 come after Sprite_control and Sprite_ball in both the declarations
    /// and InitListen; each field is matched to its key by name, not by position.
    /// </summary>
    public UISprite Sprite_p0;
    public UISprite Sprite_p1;
    public UISprite Sprite_p2;
    public UISprite Sprite_p3;
    public UISprite Sprite_p4;
    public UISprite Sprite_p5;
    public UISprite Sprite_p6;
    public UISprite Sprite_p7;
    public UISprite Sprite_control;
    public UISprite Sprite_ball;
    public UISprite Sprite_p8;
    public UISprite Sprite_p9;
    public UISprite Sprite_p10;
    public UISprite Sprite_p11;
    public UnityEngine.GameObject GameObj_Input;
    /// <summary>
    /// These three buttons, like every GiantUIButton field here, are not assigned in InitListen's
    /// lookup block but by RegButtonEvent, from RegButton's return value.
    /// </summary>
    public GiantUIButton m_Button_Button1;
    public GiantUIButton m_Button_Button2;
    public GiantUIButton m_Button_Button3;
    public UnityEngine.GameObject GameObj_JoyStick;
    public UnityEngine.GameObject GameObj_JoyStickFix;
    public UILabel Label_fps;
    public UnityEngine.GameObject GameObj_MatchStart;
    public UnityEngine.GameObject GameObj_CountDown;
    public UILabel Label_StartDesc;
    public UnityEngine.GameObject GameObj_ActTip;
    public UISprite Sprite_ActTip;
    public UnityEngine.GameObject GameObj_Goal;
    public GiantUIButton m_Button_SkipGoal;
    public UITexture Texture_GoalPlayer;
    public UISprite Sprite_GoalerPos0bg;
    public UILabel Label_GoalerPos0;
    public UILabel Label_GoalerName0;
    public UILabel Label_GoalerNumber0;
    public UISprite Sprite_GoalerPos1bg;
    public UILabel Label_GoalerPos1;
    public UILabel Label_GoalerName1;
    public UILabel Label_GoalerNumber1;
    public UnityEngine.GameObject GameObj_Goal2;
    /// <summary>
    /// The left and right score sprites come in pairs whose second member has a _1 suffix. Each is
    /// its own key, so adding or removing one takes a field, a lookup line and an entry of the same
    /// name in the UIRefrence.
    /// </summary>
    public UISprite Sprite_LeftScore;
    public UISprite Sprite_LeftScore_1;
    public UISprite Sprite_LeftScore0;
    public UISprite Sprite_LeftScore0_1;
    public UISprite Sprite_LeftScore1;
    public UISprite Sprite_LeftScore1_1;
    public UILabel Label_HomeTeamName;
    public UILabel Label_AwayTeamName;
    public UISprite Sprite_RightScore1;
    public UISprite Sprite_RightScore1_1;
    public UISprite Sprite_RightScore0;
    public UISprite Sprite_RightScore0_1;
    public UISprite Sprite_RightScore;
    public UISprite Sprite_RightScore_1;
    public UnityEngine.GameObject GameObj_Title;
    public UISprite Sprite_BlackBG;
    public UILabel Label_GameStart;
    public UnityEngine.GameObject GameObj_NetStat;
    public UISprite Sprite_NetDelay;
    public UILabel Label_NetDelay;
    public UnityEngine.GameObject GameObj_Outline;
    public UnityEngine.GameObject GameObj_AITip;
    public UISprite Sprite_Bg;
    public UILabel Label_AITip;
    public UnityEngine.GameObject GameObj_Replay;
    public UILabel Label_ReplayTip;
    public GiantUIButton m_Button_SkipReplay;
    public UnityEngine.GameObject GameObj_AttackAssist;
    public UISprite Sprite_AttackAssist;
    public UnityEngine.GameObject GameObj_IsOffSide;
    public UISprite Sprite_IsOffSide1;
    public UISprite Sprite_IsOffSide2;
    public UISprite Sprite_IsOffSide3;
    public UISprite Sprite_IsOffSide4;
    public UnityEngine.GameObject GameObj_WaitingTip;
    public UISprite Sprite_WaitingBg;
    public UILabel Label_WaitingTip;
    public GiantUIButton m_Button_SkipWaiting;
    /// <summary>
    /// Binds every widget field to the object under rootTrans and then registers the buttons. Call
    /// it once the root object exists and before any field is read; calling it again with another
    /// root rebinds every looked-up field to that root.
    /// </summary>
    public void InitListen(UnityEngine.Transform rootTrans)
    {
        // A null root skips every lookup, yet RegButtonEvent still runs below and reads
        // m_UIRefrence, so it depends on a reference set by this or an earlier call.
        if (rootTrans!=null)
        {
            // GetComponent looks only on rootTrans's own GameObject, not its children, so the
            // UIRefrence must sit on the root that is passed in.
            m_UIRefrence = rootTrans.GetComponent<UIRefrence>();
            // Each key is the field's name written as a string, so renaming a field does not
            // change what is looked up. The key must stay equal to the name stored in the
            // UIRefrence.
            GameObj_BallSign=m_UIRefrence.GetRefrence<UnityEngine.GameObject>("GameObj_BallSign");
            GameObj_Tips=m_UIRefrence.GetRefrence<UnityEngine.GameObject>("GameObj_Tips");
            Sprite_PosBg=m_UIRefrence.GetRefrence<UISprite>("Sprite_PosBg");
            Label_Pos=m_UIRefrence.GetRefrence<UILabel>("Label_Pos");
            Label_MatchMsg=m_UIRefrence.GetRefrence<UILabel>("Label_MatchMsg");
            GameObj_Top=m_UIRefrence.GetRefrence<UnityEngine.GameObject>("GameObj_Top");
            Label_OponentTeam=m_UIRefrence.GetRefrence<UILabel>("Label_OponentTeam");
            Label_SelfTeam=m_UIRefrence.GetRefrence<UILabel>("Label_SelfTeam");
            Label_Score=m_UIRefrence.GetRefrence<UILabel>("Label_Score");
            Label_Time=m_UIRefrence.GetRefrence<UILabel>("Label_Time");
            Label_T=m_UIRefrence.GetRefrence<UILabel>("Label_T");
            GameObj_Field=m_UIRefrence.GetRefrence<UnityEngine.GameObject>("GameObj_Field");
            GameObj_Players=m_UIRefrence.GetRefrence<UnityEngine.GameObject>("GameObj_Players");
            Sprite_p0=m_UIRefrence.GetRefrence<UISprite>("Sprite_p0");
            Sprite_p1=m_UIRefrence.GetRefrence<UISprite>("Sprite_p1");
            Sprite_p2=m_UIRefrence.GetRefrence<UISprite>("Sprite_p2");
            Sprite_p3=m_UIRefrence.GetRefrence<UISprite>("Sprite_p3");
            Sprite_p4=m_UIRefrence.GetRefrence<UISprite>("Sprite_p4");
            Sprite_p5=m_UIRefrence.GetRefrence<UISprite>("Sprite_p5");
            Sprite_p6=m_UIRefrence.GetRefrence<UISprite>("Sprite_p6");
            Sprite_p7=m_UIRefrence.GetRefrence<UISprite>("Sprite_p7");
            Sprite_control=m_UIRefrence.GetRefrence<UISprite>("Sprite_control");
            Sprite_ball=m_UIRefrence.GetRefrence<UISprite>("Sprite_ball");
            Sprite_p8=m_UIRefrence.GetRefrence<UISprite>("Sprite_p8");
            Sprite_p9=m_UIRefrence.GetRefrence<UISprite>("Sprite_p9");
            Sprite_p10=m_UIRefrence.GetRefrence<UISprite>("Sprite_p10");
            Sprite_p11=m_UIRefrence.GetRefrence<UISprite>("Sprite_p11");
            GameObj_Input=m_UIRefrence.GetRefrence<UnityEngine.GameObject>("GameObj_Input");
            GameObj_JoyStick=m_UIRefrence.GetRefrence<UnityEngine.GameObject>("GameObj_JoyStick");
            GameObj_JoyStickFix=m_UIRefrence.GetRefrence<UnityEngine.GameObject>("GameObj_JoyStickFix");
            Label_fps=m_UIRefrence.GetRefrence<UILabel>("Label_fps");
            GameObj_MatchStart=m_UIRefrence.GetRefrence<UnityEngine.GameObject>("GameObj_MatchStart");
            GameObj_CountDown=m_UIRefrence.GetRefrence<UnityEngine.GameObject>("GameObj_CountDown");
            Label_StartDesc=m_UIRefrence.GetRefrence<UILabel>("Label_StartDesc");
            GameObj_ActTip=m_UIRefrence.GetRefrence<UnityEngine.GameObject>("GameObj_ActTip");
            Sprite_ActTip=m_UIRefrence.GetRefrence<UISprite>("Sprite_ActTip");
            GameObj_Goal=m_UIRefrence.GetRefrence<UnityEngine.GameObject>("GameObj_Goal");
            Texture_GoalPlayer=m_UIRefrence.GetRefrence<UITexture>("Texture_GoalPlayer");
            Sprite_GoalerPos0bg=m_UIRefrence.GetRefrence<UISprite>("Sprite_GoalerPos0bg");
            Label_GoalerPos0=m_UIRefrence.GetRefrence<UILabel>("Label_GoalerPos0");
            Label_GoalerName0=m_UIRefrence.GetRefrence<UILabel>("Label_GoalerName0");
            Label_GoalerNumber0=m_UIRefrence.GetRefrence<UILabel>("Label_GoalerNumber0");
            Sprite_GoalerPos1bg=m_UIRefrence.GetRefrence<UISprite>("Sprite_GoalerPos1bg");
            Label_GoalerPos1=m_UIRefrence.GetRefrence<UILabel>("Label_GoalerPos1");
            Label_GoalerName1=m_UIRefrence.GetRefrence<UILabel>("Label_GoalerName1");
            Label_GoalerNumber1=m_UIRefrence.GetRefrence<UILabel>("Label_GoalerNumber1");
            GameObj_Goal2=m_UIRefrence.GetRefrence<UnityEngine.GameObject>("GameObj_Goal2");
            Sprite_LeftScore=m_UIRefrence.GetRefrence<UISprite>("Sprite_LeftScore");
            Sprite_LeftScore_1=m_UIRefrence.GetRefrence<UISprite>("Sprite_LeftScore_1");
            Sprite_LeftScore0=m_UIRefrence.GetRefrence<UISprite>("Sprite_LeftScore0");
            Sprite_LeftScore0_1=m_UIRefrence.GetRefrence<UISprite>("Sprite_LeftScore0_1");
            Sprite_LeftScore1=m_UIRefrence.GetRefrence<UISprite>("Sprite_LeftScore1");
            Sprite_LeftScore1_1=m_UIRefrence.GetRefrence<UISprite>("Sprite_LeftScore1_1");
            Label_HomeTeamName=m_UIRefrence.GetRefrence<UILabel>("Label_HomeTeamName");
            Label_AwayTeamName=m_UIRefrence.GetRefrence<UILabel>("Label_AwayTeamName");
            Sprite_RightScore1=m_UIRefrence.GetRefrence<UISprite>("Sprite_RightScore1");
            Sprite_RightScore1_1=m_UIRefrence.GetRefrence<UISprite>("Sprite_RightScore1_1");
            Sprite_RightScore0=m_UIRefrence.GetRefrence<UISprite>("Sprite_RightScore0");
            Sprite_RightScore0_1=m_UIRefrence.GetRefrence<UISprite>("Sprite_RightScore0_1");
            Sprite_RightScore=m_UIRefrence.GetRefrence<UISprite>("Sprite_RightScore");
            Sprite_RightScore_1=m_UIRefrence.GetRefrence<UISprite>("Sprite_RightScore_1");
            GameObj_Title=m_UIRefrence.GetRefrence<UnityEngine.GameObject>("GameObj_Title");
            Sprite_BlackBG=m_UIRefrence.GetRefrence<UISprite>("Sprite_BlackBG");
            Label_GameStart=m_UIRefrence.GetRefrence<UILabel>("Label_GameStart");
            GameObj_NetStat=m_UIRefrence.GetRefrence<UnityEngine.GameObject>("GameObj_NetStat");
            Sprite_NetDelay=m_UIRefrence.GetRefrence<UISprite>("Sprite_NetDelay");
            Label_NetDelay=m_UIRefrence.GetRefrence<UILabel>("Label_NetDelay");
            GameObj_Outline=m_UIRefrence.GetRefrence<UnityEngine.GameObject>("GameObj_Outline");
            GameObj_AITip=m_UIRefrence.GetRefrence<UnityEngine.GameObject>("GameObj_AITip");
            Sprite_Bg=m_UIRefrence.GetRefrence<UISprite>("Sprite_Bg");
            Label_AITip=m_UIRefrence.GetRefrence<UILabel>("Label_AITip");
            GameObj_Replay=m_UIRefrence.GetRefrence<UnityEngine.GameObject>("GameObj_Replay");
            Label_ReplayTip=m_UIRefrence.GetRefrence<UILabel>("Label_ReplayTip");
            GameObj_AttackAssist=m_UIRefrence.GetRefrence<UnityEngine.GameObject>("GameObj_AttackAssist");
            Sprite_AttackAssist=m_UIRefrence.GetRefrence<UISprite>("Sprite_AttackAssist");
            GameObj_IsOffSide=m_UIRefrence.GetRefrence<UnityEngine.GameObject>("GameObj_IsOffSide");
            Sprite_IsOffSide1=m_UIRefrence.GetRefrence<UISprite>("Sprite_IsOffSide1");
            Sprite_IsOffSide2=m_UIRefrence.GetRefrence<UISprite>("Sprite_IsOffSide2");
            Sprite_IsOffSide3=m_UIRefrence.GetRefrence<UISprite>("Sprite_IsOffSide3");
            Sprite_IsOffSide4=m_UIRefrence.GetRefrence<UISprite>("Sprite_IsOffSide4");
            GameObj_WaitingTip=m_UIRefrence.GetRefrence<UnityEngine.GameObject>("GameObj_WaitingTip");
            Sprite_WaitingBg=m_UIRefrence.GetRefrence<UISprite>("Sprite_WaitingBg");
            Label_WaitingTip=m_UIRefrence.GetRefrence<UILabel>("Label_WaitingTip");
        }
        // Runs outside the null check and after the lookups, so the buttons are registered again
        // on every call.
        RegButtonEvent();
    }
    /// <summary>
    /// register Button event
    /// </summary>
    private void RegButtonEvent()
    {
        // Button objects are fetched as plain GameObjects. RegButton receives that object, the
        // prefixed id constant and an empty string, and its return value becomes the public button
        // field.
        m_Button_Button1 = RegButton(m_UIRefrence.GetRefrence<UnityEngine.GameObject>("Button_Button1"), Button_Button1, string.Empty);
        m_Button_Button2 = RegButton(m_UIRefrence.GetRefrence<UnityEngine.GameObject>("Button_Button2"), Button_Button2, string.Empty);
        m_Button_Button3 = RegButton(m_UIRefrence.GetRefrence<UnityEngine.GameObject>("Button_Button3"), Button_Button3, string.Empty);
        m_Button_SkipGoal = RegButton(m_UIRefrence.GetRefrence<UnityEngine.GameObject>("Button_SkipGoal"), Button_SkipGoal, string.Empty);
        m_Button_SkipReplay = RegButton(m_UIRefrence.GetRefrence<UnityEngine.GameObject>("Button_SkipReplay"), Button_SkipReplay, string.Empty);
        // Six registrations, one per id constant above; a new button needs a constant, a field and
        // a line here.
        m_Button_SkipWaiting = RegButton(m_UIRefrence.GetRefrence<UnityEngine.GameObject>("Button_SkipWaiting"), Button_SkipWaiting, string.Empty);
    }
}
