using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameFramework
{
    /// <summary>
    /// The UI root. A UI is named by its prefab path and cached as a UIInfo; its one instance is a
    /// child of this object named after the prefab file, and the UI is open while that instance is
    /// active. UICamera is the Camera on this object.
    /// </summary>
    public class UIManager : Singleton<UIManager>
    {
        private const string MessageBoxAsset = "Assets/LANVAZA/UI/Common/Resources/Common/UI_MessageBox.prefab";
        private const string NetworkWaitMaskAsset = "Assets/LANVAZA/UI/Common/Resources/Common/UI_NetworkWaitMask.prefab";

        private readonly Dictionary<string, UIInfo> uiInfos = new Dictionary<string, UIInfo>();

        public Camera UICamera { get; private set; }

        protected override void SingletonAwake()
        {
            base.SingletonAwake();
            UICamera = gameObject.AddComponent<Camera>();
        }

        public void PushUIInfoCache(string assetName)
        {
            GetUIInfo(assetName);
        }

        /// <summary>
        /// Loads the UIs one a frame; the callback gets their UIInfos in the order of the names
        /// (null for a UI that failed to load).
        /// </summary>
        public IProgress PushUIInfoCacheAsync(string[] assetNames, Action<UIInfo[]> onCompleted = null)
        {
            return LoadAssetManager.Instance.LoadAssetsAsync(assetNames, delegate (LoadAssetInfo[] loadAssetInfos)
            {
                UIInfo[] infos = new UIInfo[assetNames.Length];
                for (int i = 0; i < assetNames.Length; i++)
                {
                    infos[i] = loadAssetInfos[i] == null ? null : CacheUIInfo(assetNames[i], loadAssetInfos[i].assetObject as GameObject);
                }
                if (onCompleted != null)
                {
                    onCompleted(infos);
                }
            });
        }

        public void InitGlobalUIInfoPool()
        {
            PushUIInfoCache(MessageBoxAsset);
            PushUIInfoCache(NetworkWaitMaskAsset);
        }

        /// <summary>
        /// Shows the UI, making its instance the first time. With closeOthers, every other open
        /// UI is closed (hidden) first.
        /// </summary>
        public void OpenUI(string assetName, bool closeOthers = false)
        {
            if (closeOthers)
            {
                foreach (UIInfo other in new List<UIInfo>(uiInfos.Values))
                {
                    if (other.assetName != assetName)
                    {
                        CloseUI(other.assetName);
                    }
                }
            }

            UIInfo info = GetUIInfo(assetName);
            if (info == null)
            {
                return;
            }
            if (info.instance)
            {
                info.instance.SetActive(true);
            }
            else
            {
                info.instance = Instantiate(info.prefab, transform);
                info.instance.name = info.prefab.name;
            }
        }

        /// <summary>
        /// Hides the UI, or with destroy destroys its instance; a UI that is not open is left as
        /// it is.
        /// </summary>
        public void CloseUI(string assetName, bool destroy = false)
        {
            if (!HasOpen(assetName))
            {
                return;
            }
            UIInfo info = uiInfos[assetName];
            if (destroy)
            {
                Destroy(info.instance);
                info.instance = null;
            }
            else
            {
                info.instance.SetActive(false);
            }
        }

        public bool HasOpen(string assetName)
        {
            UIInfo info;
            return uiInfos.TryGetValue(assetName, out info) && info.instance && info.instance.activeSelf;
        }

        public void OpenMessageBox(string content, string buttonText, Action onButton)
        {
            OpenMessageBox(content, buttonText, onButton, string.Empty, null);
        }

        /// <summary>
        /// Shows the message box with its content and two buttons; a button whose text is empty
        /// is hidden.
        /// </summary>
        public void OpenMessageBox(string content, string buttonText1, Action onButton1, string buttonText2, Action onButton2)
        {
            OpenUI(MessageBoxAsset);
            if (!HasOpen(MessageBoxAsset))
            {
                return;
            }
            Transform box = uiInfos[MessageBoxAsset].instance.transform;
            box.Find("Content").GetComponent<Text>().text = content;
            SetButton(box.Find("ConfirmButton"), buttonText1, onButton1);
            SetButton(box.Find("CancelButton"), buttonText2, onButton2);
        }

        public void CloseMessageBox()
        {
            CloseUI(MessageBoxAsset);
        }

        public void OpenNetworkWaitMask()
        {
            OpenUI(NetworkWaitMaskAsset);
        }

        public void CloseNetworkWaitMask()
        {
            CloseUI(NetworkWaitMaskAsset);
        }

        private static void SetButton(Transform button, string text, Action action)
        {
            button.gameObject.SetActive(!string.IsNullOrEmpty(text));
            button.Find("Text").GetComponent<Text>().text = text;
            Button component = button.GetComponent<Button>();
            component.onClick.RemoveAllListeners();
            if (action != null)
            {
                component.onClick.AddListener(() => action());
            }
        }

        private UIInfo GetUIInfo(string assetName)
        {
            UIInfo info;
            if (uiInfos.TryGetValue(assetName, out info))
            {
                return info;
            }
            return CacheUIInfo(assetName, LoadAssetManager.Instance.LoadAsset<GameObject>(assetName));
        }

        private UIInfo CacheUIInfo(string assetName, GameObject prefab)
        {
            UIInfo info;
            if (!uiInfos.TryGetValue(assetName, out info) && prefab != null)
            {
                info = new UIInfo { assetName = assetName, prefab = prefab };
                uiInfos.Add(assetName, info);
            }
            return info;
        }
    }
}
