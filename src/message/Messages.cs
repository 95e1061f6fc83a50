/*
 * Protobuf-net contracts for the network messages: the gateway and HTTP replies, small shared
 * parts, and the game server's match traffic. Each ProtoMember number is that field's tag on the
 * wire. A field may be renamed, but its number must not change or be reused, or the two sides will
 * read each other's fields wrongly. By default protobuf-net writes no member that is 0, false or
 * null, and a reader leaves an absent member at its default, so such values cost no bytes and read
 * back unchanged. Messages nest the p_ parts, lists are repeated fields of them, and a class with
 * no members encodes to an empty body.
 */
using System.Collections.Generic;
using ProtoBuf;

// Parts and lists start non-null, so a message without them still reads as empty parts and lists
// (a null sent arrives as an empty one); protobuf-net's analyzer warns about any initialiser.
#pragma warning disable PBN0022

namespace message
{
    // Gateway and HTTP /msg messages.

    [ProtoContract]
    public class RetLoginMsg
    {
        /// <summary>
        /// These strings have no initialiser, so a string that was null or absent on the wire reads
        /// back as null, not as an empty string.
        /// </summary>
        [ProtoMember(1)] public string Account;
        [ProtoMember(2)] public string Password;
        [ProtoMember(3)] public bool IsNewbie;
    }

    [ProtoContract]
    public class RetErrorMsg
    {
        /// <summary>
        /// A RetCode of 0 is not written and reads back as 0, the same as an empty body.
        /// </summary>
        [ProtoMember(1)] public int RetCode;
    }

    [ProtoContract]
    public class RetGWAddr
    {
        /// <summary>"host:port" of the gateway.</summary>
        [ProtoMember(1)] public string Address;
        [ProtoMember(2)] public string Key;
    }

    [ProtoContract]
    public class ReqGWLoginTos
    {
        [ProtoMember(1)] public string Name;
        [ProtoMember(2)] public string Key;
    }

    [ProtoContract]
    public class RetGWLoginToc
    {
        /// <summary>0 = ok.</summary>
        [ProtoMember(1)] public int RetCode;
    }

    /// <summary>
    /// This message has no members, so it encodes to an empty body and only its message number
    /// carries meaning.
    /// </summary>
    [ProtoContract]
    public class GWHeartBeat
    {
    }

    // Shared parts. Positions, angles and velocities are fixed point, x100 (Protocal.Int2Float).

    [ProtoContract]
    public class p_vector3
    {
        /// <summary>
        /// These are fixed point x100, so a z of 250 stands for 2.5 and -75 stands for -0.75.
        /// </summary>
        [ProtoMember(1)] public int x;
        [ProtoMember(2)] public int y;
        [ProtoMember(3)] public int z;
    }

    /// <summary>A position on the pitch: y is the world z.</summary>
    [ProtoContract]
    public class p_position
    {
        [ProtoMember(1)] public int x;
        [ProtoMember(2)] public int y;
    }

    [ProtoContract]
    public class p_vector2
    {
        /// <summary>
        /// These are plain floats sent as 32-bit values, so the x100 rule of the int parts above
        /// does not apply here.
        /// </summary>
        [ProtoMember(1)] public float x;
        [ProtoMember(2)] public float y;
    }

    [ProtoContract]
    public class p_user_info
    {
        [ProtoMember(1)] public ulong id;
        /// <summary>0..players-1; the first half is the home team.</summary>
        [ProtoMember(2)] public int player_id;
        [ProtoMember(3)] public string name;
        [ProtoMember(4)] public bool is_npc;
        [ProtoMember(5)] public int goals;
        [ProtoMember(6)] public int energy_max;
        /// <summary>
        /// The position starts non-null, so a user sent without one reads as x 0, y 0.
        /// </summary>
        [ProtoMember(7)] public p_position player_pos = new p_position();
    }

    [ProtoContract]
    public class p_movement_event
    {
        [ProtoMember(1)] public int energy;
        /// <summary>
        /// pos_x and pox_z are x100 fixed point like the parts above, so a pos_x of 1050 stands for
        /// 10.5.
        /// </summary>
        [ProtoMember(2)] public int pos_x;
        [ProtoMember(3)] public int pox_z;
        [ProtoMember(4)] public int angle;
        [ProtoMember(5)] public int vel_x;
        [ProtoMember(6)] public int vel_z;
        /// <summary>
        /// The motion type is sent as the enum's number, so MotionType's values 0..3 must match on
        /// both sides. LinearMove is 0, so it is never written and is also what an absent field
        /// reads as.
        /// </summary>
        [ProtoMember(7)] public MotionType motion_type;
    }

    [ProtoContract]
    public class p_ball_movement_event
    {
        [ProtoMember(1)] public p_vector3 pos = new p_vector3();
        [ProtoMember(2)] public p_vector3 vel = new p_vector3();
    }

    [ProtoContract]
    public class p_animation_event
    {
        [ProtoMember(1)] public int player_id;
        [ProtoMember(2)] public int anim_id;
    }

    [ProtoContract]
    public class p_role_record
    {
        /// <summary>
        /// These are counts over one period. For example, two matches scored 7.50 and 8.25 add up
        /// to a score of 1575, and score / match_count / 100 gives their average, 7.875.
        /// </summary>
        [ProtoMember(1)] public int match_count;
        [ProtoMember(2)] public int wins;
        [ProtoMember(3)] public int draw;
        [ProtoMember(4)] public int failure;
        /// <summary>Sum of the match scores x100.</summary>
        [ProtoMember(5)] public int score;
        [ProtoMember(6)] public int mvp_count;
        [ProtoMember(7)] public int goal_count;
        [ProtoMember(8)] public int assist_count;
        [ProtoMember(9)] public int intercept_count;
        [ProtoMember(10)] public int steal_count;
    }

    [ProtoContract]
    public class m_player_statistic
    {
        [ProtoMember(1)] public int player_id;
        [ProtoMember(2)] public int goals;
        [ProtoMember(3)] public int assists;
        [ProtoMember(4)] public int intercepts;
        [ProtoMember(5)] public int steals;
        /// <summary>The match score x100.</summary>
        [ProtoMember(6)] public int score;
    }

    /// <summary>
    /// This class has no members, so home_statistic and away_statistic in m_match_end_toc encode as
    /// empty nested parts.
    /// </summary>
    [ProtoContract]
    public class m_team_statistic
    {
    }

    // Game server messages.

    [ProtoContract]
    public class m_login_tos
    {
        [ProtoMember(1)] public string name;
        [ProtoMember(2)] public string key;
        /// <summary>
        /// Free3v3 is 0, so it is not written, and an absent game_mode reads back as Free3v3.
        /// </summary>
        [ProtoMember(3)] public GameMode game_mode;
    }

    [ProtoContract]
    public class m_login_toc
    {
        /// <summary>Not 0 = failure.</summary>
        [ProtoMember(1)] public int reason;
        [ProtoMember(2)] public ulong user_id;
        [ProtoMember(3)] public List<p_user_info> user_list = new List<p_user_info>();
        [ProtoMember(4)] public bool hide_ai_icon;
        [ProtoMember(5)] public p_vector3 ball_pos = new p_vector3();
        /// <summary>Milliseconds between two M_SYNCHRONIZE_STATE.</summary>
        [ProtoMember(6)] public int sync_internal;
        /// <summary>Seconds.</summary>
        [ProtoMember(7)] public int total_match_time;
        /// <summary>Milliseconds.</summary>
        [ProtoMember(8)] public int cur_game_time;
        /// <summary>
        /// The times above use different units: with a total_match_time of 300 and a cur_game_time
        /// of 120000, 120 s of 300 have passed and 180 s remain.
        /// </summary>
        [ProtoMember(9)] public int count_down;
        /// <summary>Not 0 = the match is already running.</summary>
        [ProtoMember(10)] public int state;
    }

    [ProtoContract]
    public class m_entity_synchronization_event_toc
    {
        [ProtoMember(1)] public int timestamp;
        /// <summary>One entry per player, in player_id order.</summary>
        [ProtoMember(2)] public List<p_movement_event> movement_event_list = new List<p_movement_event>();
        [ProtoMember(3)] public p_ball_movement_event ball_movement_event = new p_ball_movement_event();
    }

    [ProtoContract]
    public class m_entity_anim_event_toc
    {
        [ProtoMember(1)] public int timestamp;
        /// <summary>
        /// Each entry carries its own player_id, unlike movement_event_list, where an entry's index
        /// gives the player.
        /// </summary>
        [ProtoMember(2)] public List<p_animation_event> anim_event_list = new List<p_animation_event>();
    }

    [ProtoContract]
    public class m_adduser_toc
    {
        /// <summary>
        /// user_info starts non-null, so a message sent without it still reads as player_id 0 with
        /// a null name.
        /// </summary>
        [ProtoMember(1)] public p_user_info user_info = new p_user_info();
    }

    [ProtoContract]
    public class m_removeuser_toc
    {
        [ProtoMember(1)] public p_user_info user_info = new p_user_info();
    }

    [ProtoContract]
    public class m_midfielder_toc
    {
        [ProtoMember(1)] public int count_down;
    }

    [ProtoContract]
    public class m_match_end_toc
    {
        [ProtoMember(1)] public int cur_exp;
        [ProtoMember(2)] public int reward_exp;
        [ProtoMember(3)] public int level;
        [ProtoMember(4)] public int mvp_id;
        [ProtoMember(5)] public List<m_player_statistic> statistic_list = new List<m_player_statistic>();
        [ProtoMember(6)] public m_team_statistic home_statistic = new m_team_statistic();
        [ProtoMember(7)] public m_team_statistic away_statistic = new m_team_statistic();
    }

    [ProtoContract]
    public class m_cutscenes_toc
    {
        /// <summary>1 = goal.</summary>
        [ProtoMember(1)] public int type;
        [ProtoMember(2)] public int playerid;
        /// <summary>A TeamSide value: 0 home, 1 away.</summary>
        [ProtoMember(3)] public int teamid;
        /// <summary>The assist; below 0 = none.</summary>
        [ProtoMember(4)] public int another_playerid;
    }

    [ProtoContract]
    public class m_finish_cutscenes_tos
    {
        [ProtoMember(1)] public int type;
    }

    [ProtoContract]
    public class m_finish_cutscenes_toc
    {
    }

    [ProtoContract]
    public class m_triggering_event_toc
    {
        /// <summary>1 owner change, 2 pass, 3 sliding tackle, 4 shoot, 6 dash, 7 skill dribble, 8 short of energy.</summary>
        [ProtoMember(1)] public int event_id;
        [ProtoMember(2)] public int start_id;
    }

    [ProtoContract]
    public class m_evaluation_event_toc
    {
        [ProtoMember(1)] public int player_id;
        /// <summary>Tip level 1..3.</summary>
        [ProtoMember(2)] public int event_result;
    }

    [ProtoContract]
    public class m_aimanaged_toc
    {
        /// <summary>
        /// false is not written, so a message with yes false has an empty body, the same bytes as
        /// one with the field absent.
        /// </summary>
        [ProtoMember(1)] public bool yes;
    }

    [ProtoContract]
    public class m_pause_game_tos
    {
        [ProtoMember(1)] public bool yes;
    }

    [ProtoContract]
    public class m_system_broadcast_toc
    {
        [ProtoMember(1)] public string content;
    }

    [ProtoContract]
    public class m_kicked_out_toc
    {
    }

    /// <summary>
    /// An int of 1/10000 s holds at most 2147483647 units, about 59.6 hours of that clock.
    /// </summary>
    [ProtoContract]
    public class m_server_ping_tos
    {
        /// <summary>The client's clock in 1/10000 s, echoed back.</summary>
        [ProtoMember(1)] public int server_ping;
    }

    [ProtoContract]
    public class m_server_ping_toc
    {
        /// <summary>
        /// The reply returns the value that was sent, so the delay is the clock now minus it. Sent
        /// at 120000 and read back at 120500, that is 500 units, or 50 ms.
        /// </summary>
        [ProtoMember(1)] public int server_ping;
    }

    [ProtoContract]
    public class m_userinput_tos
    {
        /// <summary>Stick direction relative to the camera; y is the world z.</summary>
        [ProtoMember(1)] public p_vector2 direction;
        /// <summary>2..4 = ACTION1..3; 0 = a direction sample (key_state left 0).</summary>
        [ProtoMember(2)] public int key;
        /// <summary>
        /// A direction sample has key 0 and key_state 0, so it writes only direction.
        /// </summary>
        [ProtoMember(3)] public KeyState key_state;
    }

    [ProtoContract]
    public class m_view_role_list_toc
    {
        /// <summary>
        /// Each item is one role. Its pos counts from 1, matching UIUtil's sprite names, so a pos
        /// of 1 gives "p_01".
        /// </summary>
        [ProtoContract]
        public class m_role_info_item
        {
            [ProtoMember(1)] public ulong role_id;
            /// <summary>Role position, 1..</summary>
            [ProtoMember(2)] public int pos;
            [ProtoMember(3)] public int level;
            [ProtoMember(4)] public int exp;
        }

        [ProtoMember(1)] public List<m_role_info_item> list = new List<m_role_info_item>();
    }

    [ProtoContract]
    public class m_view_role_statistic_toc
    {
        /// <summary>
        /// The three records share p_role_record, so the same fields and x100 score serve today,
        /// the week and the career.
        /// </summary>
        [ProtoMember(1)] public p_role_record today_record = new p_role_record();
        [ProtoMember(2)] public p_role_record week_record = new p_role_record();
        [ProtoMember(3)] public p_role_record career_record = new p_role_record();
    }
}
