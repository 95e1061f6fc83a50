/*
 * Runs the out-of-match phase: PlayGoalCut switches the match status to OutMatch and queues and
 * plays a cutscene, then each Update advances the replayer and cut manager, and End clears the
 * cuts and stops all players. Start must run first to cache the two singletons.
 */
using UnityEngine;
using Game;


public class OutMatchPlayer : Singleton<OutMatchPlayer>
{
    private MatchReplayer _replayer;
    private CutManager _cut;


    public void Start()
    {
        _replayer = Singleton<MatchReplayer>.Instance;
        _cut      = Singleton<CutManager>.Instance;

    }

    public void PlayGoalCut(message.m_cutscenes_toc get)
    {
        Singleton<Game.MatchManager>.Instance.SwitchStatus(Game.MatchStatus.OutMatch);


        Singleton<CutManager>.Instance.AddCut(get);
        Singleton<CutManager>.Instance.Play();

    }


    public void Update()
    {
        _replayer.Update();
        _cut.Update();

        
    }

    public void End()
    {
        _cut.Clear();
        MatchUtil.StopAllPlayer();        
    }


}
