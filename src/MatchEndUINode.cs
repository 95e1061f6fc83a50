using UnityEngine;

/// <summary>
/// Binds the match-end screen: both scores, the experience, its bar and the level, the level-up
/// sign, the MVP, the statistics list with its row template, and the leave button.
/// </summary>
public class MatchEndUINode : BaseNodeMap
{
    public const string Button_Quit = "MatchEnd_Button_Quit";

    private UIRefrence m_UIRefrence;

    public UILabel Label_SelfScore;

    public UILabel Label_OpponentScore;

    public UILabel Label_Exp;

    public UISlider Slider_Exp;

    public UILabel Label_Lv;

    public GameObject GameObj_LevelUp;

    public UILabel Label_MvpName;

    public Transform Trans_StatList;

    /// <summary>
    /// An inactive row under Trans_StatList, cloned once per player; its labels are the children
    /// Label_Name, Label_Goals, Label_Assists, Label_Intercepts, Label_Steals and Label_Score.
    /// </summary>
    public GameObject GameObj_StatItem;

    public GiantUIButton m_Button_Quit;
    public void InitListen(Transform rootTrans)
    {
        if (rootTrans != null)
        {
            this.m_UIRefrence = rootTrans.GetComponent<UIRefrence>();
            this.Label_SelfScore = this.m_UIRefrence.GetRefrence<UILabel>("Label_SelfScore");
            this.Label_OpponentScore = this.m_UIRefrence.GetRefrence<UILabel>("Label_OpponentScore");
            this.Label_Exp = this.m_UIRefrence.GetRefrence<UILabel>("Label_Exp");
            this.Slider_Exp = this.m_UIRefrence.GetRefrence<UISlider>("Slider_Exp");
            this.Label_Lv = this.m_UIRefrence.GetRefrence<UILabel>("Label_Lv");
            this.GameObj_LevelUp = this.m_UIRefrence.GetRefrence<GameObject>("GameObj_LevelUp");
            this.Label_MvpName = this.m_UIRefrence.GetRefrence<UILabel>("Label_MvpName");
            this.Trans_StatList = this.m_UIRefrence.GetRefrence<Transform>("Trans_StatList");
            this.GameObj_StatItem = this.m_UIRefrence.GetRefrence<GameObject>("GameObj_StatItem");
        }
        this.RegButtonEvent();
    }
    private void RegButtonEvent()
    {
        this.m_Button_Quit = this.RegButton(this.m_UIRefrence.GetRefrence<GameObject>("Button_Quit"), Button_Quit, string.Empty);
    }
}
