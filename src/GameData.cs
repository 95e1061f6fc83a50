/// <summary>
/// Session-wide singleton fields: game state, server id (default 1001), agent identity strings,
/// AI-managed flag, ping and match time.
/// </summary>
public class GameData : Singleton<GameData>
{
    public GameState CurrentState;

    public int ServerID = 1001;
    public string Agent_Uname = string.Empty;
    public string Agent_UID = string.Empty;
    public string Agent_ext = string.Empty;
    public bool IsAIManaged;


    public int ServerPing; 

    public int MatchTotalTime; 
}
