/*
 * Shows server broadcasts in a banner one at a time. It takes the head of MatchData's broadcast
 * list, removes it, and after waitInterval seconds moves on to the next entry, hiding itself once
 * the list is empty. A broadcast message or opening the panel starts this chain only when nothing
 * is playing, and inplay stays true for the whole chain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UISystemNotice : BaseUI
{
    private SystemNoticeUINode ui;
    private bool inplay = false;
    int showInterval = 30; //second
    int waitInterval = 18;
    private string curData;

    protected override void OnAwake()
    {
        base.OnAwake();
        uiType = BaseUI.EUIType.PromptUI;
        ui = new SystemNoticeUINode();
        ui.InitListen(this.transform);
        ui.GameObj_Notice.SetActive(false);
        // Registered on wake and removed again in OnDestroy.
        TsiU.TSingleton<Game.NetManager>.instance.RegHandler<message.m_system_broadcast_toc>((int)message.MsgType.SystemBroadcast, onBroadcast);
    }

    protected override void OnOpen()
    {
        base.OnOpen();
        if (inplay)
        {
            return;
        }
        showNotice();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        TsiU.TSingleton<Game.NetManager>.instance.UnRegHandler<message.m_system_broadcast_toc>((int)message.MsgType.SystemBroadcast, onBroadcast);
    }

    void showNotice()
    {
        StopCoroutine(CloseNotice());

        if (MatchData.Instance.broadcastList.Count <= 0)
        {
            ui.GameObj_Notice.SetActive(false);
            inplay = false;
            return;
        }

        inplay = true;
        curData = MatchData.Instance.broadcastList[0];
        ui.GameObj_Notice.SetActive(true);
        ui.Label_Notice.text = curData;

        TweenPosition tp = ui.GameObj_NoticeTween.GetComponent<TweenPosition>();
        tp.ResetToBeginning();
        tp.PlayForward();

        MatchData.Instance.broadcastList.RemoveAt(0);
        StartCoroutine(CloseNotice());
    }

    void onBroadcast(message.m_system_broadcast_toc arg0)
    {
        // The message body is not read; the banner shows whatever is at the head of the list.
        if (inplay)
        {
            return;
        }
        showNotice();
    }

    IEnumerator CloseNotice()
    {
        // Waits 18 seconds, then shows the next entry. The chain ends when the list is empty.
        yield return new WaitForSeconds(waitInterval);
        curData = null;
        showNotice();
    }
}
