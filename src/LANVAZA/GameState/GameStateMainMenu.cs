/*
 * Enters the main menu behind a loading screen: it opens the loading UI, caches the core menu
 * prefabs asynchronously, and hands Loading_Routine to the StartLoading command, which drives a
 * progress bar from the cache request. When caching finishes, the callback starts the menu music,
 * opens the menu, requests task, activity and player profiles from the server and starts caching
 * the secondary screens. Exit replaces MainMenuStateData, dropping everything gathered during the
 * visit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameFramework;

namespace LANVAZA.GameState
{
    public class GameStateMainMenu
    {
        public GameStateMainMenu()
        {
        }

        public void Enter()
        {
            LANVAZAUtil.ClearGameCache();

            UIManager.Instance.OpenUI("Assets/LANVAZA/UI/Loading/Resources/Loading/UI_Loading_Background.prefab");
            UIManager.Instance.OpenUI("Assets/LANVAZA/UI/Loading/Resources/Loading/UI_Loading.prefab");

            var uiNames = new string[] { "Assets/LANVAZA/UI/MainMenu/Resources/MainMenu/UI_MainMenuBackground.prefab", "Assets/LANVAZA/UI/MainMenu/Resources/MainMenu/UI_MainMenu.prefab", "Assets/LANVAZA/UI/MainMenu/Resources/MainMenu/UI_BattleWait.prefab", "Assets/LANVAZA/UI/Chat/Resources/Chat/UI_Chat.prefab" };

            var asyncRequest = UIManager.Instance.PushUIInfoCacheAsync(uiNames, (GameFramework.UIInfo[] uiInfos) =>
            {
                MusicManager.Instance.PlayBackgroundMusic("Assets/Resources/Audios/MainMenu/audio_bgm_mainmenu.mp3");

                UIManager.Instance.OpenUI("Assets/LANVAZA/UI/MainMenu/Resources/MainMenu/UI_MainMenuBackground.prefab", false);
                UIManager.Instance.OpenUI("Assets/LANVAZA/UI/MainMenu/Resources/MainMenu/UI_MainMenu.prefab", false);
                // Chat is opened and then closed at once, so it is closed when the menu appears.
                UIManager.Instance.OpenUI("Assets/LANVAZA/UI/Chat/Resources/Chat/UI_Chat.prefab", false);
                UIManager.Instance.CloseUI("Assets/LANVAZA/UI/Chat/Resources/Chat/UI_Chat.prefab", false);


                TcpSendMsgFunc.SendTaskProfile();
                TcpSendMsgFunc.SendAvtivityProfile();
                TcpSendMsgFunc.SendPlayerProfile();

                uiNames = new string[] {"Assets/LANVAZA/UI/Hangar/Resources/Hangar/UI_Hangar.prefab", "Assets/LANVAZA/UI/WingPlane/Resources/WingPlane/UI_WingPlane.prefab", "Assets/LANVAZA/UI/WingPlane/Resources/WingPlane/UI_WingPlanes_LevelUp.prefab", "Assets/LANVAZA/UI/PlayerInfo/Resources/PlayerInfo/UI_PlayerInfo.prefab",
                 "Assets/LANVAZA/UI/PlayerInfo/Resources/PlayerInfo/UI_Rename.prefab", "Assets/LANVAZA/UI/PlayerInfo/Resources/PlayerInfo/UI_PlayerAvatar.prefab", "Assets/LANVAZA/UI/TeamMatching/Resources/TeamMatching/UI_TeamMatching_CancelTip.prefab", "Assets/LANVAZA/UI/TeamMatching/Resources/TeamMatching/UI_TeamMatching_Loading.prefab",
                "Assets/LANVAZA/UI/TeamMatching/Resources/TeamMatching/UI_TeamMatching_Successful.prefab", "Assets/LANVAZA/UI/Achievement/Resources/Achievement/UI_Achievement.prefab", "Assets/LANVAZA/UI/Store/Resources/Store/UI_Store.prefab", "Assets/LANVAZA/UI/Notice/Resources/Notice/UI_Notice.prefab",
                "Assets/LANVAZA/UI/MainMenu/Resources/MainMenu/UI_Tfare_Prepare.prefab", "Assets/LANVAZA/UI/MainMenu/Resources/MainMenu/UI_Tfare_Success.prefab", "Assets/LANVAZA/UI/Activity/Resources/Activity/UI_Activity.prefab", "Assets/LANVAZA/UI/CommonPopup/Resources/CommonPopup/UI_ReceviedAward.prefab"};

                // Secondary screens are cached in the background; nothing waits on this request,
                // and the progress bar tracks only the first one.
                UIManager.Instance.PushUIInfoCacheAsync(uiNames);
            });

            // The iterator is created here, but its body runs only as the StartLoading handler
            // iterates it.
            Facade.Instance.SendMessageCommand("StartLoading", Loading_Routine(asyncRequest));
        }

        public void Exit()
        {
            GameData.MainMenuStateData = new MainMenuStateData();
        }

        IEnumerator Loading_Routine(GameFramework.IProgress asyncRequest)
        {
            GameData.MainMenuStateData.loadingCompeleted = false;

            float progress = 0;
            while (progress < 1)
            {
                yield return null;

                // The bar rises at most 0.03 per frame and never past the request's real progress,
                // so even an instant load takes about 34 frames to reach 1; the loop ends only
                // once Progress reaches 1.
                progress = Mathf.Min(asyncRequest.Progress, progress + 0.03f);
                Facade.Instance.SendMessageCommand("UpdateLoadingProgress", progress);
            }

            yield return null;

            UIManager.Instance.CloseUI("Assets/LANVAZA/UI/Loading/Resources/Loading/UI_Loading.prefab");

            asyncRequest = null;
            // Set only after the loading UI closes; it was set to false at the start of the
            // routine.
            GameData.MainMenuStateData.loadingCompeleted = true;
        }
    }
}
