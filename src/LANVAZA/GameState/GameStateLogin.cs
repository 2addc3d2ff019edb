/*
 * Drives the login screen by waiting on three independent steps: caching the login UI prefabs,
 * fetching the server list over HTTP, and the download screen reporting completion. Each step sets
 * its own flag and calls ProcessServerListResponse, which acts only once all three are set, so the
 * last step to finish picks a server and opens the login UI, or shows the server-list error
 * dialog. Enter also loads config data and sets up the game-server socket with its receive handler
 * and heartbeat message; Exit resets the login state data.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using GameFramework;

namespace LANVAZA.GameState
{
    public class GameStateLogin
    {
        /// <summary>
        /// Completion flags for the three steps; none is reset here, so each GameStateLogin
        /// instance gates a single pass.
        /// </summary>
        bool pushUIInfoCacheEnd = false;
        bool getServerListEnd = false;
        bool downloadEnd = false;
        System.Net.HttpStatusCode getServerListCode;

        public GameStateLogin()
        {
        }

        public void Enter()
        {
            LANVAZAUtil.ClearGameCache();

            MC.CenterService.CenterService.Instance.Initialize(1, "beta", "http://center.game.example:8003/");

            MC.CenterService.CenterService.Instance.RequestServerList(GetServerList);

            var uiNames = new string[]
            {
                "Assets/LANVAZA/UI/Login/Resources/Login/UI_Login.prefab",
                "Assets/LANVAZA/UI/Download/Resources/Download/UI_Download.prefab",
                "Assets/LANVAZA/UI/SignUp/Resources/SignUp/UI_OverView.prefab"
            };

            // UI caching runs in two nested stages: the download UI opens after the first, and the
            // login-ready flag is set only after UI_Login is cached in the second.
            UIManager.Instance.PushUIInfoCacheAsync(uiNames, (GameFramework.UIInfo[] uiInfo) =>
            {
                UIManager.Instance.OpenUI("Assets/LANVAZA/UI/Login/Resources/Login/UI_Login_Background.prefab", false);
                UIManager.Instance.OpenUI("Assets/LANVAZA/UI/Download/Resources/Download/UI_Download.prefab", false);
                // Hooked inside the first callback, so the download's completion can reach this
                // state only after this callback has run.
                DownloadViewController.DownloadCompleted = DownloadCompleted;

                uiNames = new string[]
                {
                    "Assets/LANVAZA/UI/Login/Resources/Login/UI_Login.prefab"
                };

                UIManager.Instance.PushUIInfoCacheAsync(uiNames, (GameFramework.UIInfo[] uiInfos) =>
                {
                    pushUIInfoCacheEnd = true;
                    ProcessServerListResponse(null);

                    uiNames = new string[]
                    {
                        "Assets/LANVAZA/UI/Login/Resources/Login/UI_ServerList.prefab",
                        "Assets/LANVAZA/UI/SignUp/Resources/SignUp/UI_SignUp.prefab",
                        "Assets/LANVAZA/UI/SignUp/Resources/SignUp/UI_OverView.prefab"
                    };

                    // Preloads screens opened later from the login flow; there is no callback, so
                    // nothing waits on it.
                    UIManager.Instance.PushUIInfoCacheAsync(uiNames);

                    UIManager.Instance.InitGlobalUIInfoPool();
                });
            });

            ConfigData.LoadConfigData();

            GameFramework.ReceiveInvokeElement receiveInvokeElement = new GameFramework.ReceiveInvokeElement(new TcpReceiveMsgFactory());
            // Errors on the receive side go to the same game-server error dialog as connect
            // failures.
            receiveInvokeElement.OnSocketError += NetInvokeFunc.ConnetctGameServiceError;

            TcpSocketManager.Instance.Init(receiveInvokeElement, new c2s_heartbeat(), 4000);
        }

        public void Exit()
        {
            GameData.LoginStateData = new LoginStateData();
        }

        void GetServerList(HttpStatusCode httpStatusCode)
        {
            getServerListCode = httpStatusCode;
            // The HTTP callback may arrive off the Unity main thread, so its flag is set and the UI
            // work done on the main thread, where the other two completion paths run.
            GameFramework.Singleton<GameFramework.ThreadPoolManager>.Instance.QueueOnU3DThread(null, (object obj) => { getServerListEnd = true; ProcessServerListResponse(obj); });
        }

        void DownloadCompleted()
        {
            ConfigData.LoadConfigData();
            downloadEnd = true;
            ProcessServerListResponse(null);
        }

        void ProcessServerListResponse(object obj)
        {
            // Example: if the server list arrives first, the UI cache second and the download
            // last, only the DownloadCompleted call gets past this check.
            if (pushUIInfoCacheEnd && getServerListEnd && downloadEnd)
            {
                if (getServerListCode == HttpStatusCode.OK && MC.CenterService.CenterService.Instance.ServerList.status)
                {
                    var serverList = MC.CenterService.CenterService.Instance.ServerList.data?.records;

                    // If the list is empty or null, no server is chosen and the error dialog is
                    // shown instead of the login screen.
                    if (serverList != null && serverList.Count > 0)
                    {
                        // Sorted by ascending id so the fallback below is the highest id: ids 3,
                        // 1, 2 with no runtime_state of 100 sort to 1, 2, 3 and choose 3.
                        serverList.Sort(delegate (MC.CenterService.ServerList a, MC.CenterService.ServerList b)
                        {
                            return a.id - b.id;
                        });
                        
                        // When several records have runtime_state 100, the one with the lowest id
                        // wins.
                        MC.CenterService.ServerList current = serverList.Find(c => c.runtime_state == 100);
                        if(current == null)
                        {
                            current = serverList[serverList.Count - 1];
                        }
                        
                        MC.CenterService.CenterService.Instance.SetCurrentServerWithID(current.id);

                        UIManager.Instance.OpenUI("Assets/LANVAZA/UI/Login/Resources/Login/UI_Login.prefab", false);
                    }
                    else
                    {
                        NetInvokeFunc.RequestServerListError(getServerListCode);
                    }
                }
                else
                {
                    NetInvokeFunc.RequestServerListError(getServerListCode);
                }
            }
        }
    }
}
