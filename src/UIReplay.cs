using System;
using Game;

/// <summary>
/// The replay banner with its skip button, shown while a goal replay plays.
/// </summary>
public class UIReplay
{
    private MatchUINode node;

    public UIReplay(MatchUINode node)
    {
        this.node = node;
        this.node.GameObj_Replay.SetActive(false);
        this.node.m_Button_SkipReplay.onClick = new Action<BaseUIButton>(this.OnSkipReplay);
        Singleton<MatchEventDispatcher>.Instance.AttachEvent(MatchEventKey.Replay, new MatchEventDispatcher.CommonEvent(this.OnReplay));
        Singleton<MatchEventDispatcher>.Instance.AttachEvent(MatchEventKey.Replay_Finish, new MatchEventDispatcher.CommonEvent(this.OnReplayEnd));
        Singleton<MatchEventDispatcher>.Instance.AttachEvent(MatchEventKey.Cut_Finish, new MatchEventDispatcher.CommonEvent(this.OnReplayEnd));
    }
    private void OnReplay(MatchEventData data)
    {
        this.node.GameObj_Replay.SetActive(true);
    }
    private void OnReplayEnd(MatchEventData data)
    {
        this.node.GameObj_Replay.SetActive(false);
    }
    /// <summary>
    /// Ends the playing cut at once: GoalCut.PlayEnd raises Replay_Finish, which hides the banner,
    /// and asks the server to finish the cut.
    /// </summary>
    private void OnSkipReplay(BaseUIButton btn)
    {
        Singleton<CutManager>.Instance.Skip();
    }
}
