/*
 * Runs the goal celebration and the restart that follows it. A Goal event stores the scorer and
 * scoring team, hides the other match UI, fills the score panels and starts a coroutine. That
 * coroutine shows one tween panel for 2.5 s and a second for 2 s, then raises Goal_UI_Finish; the
 * skip button ends it early the same way. Replay_Finish later fades in a black background, and
 * Cut_Finish starts a second coroutine that restores the other UI and shows a restart label for
 * 1.5 s. Both sequences are kept in the one coroutine field.
 */
using UnityEngine;
using Game;
using System.Collections;

public class UIGoal
{
	MatchUINode node;
	BaseUI mainui;
	MatchPlayer goalPlayer;
	int goalteam;

	UIPlayTween bgtween, goaltween, goal2tween;
	IEnumerator coroutine;

	Color GRAY = new Color(0.59765625f, 0.59765625f, 0.59765625f, 1f);
	Color HIGH = new Color(0.99609375f, 0.92578125f, 0.30859375f, 1f);

	public UIGoal(MatchUINode node,BaseUI matchui)
	{
		this.node = node;
		mainui = matchui;
		node.m_Button_SkipGoal.gameObject.SetActive(false);
		node.m_Button_SkipGoal.onClick = OnGoalSkip;
		goaltween = node.GameObj_Goal.GetComponent<UIPlayTween>();
		// The reset flags make each Play restart its tween from the start, so a second goal
		// replays the full animation.
		goaltween.resetIfDisabled = true;
		goaltween.resetOnPlay = true;
		goaltween.gameObject.SetActive(false);
		goal2tween = node.GameObj_Goal2.GetComponent<UIPlayTween>();
		goal2tween.resetIfDisabled = true;
		goal2tween.resetOnPlay = true;
		goal2tween.gameObject.SetActive(false);
		bgtween = node.Sprite_BlackBG.GetComponent<UIPlayTween>();
		bgtween.resetOnPlay = true;
		bgtween.resetIfDisabled = true;
		MatchEventDispatcher.Instance.AttachEvent(MatchEventKey.Goal, OnGoal);
		MatchEventDispatcher.Instance.AttachEvent(MatchEventKey.Replay_Finish, OnReplayFinish);
		MatchEventDispatcher.Instance.AttachEvent(MatchEventKey.Cut_Finish, OnGoalFinish);
	}

	public void Reset()
	{
		node.Label_Score.text = Singleton<MatchData>.Instance.SelfTeam.goal + " : " + Singleton<MatchData>.Instance.OpponentTeam.goal;
		goaltween.gameObject.SetActive(false);
		goal2tween.gameObject.SetActive(false);
	}

	void OnGoalSkip(BaseUIButton btn)
	{
		_showgoal_end ();
	}

	void OnGoal(MatchEventData data)
	{
		Debuger.Log("goal:"+data.val0);
		goalPlayer = MatchPlayerManager.instance.GetPlayer (data.val0);
		goalteam = data.val1;
		Play ();
	}
		
	void Play()
	{
		Singleton<UIManager>.Instance.GetMain<UIMatch>().HideOther();
		UpdateContent ();
		// The black background stays hidden through the goal panels and is shown only later by
		// GoMatchReady.
		bgtween.gameObject.SetActive (false);
		node.m_Button_SkipGoal.gameObject.SetActive(true);
		coroutine = _showgoal ();
		mainui.StartCoroutine (coroutine);
	}

	IEnumerator _showgoal()
	{
		goaltween.gameObject.SetActive (true);
		goaltween.Play (true);
		yield return new WaitForSeconds (2.5f);
		goaltween.gameObject.SetActive (false);
		goal2tween.gameObject.SetActive (true);
		goal2tween.Play (true);
		AudioManager.Instance.PlaySoundOnce("ui_goal2", 1f);
		yield return new WaitForSeconds (2.0f);
		_showgoal_end ();
	}

	void _showgoal_end()
	{
		// Stops the running goal sequence, so a skip also cancels its remaining waits.
		mainui.StopCoroutine (coroutine);
		goaltween.gameObject.SetActive (false);
		goal2tween.gameObject.SetActive (false);
		node.m_Button_SkipGoal.gameObject.SetActive(false);
		// Goal_UI_Finish is raised by both skip and normal end; the skip button goes with the
		// sequence, so it is raised once.
		MatchEventDispatcher.Instance.TrigerEvent(MatchEventKey.Goal_UI_Finish, null);
	}

	void OnReplayFinish(MatchEventData data)
	{
		GoMatchReady ();
	}

	void OnGoalFinish(MatchEventData data)
	{
		GoMatchOK ();
	}

	void GoMatchReady()
	{
		bgtween.gameObject.SetActive (true);
		bgtween.Play (true);
	}

	void GoMatchOK()
	{
		// Reuses the coroutine field, so from here _Countdown4_end stops this countdown rather
		// than the goal sequence.
		coroutine = _Countdown4 ();
		mainui.StartCoroutine (coroutine);
	}

	
	IEnumerator _Countdown4()
	{
		yield return new WaitForSeconds (0.5f);
		Singleton<UIManager>.Instance.GetMain<UIMatch>().ShowOther();
		bgtween.gameObject.SetActive (false);
		PlayStartText("重新开球");
		yield return new WaitForSeconds (1.5f);
		_Countdown4_end ();
	}
	

	void _Countdown4_end()
	{
		mainui.StopCoroutine (coroutine);
		node.Label_GameStart.gameObject.SetActive (false);
		goaltween.gameObject.SetActive (false);
	}

	void UpdateContent()
	{
		message.m_cutscenes_toc lastgoal = Singleton<MatchData>.Instance.lastgoal;
		node.Label_Score.text = Singleton<MatchData>.Instance.SelfTeam.goal + " : " + Singleton<MatchData>.Instance.OpponentTeam.goal;

		node.Label_GoalerPos0.text = UIUtil.GetPosName(goalPlayer.PlayerID);
		node.Sprite_GoalerPos0bg.spriteName = UIUtil.GetPosSprite(goalPlayer.PlayerID);
		node.Label_GoalerName0.text = goalPlayer.Name;
		node.Label_GoalerNumber0.text = Singleton<MatchData>.Instance.GetGoal(goalPlayer.PlayerID).ToString();
		node.Texture_GoalPlayer.mainTexture = UIUtil.GetIcon(goalPlayer.PlayerID);
		// An another_playerid of zero or above fills the second name and shows the S2 child; a
		// negative value hides S2.
		if (lastgoal.another_playerid >= 0)
		{
			node.Label_GoalerPos1.text = UIUtil.GetPosName(lastgoal.another_playerid);
			node.Sprite_GoalerPos1bg.spriteName = UIUtil.GetPosSprite(lastgoal.another_playerid);
			string name = Singleton<MatchData>.Instance.GetPName(lastgoal.another_playerid);
			node.Label_GoalerName1.text = name;
			node.Texture_GoalPlayer.transform.Find("S2").gameObject.SetActive(true);
		}
		else
		{
			node.Texture_GoalPlayer.transform.Find("S2").gameObject.SetActive(false);
		}

		// Each side gets three digit pairs: plain Score holds the current total, Score0 the total
		// less one and Score1 the total again, so the scoring side can show a before and after
		// pair.
		InitLabelNumber(node.Sprite_LeftScore_1, node.Sprite_LeftScore, Singleton<MatchData>.Instance.SelfTeam.goal); 
		InitLabelNumber(node.Sprite_LeftScore0_1, node.Sprite_LeftScore0, Singleton<MatchData>.Instance.SelfTeam.goal - 1);
		InitLabelNumber(node.Sprite_LeftScore1_1, node.Sprite_LeftScore1, Singleton<MatchData>.Instance.SelfTeam.goal);
	
		// Right-side sprites are passed in swapped order with left false, so on both sides the
		// sprite without the _1 suffix holds a single-digit score.
		InitLabelNumber(node.Sprite_RightScore, node.Sprite_RightScore_1, Singleton<MatchData>.Instance.OpponentTeam.goal, false); 
		InitLabelNumber(node.Sprite_RightScore0, node.Sprite_RightScore0_1, Singleton<MatchData>.Instance.OpponentTeam.goal - 1, false);
		InitLabelNumber(node.Sprite_RightScore1, node.Sprite_RightScore1_1, Singleton<MatchData>.Instance.OpponentTeam.goal, false);

		// InitLabelNumber has already activated the digits; the calls below then hide the unused
		// set, the static total for the scoring side and the before and after pair for the other
		// side.
		bool selfscore = ((int)Singleton<MatchData>.Instance.SelfTeam.TeamID == goalteam);
		ActiveObj(node.Sprite_LeftScore.gameObject, !selfscore);
		ActiveObj(node.Sprite_LeftScore_1.gameObject, !selfscore);
		ActiveObj(node.Sprite_LeftScore0.gameObject, selfscore);
		ActiveObj(node.Sprite_LeftScore0_1.gameObject, selfscore);
		ActiveObj(node.Sprite_LeftScore1.gameObject, selfscore);
		ActiveObj(node.Sprite_LeftScore1_1.gameObject, selfscore);

		ActiveObj(node.Sprite_RightScore.gameObject, selfscore);
		ActiveObj(node.Sprite_RightScore_1.gameObject, selfscore);
		ActiveObj(node.Sprite_RightScore0.gameObject, !selfscore);
		ActiveObj(node.Sprite_RightScore0_1.gameObject, !selfscore);
		ActiveObj(node.Sprite_RightScore1.gameObject, !selfscore);
		ActiveObj(node.Sprite_RightScore1_1.gameObject, !selfscore);

		// Only the texts swap with IsHome; both branches give the home-name label the HIGH colour
		// and the away-name label GRAY.
		if (Singleton<MatchData>.Instance.IsHome)
		{
			node.Label_HomeTeamName.text = "主队";
			node.Label_AwayTeamName.text = "客队";
			node.Label_HomeTeamName.color = HIGH;
			node.Label_AwayTeamName.color = GRAY;
		}
		else
		{
			node.Label_HomeTeamName.text = "客队";
			node.Label_AwayTeamName.text = "主队";
			node.Label_HomeTeamName.color = HIGH;
			node.Label_AwayTeamName.color = GRAY;
		}
	}

	void InitLabelNumber(UISprite lb0, UISprite lb1, int num,bool left = true)
	{
		// Two-digit scores split into tens and units, e.g. 12 shows Num1 and Num2; a single digit
		// such as 7 uses one sprite and hides the other.
		if (num > 9)
		{
			lb0.spriteName = "Num" + (num / 10).ToString();
			lb1.spriteName = "Num" + (num % 10).ToString();
			lb0.gameObject.SetActive(true);
			lb1.gameObject.SetActive(true);
		}
		else
		{
			if (left)
			{
				lb1.spriteName = "Num" + num.ToString();
				lb0.spriteName = "Num0";
				lb1.gameObject.SetActive(true);
				lb0.gameObject.SetActive(false);
			}else{
				lb1.spriteName = "Num0";
				lb0.spriteName = "Num" + num.ToString();
				lb0.gameObject.SetActive(true);
				lb1.gameObject.SetActive(false);
			}
		}
	}

	void ActiveObj(GameObject obj,bool active)
	{
		// An inactive object is never turned on here; the call can only hide one that is showing.
		if (!obj.activeSelf)
			return;
		obj.SetActive(active);
	}

	void PlayStartText(string text)
	{
		node.Label_GameStart.text = text;
		node.Label_GameStart.gameObject.SetActive(true);
		node.Label_GameStart.GetComponent<UIPlayTween>().resetOnPlay = true;
		node.Label_GameStart.GetComponent<UIPlayTween>().Play(true);
	}
}
