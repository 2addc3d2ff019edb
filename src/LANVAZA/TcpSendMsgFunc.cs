/*
 * Each client request is wrapped in its own message object and handed to
 * TcpSocketManager.Instance.Send, one static method per request. Only the login handshake, the
 * loading progress and the two aircraft requests carry data; the rest send empty bodies.
 */
using GameFramework;

namespace LANVAZA
{
    /// <summary>
    /// Every request the game sends to the game server.
    /// </summary>
    public static class TcpSendMsgFunc
    {
        public static void SendLoginHandshake()
        {
            // Reads GameData.userAccount at the moment of the call, so a value set later is not
            // sent.
            TcpSocketManager.Instance.Send(new c2s_login_handshake { account = GameData.userAccount });
        }

        public static void SendTeamRoomLoadingProgress(int percent)
        {
            // The percent goes out as given, with no clamp to 0–100.
            TcpSocketManager.Instance.Send(new c2s_team_room_loading_progress { percent = percent });
        }

        public static void SendChaosRoomEndLoading()
        {
            TcpSocketManager.Instance.Send(new c2s_chaos_room_end_loading());
        }

        public static void SendTeamRoomEndLoading()
        {
            TcpSocketManager.Instance.Send(new c2s_team_room_end_loading());
        }

        public static void SendTaskProfile()
        {
            TcpSocketManager.Instance.Send(new c2s_task_profile());
        }

        public static void SendAvtivityProfile()
        {
            TcpSocketManager.Instance.Send(new c2s_activity_profile());
        }

        public static void SendPlayerProfile()
        {
            TcpSocketManager.Instance.Send(new c2s_player_profile());
        }

        public static void SendRankSvcTeamRank()
        {
            TcpSocketManager.Instance.Send(new c2s_rank_svc_team_rank());
        }

        public static void SendAircraftUseAircraft(int aircraftId)
        {
            // The aircraft id is passed as given, without checking it against the owned
            // ProfileAircrafts.
            TcpSocketManager.Instance.Send(new c2s_aircraft_use_aircraft { aircraft_id = aircraftId });
        }

        public static void SendAircraftBuyAircraft(int aircraftId)
        {
            TcpSocketManager.Instance.Send(new c2s_aircraft_buy_aircraft { aircraft_id = aircraftId });
        }
    }
}
