/*
 * Runs once per update to draw two kinds of marker over players. While the local side defends, it
 * places an assist marker over a fixed counterpart of the self player, unless that counterpart
 * holds the ball. It then rebuilds lastPlayerInTeam, the rearmost outfield player of each team
 * along its attack direction. Every attacking outfield player who does not hold the ball is tested
 * against it for offside, and each one found gets an offside mark above it.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;
using GCore;

public class UIAttackAssist
{
	int offSidePlayerID;
	MatchUINode node;
	Dictionary<int , UISprite > isOffSideSprite = new Dictionary<int, UISprite>();
	MatchPlayer attackAssist;
	Dictionary<int, MatchPlayer> lastPlayerInTeam;
	public UIAttackAssist(MatchUINode node)
	{
		this.node = node;
		isOffSideSprite[1] = node.Sprite_IsOffSide1;
		isOffSideSprite[2] = node.Sprite_IsOffSide2;
		isOffSideSprite[3] = node.Sprite_IsOffSide3;
		isOffSideSprite[4] = node.Sprite_IsOffSide4;
	}

	public void Update()
	{


		if (Singleton<MatchData>.Instance.InDefend())
		{
			if (MatchData.CurrentMode == message.GameMode.Free3v3 || MatchData.CurrentMode == message.GameMode.Free3v3_Small)
			{
				ShowFree3v3();
			}
			else
			{
				ShowFree4v4();
			}
		}
		else
		{
			node.GameObj_AttackAssist.SetActive(false);
		}

		// Must run before the loop below, which reads the lastPlayerInTeam entries filled here.
		UpdatePlayerPositionInfo();

		// All marks start hidden each frame, and only players found offside this frame get one
		// back.
		foreach (UISprite spr in isOffSideSprite.Values)
		{
			spr.gameObject.SetActive(false);
		}
		foreach (var p in TsiU.TSingleton<MatchPlayerManager>.instance.Players)
		{
			if (Singleton<MatchData>.Instance.GetPos(p.PlayerID) == PlayerPos.GK || Singleton<MatchData>.Instance.CurrentHolder == p.PlayerID)
				continue;

			if (!Singleton<MatchData>.Instance.InDefend(p.PlayerID))
			{
				// Home players get key 1 and others 0, the reverse of TeamSign in
				// UpdatePlayerPositionInfo, so each player is measured against the other team's
				// rearmost player.
				int ownerTeam = 0;
				if (Singleton<MatchData>.Instance.IsHomeTeam(p.PlayerID))
				{
					ownerTeam = 1;
				}
				bool isOffside = IsOffSide(p.PlayerID,p.transform.position, lastPlayerInTeam[ownerTeam].transform.position);
				if (isOffside)
				{
					if (MatchData.CurrentMode == message.GameMode.Free3v3 || MatchData.CurrentMode == message.GameMode.Free3v3_Small)
					{
						// The ID is folded into a mark key; for example, in a 4v4 mode ID 7 gives
						// 7 % 5 = 2, so Sprite_IsOffSide2 is used.
						offSidePlayerID = p.PlayerID % 4;
					}
					else
					{
						offSidePlayerID = p.PlayerID % 5;
					}
					isOffSideSprite[offSidePlayerID].gameObject.SetActive(true);
					Vector3 pos = p.transform.position + new Vector3(0, 2.35f, 0);
					Vector3 vui = MatchUtil.Scene2UI(pos);
					isOffSideSprite[offSidePlayerID].transform.position = vui;
				}
			}
		}

	}

	void ShowFree3v3()
	{
		// Pairs the self player with a fixed ID on the other side, 1 with 6 and 2 with 5; any
		// other ID leaves attackAssist as it was.
		switch (TsiU.TSingleton<MatchPlayerManager>.instance.SelfPlayer.PlayerID)
		{
			case 1:  attackAssist = TsiU.TSingleton<MatchPlayerManager>.instance.GetPlayer(6); break;
			case 2:  attackAssist = TsiU.TSingleton<MatchPlayerManager>.instance.GetPlayer(5); break;
			case 5:  attackAssist = TsiU.TSingleton<MatchPlayerManager>.instance.GetPlayer(2); break;
			case 6:  attackAssist = TsiU.TSingleton<MatchPlayerManager>.instance.GetPlayer(1); break;
		}
		CheckHold();
	}

	void ShowFree4v4()
	{
		switch (TsiU.TSingleton<MatchPlayerManager>.instance.SelfPlayer.PlayerID)
		{
			case 1:  attackAssist = TsiU.TSingleton<MatchPlayerManager>.instance.GetPlayer(9); break;
			case 2:  attackAssist = TsiU.TSingleton<MatchPlayerManager>.instance.GetPlayer(8); break;
			case 3:  attackAssist = TsiU.TSingleton<MatchPlayerManager>.instance.GetPlayer(7); break;
			case 4:  attackAssist = TsiU.TSingleton<MatchPlayerManager>.instance.GetPlayer(6); break;
			case 6:  attackAssist = TsiU.TSingleton<MatchPlayerManager>.instance.GetPlayer(4); break;
			case 7:  attackAssist = TsiU.TSingleton<MatchPlayerManager>.instance.GetPlayer(3); break;
			case 8:  attackAssist = TsiU.TSingleton<MatchPlayerManager>.instance.GetPlayer(2); break;
			case 9:  attackAssist = TsiU.TSingleton<MatchPlayerManager>.instance.GetPlayer(1); break;
		}
		CheckHold();
	}

	private void CheckHold()
	{
		if (attackAssist != null && attackAssist.PlayerID != Singleton<MatchData>.Instance.CurrentHolder)
		{
			node.GameObj_AttackAssist.SetActive(true);
			Vector3 pos = attackAssist.transform.position + new Vector3(0, 2.35f, 0);
			Vector3 vui = MatchUtil.Scene2UI(pos);
			node.GameObj_AttackAssist.transform.position = vui;
		}
		else
		{
			node.GameObj_AttackAssist.SetActive(false);
		}
	}


	bool IsOffSide(int playerID ,Vector3 recieverPos, Vector3 lastPlayerPos)
	{
		// attackWay is -1 for a Left attack side and 1 otherwise; multiplying z by it makes larger
		// values mean further toward the goal being attacked.
		float attackWay = GetAttackWay(playerID);

		// z is scaled to 0..1 by the field length, then to -1..1; a receiver three quarters down
		// the field gives 0.5, which attackWay then flips for a Left side. Only values above zero
		// go on.
		float r = (Mathf.Clamp(recieverPos.z / MatchUtil.FieldSize.y, 0, 1) * 2 - 1);
		float recieverZ = r * attackWay;
		if (recieverZ <= 0)
			return false;

		Vector3 holderPos = Ball.instance.transform.position;
		// Receivers within 15 units of the ball in 2D are never offside.
		if (MathUnity.GetDistance2D(holderPos, recieverPos) <= 15)
			return false;

		float ballZ = holderPos.z * attackWay;
		float reciverZ = recieverPos.z * attackWay;
		float lastPlayerZ = lastPlayerPos.z * attackWay;

		// Both sides of the comparison are already multiplied by attackWay, so the margin is not:
		// the receiver has one unit past the last defender either way.
		float offsideOffset = 1f;

		if (lastPlayerZ + offsideOffset >= reciverZ)
			return false;

		// Even past the last defender, a receiver level with or behind the ball is not offside.
		if (ballZ >= reciverZ)
			return false;
	 return true;
	}

	int GetAttackWay(int playerID)
	{
		if (Singleton<MatchData>.Instance.GetAttackSide(playerID) == AttackSide.Left)
			return -1;
		return 1;
	}

	void UpdatePlayerPositionInfo()
	{
		lastPlayerInTeam = new Dictionary<int, MatchPlayer>();
		float[] posZ = new float[] { float.MaxValue, float.MinValue };
		foreach (var p in TsiU.TSingleton<MatchPlayerManager>.instance.Players)
		{
			Vector3 pos = p.transform.position;
			int direction = GetAttackWay(p.PlayerID);
			if (Singleton<MatchData>.Instance.GetPos(p.PlayerID) != PlayerPos.GK)
			{
				int TeamSign = 1;
				if (Singleton<MatchData>.Instance.IsHomeTeam(p.PlayerID))
				{
					TeamSign = 0;
				}
				// Keeps, per team, the player with the smallest z * direction; with direction 1
				// and outfield players at z 20 and 10, the one at 10 is kept.
				if (pos.z * direction < posZ[TeamSign] * direction)
				{
					posZ[TeamSign] = pos.z;
					lastPlayerInTeam[TeamSign] = p;
				}


			}
		}
	}
}
