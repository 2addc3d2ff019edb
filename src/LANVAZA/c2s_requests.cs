/*
 * Request bodies for TcpSendMsgFunc: four carry one field each (account, percent, and aircraft_id
 * twice), and the other six are empty, so only their class tells what is asked.
 */
namespace LANVAZA
{
    // The requests that TcpSendMsgFunc sends; a frame is named after its class.

    public class c2s_login_handshake
    {
        public string account;
    }

    public class c2s_team_room_loading_progress
    {
        public int percent;
    }

    public class c2s_chaos_room_end_loading
    {
    }

    public class c2s_team_room_end_loading
    {
    }

    public class c2s_task_profile
    {
    }

    public class c2s_activity_profile
    {
    }

    public class c2s_player_profile
    {
    }

    public class c2s_rank_svc_team_rank
    {
    }

    public class c2s_aircraft_use_aircraft
    {
        public int aircraft_id;
    }

    public class c2s_aircraft_buy_aircraft
    {
        public int aircraft_id;
    }
}
