using Game;

/// <summary>
/// The match clock and score at the top of the match screen. The clock counts the match time up,
/// as MatchTimer.RealTime does (0 at kick-off, half the total at half time, the total at the end).
/// </summary>
public class UITimeScore
{
    private MatchUINode node;

    public UITimeScore(MatchUINode node)
    {
        this.node = node;
    }
    /// <summary>
    /// Names the two sides for a new match and shows its clock and score.
    /// </summary>
    public void Reset()
    {
        bool home = Singleton<MatchData>.Instance.IsHome;
        this.node.Label_SelfTeam.text = home ? "主队" : "客队";
        this.node.Label_OponentTeam.text = home ? "客队" : "主队";
        this.Update();
    }
    public void Update()
    {
        this.node.Label_Time.text = FormatTime(TsiU.TSingleton<MatchTimer>.instance.RealTime);
        // Same format as UIGoal writes, own side first.
        this.node.Label_Score.text = Singleton<MatchData>.Instance.SelfTeam.goal + " : " + Singleton<MatchData>.Instance.OpponentTeam.goal;
    }
    /// <summary>
    /// Milliseconds as "mm:ss"; a negative time shows "00:00".
    /// </summary>
    private static string FormatTime(int ms)
    {
        int seconds = ms < 0 ? 0 : ms / 1000;
        return string.Format("{0:D2}:{1:D2}", seconds / 60, seconds % 60);
    }
}
