/*
 * Binds the login screen's name input and its server-name, version and UID labels, and registers
 * five buttons from the UIRefrence component on the given root. InitListen stores that component
 * before RegButtonEvent reads it. UILogin attaches onClick handlers right after calling
 * InitListen, so it relies on the button fields being set by then.
 */
using UnityEngine;

public class loginUINode : BaseNodeMap
{
    private UIRefrence m_UIRefrence;

    public GiantUIButton m_Button_MyCenter;

    /// <summary>
    /// Registration ids carry a login_ prefix; for example, key Button_StartGame is registered as
    /// login_Button_StartGame. The constants repeat these ids.
    /// </summary>
    public const string Button_MyCenter = "login_Button_MyCenter";

    public GiantUIButton m_Button_StartGame;

    public const string Button_StartGame = "login_Button_StartGame";

    public GiantUIButton m_Button_RandomName;

    public const string Button_RandomName = "login_Button_RandomName";

    public UIInput Input_UserName;

    public GiantUIButton m_Button_ServerList;

    public const string Button_ServerList = "login_Button_ServerList";

    public UILabel Label_ServerName;

    public UILabel Label_ClientVersionTxt;

    public UILabel Label_UID;

    public GiantUIButton m_Button_SwitchUser;

    public const string Button_SwitchUser = "login_Button_SwitchUser";
    public void InitListen(Transform rootTrans)
    {
        if (rootTrans != null)
        {
            this.m_UIRefrence = rootTrans.GetComponent<UIRefrence>();
            // Only the four non-button fields are bound here; the buttons come from
            // RegButtonEvent.
            this.Input_UserName = this.m_UIRefrence.GetRefrence<UIInput>("Input_UserName");
            this.Label_ServerName = this.m_UIRefrence.GetRefrence<UILabel>("Label_ServerName");
            this.Label_ClientVersionTxt = this.m_UIRefrence.GetRefrence<UILabel>("Label_ClientVersionTxt");
            this.Label_UID = this.m_UIRefrence.GetRefrence<UILabel>("Label_UID");
        }
        this.RegButtonEvent();
    }
    private void RegButtonEvent()
    {
        this.m_Button_MyCenter = this.RegButton(this.m_UIRefrence.GetRefrence<GameObject>("Button_MyCenter"), "login_Button_MyCenter", string.Empty);
        this.m_Button_StartGame = this.RegButton(this.m_UIRefrence.GetRefrence<GameObject>("Button_StartGame"), "login_Button_StartGame", string.Empty);
        this.m_Button_RandomName = this.RegButton(this.m_UIRefrence.GetRefrence<GameObject>("Button_RandomName"), "login_Button_RandomName", string.Empty);
        this.m_Button_ServerList = this.RegButton(this.m_UIRefrence.GetRefrence<GameObject>("Button_ServerList"), "login_Button_ServerList", string.Empty);
        this.m_Button_SwitchUser = this.RegButton(this.m_UIRefrence.GetRefrence<GameObject>("Button_SwitchUser"), "login_Button_SwitchUser", string.Empty);
    }
}
