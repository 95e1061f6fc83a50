/// <summary>
/// Holds two labels and a sprite, fetched by key from the root's UIRefrence; there are no buttons
/// to register.
/// </summary>
public class MsgUINode : BaseNodeMap
{
    private UIRefrence m_UIRefrence;
    public UILabel Label_ClientVersionTxt;
    public UILabel Label_Loading;
    public UISprite Sprite_LoadingAnim;
    public void InitListen(UnityEngine.Transform rootTrans)
    {
        if (rootTrans!=null)
        {
            m_UIRefrence = rootTrans.GetComponent<UIRefrence>();
            Label_ClientVersionTxt=m_UIRefrence.GetRefrence<UILabel>("Label_ClientVersionTxt");
            Label_Loading=m_UIRefrence.GetRefrence<UILabel>("Label_Loading");
            Sprite_LoadingAnim=m_UIRefrence.GetRefrence<UISprite>("Sprite_LoadingAnim");
        }
        // RegButtonEvent has an empty body here, so this call does nothing.
        RegButtonEvent();
    }
    /// <summary>
    /// register Button event
    /// </summary>
    private void RegButtonEvent()
    {
    }
}
