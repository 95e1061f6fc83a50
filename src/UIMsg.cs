using System.Collections;
using UnityEngine;

/// <summary>
/// Permanent overlay above every screen: the loading text with its animation, the version, and
/// short tips that hide by themselves.
/// </summary>
public class UIMsg : BaseUI
{
    /// <summary>
    /// Seconds a tip stays shown.
    /// </summary>
    private const float TipTime = 2f;
    private MsgUINode node;
    /// <summary>
    /// MsgUINode has no tip widget, so the tip label is looked up here.
    /// </summary>
    private UILabel tipLabel;
    private IEnumerator tipCoroutine;

    protected override void OnAwake()
    {
        this.node = new MsgUINode();
        this.node.InitListen(base.transform);
        this.tipLabel = base.GetComponent<UIRefrence>().GetRefrence<UILabel>("Label_Tip");
        this.node.Label_ClientVersionTxt.text = GlobalCfg.Version + GameCfg.GameConfig.Version;
        this.tipLabel.gameObject.SetActive(false);
        this.HideLoading();
    }
    /// <summary>
    /// The text may be empty, which shows the animation alone.
    /// </summary>
    public void ShowLoading(string text)
    {
        this.node.Label_Loading.text = text;
        this.node.Label_Loading.gameObject.SetActive(true);
        this.node.Sprite_LoadingAnim.gameObject.SetActive(true);
    }
    public void HideLoading()
    {
        this.node.Label_Loading.gameObject.SetActive(false);
        this.node.Sprite_LoadingAnim.gameObject.SetActive(false);
    }
    /// <summary>
    /// A newer tip replaces the shown one and starts its own TipTime.
    /// </summary>
    public void ShowTip(string msg)
    {
        if (this.tipCoroutine != null)
        {
            base.StopCoroutine(this.tipCoroutine);
        }
        this.tipLabel.text = msg;
        this.tipLabel.gameObject.SetActive(true);
        this.tipCoroutine = this.HideTip();
        base.StartCoroutine(this.tipCoroutine);
    }
    private IEnumerator HideTip()
    {
        yield return new WaitForSeconds(TipTime);
        this.tipLabel.gameObject.SetActive(false);
        this.tipCoroutine = null;
    }
}
