/*
 * Shows a short-lived tip sprite over a match player whenever an ActTip event arrives. The event's
 * val0 picks the player, whose scene position is converted to UI space to place the tip, and val1
 * picks the sprite. A coroutine run on the main UI hides the tip again after 0.6 seconds.
 */
using UnityEngine;
using System.Collections;
using Game;

public class UIActTip
{
	MatchUINode node;
	BaseUI mainui;
	IEnumerator coroutine;
	public UIActTip(MatchUINode node, BaseUI mainui)
	{
		this.node = node;
		this.mainui = mainui;
		node.GameObj_ActTip.SetActive(false);
		MatchEventDispatcher.Instance.AttachEvent(MatchEventKey.ActTip, OnActTip);
		// Both flags make every Play call restart the tween from its start, even if the tip was
		// hidden mid-animation.
		node.Sprite_ActTip.GetComponent<UIPlayTween>().resetIfDisabled = true;
		node.Sprite_ActTip.GetComponent<UIPlayTween>().resetOnPlay = true;
	}

	void OnActTip(MatchEventData data)
	{
		MatchPlayer p = MatchPlayerManager.instance.GetPlayer(data.val0);
		node.GameObj_ActTip.transform.position = MatchUtil.Scene2UI(p.transform.position);
		ShowTip(data.val1);
	}

	public void ShowTip(int level)
	{
		// Levels other than 1, 2 or 3 leave the previous sprite name in place.
		if(level==2)
		{
			node.Sprite_ActTip.spriteName = "text_2";
	    }
		else if(level==3)
		{
			node.Sprite_ActTip.spriteName = "text_3";
		}
		else if(level==1)
		{
			node.Sprite_ActTip.spriteName = "text_1";
		}
		node.GameObj_ActTip.gameObject.SetActive(true);
		// A new tip stops the last one's timer, so each tip stays its full 0.6 s.
		if (coroutine != null)
			mainui.StopCoroutine (coroutine);
		coroutine = _showtip ();
		mainui.StartCoroutine (coroutine);
	}


	IEnumerator _showtip()
	{
		node.Sprite_ActTip.GetComponent<UIPlayTween>().Play(true);
		yield return new WaitForSeconds (0.6f);
		node.GameObj_ActTip.gameObject.SetActive(false);
	}
}
