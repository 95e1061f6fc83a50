using System;

/// <summary>
/// Pop-up box with a title, a text and a sure button, and a cancel button unless the box is a
/// plain notice. One box is kept and reused: a new ShowBox replaces the shown text and callbacks.
/// </summary>
public class UIMessageBox : BaseUI
{
    private MessageBoxUINode node;
    private Action onSure;
    private Action onCancel;

    /// <summary>
    /// Opens the box; sure and cancel each close it and then call onSure or onCancel (either may
    /// be null), so a callback may open a new box. onlySure shows the sure button alone, as for a
    /// notice.
    /// </summary>
    public static void ShowBox(string content, string title, Action onSure, Action onCancel, bool onlySure)
    {
        Singleton<UIManager>.Instance.OpenUI<UIMessageBox>();
        Singleton<UIManager>.Instance.GetUI<UIMessageBox>().Show(content, title, onSure, onCancel, onlySure);
    }
    protected override void OnAwake()
    {
        this.node = new MessageBoxUINode();
        this.node.InitListen(base.transform);
        this.node.m_Button_SureButton.onClick = new Action<BaseUIButton>(this.OnSureClick);
        this.node.m_Button_Cancel.onClick = new Action<BaseUIButton>(this.OnCancelClick);
        this.node.m_Button_Continue.gameObject.SetActive(false);
    }
    private void Show(string content, string title, Action onSure, Action onCancel, bool onlySure)
    {
        this.onSure = onSure;
        this.onCancel = onCancel;
        this.node.Label_Title.text = title;
        this.node.Label_Content.text = content;
        this.node.m_Button_Cancel.gameObject.SetActive(!onlySure);
    }
    private void OnSureClick(BaseUIButton btn)
    {
        this.Answer(this.onSure);
    }
    private void OnCancelClick(BaseUIButton btn)
    {
        this.Answer(this.onCancel);
    }
    private void Answer(Action callback)
    {
        this.onSure = null;
        this.onCancel = null;
        Singleton<UIManager>.Instance.CloseUI<UIMessageBox>();
        if (callback != null)
        {
            callback();
        }
    }
}
