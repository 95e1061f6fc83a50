/*
 * Finds the notice label through the UIRefrence component on the root and binds the close button
 * through RegButton; InitListen must run before the fields are read.
 */
using UnityEngine;

/// <summary>
/// Binds the start-up notice's text and its close button.
/// </summary>
public class GameNoticeUINode : BaseNodeMap
{
    public const string Button_CloseNoticeButton = "GameNotice_Button_CloseNoticeButton";

    private UIRefrence m_UIRefrence;

    public UILabel Label_NoticeText;

    public GiantUIButton m_Button_CloseNoticeButton;
    public void InitListen(Transform rootTrans)
    {
        if (rootTrans != null)
        {
            this.m_UIRefrence = rootTrans.GetComponent<UIRefrence>();
            this.Label_NoticeText = this.m_UIRefrence.GetRefrence<UILabel>("Label_NoticeText");
        }
        this.RegButtonEvent();
    }
    private void RegButtonEvent()
    {
        // "Button_CloseNoticeButton" is the button's name in UIRefrence, while the
        // GameNotice_-prefixed constant is what goes to RegButton, with an empty third argument.
        this.m_Button_CloseNoticeButton = this.RegButton(this.m_UIRefrence.GetRefrence<GameObject>("Button_CloseNoticeButton"), Button_CloseNoticeButton, string.Empty);
    }
}
