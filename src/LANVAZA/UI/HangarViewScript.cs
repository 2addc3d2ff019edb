/*
 * Builds and drives the hangar screen. Start finds the player's equipped aircraft in the config
 * list and caches UI references. It then preloads avatar and girl sprites for each aircraft id,
 * creates one button per config entry and selects the equipped one. Picking an aircraft or a tab
 * goes through SetCurHangarViewState, which shows that tab's panel and calls RefreshCurView.
 * RefreshCurView sends a refresh command for the tab with the selection index, then rebuilds the
 * lock icons, fighting tag, price and use or buy button from profile data. UseSuccess and
 * UnlockSuccess play a sound and replay an effect.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using GameFramework;

namespace LANVAZA.UI
{
    /// <summary>
    /// Drives the hangar screen: one button per configured aircraft, a selection index into
    /// ConfigData.Instance.lanvaza_aircrafts, and a center panel whose tab is chosen by
    /// HangarViewState.
    /// </summary>
    public class HangarViewScript
    {
        /// <summary>
        /// Panels for the three center tabs, in slot order Description, Skin, Bullet.
        /// SetCurHangarViewState indexes this array with the cast state value.
        /// </summary>
        private Transform[] childViewTransforms = new Transform[3];

        /// <summary>
        /// Aircraft buttons in config order, so position i matches lanvaza_aircrafts[i] and the
        /// number at the end of that button's name.
        /// </summary>
        private List<Transform> aircrafButtonTransforms = new List<Transform>();
        /// <summary>
        /// Sprites keyed by aircraft id and filled once in LoadAssetsAndInit. Dictionary.Add throws
        /// if two config entries share an id, so ids must be unique.
        /// </summary>
        private Dictionary<int, Sprite> aircraftAvatarAssetsMap = new Dictionary<int, Sprite>();
        private Dictionary<int, Sprite> aircraftGirlAssetsMap = new Dictionary<int, Sprite>();

        private GameObject aircraftsPanrent = null;
        /// <summary>
        /// The Fight marker on the button now shown as equipped. It is kept so SetFightingTag can
        /// hide it before showing another.
        /// </summary>
        private GameObject fightTag = null;
        private GameObject fightingImage = null;
        private Image girlImage = null;
        private Transform effect_use;
        private Transform effect_unlock;

        private Text glodNum = null;
        private Text diamondNum = null;

        /// <summary>
        /// Tab buttons in the same slot order as childViewTransforms. Each has a select child that
        /// is turned on while its tab is active.
        /// </summary>
        private Button[] childrenView = new Button[3];
        /// <summary>
        /// None means no tab has been shown yet. SetCurHangarViewState checks for it before hiding
        /// a previous panel.
        /// </summary>
        private HangarViewState curHangarViewState = HangarViewState.None;

        private Button descriptionButton = null;
        private Button fightButton = null;

        private Image moneyIconImage = null;
        private Text moneyNumText = null;

        /// <summary>
        /// Index into lanvaza_aircrafts, not an aircraft id; it also indexes aircrafButtonTransforms
        /// because buttons are built in config order.
        /// </summary>
        private int curSelectAircraft = 0;

        /// <summary>
        /// Stored so SetCurHangarViewState, which click handlers call without a view argument, can
        /// pass it on to RefreshCurView.
        /// </summary>
        private CustomView customView = null;


        public void Start(CustomView view)
        {
            customView = view;

            // Finds the index of the equipped aircraft. With no match the selection stays 0, and
            // with duplicate ids the last match wins.
            for (int i = 0; i < ConfigData.Instance.lanvaza_aircrafts.Length; i++)
            {
                if (ConfigData.Instance.lanvaza_aircrafts[i].id == ProfileData.Instance.ProfilePlayer.cur_aircraft_id)
                {
                    curSelectAircraft = i;
                }
            }

            // References must be cached before LoadAssetsAndInit, because button creation and
            // default selection use aircraftsPanrent and girlImage.
            SetLocalComponentAndTransform(view);
            LoadAssetsAndInit(view);

            Button backButton = view.transform.Find("Top/BG/BackButton").GetComponent<Button>();
            // Clears existing listeners first, so calling Start again leaves a single handler on
            // the back button.
            backButton.onClick.RemoveAllListeners();
            backButton.onClick.AddListener(() => 
                {
                    Singleton<AudioManager>.Instance.PlayAudio("Assets/Resources/Audios/MainMenu/click.wav");
                    Singleton<UIManager>.Instance.CloseUI("Assets/LANVAZA/UI/Hangar/Resources/Hangar/UI_Hangar.prefab", true);
                    Singleton<UIManager>.Instance.OpenUI("Assets/LANVAZA/UI/MainMenu/Resources/MainMenu/UI_MainMenu.prefab", false);
                });
            Button glodStore = view.transform.Find("Top/BG/Glod/Button").GetComponent<Button>();
            glodStore.onClick.AddListener(() =>
                {
                    Singleton<AudioManager>.Instance.PlayAudio("Assets/Resources/Audios/MainMenu/click.wav");
                    Singleton<UIManager>.Instance.CloseUI("Assets/LANVAZA/UI/Hangar/Resources/Hangar/UI_Hangar.prefab", true);
                    Singleton<UIManager>.Instance.OpenUI("Assets/LANVAZA/UI/Store/Resources/Store/UI_Store.prefab", false);
                    // Sent after the store is opened. The gold button asks for page 1 here and the
                    // diamond button below asks for page 0.
                    Facade.Instance.SendMessageCommand("SetCurStorePage", 1);
                });
            Button diamondStore = view.transform.Find("Top/BG/Diamond/Button").GetComponent<Button>();
            diamondStore.onClick.AddListener(() =>
                {
                    Singleton<AudioManager>.Instance.PlayAudio("Assets/Resources/Audios/MainMenu/click.wav");
                    Singleton<UIManager>.Instance.CloseUI("Assets/LANVAZA/UI/Hangar/Resources/Hangar/UI_Hangar.prefab", true);
                    Singleton<UIManager>.Instance.OpenUI("Assets/LANVAZA/UI/Store/Resources/Store/UI_Store.prefab", false);
                    Facade.Instance.SendMessageCommand("SetCurStorePage", 0);
                });
        }

        private void SetLocalComponentAndTransform(CustomView view)
        {
            aircraftsPanrent = view.transform.Find("Bottom/ScrollView/Viewport/Aircrafts").gameObject;

            fightingImage = view.transform.Find("Bottom/Fight").gameObject;

            girlImage = view.transform.Find("Bottom/Girl").GetComponent<Image>();

            glodNum = view.transform.Find("Top/BG/Glod/Num").GetComponent<Text>();
            diamondNum = view.transform.Find("Top/BG/Diamond/Num").GetComponent<Text>();

            childViewTransforms[0] = view.transform.Find("Center/Label/Description");
            childViewTransforms[1] = view.transform.Find("Center/Label/Skin");
            childViewTransforms[2] = view.transform.Find("Center/Label/Bullet");

            descriptionButton = view.transform.Find("Center/DesButton").GetComponent<Button>();
            fightButton = view.transform.Find("Center/FightButton").GetComponent<Button>();

            moneyIconImage = view.transform.Find("Center/Money/icon").GetComponent<Image>();
            moneyNumText = view.transform.Find("Center/Money/Num").GetComponent<Text>();

            effect_use = view.transform.Find("Effect/use_success");
            effect_unlock = view.transform.Find("Effect/unlock_success");

            childrenView[0] = view.transform.Find("Center/ButtonList/InfoButton").GetComponent<Button>();
            childrenView[1] = view.transform.Find("Center/ButtonList/SkinButton").GetComponent<Button>();
            childrenView[2] = view.transform.Find("Center/ButtonList/BulletButton").GetComponent<Button>();
            childrenView[2].gameObject.SetActive(false);

            // Each tab button only switches state, and the state switch itself triggers the panel
            // refresh.
            childrenView[0].onClick.AddListener(() => SetCurHangarViewState(HangarViewState.Hangar_Description));
            childrenView[1].onClick.AddListener(() => SetCurHangarViewState(HangarViewState.Hangar_Skin));
            childrenView[2].onClick.AddListener(() => SetCurHangarViewState(HangarViewState.Hangar_Bullet));
        }

        private void LoadAssetsAndInit(CustomView view)
        {
            for (int i = 0; i < ConfigData.Instance.lanvaza_aircrafts.Length; i++)
            {
                lanvaza_aircraft aircraftInfo = ConfigData.Instance.lanvaza_aircrafts[i];
                // The util is called with a null Image, and its return value is stored as the
                // sprite for this id.
                aircraftAvatarAssetsMap.Add(ConfigData.Instance.lanvaza_aircrafts[i].id, LANVAZAUtil. SetAircraftAvatar(null, aircraftInfo.id));
                aircraftGirlAssetsMap.Add(ConfigData.Instance.lanvaza_aircrafts[i].id, LANVAZAUtil.SetAircraftGirl(null, aircraftInfo.id));
            }

            InitAircrafts(view);
        }

        private void InitAircrafts(CustomView view)
        {
            // aircraft0 is the template. Index 0 reuses it, and every later index is an
            // Instantiate copy reparented beside it with the template's scale.
            Transform aircraftButton = aircraftsPanrent.transform.Find("aircraft0");

            for (int i = 0; i < ConfigData.Instance.lanvaza_aircrafts.Length; i++)
            {
                // Creates buttons only for indices not yet in the list. On the first call the list
                // is empty, so every config entry gets one.
                if (i > aircrafButtonTransforms.Count - 1)
                {
                    Transform aircraftClone;
                    if (i == 0) aircraftClone = aircraftButton;
                    else aircraftClone = GameObject.Instantiate(aircraftButton);
                    aircraftClone.SetParent(aircraftButton.parent);
                    aircraftClone.localScale = aircraftButton.localScale;
                    // The name carries the index, for example aircraft3, which the click handler
                    // in RefreshHangarMainView parses back into 3.
                    aircraftClone.name = "aircraft" + i;
                    aircrafButtonTransforms.Add(aircraftClone);
                    LANVAZAUtil.SetAircraftAvatar(aircraftClone.Find("avatar").GetComponent<Image>(), ConfigData.Instance.lanvaza_aircrafts[i].id);
                }
            }

            SetDefaultSelectAircraft();
        }

        /// <summary>
        /// Rebuilds everything that depends on profile state. It can run repeatedly without
        /// stacking handlers, because each button's listeners are removed before new ones are
        /// added.
        /// </summary>
        public void RefreshHangarMainView(CustomView view, IMessage message)
        {
            UpdateProfileItem(view, message);

            for (int i = 0; i < aircrafButtonTransforms.Count; i++)
            {
                Transform aircraftClone = aircrafButtonTransforms[i];
                // Copies the loop index so the Find predicate reads this iteration's config entry.
                int listId = i;

                // Shows the Lock overlay when no ProfileAircraft has this config entry's id, and
                // hides it otherwise.
                if (Array.Find<ProfileAircraft>(ProfileData.Instance.ProfileAircrafts,
                        (ProfileAircraft c) =>
                        {
                            return c.id == ConfigData.Instance.lanvaza_aircrafts[listId].id;
                        }) == null)
                {
                    aircraftClone.Find("Lock").gameObject.SetActive(true);
                }
                else
                {
                    aircraftClone.Find("Lock").gameObject.SetActive(false);
                }

                Button button = aircraftClone.GetComponent<Button>();
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() =>
                    {
                        Singleton<AudioManager>.Instance.PlayAudio("Assets/Resources/Audios/MainMenu/click.wav");
                        // Reads the index from the button name rather than from the loop variable.
                        // For example, aircraft5 gives Substring(8) = "5", which parses to 5.
                        SelectAircraft(int.Parse(aircraftClone.name.Substring("aircraft".Length)));
                    });

                // Moves the fighting tag to the button whose config id equals the equipped id.
                if (ProfileData.Instance.ProfilePlayer.cur_aircraft_id == ConfigData.Instance.lanvaza_aircrafts[i].id)
                {
                    SetFightingTag(i);
                }
            }               

            if (ConfigData.Instance.lanvaza_aircrafts[curSelectAircraft].id == ProfileData.Instance.ProfilePlayer.cur_aircraft_id)
            {
                fightingImage.SetActive(true);
            }
            else
            {
                fightingImage.SetActive(false);
            }

            // Captured by the handlers below, so they act on the aircraft that was shown at this
            // refresh.
            int curDisplayAircraftId = ConfigData.Instance.lanvaza_aircrafts[curSelectAircraft].id;

            // Both action buttons and the price are stripped and hidden first. Exactly one of the
            // three branches below then decides what to show.
            descriptionButton.onClick.RemoveAllListeners();
            fightButton.onClick.RemoveAllListeners();

            moneyIconImage.gameObject.SetActive(false);
            moneyNumText.gameObject.SetActive(false);

            descriptionButton.gameObject.SetActive(false);
            fightButton.gameObject.SetActive(false);

            // There are three cases. If the shown aircraft is equipped, nothing is shown. If it is
            // owned, the fight button sends a use request. If it is not owned, the price is shown
            // and descriptionButton becomes the purchase button.
            if (curDisplayAircraftId == ProfileData.Instance.ProfilePlayer.cur_aircraft_id)
            {
                descriptionButton.gameObject.SetActive(false);
            }
            else if (Array.Find<ProfileAircraft>(ProfileData.Instance.ProfileAircrafts, (ProfileAircraft c) => { return c.id == curDisplayAircraftId; }) != null)
            {
                fightButton.gameObject.SetActive(true);
                fightButton.onClick.AddListener(() =>
                    {
                        Singleton<AudioManager>.Instance.PlayAudio("Assets/Resources/Audios/MainMenu/click.wav");
                        TcpSendMsgFunc.SendAircraftUseAircraft(curDisplayAircraftId);
                        Debug.Log("curSelectAircraft : " + curSelectAircraft + ", id : " + curDisplayAircraftId);
                    });
            }
            else
            {
                descriptionButton.gameObject.SetActive(true);
                // The price comes from the goods entry whose item_id equals the aircraft id.
                lanvaza_goods goodsInfo = Array.Find<lanvaza_goods>(ConfigData.Instance.lanvaza_goodss, (lanvaza_goods c) => { return c.item_id == curDisplayAircraftId; });
                LANVAZAUtil.SetMoneyIcon(moneyIconImage, goodsInfo.money_type);
                moneyNumText.text = goodsInfo.money_number.ToString();
                moneyIconImage.gameObject.SetActive(true);
                moneyNumText.gameObject.SetActive(true);
                descriptionButton.onClick.AddListener(() =>
                    {
                        Singleton<AudioManager>.Instance.PlayAudio("Assets/Resources/Audios/MainMenu/click.wav");
                        // Having enough means at least the price. With 500 of that money type and
                        // a price of 500 the confirm box opens; with 499 the failure box opens.
                        if (ProfileData.Instance.GetMoneyNumByType(goodsInfo.money_type) >= goodsInfo.money_number)
                        {
                            Singleton<UIManager>.Instance.OpenMessageBox(goodsInfo.confirm_agin_content,
                                "confirm",
                                () =>
                                {
                                    // Only the confirm button sends the buy request; the other
                                    // button just closes the box.
                                    TcpSendMsgFunc.SendAircraftBuyAircraft(curDisplayAircraftId);
                                    Singleton<UIManager>.Instance.CloseMessageBox();
                                },
                                "取消",
                                Singleton<UIManager>.Instance.CloseMessageBox);
                        }
                        else
                        {
                            Singleton<UIManager>.Instance.OpenMessageBox("解锁失败：货币不足",
                                "confirm",
                                () =>
                                {
                                    Singleton<UIManager>.Instance.CloseMessageBox();
                                },
                                string.Empty,
                                null);
                        }
                    });
            }
        }

        /// <summary>
        /// Hides the select marker on every button except the equipped one, and re-selects
        /// curSelectAircraft, which Start already set to the equipped index. If no config id
        /// matches, no tab gets selected here.
        /// </summary>
        private void SetDefaultSelectAircraft()
        {
            for (int i = 0; i < aircrafButtonTransforms.Count; i++)
            {
                if (ConfigData.Instance.lanvaza_aircrafts[i].id == ProfileData.Instance.ProfilePlayer.cur_aircraft_id)
                {
                    SelectAircraft(curSelectAircraft);
                }
                else
                {
                    aircrafButtonTransforms[i].Find("select").gameObject.SetActive(false);
                }
            }
        }

        private void SelectAircraft(int listId)
        {
            // Hides the marker of the previous selection before moving the index, so the old and
            // new markers don't both stay on.
            aircrafButtonTransforms[curSelectAircraft].Find("select").gameObject.SetActive(false);
            curSelectAircraft = listId;
            aircrafButtonTransforms[curSelectAircraft].Find("select").gameObject.SetActive(true);

            LANVAZAUtil.SetAircraftGirl(girlImage, ConfigData.Instance.lanvaza_aircrafts[curSelectAircraft].id);

            // Every selection resets the center panel to the Description tab, and that in turn
            // refreshes the tab and the main view.
            SetCurHangarViewState(HangarViewState.Hangar_Description);
           
        }

        private void SetFightingTag(int listId)
        {
            if(fightTag != null)
            {
                fightTag.SetActive(false);
            }
            fightTag = aircrafButtonTransforms[listId].Find("Fight").gameObject;
            fightTag.SetActive(true);
        }

        public void UpdateProfileItem(CustomView view, IMessage message)
        {
            // Money type 1 fills the Glod label and type 2 fills the Diamond label. Neither
            // parameter is read.
            glodNum.text = ProfileData.Instance.GetMoneyNumByType(1).ToString();
            diamondNum.text = ProfileData.Instance.GetMoneyNumByType(2).ToString();
        }

        public void RefreshCurView(CustomView view, IMessage message)
        {
            // Tab panels receive the selection index, not the aircraft id. State None sends no
            // command but still rebuilds the main view.
            switch (curHangarViewState)
            {
                case HangarViewState.Hangar_Description:
                    Facade.Instance.SendMessageCommand("RefeshDescriptionPanel", curSelectAircraft);
                    break;
                case HangarViewState.Hangar_Skin:
                    Facade.Instance.SendMessageCommand("RefreshSkinPanel", curSelectAircraft);
                    break;
                case HangarViewState.Hangar_Bullet:
                    Facade.Instance.SendMessageCommand("RefreshBulletPanel", curSelectAircraft);
                    break;
                default:
                    break;
            }

            RefreshHangarMainView(view, message);
        }

        private void SetCurHangarViewState(HangarViewState state)
        {
            // Skips hiding on the first call, when there is no previous tab. The cast state value
            // indexes both three-slot arrays, so it must fall in 0 to 2 in the order Description,
            // Skin, Bullet.
            if (curHangarViewState != HangarViewState.None)
            {
                childViewTransforms[(int)curHangarViewState].gameObject.SetActive(false);
                childrenView[(int)curHangarViewState].transform.Find("select").gameObject.SetActive(false);
            }
            curHangarViewState = state;
            childViewTransforms[(int)curHangarViewState].gameObject.SetActive(true);
            childrenView[(int)curHangarViewState].transform.Find("select").gameObject.SetActive(true);

            // A refresh always follows a state change. The message passed is null, and the main
            // view refresh does not read it.
            RefreshCurView(customView, null);
        }

        public void UseSuccess(CustomView view, IMessage message)
        {
            // Unity's implicit bool check skips a missing or destroyed effect object.
            if (effect_use)
            {
                Singleton<AudioManager>.Instance.PlayAudio("Assets/Resources/Audios/MainMenu/fight.wav");
                // Turning the object off and on again restarts its enable-time playback, even if
                // it was still active from an earlier use.
                effect_use.gameObject.SetActive(false);
                effect_use.gameObject.SetActive(true);
            }
        }

        public void UnlockSuccess(CustomView view, IMessage message)
        {
            if (effect_unlock)
            {
                Singleton<AudioManager>.Instance.PlayAudio("Assets/Resources/Audios/MainMenu/buy.wav");
                effect_unlock.gameObject.SetActive(false);
                effect_unlock.gameObject.SetActive(true);
            }
        }
    }
}
