/// <summary>
/// Binds fourteen labels, fourteen sliders whose names share their suffixes, and one close button,
/// all taken from the root's UIRefrence. InitListen fills the labels and sliders by key, then
/// RegButtonEvent registers the close button under "RoleCenterAttr_Button_Close".
/// </summary>
public class RoleCenterAttrUINode : BaseNodeMap
{
    /// <summary>
    /// Registration id for the single button; the object itself is looked up under "Button_Close".
    /// </summary>
    public const string Button_Close = "RoleCenterAttr_Button_Close";
    private UIRefrence m_UIRefrence;
    /// <summary>
    /// A label and slider that share a suffix are still separate fields. For Adjust and ShootPower
    /// the slider comes before its label in both the declarations and the lookups, which changes
    /// nothing, since each field is matched to its key by name.
    /// </summary>
    public UILabel Label_Speed;
    public UISlider Slider_Speed;
    public UILabel Label_Power;
    public UISlider Slider_Power;
    public UISlider Slider_Adjust;
    public UILabel Label_Adjust;
    public UILabel Label_Jump;
    public UISlider Slider_Jump;
    public UILabel Label_Endurance;
    public UISlider Slider_Endurance;
    public UILabel Label_Stare;
    public UISlider Slider_Stare;
    public UILabel Label_PassBall;
    public UISlider Slider_PassBall;
    public UILabel Label_ShootBall;
    public UISlider Slider_ShootBall;
    public UILabel Label_DragBall;
    public UISlider Slider_DragBall;
    public UISlider Slider_ShootPower;
    public UILabel Label_ShootPower;
    public UILabel Label_SpadeBall;
    public UISlider Slider_SpadeBall;
    public UILabel Label_DriverBall;
    public UISlider Slider_DriverBall;
    public UILabel Label_BlockBall;
    public UISlider Slider_BlockBall;
    public UILabel Label_DriverBallSpeed;
    public UISlider Slider_DriverBallSpeed;
    public GiantUIButton m_Button_Close;
    /// <summary>
    /// Call once the root exists. With a null rootTrans the 28 label and slider fields are not
    /// touched, while the close button is still registered.
    /// </summary>
    public void InitListen(UnityEngine.Transform rootTrans)
    {
        if (rootTrans!=null)
        {
            // The UIRefrence must be on rootTrans's own GameObject, since GetComponent does not
            // look in children here.
            m_UIRefrence = rootTrans.GetComponent<UIRefrence>();
            Label_Speed=m_UIRefrence.GetRefrence<UILabel>("Label_Speed");
            Slider_Speed=m_UIRefrence.GetRefrence<UISlider>("Slider_Speed");
            Label_Power=m_UIRefrence.GetRefrence<UILabel>("Label_Power");
            Slider_Power=m_UIRefrence.GetRefrence<UISlider>("Slider_Power");
            Slider_Adjust=m_UIRefrence.GetRefrence<UISlider>("Slider_Adjust");
            Label_Adjust=m_UIRefrence.GetRefrence<UILabel>("Label_Adjust");
            Label_Jump=m_UIRefrence.GetRefrence<UILabel>("Label_Jump");
            Slider_Jump=m_UIRefrence.GetRefrence<UISlider>("Slider_Jump");
            Label_Endurance=m_UIRefrence.GetRefrence<UILabel>("Label_Endurance");
            Slider_Endurance=m_UIRefrence.GetRefrence<UISlider>("Slider_Endurance");
            Label_Stare=m_UIRefrence.GetRefrence<UILabel>("Label_Stare");
            Slider_Stare=m_UIRefrence.GetRefrence<UISlider>("Slider_Stare");
            Label_PassBall=m_UIRefrence.GetRefrence<UILabel>("Label_PassBall");
            Slider_PassBall=m_UIRefrence.GetRefrence<UISlider>("Slider_PassBall");
            Label_ShootBall=m_UIRefrence.GetRefrence<UILabel>("Label_ShootBall");
            Slider_ShootBall=m_UIRefrence.GetRefrence<UISlider>("Slider_ShootBall");
            Label_DragBall=m_UIRefrence.GetRefrence<UILabel>("Label_DragBall");
            Slider_DragBall=m_UIRefrence.GetRefrence<UISlider>("Slider_DragBall");
            Slider_ShootPower=m_UIRefrence.GetRefrence<UISlider>("Slider_ShootPower");
            Label_ShootPower=m_UIRefrence.GetRefrence<UILabel>("Label_ShootPower");
            Label_SpadeBall=m_UIRefrence.GetRefrence<UILabel>("Label_SpadeBall");
            Slider_SpadeBall=m_UIRefrence.GetRefrence<UISlider>("Slider_SpadeBall");
            Label_DriverBall=m_UIRefrence.GetRefrence<UILabel>("Label_DriverBall");
            Slider_DriverBall=m_UIRefrence.GetRefrence<UISlider>("Slider_DriverBall");
            Label_BlockBall=m_UIRefrence.GetRefrence<UILabel>("Label_BlockBall");
            Slider_BlockBall=m_UIRefrence.GetRefrence<UISlider>("Slider_BlockBall");
            Label_DriverBallSpeed=m_UIRefrence.GetRefrence<UILabel>("Label_DriverBallSpeed");
            Slider_DriverBallSpeed=m_UIRefrence.GetRefrence<UISlider>("Slider_DriverBallSpeed");
        }
        // Runs after the lookups so m_UIRefrence is set before the button key is read.
        RegButtonEvent();
    }
    /// <summary>
    /// register Button event
    /// </summary>
    private void RegButtonEvent()
    {
        // m_Button_Close is filled only here, from RegButton's return value.
        m_Button_Close = RegButton(m_UIRefrence.GetRefrence<UnityEngine.GameObject>("Button_Close"), Button_Close, string.Empty);
    }
}
