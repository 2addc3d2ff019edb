/*
 * Holds the game's global state as static properties of GameData: a fixed design width with a
 * height fitted to the screen's aspect, and one data object per game state (login, main menu,
 * battle, report), which the login, main menu and report states' Exit methods replace with fresh
 * instances. BattleStateData gates the start of a battle on two flags, loading done and fight
 * begun, and starts the lockstep game once both are true, in either order. NetInvokeFunc supplies
 * the HTTP and socket callbacks: error handlers that show a retry dialog, and completion handlers
 * that notify TcpSocketManager and then send the login handshake.
 */
using System.Collections.Generic;
using UnityEngine;
using GameFramework;


namespace LANVAZA
{
    public class GameData
    {
        public static string userAccount { get; set; }

        public static int ScreenWidth { get; set; }
        public static int ScreenHeight { get; set; }

        public static LoginStateData LoginStateData { get; set; }
        public static MainMenuStateData MainMenuStateData { get; set; }
        public static BattleStateData BattleStateData { get; set; }
        public static ReportStateData ReportStateData { get; set; }

        /// <summary>
        /// Runs once, on first use of any GameData member, so Screen must be readable at that
        /// point. The height keeps the screen's aspect in integer arithmetic: a 1280x720 screen
        /// gives 1920 * 720 / 1280 = 1080.
        /// </summary>
        static GameData()
        {
            ScreenWidth = 1920;
            ScreenHeight = ScreenWidth * Screen.height / Screen.width;

            LoginStateData = new LoginStateData();
            MainMenuStateData = new MainMenuStateData();
            BattleStateData = new BattleStateData();
            ReportStateData = new ReportStateData();
        }
    }

    public class LoginStateData
    {
        public LoginStateData()
        { }
    }

    public class MainMenuStateData
    {
        public bool loadingCompeleted { get; set; }

        public BattleMode MacthingBattleMode { get; set; }

        public TaskInfo[] TaskInfos;

        public int ChatColdDwon;

        public bool isNoticeHasShow;    //公告界面是否已经弹出

        public ActivityProfile[] ActivityProfiles;              /** 活动列表 */

        public int Reduce_award_time;   // 血战活动领取减半时间

        public rankInfo[] RankInfo;     // 排行榜信息
        public myRankInfo MyRankInfo;   // 我的个人排行榜信息

        public bool isTfarePrepareUIOpen;         //三国活动匹配Icon界面是否已经弹出
        public bool isJoinTfareGame;              //是否参加了三国活动
        public bool TfareGameResult;              //三国活动结果
        public int TfareGameLeftTeamNum;          //三国活动剩余队伍数量

        public MainMenuStateData()
        {
        }
    }

    public class BattleStateData
    {
        public bool IsReconn { get; set; }

        public BattleMode BattleMode { get; set; }
        public GameObject BattleRoot { get; set; }

        /// <summary>
        /// Backing fields for FightBegin and LoadingCompeleted; each setter checks both, so the
        /// battle starts from whichever of the two becomes true last.
        /// </summary>
        bool fightBegin = false;
        bool loadingCompeleted = false;

        public bool FightBegin
        {
            get
            {
                return fightBegin;
            }
            // Setting false does not undo a start already made; setting true again while loading
            // is complete repeats the UI close and both messages.
            set
            {
                fightBegin = value;
                if (fightBegin && loadingCompeleted)
                {
                    UIManager.Instance.CloseUI("Assets/LANVAZA/UI/Loading/Resources/Loading/UI_Loading.prefab");
                    UIManager.Instance.CloseUI("Assets/LANVAZA/UI/Loading/Resources/Loading/UI_Loading_Background.prefab");
                    UIManager.Instance.CloseUI("Assets/LANVAZA/UI/TeamMatching/Resources/TeamMatching/UI_TeamMatching_Loading.prefab");

                    // 设置游戏开始
                    Facade.Instance.SendMessageCommand("LOCKSTEP_GAME_START");

                    Facade.Instance.SendMessageCommand("BattleInitCompleted");
                }
            }
        }

        public bool LoadingCompeleted
        {
            get
            {
                return loadingCompeleted;
            }
            set
            {
                loadingCompeleted = value;

                // Mirror of the FightBegin check: if the fight has already begun, finishing
                // loading is what starts the game.
                if (fightBegin && loadingCompeleted)
                {
                    UIManager.Instance.CloseUI("Assets/LANVAZA/UI/Loading/Resources/Loading/UI_Loading.prefab");
                    UIManager.Instance.CloseUI("Assets/LANVAZA/UI/Loading/Resources/Loading/UI_Loading_Background.prefab");
                    UIManager.Instance.CloseUI("Assets/LANVAZA/UI/TeamMatching/Resources/TeamMatching/UI_TeamMatching_Loading.prefab");

                    // 设置游戏开始
                    Facade.Instance.SendMessageCommand("LOCKSTEP_GAME_START");

                    Facade.Instance.SendMessageCommand("BattleInitCompleted");
                }
            }
        }

        // 当前座位
        public int SelfSeatId { get; set; }

        // 玩家信息
        public PlayerFightInfo[] BattleSeats;

        public int BattleSeed { get; set; }

        // 混战模式断线重连保存的帧操作信息
        public Dictionary<int, StepAction[]> ReconnectActions = new Dictionary<int, StepAction[]>();

        // 集结号的uuid
        public int GvoiceRoomId { get; set; }

        /// <summary>
        /// Maps each Character to its leaderboard info; starts empty with each new BattleStateData.
        /// </summary>
        public Dictionary<GameFramework.Character, UI.BattleChaosLeaderBoardInfo> LeaderBoardInfoMap = new Dictionary<GameFramework.Character, UI.BattleChaosLeaderBoardInfo>();
    }

    /// <summary>
    /// Carries the finished battle's BattleStateData into the report state, which reads its
    /// BattleMode to pick a screen and destroys its BattleRoot on exit.
    /// </summary>
    public class ReportStateData
    {
        public BattleStateData BattleStateData { get; set; }
    }

    public class NetInvokeFunc
    {

        /// <summary>
        /// Server-list and center-login failures follow one pattern: the dialog's retry button only
        /// closes the dialog, and the error code is not shown.
        /// </summary>
        public static void RequestServerListError(System.Net.HttpStatusCode errorCode)
        {
            UIManager.Instance.OpenMessageBox("请求服务器列表失败", "retry", UIManager.Instance.CloseMessageBox);
        }

        public static void LoginCenterServiceError(System.Net.HttpStatusCode errorCode)
        {
            UIManager.Instance.OpenMessageBox("无法登陆账号中心服", "retry", UIManager.Instance.CloseMessageBox);
        }

        public static void ConnetctGameServiceError(System.Net.Sockets.SocketError errorCode)
        {
            // The dialog work is queued onto the Unity thread so the UIManager calls run there;
            // its retry button leads to RetryReconnetctGameService.
            GameFramework.Singleton<GameFramework.ThreadPoolManager>.Instance.QueueOnU3DThread(null, (object obj)=> {
                UIManager.Instance.OpenMessageBox("无法连接游戏服", "retry", RetryReconnetctGameService);
                UIManager.Instance.CloseNetworkWaitMask();
            });
        }

        public static void RetryReconnetctGameService()
        {
            UnitySocket.TcpSocketInvokeElement element = NetInvokeFunc.GetReconnetctGameServiceInvokeElement();
            UIManager.Instance.CloseMessageBox();
            UIManager.Instance.OpenNetworkWaitMask();

            // If the retry cannot be started, the error path runs at once with Shutdown, reopening
            // the dialog and closing the wait mask so the user can try again.
            if (!TcpSocketManager.Instance.RetryReconnect(element))
            {
                NetInvokeFunc.ConnetctGameServiceError(System.Net.Sockets.SocketError.Shutdown);
            }
        }

        /// <summary>
        /// Wired by GetConnetctGameServiceInvokeElement; it differs from
        /// ReconnetctGameServiceCompleted only in which TcpSocketManager completion it reports
        /// before the handshake.
        /// </summary>
        public static void ConnetctGameServiceCompleted()
        {
            TcpSocketManager.Instance.ConnectCompleted();
            TcpSendMsgFunc.SendLoginHandshake();
        }

        public static void ReconnetctGameServiceCompleted()
        {
            TcpSocketManager.Instance.ReconnectCompleted();
            TcpSendMsgFunc.SendLoginHandshake();
        }
        public static UnitySocket.TcpSocketInvokeElement GetConnetctGameServiceInvokeElement() {
            UnitySocket.TcpSocketInvokeElement invokeElement = new UnitySocket.TcpSocketInvokeElement();

            invokeElement.OnSocketCompleted += ConnetctGameServiceCompleted;
            invokeElement.OnSocketError += ConnetctGameServiceError;

            return invokeElement;
        }
        /// <summary>
        /// Used for retries: success goes through ReconnetctGameServiceCompleted, while failure
        /// reuses the same error handler as a first connect, so repeated failures cycle through the
        /// retry dialog.
        /// </summary>
        public static UnitySocket.TcpSocketInvokeElement GetReconnetctGameServiceInvokeElement() {
            UnitySocket.TcpSocketInvokeElement invokeElement = new UnitySocket.TcpSocketInvokeElement();

            invokeElement.OnSocketCompleted += ReconnetctGameServiceCompleted;
            invokeElement.OnSocketError += ConnetctGameServiceError;

            return invokeElement;
        }
    }
}
