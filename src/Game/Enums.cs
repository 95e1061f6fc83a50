/*
 * Enumerations for match state, match events, camera mode and replay mode; none sets explicit
 * numbers, so each value is its declaration position from 0.
 */
namespace Game
{
    public enum MatchStatus
    {
        OutMatch,
        Playing,
    }

    /// <summary>
    /// Inserting a key mid-list shifts the number of every later key.
    /// </summary>
    public enum MatchEventKey
    {
        StartMatch,
        MiddleMatch,
        EndMatch,
        NewPlayer,
        OwnerChange,
        Pass,
        Shoot,
        SlidingTackle,
        Dash,
        SkillDribble,
        ShortOfEnergy,
        ActTip,
        AIManaged,
        AnimationChange,
        Goal,
        Goal_UI_Finish,
        Replay,
        Replay_Finish,
        Cut_Finish,
    }

    public enum MatchCameraStatus
    {
        None,
        Playing,
        Goal,
        Replay,
    }

    public enum ReplayStatus
    {
        Recording,
        Pause,
        Playing,
    }
}
