/// <summary>
/// Binds the guide panel's objects and labels from the root's UIRefrence, then registers three
/// buttons whose fields RegButtonEvent fills.
/// </summary>
public class NewGuideUINode : BaseNodeMap
{
    /// <summary>
    /// Each id is its button's key with "NewGuide_" in front, e.g. "Button_BoradMask" becomes
    /// "NewGuide_Button_BoradMask".
    /// </summary>
    public const string Button_CloseGril = "NewGuide_Button_CloseGril";
    public const string Button_BoradMask = "NewGuide_Button_BoradMask";
    public const string Button_CloseInstruction = "NewGuide_Button_CloseInstruction";
    private UIRefrence m_UIRefrence;
    public UnityEngine.GameObject GameObj_Girl;
    public UnityEngine.GameObject GameObj_Root;
    public UILabel Label_GirlContent;
    public GiantUIButton m_Button_CloseGril;
    public UnityEngine.GameObject GameObj_Board;
    public GiantUIButton m_Button_BoradMask;
    public UnityEngine.GameObject GameObj_BoardRoot;
    public UILabel Label_BoardContent;
    public UnityEngine.GameObject GameObj_SlideGesture;
    public UnityEngine.GameObject GameObj_BtnArrow;
    public UnityEngine.GameObject GameObj_Instruction;
    public GiantUIButton m_Button_CloseInstruction;
    /// <summary>
    /// Only nine of the twelve fields are set in the lookup block; the three GiantUIButton fields
    /// are set by RegButtonEvent, which this method calls last.
    /// </summary>
    public void InitListen(UnityEngine.Transform rootTrans)
    {
        if (rootTrans!=null)
        {
            m_UIRefrence = rootTrans.GetComponent<UIRefrence>();
            GameObj_Girl=m_UIRefrence.GetRefrence<UnityEngine.GameObject>("GameObj_Girl");
            GameObj_Root=m_UIRefrence.GetRefrence<UnityEngine.GameObject>("GameObj_Root");
            Label_GirlContent=m_UIRefrence.GetRefrence<UILabel>("Label_GirlContent");
            GameObj_Board=m_UIRefrence.GetRefrence<UnityEngine.GameObject>("GameObj_Board");
            GameObj_BoardRoot=m_UIRefrence.GetRefrence<UnityEngine.GameObject>("GameObj_BoardRoot");
            Label_BoardContent=m_UIRefrence.GetRefrence<UILabel>("Label_BoardContent");
            GameObj_SlideGesture=m_UIRefrence.GetRefrence<UnityEngine.GameObject>("GameObj_SlideGesture");
            GameObj_BtnArrow=m_UIRefrence.GetRefrence<UnityEngine.GameObject>("GameObj_BtnArrow");
            GameObj_Instruction=m_UIRefrence.GetRefrence<UnityEngine.GameObject>("GameObj_Instruction");
        }
        // Called after the lookups so that m_UIRefrence is already set when the button keys are
        // read.
        RegButtonEvent();
    }
    /// <summary>
    /// register Button event
    /// </summary>
    private void RegButtonEvent()
    {
        // The button object is found under its unprefixed key and handed to RegButton with the id
        // constant and an empty string.
        m_Button_CloseGril = RegButton(m_UIRefrence.GetRefrence<UnityEngine.GameObject>("Button_CloseGril"), Button_CloseGril, string.Empty);
        m_Button_BoradMask = RegButton(m_UIRefrence.GetRefrence<UnityEngine.GameObject>("Button_BoradMask"), Button_BoradMask, string.Empty);
        m_Button_CloseInstruction = RegButton(m_UIRefrence.GetRefrence<UnityEngine.GameObject>("Button_CloseInstruction"), Button_CloseInstruction, string.Empty);
    }
}
