/*
 * Binds the labels, sprite, slider, highlight objects and anchor transforms of the role-centre
 * screen, and registers its five buttons. InitListen fetches the UIRefrence component from the
 * given root and reads every field from it by key. RegButtonEvent then looks up each button
 * through the same component and keeps the returned GiantUIButton, so it must run after the
 * component is stored.
 */
using UnityEngine;

public class RoleCenterUINode : BaseNodeMap
{
    private UIRefrence m_UIRefrence;

    public UILabel Label_Name;

    public UILabel Label_Sex;

    public UILabel Label_Lv;

    public UILabel Label_EXP;

    public UILabel Label_Height;

    public UILabel Label_StengthDegree;

    public UILabel Label_GoodAt;

    public UISprite Sprite_Pos;

    public UISlider Slider_Exp;

    public GiantUIButton m_Button_RoleAttr;

    /// <summary>
    /// These are the ids given to RegButton for the five buttons. They carry a RoleCenter_ prefix
    /// that the lookup keys lack; for example, key Button_Back is registered as
    /// RoleCenter_Button_Back.
    /// </summary>
    public const string Button_RoleAttr = "RoleCenter_Button_RoleAttr";

    public GiantUIButton m_Button_Record;

    public const string Button_Record = "RoleCenter_Button_Record";

    public GiantUIButton m_Button_LeftArrow;

    public const string Button_LeftArrow = "RoleCenter_Button_LeftArrow";

    public GiantUIButton m_Button_RightArrow;

    public const string Button_RightArrow = "RoleCenter_Button_RightArrow";

    public GameObject GameObj_Dark_0;

    public GameObject GameObj_Dark_1;

    public GameObject GameObj_Dark_2;

    public GameObject GameObj_HighLight;

    public GiantUIButton m_Button_Back;

    public const string Button_Back = "RoleCenter_Button_Back";

    public Transform Trans_Role;

    public Transform Trans_MapRoot;
    public void InitListen(Transform rootTrans)
    {
        if (rootTrans != null)
        {
            // The UIRefrence is kept in a field because RegButtonEvent, which is called after this
            // block, reads it again.
            this.m_UIRefrence = rootTrans.GetComponent<UIRefrence>();
            this.Label_Name = this.m_UIRefrence.GetRefrence<UILabel>("Label_Name");
            this.Label_Sex = this.m_UIRefrence.GetRefrence<UILabel>("Label_Sex");
            this.Label_Lv = this.m_UIRefrence.GetRefrence<UILabel>("Label_Lv");
            this.Label_EXP = this.m_UIRefrence.GetRefrence<UILabel>("Label_EXP");
            this.Label_Height = this.m_UIRefrence.GetRefrence<UILabel>("Label_Height");
            // The key string must match the entry name in the UIRefrence exactly, spelling
            // included; the field name mirrors it.
            this.Label_StengthDegree = this.m_UIRefrence.GetRefrence<UILabel>("Label_StengthDegree");
            this.Label_GoodAt = this.m_UIRefrence.GetRefrence<UILabel>("Label_GoodAt");
            this.Sprite_Pos = this.m_UIRefrence.GetRefrence<UISprite>("Sprite_Pos");
            this.Slider_Exp = this.m_UIRefrence.GetRefrence<UISlider>("Slider_Exp");
            this.GameObj_Dark_0 = this.m_UIRefrence.GetRefrence<GameObject>("GameObj_Dark_0");
            this.GameObj_Dark_1 = this.m_UIRefrence.GetRefrence<GameObject>("GameObj_Dark_1");
            this.GameObj_Dark_2 = this.m_UIRefrence.GetRefrence<GameObject>("GameObj_Dark_2");
            this.GameObj_HighLight = this.m_UIRefrence.GetRefrence<GameObject>("GameObj_HighLight");
            this.Trans_Role = this.m_UIRefrence.GetRefrence<Transform>("Trans_Role");
            this.Trans_MapRoot = this.m_UIRefrence.GetRefrence<Transform>("Trans_MapRoot");
        }
        this.RegButtonEvent();
    }
    private void RegButtonEvent()
    {
        // Each m_Button_ field stays null until this runs, so onClick handlers can only be
        // attached after InitListen has returned.
        this.m_Button_RoleAttr = this.RegButton(this.m_UIRefrence.GetRefrence<GameObject>("Button_RoleAttr"), "RoleCenter_Button_RoleAttr", string.Empty);
        this.m_Button_Record = this.RegButton(this.m_UIRefrence.GetRefrence<GameObject>("Button_Record"), "RoleCenter_Button_Record", string.Empty);
        this.m_Button_LeftArrow = this.RegButton(this.m_UIRefrence.GetRefrence<GameObject>("Button_LeftArrow"), "RoleCenter_Button_LeftArrow", string.Empty);
        this.m_Button_RightArrow = this.RegButton(this.m_UIRefrence.GetRefrence<GameObject>("Button_RightArrow"), "RoleCenter_Button_RightArrow", string.Empty);
        this.m_Button_Back = this.RegButton(this.m_UIRefrence.GetRefrence<GameObject>("Button_Back"), "RoleCenter_Button_Back", string.Empty);
    }
}
