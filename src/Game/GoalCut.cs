/*
 * Plays the sequence after a goal. Play points the goal camera at the scorer, records the goal,
 * raises the Goal event, starts player animations and creates a replay coroutine without running
 * it. When the UI raises Goal_UI_Finish, the coroutine starts; after two seconds it raises Replay,
 * starts MatchReplayer with OnReplayEnd as its callback, and switches to the replay camera.
 * PlayEnd, reached from the replay's end or from a skip, stops the coroutine, raises
 * Replay_Finish, turns root motion off and calls GameModule.SkipCut.
 */
using System;
using System.Collections;
using RennoTro;
using message;
using UnityEngine;
using Random=UnityEngine.Random;

namespace Game
{
    public class GoalCut : BaseCut
    {
        /// <summary>
        /// Animation ids picked at random: players on the scoring side get one from rndqingzhu, the
        /// others one from rndjusang.
        /// </summary>
        private int[] rndqingzhu = new int[] {90, 91, 92};
        private int[] rndjusang = new int[] {95, 97};

        public m_cutscenes_toc cutdata;

        public override void Play()
        {
            base.Play();
            MatchPlayer p = MatchPlayerManager.instance.GetPlayer(cutdata.playerid);
            // Direction 0 when the scoring team is the local team, 1 otherwise.
            if (Singleton<MatchData>.Instance.SelfTeam.TeamID == (TeamSide)cutdata.teamid)
            {
                Singleton<MatchCameraManager>.Instance.GoGoal(0, p.transform);
            }
            else
            {
                Singleton<MatchCameraManager>.Instance.GoGoal(1, p.transform);
            }
            Singleton<MatchData>.Instance.UpdateGoal(cutdata.playerid, cutdata.teamid);
            // The replay waits for this UI event; the listener is removed in OnUIGoalFinish or
            // PlayEnd, whichever comes first.
            Singleton<MatchEventDispatcher>.Instance.AttachEvent(MatchEventKey.Goal_UI_Finish, OnUIGoalFinish);
            MatchEventData tempData = new MatchEventData();
            tempData.val0 = cutdata.playerid;
            tempData.val1 = cutdata.teamid;
            // val0 carries the scorer id and val1 the team id.
            Singleton<MatchEventDispatcher>.Instance.TrigerEvent(MatchEventKey.Goal, tempData);
            PlayGoalAnimation();
            // Only creates the iterator; nothing runs until OnUIGoalFinish starts it.
            coroutine = GoReplay();
        }


        void OnUIGoalFinish(MatchEventData data)
        {
            Singleton<MatchEventDispatcher>.Instance.DetachEvent(MatchEventKey.Goal_UI_Finish, OnUIGoalFinish);
            // Runs on GameCenter because this cut is not a MonoBehaviour and cannot start
            // coroutines itself.
            GameCenter.instance.StartCoroutine(coroutine);
        }

        private IEnumerator coroutine;

        IEnumerator GoReplay()
        {
            yield return new WaitForSeconds(2f);
            Singleton<MatchEventDispatcher>.Instance.TrigerEvent(MatchEventKey.Replay, null);
            // OnReplayEnd is the callback that ends the cut through PlayEnd.
            Singleton<MatchReplayer>.Instance.Replay(OnReplayEnd, 5);
            Singleton<MatchReplayer>.Instance.Update();
            if (Singleton<MatchData>.Instance.SelfTeam.TeamID == (TeamSide)cutdata.teamid)
            {
                Singleton<MatchCameraManager>.Instance.GoReplay(0);
            }
            else
            {
                Singleton<MatchCameraManager>.Instance.GoReplay(1);
            }
        }

        private void OnReplayEnd()
        {
            PlayEnd();
        }

        public override void PlayEnd()
        {
            if (IsFinish) return; // the replay's end after a skip finishes nothing more
            base.PlayEnd();
            IsFinish = true;
            // A skip during the two-second wait stops the coroutine here, so the replay does not
            // start after the cut has ended.
            GameCenter.instance.StopCoroutine(coroutine);
            Singleton<MatchEventDispatcher>.Instance.DetachEvent(MatchEventKey.Goal_UI_Finish, OnUIGoalFinish);
            Singleton<MatchEventDispatcher>.Instance.TrigerEvent(MatchEventKey.Replay_Finish, null);

            var players = MatchPlayerManager.instance.Players;
            foreach (var p in players)
            {
                // Root motion, enabled for the goal animations, is switched back off.
                p.GetComponent<Animator>().applyRootMotion = false;
            }

            Singleton<GameModule>.Instance.SkipCut();
        }

        private void PlayGoalAnimation()
        {
            //播放进球动画
            var players = MatchPlayerManager.instance.Players;
            foreach (var p in players)
            {
                p.GetComponent<Animator>().applyRootMotion = true;
            }
            if (Singleton<MatchData>.Instance.SelfTeam.TeamID == (TeamSide)cutdata.teamid)
            {
                foreach (var p in players)
                {
                    if (Singleton<MatchData>.Instance.IsSelfTeam(p.PlayerID))
                    {
                        // Integer Random.Range excludes its upper bound, so the index covers every
                        // array element.
                        int ind = rndqingzhu[Random.Range(0, rndqingzhu.Length)];
                        p.PlayAnimation(ind);
                    }
                    else
                    {
                        int ind = rndjusang[Random.Range(0, rndjusang.Length)];
                        p.PlayAnimation(ind);
                    }
                }
            }
            else
            {
                foreach (var p in players)
                {
                    if (Singleton<MatchData>.Instance.IsSelfTeam(p.PlayerID))
                    {
                        int ind = rndjusang[Random.Range(0, rndjusang.Length)];
                        p.PlayAnimation(ind);
                    }
                    else
                    {
                        int ind = rndqingzhu[Random.Range(0, rndqingzhu.Length)];
                        p.PlayAnimation(ind);
                    }
                }
            }
        }
    }
}
