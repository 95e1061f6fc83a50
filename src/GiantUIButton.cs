/*
 * Button with a click cooldown and an optional pressed/normal sprite skin. Awake adds a
 * UIButtonSpriteSkin only when a Btn1_p child exists, and OnPress switches its visuals. OnClick
 * fires onClick, then blocks further clicks for CoolTime seconds through a coroutine. OnEnable
 * lifts that block.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// button封装
/// </summary>
public class GiantUIButton : BaseUIButton
{
    private UIButtonSpriteSkin spriteskin;

    public float CoolTime = 0.2f;

    protected bool EnableClick = true;

    protected override void Awake()
    {
        if (UIButtonSpriteSkin.CheckSupport(transform))
        {
            spriteskin = gameObject.AddComponent<UIButtonSpriteSkin>();
        }
    }

    void OnEnable()
    {
        // Coroutines stop when the object is deactivated, so FreezeBtn may never restore the flag;
        // re-enabling restores it here.
        EnableClick = true;
    }

    protected override void OnDragEnd()
    {
        base.OnDragEnd();
    }

    protected void OnClickSound()
    {

    }

    protected override void OnClick()
    {
        if (EnableClick && onClick != null)
        {
            if (CoolTime > 0 && EnableClick)
            {
                // Starting a fresh freeze leaves only one timer running; with CoolTime 0.2, a
                // second click within 0.2 s is ignored.
                StopAllCoroutines();
                StartCoroutine(FreezeBtn());
            }
            onClick(this);
        }
    }

    protected override void OnPress(bool isPress)
    {
        base.OnPress(isPress);
        if (isPress)
        {
            if (spriteskin != null)
            {
                spriteskin.setDown();
            }
        }
        else
        {
            if (spriteskin != null)
            {
                spriteskin.setNormal();
            }
        }
    }

    protected override void OnHover(bool isHover)
    {
        base.OnHover(isHover);
    }

    IEnumerator FreezeBtn()
    {
        EnableClick = false;
        yield return new WaitForSeconds(CoolTime);
        EnableClick = true;
    }
}
