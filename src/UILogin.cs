/*
 * Drives the login screen. On awake it binds the node, wires four buttons, opens the notice popup,
 * sets click cool-downs, and fills the version, nickname and account fields. Login itself goes
 * through StartLogin, which uses the SDK when GlobalCfg.IsAgent is set and GameModule.Login_1
 * otherwise. The Start Game button saves the typed nickname and then calls Login_2.
 */
using System;
using SimpleJson;
using UnityEngine;

public class UILogin : BaseUI
{
    private loginUINode node;
    protected override void OnAwake()
    {
        this.Init();
        this.UpdateUI();
    }
    public void SetLoginAccount(string account)
    {
        Singleton<GameModule>.Instance.Login_1();
    }
    public void StartLogin()
    {
        if (GlobalCfg.IsAgent)
        {
            FNSdk.Instance().Login();
        }
        else
        {
            Singleton<GameModule>.Instance.Login_1();
        }
    }
    private void Init()
    {
        this.node = new loginUINode();
        this.node.InitListen(base.transform);
        this.node.m_Button_StartGame.onClick = new Action<BaseUIButton>(this.OnStartGameClick);
        this.node.m_Button_MyCenter.onClick = new Action<BaseUIButton>(this.OnCenterClick);
        this.node.m_Button_RandomName.onClick = new Action<BaseUIButton>(this.OnRndClick);
        this.node.m_Button_SwitchUser.onClick = new Action<BaseUIButton>(this.OnSwitchClick);
        Singleton<UIManager>.Instance.OpenUI<UIGameNotice>();
        // Start Game gets a CoolTime of 2 and My Center a CoolTime of 1, so repeated taps on them
        // are throttled by the button.
        this.node.m_Button_StartGame.CoolTime = 2f;
        this.node.m_Button_MyCenter.CoolTime = 1f;
    }
    private void UpdateUI()
    {
        this.node.Label_ClientVersionTxt.text = GlobalCfg.Version + GameCfg.GameConfig.Version;
        string text = Singleton<PlayerSetting>.Instance.NickName;
        // A null nickname is replaced by a random one from ConfigManager and saved back, so the
        // input is never filled from null. An empty string is kept as it is.
        if (text == null)
        {
            text = ConfigManager.GetRandomName();
            Singleton<PlayerSetting>.Instance.NickName = text;
        }
        this.node.Input_UserName.value = text;
        this.node.Label_UID.text = Singleton<PlayerSetting>.Instance.Account;
    }
    private void OnSwitchClick(BaseUIButton btn)
    {
        AudioManager.Instance.PlaySoundOnce("ui_closenotice", 1f);
        if (GlobalCfg.IsAgent)
        {
            FNSdk.Instance().SwitchUser();
        }
    }
    private void OnRndClick(BaseUIButton btn)
    {
        AudioManager.Instance.PlaySoundOnce("ui_randomname", 1f);
        this.node.Input_UserName.value = ConfigManager.GetRandomName();
        Singleton<PlayerSetting>.Instance.NickName = this.node.Input_UserName.value;
    }
    private void OnCenterClick(BaseUIButton btn)
    {
        AudioManager.Instance.PlaySoundOnce("ui_closenotice", 1f);
        Singleton<UIManager>.Instance.MsgUI.ShowLoading(string.Empty);
        Singleton<UIManager>.Instance.OpenMain(MainUIState.USER_CENTER);
    }
    private void OnStartGameClick(BaseUIButton btn)
    {
        AudioManager.Instance.PlaySoundOnce("ui_startgame", 1f);
        // The nickname is read from the input at click time, so whatever the user typed after a
        // random roll is what gets saved before Login_2.
        Singleton<PlayerSetting>.Instance.NickName = this.node.Input_UserName.value;
        TsiU.TSingleton<NetReqGWLoginManager>.instance.SetUIEnter(true);
        Singleton<GameModule>.Instance.Login_2();
        AudioManager.Instance.StopSoundBack();
    }
}
