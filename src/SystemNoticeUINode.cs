/*
 * Binds a notice object, its tween object and its label from the root's UIRefrence component by
 * key. RegButtonEvent is still called after binding but registers nothing, because the panel has
 * no buttons.
 */
using UnityEngine;

public class SystemNoticeUINode : BaseNodeMap
{
    private UIRefrence m_UIRefrence;

    public GameObject GameObj_Notice;

    public GameObject GameObj_NoticeTween;

    public UILabel Label_Notice;
    public void InitListen(Transform rootTrans)
    {
        if (rootTrans != null)
        {
            this.m_UIRefrence = rootTrans.GetComponent<UIRefrence>();
            this.GameObj_Notice = this.m_UIRefrence.GetRefrence<GameObject>("GameObj_Notice");
            this.GameObj_NoticeTween = this.m_UIRefrence.GetRefrence<GameObject>("GameObj_NoticeTween");
            this.Label_Notice = this.m_UIRefrence.GetRefrence<UILabel>("Label_Notice");
        }
        this.RegButtonEvent();
    }
    private void RegButtonEvent()
    {
    }
}
