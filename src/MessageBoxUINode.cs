/// <summary>
/// Holds a message box's title, its content, three buttons and a label for each button. InitListen
/// looks these up from the root's UIRefrence, and RegButtonEvent then registers the buttons under
/// "MessageBox_"-prefixed ids.
/// </summary>
public class MessageBoxUINode : BaseNodeMap
{
    /// <summary>
    /// Each id is its button's lookup key with "MessageBox_" in front, e.g. "Button_Cancel" becomes
    /// "MessageBox_Button_Cancel".
    /// </summary>
    public const string Button_Cancel = "MessageBox_Button_Cancel";
    public const string Button_SureButton = "MessageBox_Button_SureButton";
    public const string Button_Continue = "MessageBox_Button_Continue";
    private UIRefrence m_UIRefrence;
    public UnityEngine.GameObject GameObj_Root;
    public UILabel Label_Title;
    public UILabel Label_Content;
    public GiantUIButton m_Button_Cancel;
    /// <summary>
    /// Each button's label is looked up as a field of its own; the Sure button's label is named
    /// Label_Color_Sure, not Label_Color_SureButton.
    /// </summary>
    public UILabel Label_Color_Cancel;
    public GiantUIButton m_Button_SureButton;
    public UILabel Label_Color_Sure;
    public GiantUIButton m_Button_Continue;
    public UILabel Label_Color_Continue;
    public void InitListen(UnityEngine.Transform rootTrans)
    {
        if (rootTrans!=null)
        {
            m_UIRefrence = rootTrans.GetComponent<UIRefrence>();
            GameObj_Root=m_UIRefrence.GetRefrence<UnityEngine.GameObject>("GameObj_Root");
            Label_Title=m_UIRefrence.GetRefrence<UILabel>("Label_Title");
            Label_Content=m_UIRefrence.GetRefrence<UILabel>("Label_Content");
            Label_Color_Cancel=m_UIRefrence.GetRefrence<UILabel>("Label_Color_Cancel");
            Label_Color_Sure=m_UIRefrence.GetRefrence<UILabel>("Label_Color_Sure");
            Label_Color_Continue=m_UIRefrence.GetRefrence<UILabel>("Label_Color_Continue");
        }
        // Registers all three buttons on every call, whether or not the root was null.
        RegButtonEvent();
    }
    /// <summary>
    /// register Button event
    /// </summary>
    private void RegButtonEvent()
    {
        m_Button_Cancel = RegButton(m_UIRefrence.GetRefrence<UnityEngine.GameObject>("Button_Cancel"), Button_Cancel, string.Empty);
        m_Button_SureButton = RegButton(m_UIRefrence.GetRefrence<UnityEngine.GameObject>("Button_SureButton"), Button_SureButton, string.Empty);
        m_Button_Continue = RegButton(m_UIRefrence.GetRefrence<UnityEngine.GameObject>("Button_Continue"), Button_Continue, string.Empty);
    }
}
