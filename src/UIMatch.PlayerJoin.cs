/*
 * Shows a notice with a player name from msg0 and a position from val1 for 1.5 seconds whenever a
 * NewPlayer event arrives, with GameCenter running the coroutine that hides it.
 */
using UnityEngine;
using Game;
using System.Collections;

public class UIPlayerJoinTip
{
	MatchUINode node;

	public UIPlayerJoinTip(MatchUINode node)
	{
		this.node = node;
		node.GameObj_Tips.SetActive(false);
		MatchEventDispatcher.Instance.AttachEvent(MatchEventKey.NewPlayer, OnNewPlayer);
	}

	void OnNewPlayer(MatchEventData data)
	{
		// A val0 of -1 selects the first message suffix; any other value selects the second.
		if (data.val0 == -1)
		{
			node.Label_MatchMsg.text = data.msg0 + "离开了队伍";
		}
		else
		{
			node.Label_MatchMsg.text = data.msg0 + "加入了队伍";
		}

		int pos = data.val1;
		node.Label_Pos.text = UIUtil.GetPosName(pos);
		node.Sprite_PosBg.spriteName = UIUtil.GetPosSprite(pos);
		node.GameObj_Tips.SetActive(true);
		GameCenter.instance.StartCoroutine(HideTip());
	}

	IEnumerator HideTip()
	{
		yield return new WaitForSeconds(1.5f);
		node.GameObj_Tips.SetActive(false);
	}
}
