/*
 * Pop-up that lists one role's detailed attributes as numbers and bars, looked up from
 * configuration by a static position and level. UIRoleCenter stores those with SetPosLv before
 * opening the panel, and InitUI reads them once during OnAwake. Closing restores the role model
 * that was hidden on the way in.
 */
using UnityEngine;

public class UIRoleCenterAttr : BaseUI
{
    /// <summary>
    /// Static so that values set before the panel exists are there when it wakes. They keep the
    /// last role until SetPosLv is called again.
    /// </summary>
    private static int pos;
    private static int lv;

    RoleCenterAttrUINode ui;
    UIPlayTween playTween;

    protected override void OnAwake()
    {
        base.OnAwake();
        ui = new RoleCenterAttrUINode();
        ui.InitListen(transform);
        IsDestroy = true;
        ui.m_Button_Close.onClick = OnCloseBtnClick;
        playTween = GetComponent<UIPlayTween>();
        InitUI();
    }

    protected override void OnOpen()
    {
        base.OnOpen();
        AudioManager.Instance.PlaySoundOnce("ui_dialogbox", 1f);
        // Each open puts the panel at local z -314 and replays its tween from the start.
        transform.localPosition = new Vector3(0, 0, -314.0f);

        if (playTween != null)
        {
            playTween.resetOnPlay = true;
            playTween.Play(true);
        }
    }

    void OnCloseBtnClick(BaseUIButton btn)
    {
        AudioManager.Instance.PlaySoundOnce("ui_closenotice", 1f);
        IsDestroy = true;
        Singleton<UIManager>.Instance.CloseUI<UIRoleCenterAttr>();
        // Brings back the model that UIRoleCenter hid when it opened this panel.
        UIRoleCenter.SetModelActive(true);
    }

    public static void SetPosLv(int postion, int level)
    {
        pos = postion;
        lv = level;
    }

    void InitUI()
    {
        RoleSmallAttrConfig attrConfig = ConfigManager.GetSmallAttr(pos, lv);
        // A missing config leaves every label and slider unchanged.
        if (attrConfig == null)
        {
            return;
        }
        ui.Label_Speed.text = attrConfig.speed.ToString();
        // Each bar is the value over 150; speed 75 fills half. The rows below follow the same
        // rule.
        ui.Slider_Speed.value = attrConfig.speed/150.0f;//速度

        ui.Label_Power.text = attrConfig.power.ToString();
        ui.Slider_Power.value = attrConfig.power / 150.0f;//力量

        ui.Label_Adjust.text = attrConfig.agile.ToString();
        ui.Slider_Adjust.value = attrConfig.agile / 150.0f;//敏捷

        ui.Label_Jump.text = attrConfig.boundce.ToString();
        ui.Slider_Jump.value = attrConfig.boundce / 150.0f;//弹跳

        ui.Label_Endurance.text = attrConfig.endurance.ToString();
        ui.Slider_Endurance.value = attrConfig.endurance / 150.0f;//耐力


        ui.Label_PassBall.text = attrConfig.pass.ToString();
        ui.Slider_PassBall.value = attrConfig.pass / 150.0f;//传球

        ui.Label_ShootBall.text = attrConfig.shootTec.ToString();
        ui.Slider_ShootBall.value = attrConfig.shootTec / 150.0f;//射门

        ui.Label_DragBall.text = attrConfig.steals.ToString();
        ui.Slider_DragBall.value = attrConfig.steals / 150.0f;//抢断

        ui.Label_ShootPower.text = attrConfig.ShootPower.ToString();
        ui.Slider_ShootPower.value = attrConfig.ShootPower / 150.0f;//射门力量

        ui.Label_SpadeBall.text = attrConfig.slidingTackle.ToString();
        ui.Slider_SpadeBall.value = attrConfig.slidingTackle / 150.0f;//铲球

        ui.Label_DriverBall.text = attrConfig.dribbleTec.ToString();
        ui.Slider_DriverBall.value = attrConfig.dribbleTec / 150.0f;//带球技巧

        ui.Label_BlockBall.text = attrConfig.intercept.ToString();
        ui.Slider_BlockBall.value = attrConfig.intercept / 150.0f;//拦截

        ui.Label_DriverBallSpeed.text = attrConfig.dribbleSpeed.ToString();
        ui.Slider_DriverBallSpeed.value = attrConfig.dribbleSpeed / 150.0f;//带球速度

        ui.Label_Stare.text = attrConfig.marker.ToString();
        ui.Slider_Stare.value = attrConfig.marker / 150.0f;//盯人
    }
}
