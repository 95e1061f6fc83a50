/*
 * Drives a step-by-step match guide overlay. On wake it reads the guide manager's current step and
 * shows the instruction card, the stick hint board or the attack-button hint board. A step ends
 * through a tap handler or, for the stick and attack steps, through Update polling the self
 * player's raw input. Every ending path calls ClosePanel first, while the manager still reports
 * the step being finished, and only then passes that step to SetCompleteGuideId. Ending the stick
 * step also lifts the game pause; ShowJoyStaticGuide raises the match joystick's depth, and
 * closing during the instruction step sets it to 1.
 */
using UnityEngine;

public class UINewGuide : BaseUI
{
    private NewGuideUINode ui;
    private UIPlayTween instructionPlayTween;
    private UIPlayTween boardPlayTween;
    private NewGuideType curState;

    /// <summary>
    /// Format templates that wrap a phrase in colour markup closed by [-]. The board label joins
    /// one phrase in the key template with phrases in the normal template.
    /// </summary>
    private string boardKeyStr = "[f75d00]{0}[-]";
    private string boardNorStr = "[000000FF]{0}[-]";

    protected override void OnAwake()
    {
        base.OnAwake();
        IsDestroy = true;
        ui = new NewGuideUINode();
        ui.InitListen(transform);
        ui.m_Button_CloseGril.onClick = OnGrilBtn;
        ui.m_Button_CloseInstruction.onClick = OnInstructionBtn;
        ui.m_Button_BoradMask.onClick = OnBoardBtn;
        boardPlayTween = ui.GameObj_BoardRoot.GetComponent<UIPlayTween>();
        instructionPlayTween = ui.GameObj_Instruction.GetComponent<UIPlayTween>();
        CheckGuideState();
    }

    protected override void OnOpen()
    {
        base.OnOpen();
    }

    protected override void OnInfoUpdate(message.MsgType method)
    {
        base.OnInfoUpdate(method);
    }

    /// <summary>
    /// Polls the self player's raw input cache while a stick or button step is current. Indices 0
    /// and 1 count as stick movement and 2 to 4 as button presses. A stick off centre either way, or
    /// a button held, completes the step.
    /// </summary>
    private void Update()
    {
        float[] rawDatacache;
        switch (NewGuideMgr.instance.CurrentGuideType)
        {
            case NewGuideType.JoyStick:
                rawDatacache = GetRawDataCache();
                if(rawDatacache[0] != 0 || rawDatacache[1] != 0)
                {
                    // ClosePanel must run before SetCompleteGuideId, so that it still reads
                    // JoyStick as the current step when choosing between hiding and destroying.
                    ClosePanel();
                    NewGuideMgr.instance.SetCompleteGuideId(NewGuideType.JoyStick);
                    // Unlike the attack step, ending the stick step lifts the pause, the same as a
                    // tap on the board mask in OnBoardBtn.
                    Singleton<GameModule>.Instance.RequestPauseGame(false);
                }
                break;
            case NewGuideType.AttackBtn:
                rawDatacache = GetRawDataCache();
                if (rawDatacache[2] > 0 || rawDatacache[3] > 0 || rawDatacache[4] > 0)
                {
                    ClosePanel();
                    NewGuideMgr.instance.SetCompleteGuideId(NewGuideType.AttackBtn);
                }
                break;
        }
    }

    /// <summary>
    /// Returns five zeros when there is no self player or its cache is null or empty, so Update
    /// sees no input. Otherwise it returns the player's own array, the same reference, read again
    /// each frame.
    /// </summary>
    private float[] GetRawDataCache()
    {
        float[] values = new float[5];
        Game.MatchPlayer selfPlayer = TsiU.TSingleton<Game.MatchPlayerManager>.instance.SelfPlayer;
        
            if (selfPlayer != null)
            {
                float[] playerdatacache = selfPlayer.UserControlRawDataCache;
                if (playerdatacache != null && playerdatacache.Length > 0)
                {
                    values = playerdatacache;
                }
            }
        
        return values;
    }

    private void OnInstructionBtn(BaseUIButton btn)
    {
        ClosePanel();
        NewGuideMgr.instance.SetCompleteGuideId(NewGuideType.Instruction);
    }

    private void OnGrilBtn(BaseUIButton btn)
    {
        ClosePanel();
        // Closing the character card reports None as the completed step rather than a named step.
        NewGuideMgr.instance.SetCompleteGuideId(NewGuideType.None);
    }

    /// <summary>
    /// A tap on the board mask ends the stick step exactly as moving the stick does in Update,
    /// including the unpause.
    /// </summary>
    private void OnBoardBtn(BaseUIButton btn)
    {
        ClosePanel();
        NewGuideMgr.instance.SetCompleteGuideId(NewGuideType.JoyStick);
        Singleton<GameModule>.Instance.RequestPauseGame(false);
    }
    
    /// <summary>
    /// Shows or hides the hint board. A call made before OnAwake has built ui does nothing.
    /// </summary>
    public void SetAttactionUIActive(bool isShow)
    {
        if(ui != null)
        {
            ui.GameObj_Board.SetActive(isShow);
        }
    }

    private void ClosePanel()
    {
        Singleton<UIManager>.Instance.CloseUI<UINewGuide>();
        // Enum arithmetic: the panel is destroyed when the current step is AttackBtn or any later
        // value, and only deactivated for earlier steps. Either way Update stops, since Unity does
        // not call it on inactive or destroyed objects.
        if(NewGuideMgr.instance.CurrentGuideType + 1 > NewGuideType.AttackBtn)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }

        if(NewGuideMgr.instance.CurrentGuideType == NewGuideType.Instruction)
        {
            UIMatch match = Singleton<UIManager>.Instance.GetMain<UIMatch>();
            if(match != null)
            {
                // Sets the joystick depth back to 1, down from the 54 that ShowJoyStaticGuide
                // applies.
                match.SetJoyStickDepth(1, 0.35f);
            }           
        }
    }

    private void CheckGuideState()
    {
        // Only Instruction, JoyStick and AttackBtn show anything; any other step leaves the
        // children untouched.
        switch(NewGuideMgr.instance.CurrentGuideType)
        {
            case NewGuideType.Instruction:
                ShowInstructionGuide();
                break;
            case NewGuideType.JoyStick:
                ShowJoyStaticGuide();
                break;
            case NewGuideType.AttackBtn:
                ShowAttackGuide();
                break;
        }
    }

    public void ShowInstructionGuide()
    {
        ui.GameObj_Board.SetActive(false);
        ui.GameObj_SlideGesture.SetActive(false);
        if(instructionPlayTween != null)
        {
            // The card starts at half scale, and resetOnPlay makes the tween restart from its
            // first frame. After the 0.3 second delay it therefore plays from that state each
            // time.
            ui.GameObj_Instruction.transform.localScale = Vector3.one * 0.5f;
            instructionPlayTween.resetOnPlay = true;
        }
        LeanTween.delayedCall(0.3f, () =>
        {
            ui.GameObj_Instruction.SetActive(true);
            if (instructionPlayTween != null)
            {
                instructionPlayTween.Play(true);
            }
        });
    }

    public void ShowJoyStaticGuide()
    {
        ui.GameObj_Instruction.SetActive(false);
        ui.GameObj_BtnArrow.SetActive(false);
        ui.GameObj_Board.SetActive(true);
        ui.GameObj_SlideGesture.SetActive(true);
        // The mask button is active for this step, so tapping it ends the step through OnBoardBtn.
        ui.m_Button_BoradMask.gameObject.SetActive(true);

        string action = string.Format(boardKeyStr, "滑动摇杆");
        string des =  string.Format(boardNorStr, ",控制球员移动方向");
        ui.Label_BoardContent.text = action + des;

        UIMatch match = Singleton<UIManager>.Instance.GetMain<UIMatch>();
        if (match != null)
        {
            // 5 * 9 + 9 is 54.
            match.SetJoyStickDepth(5 * 9 + 9, 0.35f);
        }
        if (boardPlayTween != null)
        {
            boardPlayTween.resetOnPlay = true;
            boardPlayTween.Play(true);
        }
    }

    public void ShowAttackGuide()
    {
        ui.GameObj_Instruction.SetActive(false);
        ui.GameObj_SlideGesture.SetActive(false);
        ui.GameObj_Board.SetActive(true);
        // The mask is off for this step, so it can only end by a button press seen in Update.
        ui.m_Button_BoradMask.gameObject.SetActive(false);
        ui.GameObj_BtnArrow.SetActive(true);
        string action = string.Format(boardKeyStr, "右侧按钮");
        string click = string.Format(boardNorStr, "点击");
        string des = string.Format(boardNorStr, ",可以控制球员");
        // Order here is the normal phrase, then the key phrase, then the normal description.
        // ShowJoyStaticGuide puts its key phrase first instead.
        ui.Label_BoardContent.text = click + action + des;
        if (boardPlayTween != null)
        {
            boardPlayTween.resetOnPlay = true;
            boardPlayTween.Play(true);
        }
    }
}
