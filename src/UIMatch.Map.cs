/*
 * Keeps a minimap and floating player titles in step with the match. The constructor gathers
 * twelve dot sprites and twelve title items. SetMapping then binds player i to dot i and title i,
 * adds the self player's control mark and the ball, and must run before Update has anything to
 * move. Each Update places the mapped sprites on the minimap, the titles under their players on
 * screen, and the ball sign above the current owner.
 */
using UnityEngine;
using Game;
using System.Collections.Generic;

public class UIMiniMap
{
	MatchUINode node;
	List<UISprite> players;
	List<UIPlayerTitle> titles;
	MatchPlayer boalOwner;
	Dictionary<Transform, UISprite[]> uimapping = new Dictionary<Transform, UISprite[]>();

	Vector2 FieldSize = new Vector2(162, 234);
	/// <summary>
	/// scaleRate maps field x and z to the 162 by 234 minimap, so a player at the far end of the
	/// field lands at y 234.
	/// </summary>
	Vector2 scaleRate = new Vector2(162.0f / MatchUtil.FieldSize.x, 234.0f / MatchUtil.FieldSize.y);

	public UIMiniMap(MatchUINode node)
	{
		this.node = node;
		players = new List<UISprite>();
		players.Add(node.Sprite_p0);
		players.Add(node.Sprite_p1);
		players.Add(node.Sprite_p2);
		players.Add(node.Sprite_p3);
		players.Add(node.Sprite_p4);
		players.Add(node.Sprite_p5);
		players.Add(node.Sprite_p6);
		players.Add(node.Sprite_p7);
		players.Add(node.Sprite_p8);
		players.Add(node.Sprite_p9);
		players.Add(node.Sprite_p10);
		players.Add(node.Sprite_p11);

		titles = new List<UIPlayerTitle>();
		// PlayerItem0 is both the first title and the template cloned for the other eleven.
		GameObject prefab = node.GameObj_Title.transform.Find("PlayerItem0").gameObject;
		for (int i = 0; i < players.Count; i++)
		{
			UIPlayerTitle t;
			if (i==0)
			{
				t = node.GameObj_Title.transform.Find("PlayerItem0").gameObject.AddComponent<UIPlayerTitle>();
			}
			else
			{
				t= GameObject.Instantiate(prefab).AddComponent<UIPlayerTitle>();
				t.name = "PlayerItem" + i;
				t.transform.parent = node.GameObj_Title.transform;
			}
			titles.Add(t);
		}

		boalOwner = null;
		node.GameObj_BallSign.SetActive(false);

		MatchEventDispatcher.Instance.AttachEvent(MatchEventKey.OwnerChange, OnOwnerChange);
	}

	public void SetMapping()
	{
		uimapping.Clear ();
		for(int i=0;i<players.Count;i++)
		{
			players[i].gameObject.SetActive(false);
		}
		for (int i = 0; i < Singleton<MatchData>.Instance.Total; i++)
		{
			MatchPlayer p = MatchPlayerManager.instance.GetPlayer(i);
			if(p==null)
				continue;

			players[i].gameObject.SetActive(true);
			// The second slot carries the control mark for the self player only; Update skips the
			// null slot of the others.
			uimapping[p.transform] = new UISprite[]{ players[i],null};
			if (p.ID == Singleton<MatchData>.Instance.SelfPlayer.id)
			{
				uimapping[p.transform][1] = node.Sprite_control;
			}

			if(Singleton<MatchData>.Instance.IsSelfTeam(p.PlayerID))
			{
				players[i].spriteName = "field_1";
			}else{
				players[i].spriteName = "field_2";
			}

			titles[i].player = p;
			titles[i].UpdateContent();
		}
		uimapping[Ball.instance.transform] = new UISprite[]{ node.Sprite_ball};
	}

    public void Update()
    {
		foreach(Transform t in uimapping.Keys)
		{
			UISprite[] sprlist = uimapping[t];
			foreach (UISprite spr in sprlist)
			{
				if (spr == null)
					continue;
				if (Singleton<MatchData>.Instance.IsHome)
				{
					spr.transform.localPosition = match2uihome(t.position);
				}
				else
				{
					// The away view mirrors both axes, so x becomes 162 minus the scaled x, and y
					// likewise comes from 234.
					spr.transform.localPosition = match2uiaway(t.position);
				}
			}
		}


		int index = Singleton<MatchData>.Instance.CurrentHolder;
		foreach (UIPlayerTitle title in titles)
		{
			if (title.player == null)
			{
				title.gameObject.SetActive(false);
				continue;
			}
			Vector3 v3 = MatchUtil.Scene2UI(title.player.transform.position);
			title.transform.position = v3 + new Vector3(0, -15, 0);
			title.gameObject.SetActive(true);
		}

		// The ball sign shows only while the match status is Playing and an owner has been
		// reported through OwnerChange.
		if (boalOwner == null || MatchManager.Instance.currentStatus != MatchStatus.Playing)
		{
			node.GameObj_BallSign.SetActive(false);
			return;
		}else{
			node.GameObj_BallSign.SetActive(true);	
		}
		Vector3 vbp = boalOwner.transform.position+ new Vector3(0,2.35f,0);
		Vector3 v = MatchUtil.Scene2UI(vbp);
		node.GameObj_BallSign.transform.position = v;
    }

	void OnOwnerChange(MatchEventData data)
	{
		boalOwner = MatchPlayerManager.instance.GetPlayer(data.val0);
	}

	Vector3 match2uihome(Vector3 pos)
	{
		return new Vector3(scaleRate.x * pos.x,scaleRate.y * pos.z,0);
	}

	Vector3 match2uiaway(Vector3 pos)
	{
		return new Vector3(FieldSize.x - scaleRate.x * pos.x, FieldSize.y- scaleRate.y * pos.z, 0);
	}
}
