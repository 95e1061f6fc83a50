namespace message
{
    /// <summary>
    /// Message numbers (the 16-bit cmd of a frame). 1-4 are the HTTP /msg commands (M_VIEW_ROLE_*
    /// also travel on the game server link), 100s the gateway, 200s the game server.
    /// </summary>
    public enum MessageType
    {
        LOGIN = 1,
        QUERY_GW_ADDR = 2,
        M_VIEW_ROLE_LIST = 3,
        M_VIEW_ROLE_STATISTIC = 4,

        GW_HEARTBEAT = 100,
        REQ_GW_LOGIN = 101,

        M_LOGIN = 200,
        M_PAUSE_GAME = 201,
        M_SYNCHRONIZE_STATE = 202,
        M_PLAY_ANI = 203,
        M_ADD_USER = 204,
        M_REMOVE_USER = 205,
        M_MID_PLAYER = 206,
        M_MATCH_END = 207,
        M_CUT = 208,
        M_FINISH_CUT = 209,
        M_TRIGGER = 210,
        M_EVALUATION = 211,
        M_AI_MANAGED = 212,
        M_BROADCAST = 213,
        M_KICK_OUT = 214,
        M_PING = 215,
    }

    public enum ERROR_TYPE
    {
        /// <summary>cmd of an HTTP error reply, whose body is RetErrorMsg.</summary>
        MSG_ERROR = 999,
    }

    /// <summary>
    /// SystemBroadcast is also a message number (UISystemNotice registers it), so it equals
    /// M_BROADCAST; the view tags mirror their messages.
    /// </summary>
    public enum MsgType
    {
        SystemBroadcast = MessageType.M_BROADCAST,
        ViewRoleList = MessageType.M_VIEW_ROLE_LIST,
        ViewRoleStatistic = MessageType.M_VIEW_ROLE_STATISTIC,
    }

    public enum GameMode
    {
        Free3v3 = 0,
        Free3v3_Small = 1,
        Free4v4 = 2,
    }

    /// <summary>A direction-only input (key 0) leaves it at 0.</summary>
    public enum KeyState
    {
        DOWN = 1,
        UP = 2,
    }

    public enum MotionType
    {
        LinearMove = 0,
        LockMove = 1,
        GKHoldingBallMove = 2,
        Action = 3,
    }

    public enum TeamSide
    {
        Home = 0,
        Away = 1,
    }
}

namespace press
{
    /// <summary>Message numbers outside MessageType.</summary>
    public enum ProtoIndexes
    {
        M_UserInput_Tos = 300,
    }
}
