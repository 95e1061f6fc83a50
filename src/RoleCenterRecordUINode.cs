/*
 * Binds the named children of a record panel to typed fields and registers its three buttons.
 * InitListen reads each field from the UIRefrence component on the given root, looking it up by
 * key. It also hands the four item sub-roots to their own RoleCenterRecordItemUINode, so their
 * labels are bound too. RegButtonEvent runs last and reads the stored UIRefrence again, so it
 * depends on InitListen having set it first.
 */
using UnityEngine;

public class RoleCenterRecordUINode : BaseNodeMap
{
    private UIRefrence m_UIRefrence;

    public GameObject Obj_Item_RoleCenterRecordItem;

    public UIScrollView ScrollView_Item;

    public GameObject Obj_Item_0_RoleCenterRecordItem;

    public GameObject Obj_Item_1_RoleCenterRecordItem;

    public GameObject Obj_Item_2_RoleCenterRecordItem;

    public GiantUIButton m_Button_LeftArrow;

    /// <summary>
    /// Each of these button ids is the same literal string passed to RegButton for that button in
    /// RegButtonEvent.
    /// </summary>
    public const string Button_LeftArrow = "RoleCenterRecord_Button_LeftArrow";

    public GiantUIButton m_Button_RightArrow;

    public const string Button_RightArrow = "RoleCenterRecord_Button_RightArrow";

    public GiantUIButton m_Button_Close;

    public const string Button_Close = "RoleCenterRecord_Button_Close";

    public Transform Trans_Item;

    public GameObject GameObj_Dark_0;

    public GameObject GameObj_Dark_1;

    public GameObject GameObj_Dark_2;

    public GameObject GameObj_HighLight;

    /// <summary>
    /// The four item nodes are created along with the fields, so InitListen can call into them at
    /// once. Each one is paired with an Obj_ field that holds the same GameObject.
    /// </summary>
    public RoleCenterRecordItemUINode Item_RoleCenterRecordItem = new RoleCenterRecordItemUINode();

    public RoleCenterRecordItemUINode Item_0_RoleCenterRecordItem = new RoleCenterRecordItemUINode();

    public RoleCenterRecordItemUINode Item_1_RoleCenterRecordItem = new RoleCenterRecordItemUINode();

    public RoleCenterRecordItemUINode Item_2_RoleCenterRecordItem = new RoleCenterRecordItemUINode();
    public void InitListen(Transform rootTrans)
    {
        if (rootTrans != null)
        {
            this.m_UIRefrence = rootTrans.GetComponent<UIRefrence>();
            // Each item sub-node is initialised from the transform of the referenced GameObject,
            // and that same object is then stored in the matching Obj_ field.
            this.Item_RoleCenterRecordItem.InitListen(this.m_UIRefrence.GetRefrence<GameObject>("Item_RoleCenterRecordItem").transform);
            this.Obj_Item_RoleCenterRecordItem = this.m_UIRefrence.GetRefrence<GameObject>("Item_RoleCenterRecordItem");
            this.ScrollView_Item = this.m_UIRefrence.GetRefrence<UIScrollView>("ScrollView_Item");
            this.Item_0_RoleCenterRecordItem.InitListen(this.m_UIRefrence.GetRefrence<GameObject>("Item_0_RoleCenterRecordItem").transform);
            this.Obj_Item_0_RoleCenterRecordItem = this.m_UIRefrence.GetRefrence<GameObject>("Item_0_RoleCenterRecordItem");
            this.Item_1_RoleCenterRecordItem.InitListen(this.m_UIRefrence.GetRefrence<GameObject>("Item_1_RoleCenterRecordItem").transform);
            this.Obj_Item_1_RoleCenterRecordItem = this.m_UIRefrence.GetRefrence<GameObject>("Item_1_RoleCenterRecordItem");
            this.Item_2_RoleCenterRecordItem.InitListen(this.m_UIRefrence.GetRefrence<GameObject>("Item_2_RoleCenterRecordItem").transform);
            this.Obj_Item_2_RoleCenterRecordItem = this.m_UIRefrence.GetRefrence<GameObject>("Item_2_RoleCenterRecordItem");
            this.Trans_Item = this.m_UIRefrence.GetRefrence<Transform>("Trans_Item");
            this.GameObj_Dark_0 = this.m_UIRefrence.GetRefrence<GameObject>("GameObj_Dark_0");
            this.GameObj_Dark_1 = this.m_UIRefrence.GetRefrence<GameObject>("GameObj_Dark_1");
            this.GameObj_Dark_2 = this.m_UIRefrence.GetRefrence<GameObject>("GameObj_Dark_2");
            this.GameObj_HighLight = this.m_UIRefrence.GetRefrence<GameObject>("GameObj_HighLight");
        }
        this.RegButtonEvent();
    }
    private void RegButtonEvent()
    {
        // Each call looks up the button GameObject by its short key, such as Button_Close. It
        // registers the button under a prefixed id, such as RoleCenterRecord_Button_Close, with an
        // empty string as the third argument.
        this.m_Button_LeftArrow = this.RegButton(this.m_UIRefrence.GetRefrence<GameObject>("Button_LeftArrow"), "RoleCenterRecord_Button_LeftArrow", string.Empty);
        this.m_Button_RightArrow = this.RegButton(this.m_UIRefrence.GetRefrence<GameObject>("Button_RightArrow"), "RoleCenterRecord_Button_RightArrow", string.Empty);
        this.m_Button_Close = this.RegButton(this.m_UIRefrence.GetRefrence<GameObject>("Button_Close"), "RoleCenterRecord_Button_Close", string.Empty);
    }
}
