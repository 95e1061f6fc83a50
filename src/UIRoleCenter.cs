/*
 * Shows the player's roles one at a time as a 3D model, with level, experience, profile labels and
 * a six-point attribute hexagon. OnAwake builds the hexagon and three page dots, then sends a
 * request to the game module. When the ViewRoleList update arrives, RefreshUI instantiates one
 * hidden model per role, and SetRoleModel reveals the one at curTabIndex and fills the labels. The
 * arrows move curTabIndex, which SetDot wraps across the three dots, and the attribute and record
 * buttons open child panels for the current role. The static roleObj holds the shown model; those
 * panels hide and restore it through SetModelActive.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using message;

public class UIRoleCenter : BaseUI
{
    RoleCenterUINode ui;
    DrawHexagon hexgon;
    GameObject hexgonObj;

    /// <summary>
    /// Static so child panels can toggle the shown model through SetModelActive without a reference
    /// to this screen. RefreshUI clears it before a new model is chosen.
    /// </summary>
    static GameObject roleObj;
    GameObject lightDotObj;
    List<GameObject> dotObjList;
    /// <summary>
    /// Index shared by the dots, roleObjList and RoleItemlist; SetDot keeps it in 0 to 2.
    /// </summary>
    int curTabIndex;
    List<GameObject> roleObjList;
    List<m_view_role_list_toc.m_role_info_item> RoleItemlist;

    /// <summary>
    /// Handle of the delayed loading-hide call from RefreshUI.
    /// </summary>
    LTDescr lt;
    protected override void OnAwake()
    {
        base.OnAwake();
        IsDestroy = true;
        ui = new RoleCenterUINode();
        ui.InitListen(transform);
        // The hexagon prefab is cloned under the map root and stays hidden until SetRoleModel has
        // real attributes for it.
        hexgonObj = UnityEngine.Object.Instantiate(Singleton<ResMgr>.Instance.GetObj("UI/HexagonMap", true) as GameObject);
        hexgonObj.SetActive(false);
        UIUtil.AddChild(ui.Trans_MapRoot, hexgonObj, true);
        hexgon = hexgonObj.GetComponent<DrawHexagon>();

        lightDotObj = ui.GameObj_HighLight;
        dotObjList = new List<GameObject>();
        dotObjList.Add(ui.GameObj_Dark_0);
        dotObjList.Add(ui.GameObj_Dark_1);
        dotObjList.Add(ui.GameObj_Dark_2);

        curTabIndex = 0;
        // Runs before any role data exists, so the highlight starts on the first dot.
        SetDot(ref curTabIndex);

        ui.m_Button_Back.onClick = OnBackClick;
        ui.m_Button_LeftArrow.onClick = OnLeftArrowClick;
        ui.m_Button_RightArrow.onClick = OnRightArrowClick;
        ui.m_Button_RoleAttr.onClick = OnRoleAttrClick;
        ui.m_Button_Record.onClick = OnRecordClick;

        InitHexgonMap();
        // The role root is set to this yaw here and again on every arrow click.
        ui.Trans_Role.localEulerAngles = new Vector3(0, -172, 0);
        Singleton<GameModule>.Instance.RequestInitGameCenter();
    }

    protected override void OnOpen()
    {
        base.OnOpen();
    }

    protected override void OnInfoUpdate(message.MsgType method)
    {
        base.OnInfoUpdate(method);
        switch (method)
        {
            case MsgType.ViewRoleList:
                RefreshUI();
                break;
            case MsgType.ViewRoleStatistic:
                // The model is hidden before the record panel opens; that panel shows it again
                // when it closes.
                SetModelActive(false);
                Singleton<UIManager>.Instance.OpenUI<UIRoleCenterRecord>();
                break;
        }
    }

    void OnBackClick(BaseUIButton btn)
    {
        AudioManager.Instance.PlaySoundOnce("ui_closenotice", 1f);
        if(lt != null)
        {
            // Cancels the pending loading-hide from RefreshUI so it does not fire after the screen
            // is left.
            lt.cancel();
        }
        Singleton<UIManager>.Instance.OpenMain(MainUIState.LOGIN);
        Hide();
    }

    void OnLeftArrowClick(BaseUIButton btn)
    {
        AudioManager.Instance.PlaySoundOnce("ui_closenotice", 1f);
        curTabIndex--;
        // SetDot wraps the index by reference before SetRoleModel reads it, so moving left from 0
        // lands on 2.
        SetDot(ref curTabIndex);
        SetRoleModel(curTabIndex);
        ui.Trans_Role.localEulerAngles = new Vector3(0, -172, 0);
    }

    void OnRightArrowClick(BaseUIButton btn)
    {
        AudioManager.Instance.PlaySoundOnce("ui_closenotice", 1f);
        curTabIndex++;
        SetDot(ref curTabIndex);
        SetRoleModel(curTabIndex);
        ui.Trans_Role.localEulerAngles = new Vector3(0, -172, 0);
    }

    void OnRoleAttrClick(BaseUIButton btn)
    {
        AudioManager.Instance.PlaySoundOnce("ui_closenotice", 1f);
        // The tap is ignored until role data has arrived, and also when the current dot has no
        // role behind it.
        if (RoleItemlist == null || RoleItemlist.Count <= curTabIndex)
        {
            return;
        }
        m_view_role_list_toc.m_role_info_item item = RoleItemlist[curTabIndex];
        // Position and level must be stored before OpenUI, because the attribute panel reads them
        // while it wakes.
        UIRoleCenterAttr.SetPosLv(item.pos, item.level);
        SetModelActive(false);
        Singleton<UIManager>.Instance.OpenUI<UIRoleCenterAttr>();
    }

    void OnRecordClick(BaseUIButton btn)
    {
        AudioManager.Instance.PlaySoundOnce("ui_closenotice", 1f);
        if (RoleItemlist == null || RoleItemlist.Count <= curTabIndex)
        {
            return;
        }
        m_view_role_list_toc.m_role_info_item item = RoleItemlist[curTabIndex];
        // Only a request is sent here. The record panel opens from OnInfoUpdate when the
        // ViewRoleStatistic update comes back.
        Singleton<GameModule>.Instance.RequestViewRoleStatistic(item.role_id);
    }

    public static void SetModelActive(bool isShow)
    {
        if (roleObj != null)
        {
            roleObj.SetActive(isShow);
        }
    }

    void RefreshUI()
    {
        m_view_role_list_toc msg = Singleton<GameModule>.Instance.m_viewRoleList;
        // An absent or empty list leaves whatever was shown before.
        if (msg == null || msg.list.Count == 0)
        {
            return;
        }
        RoleItemlist = msg.list;
        
        // Each refresh instantiates a new set of models. A role whose model fails to load is
        // reported with a tip and left out of roleObjList.
        roleObjList = new List<GameObject>();
        for (int i = 0; i < RoleItemlist.Count; i++)
        {
            GameObject go = InitRoleModel(RoleItemlist[i].pos);
            if (go != null)
            {
                roleObjList.Add(go);
            }
            else
            {
                Singleton<UIManager>.Instance.ShowTip("---->>> i " + i + " go ==null ");
            }
            
        }
        // Cleared so that SetRoleModel picks the shown model from the new list.
        roleObj = null;
        SetRoleModel(curTabIndex);
        // Hides the loading indicator 0.2 seconds after the first model is made active.
        lt = LeanTween.delayedCall(0.2f, () =>
        {
            Singleton<UIManager>.Instance.MsgUI.HideLoading();
        });
    }

    GameObject InitRoleModel(int playerId)
    {
        GameObject go = UnityEngine.Object.Instantiate(Singleton<ResMgr>.Instance.GetObj(MatchUtil.GetPlayerModel(playerId), true)) as GameObject;
        if (go == null)
        {
            return null;
        }
        UIUtil.AddChild(ui.Trans_Role, go, false);
        // Layer 10 goes on the root and its direct children only; deeper descendants keep their
        // own layer.
        go.layer = 10;
        for (int i = 0; i < go.transform.childCount; i++)
        {
            go.transform.GetChild(i).gameObject.layer = 10;
        }
        Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            // Reading Renderer.material gives each renderer its own material instance, so these
            // settings do not change the shared asset.
            renderers[i].material.SetFloat("_LightAmount", 1.0f);
            renderers[i].material.renderQueue = 4001;
        }

        Animator ani = go.GetComponent<Animator>();
        if (ani != null)
        {
            ani.runtimeAnimatorController = Singleton<ResMgr>.Instance.GetObj("Controller/RoleCenter", true) as RuntimeAnimatorController;
        }
        
        // Models start hidden; SetRoleModel activates one at a time.
        go.SetActive(false);
            
        return go;
    }

    void SetRoleModel(int idex)
    {
        // An index with no model returns here and leaves the previous model and labels in place.
        // For example, index 2 with only two roles.
        if (roleObjList == null || roleObjList.Count == 0 || roleObjList.Count <= idex)
        {
            return;
        }
        for (int i = 0; i < roleObjList.Count; i++)
        {
            if (i == idex)
            {
                roleObjList[i].SetActive(true);
                roleObj = roleObjList[i];
            }
            else
            {
                roleObjList[i].SetActive(false);
            }
        }
        if (RoleItemlist == null || RoleItemlist.Count <= idex)
        {
            return;
        }
        m_view_role_list_toc.m_role_info_item item = RoleItemlist[idex];

        ui.Label_Lv.text = "Lv." + item.level;
        // Sprite name built from the position; pos 3 gives p_03.
        ui.Sprite_Pos.spriteName = "p_0" + item.pos;
        RoleAttrConfig attrConfig = ConfigManager.GetRoleAttrConfigById(item.pos);
        if (attrConfig != null)
        {
            ui.Label_Name.text = attrConfig.Name;
            ui.Label_Sex.text = attrConfig.Sex;
            ui.Label_Height.text = attrConfig.Height + "cm";
            ui.Label_StengthDegree.text = attrConfig.Type;
            ui.Label_GoodAt.text = attrConfig.GoodAt;
        }

        PlayerLevelConfig.LvExp exp = ConfigManager.GetPlayerLevelConfigByLev(item.level);
        if (exp != null)
        {
            ui.Label_EXP.text = item.exp + "/" + exp.EXP;
            // Fill is current exp over the level's threshold; 30 of 120 gives 0.25.
            float value = (float)item.exp / exp.EXP;
            ui.Slider_Exp.value = value;
        }
        else
        {
            ui.Label_EXP.text = string.Empty;
            ui.Slider_Exp.value = 0;
        }

        RoleBigAttrConfig big = ConfigManager.GetBigAttr(item.pos, item.level);
        if (big != null)
        {
            float[] values = new float[6];
            // Each stat is divided by 150 before going to SetVertex; attack 90 becomes 0.6.
            values[0] = big.attack / 150.0f;//attack 攻击
            values[1] = big.power / 150.0f;//power 力量

            values[2] = big.defend / 150.0f;//defend 防守
            values[3] = big.pass / 150.0f;//pass 传球
            values[4] = big.dribbling / 150.0f;//dribbling 盘带
            values[5] = big.speed / 150.0f;//speed 速度

            if (hexgon != null)
            {
                hexgon.SetVertex(values);
                hexgon.SetColor(new Color(0f, 0.26953125f, 1f, 0.41568628f), new Color(0.16470589f, 0f, 1f, 1.0f));
                // The hexagon first becomes visible here, once real stats are set.
                hexgonObj.SetActive(true);
            }
            else
            {
                Debuger.Log("---->>hexgon ==null ");
            }
        }
    }

    void InitHexgonMap()
    {
        // Fixed vertices given to the hexagon before any role loads, while the object is still
        // hidden. SetAttrLabelMap has an empty body, so that call has no effect.
        float[] values = new float[] { 0, 0.6f, 0, 0, 0.36f, 0 };
        if (hexgon != null)
        {
            hexgon.SetVertex(values);
            SetAttrLabelMap(values);
        }
        else
        {
			Debuger.Log("---->>hexgon ==null ");
        }
    }

    void SetDot(ref int index)
    {
        // C# % keeps the sign of the dividend: 3 % 3 is 0, but -1 % 3 is -1, which the next check
        // turns into the last dot. Moves are single steps from an already wrapped value, so -1 is
        // the only negative that reaches here.
        index = index % dotObjList.Count;
        if (index == -1)
        {
            index = dotObjList.Count - 1;
        }
        for (int i = 0; i < dotObjList.Count; i++)
        {
            if (index == i)
            {
                // The highlight is reparented onto the chosen dark dot and centred at unit scale,
                // so it sits over that dot.
                lightDotObj.transform.parent = dotObjList[i].transform;
                lightDotObj.transform.localPosition = Vector3.zero;
                lightDotObj.transform.localScale = Vector3.one;
            }
        }
    }

    void SetAttrLabelMap(float[] v)
    {
    }
}
