/// <summary>
/// Binds ten labels of a record entry from the root's UIRefrence, using keys equal to the field
/// names; there are no buttons.
/// </summary>
public class RoleCenterRecordItemUINode : BaseNodeMap
{
    private UIRefrence m_UIRefrence;
    public UILabel Label_Title;
    public UILabel Label_Num;
    public UILabel Label_Result;
    public UILabel Label_WinRat;
    public UILabel Label_PerScore;
    public UILabel Label_MvpTimes;
    public UILabel Label_GoalTimes;
    public UILabel Label_Assistant;
    public UILabel Label_Block;
    public UILabel Label_Break;
    /// <summary>
    /// Call with the entry's root once it exists; with a null root every label keeps its previous
    /// value, which is null on a first call.
    /// </summary>
    public void InitListen(UnityEngine.Transform rootTrans)
    {
        if (rootTrans!=null)
        {
            m_UIRefrence = rootTrans.GetComponent<UIRefrence>();
            Label_Title=m_UIRefrence.GetRefrence<UILabel>("Label_Title");
            Label_Num=m_UIRefrence.GetRefrence<UILabel>("Label_Num");
            Label_Result=m_UIRefrence.GetRefrence<UILabel>("Label_Result");
            Label_WinRat=m_UIRefrence.GetRefrence<UILabel>("Label_WinRat");
            Label_PerScore=m_UIRefrence.GetRefrence<UILabel>("Label_PerScore");
            Label_MvpTimes=m_UIRefrence.GetRefrence<UILabel>("Label_MvpTimes");
            Label_GoalTimes=m_UIRefrence.GetRefrence<UILabel>("Label_GoalTimes");
            Label_Assistant=m_UIRefrence.GetRefrence<UILabel>("Label_Assistant");
            Label_Block=m_UIRefrence.GetRefrence<UILabel>("Label_Block");
            Label_Break=m_UIRefrence.GetRefrence<UILabel>("Label_Break");
        }
        // RegButtonEvent is empty here, so this call has no effect.
        RegButtonEvent();
    }
    /// <summary>
    /// register Button event
    /// </summary>
    private void RegButtonEvent()
    {
    }
}
