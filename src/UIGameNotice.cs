/*
 * Shows the game notice and, when it is closed, either goes straight to login or first asks a
 * server-list endpoint whether login may go ahead. OnAwake binds the node, wires the close button
 * and fills the text from notice config entry 1. EnterLogin closes this popup and starts login on
 * the current main UI.
 */
using System;
using System.Collections;
using System.Security;
using UnityEngine;

public class UIGameNotice : BaseUI
{
    private GameNoticeUINode ui;
    protected override void OnAwake()
    {
        base.OnAwake();
        this.ui = new GameNoticeUINode();
        this.ui.InitListen(base.transform);
        this.ui.m_Button_CloseNoticeButton.onClick = new Action<BaseUIButton>(this.OnCloseNoticeButton);
        this.ui.Label_NoticeText.text = GameUtil.ProcessNewLine(ConfigManager.noticeConfig.GetByID(1).fontDesc);
    }
    private void OnCloseNoticeButton(BaseUIButton btn)
    {
        AudioManager.Instance.PlaySoundOnce("ui_closenotice", 1f);
        if (GlobalCfg.useSendSever)
        {
            base.StartCoroutine(this.H_RequestSeverList());
        }
        else
        {
            this.EnterLogin();
        }
    }
    private IEnumerator H_RequestSeverList()
    {
        Debuger.Log("H_RequestSeverList");
        SecurityElement childVersion = GlobalCfg.globalcfg.SearchForChildByTag("version");
        // The request goes to the configured server address on port 9903. A reply whose succ field
        // is -1 shows its reason text in a message box, and EnterLogin is not called, so the
        // notice stays open.
        string severurl = GlobalCfg.ServerIP + ":9903/get_server_list.php";
        WWW www = new WWW(severurl);
        Debuger.Log(www.url);
        yield return www;
        if (www.error == null && www.text != null)
        {
            SimpleJson.JsonObject data = SimpleJson.SimpleJson.DeserializeObject(www.text) as SimpleJson.JsonObject;
            if (data["succ"].ToString() == "-1")
            {
                UIMessageBox.ShowBox(data["reason"].ToString(), "系统通知", null, null, true);
            }
            else
            {
                this.EnterLogin();
            }
        }
        else
        {
            // A transport error also leaves the notice open, with the error text shown in a
            // message box.
            Debug.LogWarning("Error:" + www.error);
            UIMessageBox.ShowBox(www.error, "系统错误", null, null, true);
        }
    }
    private void EnterLogin()
    {
        Singleton<UIManager>.Instance.CloseUI<UIGameNotice>();
        Singleton<UIManager>.Instance.GetMain<UILogin>().StartLogin();
    }
}
