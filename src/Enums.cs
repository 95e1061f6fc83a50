public enum GameState
{
    Login,
    Match,
}

/// <summary>
/// The order matters: states are compared with &gt;= (NONE lowest, LOGIN_OK highest).
/// </summary>
public enum GWLoginState
{
    CONNECT_NONE,
    CONNECT,
    GOT_ADDR,
    CONNECT_OK,
    LOGIN_OK,
}

public enum MainUIState
{
    LOGIN,
    MATCH,
    MATCH_END,
    USER_CENTER,
}

/// <summary>
/// The numbers matter: the saved guide id plus one is parsed into this type.
/// </summary>
public enum NewGuideType
{
    None = 0,
    Instruction = 1,
    JoyStick = 2,
    AttackBtn = 3,
}

public enum PlayerPos
{
    GK,
    F,
    M,
    D,
}

public enum AttackSide
{
    Left,
    Right,
}
