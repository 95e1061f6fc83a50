/// <summary>
/// The codes are plain static ints, not an enum or consts. Nothing stops an assignment elsewhere,
/// and one would change the code for every caller.
/// </summary>
public sealed class ActionHandleType
{

    /// <summary>
    /// 无
    /// </summary>
    public static int None = 0;
    /// <summary>
    /// 射门
    /// </summary>
    public static int Shoot = 1;
    /// <summary>
    /// 传球
    /// </summary>
    public static int Pass = 2;
    /// <summary>
    /// 接球
    /// </summary>
    public static int Catch = 3;
    /// <summary>
    /// 拿球
    /// </summary>
    public static int Dribble = 4;
    /// <summary>
    /// 过人
    /// </summary>
    public static int Past = 5;
    /// <summary>
    /// 断球
    /// </summary>
    public static int Steal = 6;
    /// <summary>
    /// 解围
    /// </summary>
    public static int Save = 7;
    /// <summary>
    /// 倒地
    /// </summary>
    public static int Fall = 8;
    /// <summary>
    /// 铲球
    /// </summary>
    public static int Tackle = 9;
    /// <summary>
    /// 冲刺
    /// </summary>
    public static int Dash = 10;

   
}
