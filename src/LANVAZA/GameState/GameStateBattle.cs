/*
 * Sets up a battle when the game enters this state. It opens a loading screen, seeds the shared
 * random sequence and gathers every asset path the battle needs. It then loads those assets in two
 * asynchronous batches and builds the scene, characters, drop tables and object pools from the
 * results. The Init methods run first; they only collect data and append paths to assetPaths. The
 * Create methods run inside the load callback and find each loaded object by the position of its
 * path in assetPaths, so the two lists must stay in step. Loading_Routine combines the weighted
 * load requests into one progress value, reports it, and signals the server or the local message
 * system when loading ends; Exit hands the battle data on for reporting and resets it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameFramework;
using UnityEngine;
using Object = UnityEngine.Object;

namespace LANVAZA.GameState
{
    /// <summary>
    /// Game state whose Enter drives the whole battle setup and whose Exit passes the battle data
    /// on; the fields below are filled during Enter and inside its load callback, not in a
    /// constructor.
    /// </summary>
    public class GameStateBattle : GameState
    {
        #region 成员变量
        // 战斗资源节点
        private GameObject battleRoot;
        /// <summary>
        /// Child "BattleCanvas" of the instantiated root, cached by CreateBattleUI;
        /// CreateBackground, CreateWeather, CreateMonsters, CreateAircrafts and CreateMedicines
        /// find their layers under it, which is why CreateBattleUI runs before them in the load
        /// callback.
        /// </summary>
        private Transform battleCanvas;
        /// <summary>
        /// Results of the main asset load; entry i belongs to assetPaths[i], so every lookup
        /// through assetPaths.FindIndex or through an index stored in skinAssetMap reaches its
        /// object by position.
        /// </summary>
        private LoadAssetInfo[] loadAssetInfos;

        /// <summary>
        /// 需要异步加载的资源路径
        /// </summary>
        private List<string> assetPaths = new List<string>();
        // 战斗场景资源
        private string[] battleAssetNames;
        // 战斗UI资源
        private string[] uiAssetNames;
        // 飞机配置
        private PlayerFightInfo[] aircraftDatas;
        // 怪物配置
        private List<lanvaza_monster> monsterDatas = new List<lanvaza_monster>();
        // 皮肤Pool配置
        private Dictionary<string, int> skinAssetMap = new Dictionary<string, int>();
        // 掉落物配置
        private List<DropOutInfo> dropOutInfos = new List<DropOutInfo>();

        // 异步加载资源匹配 (以总资源加载数量的多少 使用加权）
        private Dictionary<IProgress, float> asyncRequests = new Dictionary<IProgress, float>();
        #endregion
        #region 战斗流程控制
        /// <summary>
        /// Order matters here: every Init call appends to assetPaths before the list is copied into
        /// the load request. InitMonsterData must run before InitDropOutInfos and CreateBulletPool,
        /// because both read monsterDatas. InitAircraftData must run before CreateBulletPool, which
        /// reads aircraftDatas.
        /// </summary>
        public override void Enter()
        {
            LANVAZAUtil.ClearGameCache();

            // Chaos mode shows the single loading panel; any other mode shows a background plus
            // the team matching loading panel. On reconnect, Loading_Routine closes whichever set
            // was opened here, using the same mode test.
            if (GameData.BattleStateData.BattleMode == BattleMode.Chaos)
            {
                Singleton<UIManager>.Instance.OpenUI("Assets/LANVAZA/UI/Loading/Resources/Loading/UI_Loading.prefab", true);
            }
            else
            {
                Singleton<UIManager>.Instance.OpenUI("Assets/LANVAZA/UI/Loading/Resources/Loading/UI_Loading_Background.prefab", true);
                Singleton<UIManager>.Instance.OpenUI("Assets/LANVAZA/UI/TeamMatching/Resources/TeamMatching/UI_TeamMatching_Loading.prefab", false);
            }

            // The coroutine yields once before it first reads asyncRequests, so the requests added
            // further down in this method are already in the dictionary when progress is first
            // summed.
            Facade.Instance.SendMessageCommand("StartLoading", Loading_Routine());

            Singleton<MusicManager>.Instance.PlayBackgroundMusic("Assets/Resources/Audios/Battle/audio_bgm_battle.mp3");
            Singleton<ColliderManager>.Instance.SetCollisionLayer("Bullet", "Aircraft", "Monster");
            Singleton<ColliderManager>.Instance.SetCollisionLayer("Aircraft", "Medicine", "Weather");

            #region 创建战斗计算随机数种子
            // Seeded before any setup step draws from GetNextRandom (background positions in
            // CreateBackground, weather picks and z-order in CreateWeather), so all those draws
            // come from the sequence started with this seed, in the order the calls are made.
            Singleton<CharacterManager>.Instance.InitRandom(GameData.BattleStateData.BattleSeed);
            #endregion

            InitBattleUIData();
            InitWeatherData();
            InitMonsterData();
            InitAircraftData();
            InitDropOutInfos();
            // CreateBulletPool starts its own load request here, before the main request below,
            // and adds it to asyncRequests with weight 0.1 when it has at least one path.
            CreateBulletPool();

            // 开启异步加载场景资源
            IProgress request = Singleton<LoadAssetManager>.Instance.LoadAssetsAsync(assetPaths.ToArray(), delegate(LoadAssetInfo[] loadAssetInfos)
            {
                // Stored in the field so the Create methods below can index it in step with
                // assetPaths.
                this.loadAssetInfos = loadAssetInfos;

                #region 创建 战斗环境
                // Callback order: CreateBattleUI sets battleCanvas before the other methods use
                // it. CreateMonsters runs before CreateDropOutInfos, so the drop items monsters
                // receive get their sprite in slot 1 only after the monsters have been created
                // with them.
                CreateSkinPool();
                CreateBattleUI();
                CreateWeather();
                CreateMonsters();
                CreateAircrafts();
                CreateDropOutInfos();
                CreateMedicines();
                CreateMonsterBoomPool();
                CreateAircraftBoomPool();
                #endregion
            });
            // 以加权形式添加进 异步匹配队列
            asyncRequests.Add(request, 0.9f);
        }
        public override void Exit()
        {
            // Keeps the finished battle's data for reporting, then replaces the live data with a
            // fresh object so the next battle starts from an empty state.
            GameData.ReportStateData.BattleStateData = GameData.BattleStateData;
            GameData.BattleStateData = new BattleStateData();
        }
        #endregion
        #region 战斗场景初始化数据
        // 初始化 战斗 UI 资源
        void InitBattleUIData()
        {
            // Fixed battle prefabs; together with the nine UI paths below they form the first 14
            // entries of assetPaths, ahead of the weather, monster, skin and medicine assets that
            // the other Init methods append.
            battleAssetNames = new[]
            {
                "Assets/LANVAZA/Battle/Resources/Battle/BattleRoot.prefab",
                "Assets/LANVAZA/Battle/Resources/Battle/CharacterModle/Monster.prefab",
                "Assets/LANVAZA/Battle/Resources/Battle/CharacterModle/Aircraft.prefab",
                "Assets/LANVAZA/Battle/Resources/Battle/CharacterModle/Medicine.prefab",
                "Assets/FX/Resources/FX_Prefabs/FX_FJ01_Baozha.prefab",
            };
            // The second entry is the mode panel: the Chaos panel in Chaos mode, the Team panel in
            // every other mode.
            uiAssetNames = new[]
            {
                "Assets/LANVAZA/UI/Battle/Resources/Battle/UI_Battle.prefab",
                GameData.BattleStateData.BattleMode == BattleMode.Chaos ? "Assets/LANVAZA/UI/Battle/Resources/Battle/UI_Battle_Chaos.prefab" : "Assets/LANVAZA/UI/Battle/Resources/Battle/UI_Battle_Team.prefab",
                "Assets/LANVAZA/UI/Battle/Resources/Battle/Tips/UI_Battle_BeHurtTip.prefab",
                "Assets/LANVAZA/UI/Battle/Resources/Battle/Tips/UI_Battle_CloseToWallTip.prefab",
                "Assets/LANVAZA/UI/Battle/Resources/Battle/Tips/UI_Battle_KillTip.prefab",
                "Assets/LANVAZA/UI/Battle/Resources/Battle/Tips/UI_Battle_LowHpTip.prefab",
                "Assets/LANVAZA/UI/Battle/Resources/Battle/Tips/UI_Battle_MultiKillTip.prefab",
                "Assets/LANVAZA/UI/Battle/Resources/Battle/Tips/UI_Battle_MonsterBornTip.prefab",
                "Assets/LANVAZA/UI/Battle/Resources/Battle/Tips/UI_Battle_GameStartTip.prefab",
            };

            assetPaths.AddRange(battleAssetNames);
            assetPaths.AddRange(uiAssetNames);
        }
        // 创建 战斗场景 节点
        void CreateBattleUI()
        {
            // Finds the loaded root by the index of its path; FindIndex returns the first match,
            // so a path queued more than once still maps to its first load result.
            GameObject go = loadAssetInfos[assetPaths.FindIndex(c => c == "Assets/LANVAZA/Battle/Resources/Battle/BattleRoot.prefab")].assetObject as GameObject;
            battleRoot = GameObject.Instantiate(go);
            // The instance, not the prefab, is published as BattleRoot on the battle data, and
            // BattleInfoController is added to that instance.
            GameData.BattleStateData.BattleRoot = battleRoot;
            battleRoot.AddComponent<BattleInfoController>();

            // Cached here before CreateBackground runs, since CreateBackground and the later
            // Create methods all look up named children of this canvas.
            battleCanvas = battleRoot.transform.Find("BattleCanvas");

            CreateBackground(battleCanvas);

            // 设置UI相机只清除深度 而非纯色
            Singleton<UIManager>.Instance.UICamera.clearFlags = CameraClearFlags.Depth;

            // 预先缓存UI资源的UIInfo对象 防止UI对象初始化中部分帧率较高
            for (int i = 0; i < uiAssetNames.Length; i++)
            {
                Singleton<UIManager>.Instance.PushUIInfoCache(uiAssetNames[i]);
            }

            // 打开战斗主面板
            Singleton<UIManager>.Instance.OpenUI("Assets/LANVAZA/UI/Battle/Resources/Battle/UI_Battle.prefab", false);
        }
        /// <summary>
        /// Sizes the background and border rectangles from the aircraft activity area, then
        /// scatters island and cloud prefabs at random points. Example with left -1000, right 1000,
        /// bottom -600, top 600: LiveAreBackground becomes 3920 by 2480, Boundary 2020 by 1220 and
        /// Boundarynew 2035 by 1235, the last two centred at zero.
        /// </summary>
        void CreateBackground(Transform battleCanvas)
        {
            Transform actArea = battleCanvas.Find("LiveAreBackground");
            battle_area area = SingletonPtr<ConfigData>.Instance.lanvaza_global.battle_aircraft_activity_area;

            actArea.GetComponent<RectTransform>().sizeDelta = new Vector2(area.right - area.left + 1920, area.top - area.bottom + 1280);

            Transform boundaryBack = battleCanvas.Find("BoundaryBackgroud");
            RectTransform bboundaryBackT = boundaryBack.Find("Top").GetComponent<RectTransform>();
            RectTransform bboundaryBackD = boundaryBack.Find("Down").GetComponent<RectTransform>();
            RectTransform bboundaryBackL = boundaryBack.Find("Left").GetComponent<RectTransform>();
            RectTransform bboundaryBackR = boundaryBack.Find("Right").GetComponent<RectTransform>();
            Transform BackgroudElement = battleCanvas.Find("BackgroudElement");

            Transform boundary = boundaryBack.Find("Boundary");
            boundary.GetComponent<RectTransform>().sizeDelta = new Vector2(area.right - area.left + 20, area.top - area.bottom + 20);
            boundary.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

            // Edge strips are sized and placed from the area edges; with top 600, left -1000 and
            // right 1000 the top strip is 300 by 3000 at y 750, and with bottom -600 the bottom
            // strip sits at y -750. Left and right strips follow the same pattern on the x axis.
            bboundaryBackT.sizeDelta = new Vector2(area.top / 2, 2*area.right - area.left);
            bboundaryBackT.anchoredPosition = new Vector2(0, area.top + area.top / 4);
            bboundaryBackD.sizeDelta = new Vector2(area.top / 2, 2 * area.right - area.left);
            bboundaryBackD.anchoredPosition = new Vector2(0, area.bottom + area.bottom / 4);
            bboundaryBackL.sizeDelta = new Vector2(area.right / 2, 2 * area.top - area.bottom);
            bboundaryBackL.anchoredPosition = new Vector2(area.left + area.left / 4, 0);
            bboundaryBackR.sizeDelta = new Vector2(area.right / 2, 2 * area.top - area.bottom);
            bboundaryBackR.anchoredPosition = new Vector2(area.right + area.right / 4, 0);

            Transform boundarynew = boundaryBack.Find("Boundarynew");
            boundarynew.GetComponent<RectTransform>().sizeDelta = new Vector2(area.right - area.left + 35, area.top - area.bottom + 35);
            boundarynew.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

            background_element[] boardElement;
            boardElement = SingletonPtr<ConfigData>.Instance.lanvaza_global.battle_background_islands;
            // Islands: each config gives a pair of corners; the pair is sorted so that x1 <= x2
            // and y1 <= y2 before drawing. For example, x1 300 and x2 -100 become x1 -100 and x2
            // 300.
            for (int i = 0; i < boardElement.Length; i++)
            {
                int x1;
                int x2;
                if (boardElement[i].x1 >= boardElement[i].x2)
                {
                    x1 = boardElement[i].x2;
                    x2 = boardElement[i].x1;
                }
                else
                {
                    x1 = boardElement[i].x1;
                    x2 = boardElement[i].x2;
                }

                int y1;
                int y2;
                if (boardElement[i].y1 >= boardElement[i].y2)
                {
                    y1 = boardElement[i].y2;
                    y2 = boardElement[i].y1;
                }
                else
                {
                    y1 = boardElement[i].y1;
                    y2 = boardElement[i].y2;
                }
                // Two draws per element from the seeded sequence, x first and then y; adding,
                // removing or reordering config elements shifts every later draw, including the
                // weather draws made in CreateWeather.
                int x = Singleton<CharacterManager>.Instance.GetNextRandom(x1, x2);
                int y = Singleton<CharacterManager>.Instance.GetNextRandom(y1, y2);
                
                // Background prefabs are loaded synchronously here, outside the async batch in
                // assetPaths. Each is parented to BackgroudElement with unit scale before being
                // placed.
                GameObject obj = Singleton<LoadAssetManager>.Instance.LoadAsset<GameObject>(boardElement[i].asset);
                GameObject bobj = GameObject.Instantiate(obj);
                bobj.transform.SetParent(BackgroudElement);
                bobj.transform.localScale = Vector3.one;
                bobj.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
            }

            background_element[] gameElement;
            gameElement = SingletonPtr<ConfigData>.Instance.lanvaza_global.battle_background_clouds;
            // Clouds use the same corner sorting and random placement as islands. Each also gets a
            // BackGroudMove whose two points are the sorted corners and whose MoveTime is 20.
            for (int i = 0; i < gameElement.Length; i++)
            {
                int x1;
                int x2;
                if (gameElement[i].x1 >= gameElement[i].x2)
                {
                    x1 = gameElement[i].x2;
                    x2 = gameElement[i].x1;
                }
                else
                {
                    x1 = gameElement[i].x1;
                    x2 = gameElement[i].x2;
                }

                int y1;
                int y2;
                if (gameElement[i].y1 >= gameElement[i].y2)
                {
                    y1 = gameElement[i].y2;
                    y2 = gameElement[i].y1;
                }
                else
                {
                    y1 = gameElement[i].y1;
                    y2 = gameElement[i].y2;
                }
                int x = Singleton<CharacterManager>.Instance.GetNextRandom(x1, x2);
                int y = Singleton<CharacterManager>.Instance.GetNextRandom(y1, y2);
                GameObject obj = Singleton<LoadAssetManager>.Instance.LoadAsset<GameObject>(gameElement[i].asset);
                GameObject bobj = GameObject.Instantiate(obj);
                bobj.transform.SetParent(BackgroudElement);
                bobj.transform.localScale = Vector3.one;
                bobj.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
                bobj.AddComponent<BackGroudMove>();
                BackGroudMove move = bobj.GetComponent<BackGroudMove>();
                move.MoveTime = 20;
                move.point1 = new Vector2(x1, y1);
                move.point2 = new Vector2(x2, y2);
            }
        }
        // 初始化 天气 图片资源
        void InitWeatherData()
        {
            // Every weather asset path is appended, repeats included; later lookups use FindIndex,
            // which always lands on the first copy.
            for (int i = 0; i < SingletonPtr<ConfigData>.Instance.lanvaza_weathers.Length; i++)
            {
                assetPaths.Add(SingletonPtr<ConfigData>.Instance.lanvaza_weathers[i].asset);
            }
        }
        // 创建 天气 环境

        void CreateWeather()
        {
            // Creates maxnum weather objects for each of the types 0, 1 and 2, choosing each
            // object's config at random among the configs of that type.
            Transform weatherLayer = battleCanvas.Find("WeatherLayer");

            battle_area area = SingletonPtr<ConfigData>.Instance.lanvaza_global.battle_aircraft_activity_area;
            List<int> originZOrder = new List<int>();
            // Builds the values 0 to total_maxnum-1, then shuffles them into randomZOrder by
            // inserting each value at a position drawn from GetNextRandom(0, Count).
            for (int i = 0; i < SingletonPtr<ConfigData>.Instance.lanvaza_global.weather_data.total_maxnum; i++)
            {
                originZOrder.Add(i);
            }
            List<int> randomZOrder = new List<int>();
            foreach (var vz in originZOrder)
            {
                randomZOrder.Insert(Singleton<CharacterManager>.Instance.GetNextRandom(0, randomZOrder.Count), vz);
            }

            // Indexing randomZOrder with i*maxnum + j needs total_maxnum to be at least 3*maxnum.
            // For example, maxnum 2 and total_maxnum 6 give type 1, j 1 the value at index 3.
            for (int i = 0; i < 3; i++)
            {
                lanvaza_weather[] weatherList = Array.FindAll(SingletonPtr<ConfigData>.Instance.lanvaza_weathers,
                    c => c.type == i);
                for (int j = 0; j < SingletonPtr<ConfigData>.Instance.lanvaza_global.weather_data.maxnum; j++)
                {
                    // weatherList must hold at least one config for each of the three types,
                    // because the drawn index is used to read from it.
                    int randomIndex = Singleton<CharacterManager>.Instance.GetNextRandom(0, weatherList.Length);
                    GameObject go = loadAssetInfos[assetPaths.FindIndex(c => c == weatherList[randomIndex].asset)].assetObject as GameObject;
                    GameObject obj = Object.Instantiate(go);
                    Transform t = obj.transform;
                    t.SetParent(weatherLayer);
                    obj.layer = weatherLayer.gameObject.layer;
                    // The object takes the layer of WeatherLayer and starts at the layer's origin;
                    // InitConfigData receives the activity area along with the config.
                    t.localPosition = Vector3.zero;

                    int offset = 300;
                    // Ids are 300 plus the weather config id, so two objects built from the same
                    // config share an id.
                    int id = offset + weatherList[randomIndex].id;
                    Weather character = Singleton<CharacterManager>.Instance.CreateCharacter<Weather>(obj);
                    character.CharacterData.InitIdentity(id, offset, character.GetType().Name);
                    character.CharacterData.InitConfigData(weatherList[randomIndex], area, randomZOrder[(i * SingletonPtr<ConfigData>.Instance.lanvaza_global.weather_data.maxnum) + j]);
                    character.InitCompleted();
                }
            }
        }
        // 初始化 怪物 配置数据
        void InitMonsterData()
        {
            // Collects each distinct monster config referenced by a born area and queues its model
            // asset once. Born areas whose monster_id has no config are skipped here.
            for (int i = 0; i < SingletonPtr<ConfigData>.Instance.lanvaza_global.battle_monster_born_areas.Length; i++)
            {
                // 查找Monster配置
                int index = SingletonPtr<ConfigData>.Instance.lanvaza_global.battle_monster_born_areas[i].monster_id;
                lanvaza_monster monsterData = LANVAZAUtil.Find<lanvaza_monster>(SingletonPtr<ConfigData>.Instance.lanvaza_monsters, c => c.id == index);
                // A config is added only if it is not listed yet, so monsterDatas and the asset
                // paths it adds have no repeats.
                if (monsterData != null && !monsterDatas.Contains(monsterData))
                {
                    monsterDatas.Add(monsterData);
                    assetPaths.Add(monsterData.asset);
                }
            }
        }
        // 创建 需要的 怪物
        void CreateMonsters()
        {
            // Creates one Monster per born area from the shared Monster prefab. Each has id 100
            // plus the area's index, so the third area gives id 102.
            Transform monsterLayer = battleCanvas.Find("MonsterLayer");

            battle_monster_respawn_area[] bornAreas = SingletonPtr<ConfigData>.Instance.lanvaza_global.battle_monster_born_areas;

            // Medicine prefab, written below into slot 0 of each medicine item in the monster's
            // drop table.
            GameObject goMe = loadAssetInfos[assetPaths.FindIndex(c => c == "Assets/LANVAZA/Battle/Resources/Battle/CharacterModle/Medicine.prefab")].assetObject as GameObject;
            GameObject[] monsterModels = new GameObject[monsterDatas.Count];
            // One model per entry of monsterDatas, in the same order, so monsterIndex below
            // selects both the config and its model.
            for (int i = 0; i < monsterDatas.Count; i++)
            {
                monsterModels[i] = loadAssetInfos[assetPaths.FindIndex(c => c == monsterDatas[i].asset)].assetObject as GameObject;
            }

            for (int i = 0; i < bornAreas.Length; i++)
            {
                GameObject go = loadAssetInfos[assetPaths.FindIndex(c => c == "Assets/LANVAZA/Battle/Resources/Battle/CharacterModle/Monster.prefab")].assetObject as GameObject;
                GameObject obj = Object.Instantiate(go);
                obj.transform.SetParent(monsterLayer);
                obj.transform.localScale = Vector3.one;

                int offset = 100;
                int id = offset + i;
                Monster character = Singleton<CharacterManager>.Instance.CreateCharacter<Monster>(obj);
                character.CharacterData.InitIdentity(id, offset, character.GetType().Name);
                // FindIndex returns -1 when the area's monster_id has no config, and
                // monsterDatas[-1] throws. Every born area therefore needs a monster id that
                // exists in the config.
                int monsterIndex = monsterDatas.FindIndex(c => c.id == bornAreas[i].monster_id);
                lanvaza_monster monsterData = monsterDatas[monsterIndex];
                character.CharacterData.InitConfigData(bornAreas[i], monsterData);
                // A nonzero boss_ai_id gives this monster a single behaviour config, built from
                // the matching boss AI entry.
                if (monsterData.boss_ai_id != 0)
                {
                    character.SetMonsterAI(new[]
                    {
                        new MonsterBehaviorConfig(Array.Find(SingletonPtr<ConfigData>.Instance.lanvaza_boss_ais, c => c.id == monsterData.boss_ai_id))
                    });
                }

                // 查找掉落配置
                DropOutInfo dropOutInfo = dropOutInfos.Find(c => c != null && c.dropOutId == monsterData.dropout_id);
                // Only items that have uObjs (the medicine items from InitDropOutInfos) receive
                // the prefab. When no drop table matches, the array passed below holds a single
                // null.
                if (dropOutInfo != null)
                {
                    foreach (DropOutItem dropOutItem in dropOutInfo.dropOutItems)
                    {
                        if (dropOutItem.uObjs != null)
                        {
                            dropOutItem.uObjs[0] = goMe;
                        }
                    }
                }
                character.CharacterData.InitModelAssets(monsterModels[monsterIndex], new[] { dropOutInfo });
                character.InitCompleted();
            }
        }
        // 初始化 飞机
        void InitAircraftData()
        {
            // Seats come straight from the battle data; CreateAircrafts, CreateBulletPool and
            // CreateAircraftBoomPool all read this array later.
            aircraftDatas = GameData.BattleStateData.BattleSeats;

            for (int i = 0; i < aircraftDatas.Length; i++)
            {
                lanvaza_aircraft_skin skinData = aircraftDatas[i].AircraftSkinConfig;
                // Seats without a skin config add no skin assets, but their wing plane assets are
                // still collected below.
                if (skinData != null)
                {
                    // 查找皮肤下各等级资源
                    lanvaza_skin_level[] modelDatas = LANVAZAUtil.FindAll(
                        SingletonPtr<ConfigData>.Instance.lanvaza_skin_levels, c => c.skin_id == skinData.id);

                    for (int j = 0; j < modelDatas.Length; j++)
                    {
                        if (!skinAssetMap.ContainsKey(modelDatas[j].battle_asset))
                        {
                            // The stored value is assetPaths.Count before the Add, which is the
                            // index the path is about to get. CreateSkinPool uses it to read
                            // loadAssetInfos directly; for example, after the 14 fixed paths and 3
                            // weather paths, the first skin asset maps to 17.
                            skinAssetMap.Add(modelDatas[j].battle_asset, assetPaths.Count);
                            assetPaths.Add(modelDatas[j].battle_asset);
                        }
                    }
                }
                // Wing plane assets share skinAssetMap with skin assets, so each gets its own
                // pool, keyed by path, and a path used by several seats is queued once.
                lanvaza_wingplane_level[] wingPlaneLevelDatas = aircraftDatas[i].WingPlaneLevelConfig;
                if (wingPlaneLevelDatas != null)
                    for (int j = 0; j < wingPlaneLevelDatas.Length; j++)
                    {
                        if (!skinAssetMap.ContainsKey(wingPlaneLevelDatas[j].asset))
                        {
                            skinAssetMap.Add(wingPlaneLevelDatas[j].asset, assetPaths.Count);
                            assetPaths.Add(wingPlaneLevelDatas[j].asset);
                        }
                    }
            }
        }
        // 创建 玩家 飞机
        void CreateAircrafts()
        {
            battle_area area = SingletonPtr<ConfigData>.Instance.lanvaza_global.battle_aircraft_activity_area;
            // Born areas come from the Chaos list in Chaos mode and from the team list otherwise.
            battle_area[] bornAreas = GameData.BattleStateData.BattleMode == BattleMode.Chaos
                ? SingletonPtr<ConfigData>.Instance.lanvaza_global.battle_aircraft_chaos_mode_born_areas
                : SingletonPtr<ConfigData>.Instance.lanvaza_global.battle_aircraft_team_mode_born_areas;
            int reviveTime = SingletonPtr<ConfigData>.Instance.lanvaza_global.battle_aircraft_revive_time;
            int energyMaximum = SingletonPtr<ConfigData>.Instance.lanvaza_global.battle_energy_maximum;
            int recoveryRate = SingletonPtr<ConfigData>.Instance.lanvaza_global.battle_energy_recover_rate;
            int consumeRate = SingletonPtr<ConfigData>.Instance.lanvaza_global.battle_energy_consume_rate;

            Transform aircraftLayer = battleCanvas.Find("AircraftLayer");
            // Each seat gets its own layer object, named Layer plus the seat's array index,
            // holding one instance of this Aircraft prefab.
            GameObject go = loadAssetInfos[assetPaths.FindIndex(c => c == "Assets/LANVAZA/Battle/Resources/Battle/CharacterModle/Aircraft.prefab")].assetObject as GameObject;
            for (int i = 0; i < aircraftDatas.Length; i++)
            {
                //创建图层
                GameObject obj1 = new GameObject("Layer" + i, typeof(RectTransform));
                Transform layerTransform = obj1.transform;
                layerTransform.SetParent(aircraftLayer);
                obj1.layer = aircraftLayer.gameObject.layer;
                layerTransform.localScale = Vector3.one;
                layerTransform.localPosition = Vector3.zero;

                GameObject obj = Object.Instantiate(go);
                obj.transform.SetParent(layerTransform);
                obj.transform.localScale = Vector3.one;

                Aircraft character = Singleton<CharacterManager>.Instance.CreateCharacter<Aircraft>(obj);
                // The seat id becomes the character id and the faction becomes the offset.
                character.CharacterData.InitIdentity(aircraftDatas[i].seat_id, aircraftDatas[i].Faction, character.GetType().Name);
                // Faction picks the born area and wraps around the list: with two areas, faction 1
                // uses index 0, faction 2 index 1 and faction 3 index 0 again.
                battle_area bornArea = bornAreas[(aircraftDatas[i].Faction - 1) % bornAreas.Length];
                BuffInfoLANVAZA reviveBuff = BuffInfoFactory.CreateBuffInfo(SingletonPtr<ConfigData>.Instance.lanvaza_global.battle_aircraft_revive_buff_id);
                BuffInfoLANVAZA levelUpBuff = BuffInfoFactory.CreateBuffInfo(SingletonPtr<ConfigData>.Instance.lanvaza_global.battle_aircraft_levelup_buff_id);
                BuffInfoLANVAZA energyBuff = BuffInfoFactory.CreateBuffInfo(SingletonPtr<ConfigData>.Instance.lanvaza_global.battle_energy_buff_id);

                lanvaza_aircraft aircraft = aircraftDatas[i].AircraftConfig;
                lanvaza_aircraft_skin aircraftSkin = aircraftDatas[i].AircraftSkinConfig;
                lanvaza_aircraft_bullet aircraftBullet = aircraftDatas[i].AircraftBulletConfig;

                // Level, skin level and bullet level rows are filtered per seat by the seat's
                // aircraft, skin and bullet ids; the experience rows are shared by all seats.
                lanvaza_aircraft_level[] levelDatas = LANVAZAUtil.FindAll(
                        SingletonPtr<ConfigData>.Instance.lanvaza_aircraft_levels, c => c.aircraft_id == aircraft.id);
                lanvaza_skin_level[] modelDatas = LANVAZAUtil.FindAll(
                    SingletonPtr<ConfigData>.Instance.lanvaza_skin_levels, c => c.skin_id == aircraftSkin.id);
                lanvaza_bullet_level[] bulletDatas = LANVAZAUtil.FindAll(
                    SingletonPtr<ConfigData>.Instance.lanvaza_bullet_levels, c => c.bullet_id == aircraftBullet.id);
                lanvaza_level_experience[] experienceDatas = SingletonPtr<ConfigData>.Instance.lanvaza_level_experiences;

                
                
                character.CharacterData.PlayerAvatarId = aircraftDatas[i].cur_avatar_id;
                character.CharacterData.PlayerName = aircraftDatas[i].nickname;

                character.CharacterData.InitConfigData(bornArea, area, reviveTime, reviveBuff, levelUpBuff);
                // The skill comes from the aircraft config's skill_id and receives the aircraft as
                // both of its first two arguments.
                character.CharacterData.InitSkillData(BattleSkillFactory.CreateBattleSkill(character, character, aircraft.skill_id));
                character.CharacterData.InitEnergyData(energyMaximum, energyBuff, recoveryRate, consumeRate);
                character.CharacterData.InitAttributeData(aircraftSkin, aircraftBullet, levelDatas, modelDatas, bulletDatas, experienceDatas);

                if (aircraftDatas[i].WingPlaneLevelConfig != null)
                {
                    BattleWingPlane[] wingPlaneConfig = new BattleWingPlane[aircraftDatas[i].WingPlaneLevelConfig.Length];
                    for (int wp = 0; wp < wingPlaneConfig.Length; wp++)
                    {
                        // Each wing plane's position comes from the model child
                        // Model/WingPlane/<index>, so the prefab needs one such child per entry,
                        // for example Model/WingPlane/0 and Model/WingPlane/1 for two entries.
                        IntVector2 wpPos =
                            new IntVector2(character.transform.Find("Model/WingPlane/" + wp)
                                .localPosition);
                        wingPlaneConfig[wp] = new BattleWingPlane(character,
                            aircraftDatas[i].WingPlaneLevelConfig[wp], wpPos);

                    }
                    character.CharacterData.InitWingPlaneData(wingPlaneConfig);
                }

                // The seat that matches SelfSeatId is marked as the local player. A seat with an
                // AI robot gets an aircraft behaviour config from its ai_tree_id, and one seat can
                // receive both.
                if (aircraftDatas[i].seat_id == GameData.BattleStateData.SelfSeatId)
                {
                    character.SetSelfPlayer();
                }
                if (aircraftDatas[i].AircraftAiRobot != null)
                {
                    character.SetAircraftAI(new[]
                    {
                        new AircraftBehaviorConfig(Array.Find(SingletonPtr<ConfigData>.Instance.lanvaza_aircraft_ais, c=>c.id == aircraftDatas[i].AircraftAiRobot.ai_tree_id))
                    });
                }
                // 设置 战斗天赋触发器
                character.CharacterTrigger.SetTriggerInfos(TriggerInfoFactory.GetTriggerInfos(character));
            }

            // InitCompleted runs in a second pass, over every aircraft the CharacterManager holds,
            // after all seats have been created and configured.
            foreach (Aircraft character in Singleton<CharacterManager>.Instance.FindCharacters<Aircraft>())
            {
                character.InitCompleted();
            }
        }
        // 初始化 掉落物
        void InitDropOutInfos()
        {
            // Builds one DropOutInfo per drop table: the medicine spawn table first, then each
            // monster table that is new, has items and has a nonzero count. dropOutDatas[i] and
            // dropOutItemDatas[i] always describe the same table.
            List<lanvaza_dropout> dropOutDatas = new List<lanvaza_dropout>();
            List<lanvaza_dropout_item[]> dropOutItemDatas = new List<lanvaza_dropout_item[]>();
            // 药品
            int dropOutId = SingletonPtr<ConfigData>.Instance.lanvaza_global.battle_medicine_born_area.medicine_id;
            lanvaza_dropout dropOutData = LANVAZAUtil.Find(SingletonPtr<ConfigData>.Instance.lanvaza_dropouts, c => c.id == dropOutId);
            lanvaza_dropout_item[] dropOutItemData = LANVAZAUtil.FindAll(SingletonPtr<ConfigData>.Instance.lanvaza_dropout_items,
                c => c.dropout_id == dropOutId);
            // The medicine table is added without the checks the monster tables get, so it is
            // entry 0 of dropOutInfos.
            dropOutDatas.Add(dropOutData);
            dropOutItemDatas.Add(dropOutItemData);
            // 怪物
            foreach (lanvaza_monster monsterData in monsterDatas)
            {
                dropOutId = monsterData.dropout_id;
                dropOutData = LANVAZAUtil.Find(SingletonPtr<ConfigData>.Instance.lanvaza_dropouts, c => c.id == dropOutId);
                dropOutItemData = LANVAZAUtil.FindAll(SingletonPtr<ConfigData>.Instance.lanvaza_dropout_items,
                    c => c.dropout_id == dropOutId);
                // A monster table is skipped when it is already listed, has no items or has a
                // count of 0; dropOutData.count is read only after the other checks have passed.
                if (dropOutDatas.Contains(dropOutData) || dropOutItemData == null || dropOutItemData.Length == 0 || dropOutData.count == 0)
                {
                    continue;
                }
                dropOutDatas.Add(dropOutData);
                dropOutItemDatas.Add(dropOutItemData);
            }

            for (int i = 0; i < dropOutItemDatas.Count; i++)
            {
                dropOutItemData = dropOutItemDatas[i];
                DropOutItem[] dropOutItems = new DropOutItem[dropOutItemData.Length];
                for (int j = 0; j < dropOutItems.Length; j++)
                {
                    dropOutItems[j] = new DropOutItem();
                    dropOutItems[j].weight = dropOutItemData[j].weight;
                    dropOutItems[j].itemCount = dropOutItemData[j].count;
                    // Only items whose item_id matches a medicine get itemData, a two-slot uObjs
                    // (prefab and sprite, filled in later) and their atlas path queued for
                    // loading. Other items keep uObjs null and are passed over by every later
                    // step.
                    lanvaza_medicine medicineData = LANVAZAUtil.Find(SingletonPtr<ConfigData>.Instance.lanvaza_medicines,
                        c => c.id == dropOutItemData[j].item_id);
                    if (medicineData != null)
                    {
                        dropOutItems[j].itemData = medicineData;
                        dropOutItems[j].uObjs = new Object[2];
                        assetPaths.Add(medicineData.asset.atlas);
                    }
                }

                // Each info keeps the items, the table's count and its id; monsters and medicines
                // later find their table by this id.
                DropOutInfo dropOutInfo = new DropOutInfo(dropOutItems, dropOutDatas[i].count, dropOutDatas[i].id);
                dropOutInfos.Add(dropOutInfo);
            }
        }
        // 创建掉落物
        void CreateDropOutInfos()
        {
            // Fills each medicine drop item: slot 0 gets the Medicine prefab, and slot 1 gets the
            // sprite named by the medicine config, read from its loaded atlas.
            GameObject go = loadAssetInfos[assetPaths.FindIndex(c => c == "Assets/LANVAZA/Battle/Resources/Battle/CharacterModle/Medicine.prefab")].assetObject as GameObject;

            for (int i = 0; i < dropOutInfos.Count; i++)
            {
                if (dropOutInfos[i] != null)
                {
                    foreach (var dropOutItem in dropOutInfos[i].dropOutItems)
                    {
                        if (dropOutItem.uObjs != null)
                        {
                            dropOutItem.uObjs[0] = go;
                        }
                        if (dropOutItem.uObjs != null)
                            {
                                lanvaza_medicine medicineData = dropOutItem.itemData as lanvaza_medicine;
                                // The atlas is found by the first index of its path in assetPaths,
                                // so medicines sharing an atlas all read the same loaded object.
                                dropOutItem.uObjs[1] = (loadAssetInfos[assetPaths.FindIndex(c => c == medicineData.asset.atlas)].assetObject as UGUIAtlas)[medicineData.asset.sprite];
                            }
                        
                    }
                }
            }
        }
        // 创建 战斗新增属性 药品
        void CreateMedicines()
        {
            // Places Medicine characters on a grid over the medicine area, stepping by spacing
            // from left to right and from bottom to top; spacing must be positive for the loops to
            // end.
            Transform medicineLayer = battleCanvas.Find("MedicineLayer");

            battle_medicine_respawn_area medicineData = SingletonPtr<ConfigData>.Instance.lanvaza_global.battle_medicine_born_area;
            // 查找掉落配置
            DropOutInfo dropOutInfo = dropOutInfos.Find(c => c.dropOutId == medicineData.medicine_id);

            GameObject go = loadAssetInfos[assetPaths.FindIndex(c => c == "Assets/LANVAZA/Battle/Resources/Battle/CharacterModle/Medicine.prefab")].assetObject as GameObject;
            int j = 0, k = 0;
            // Example: left -200, right 200, bottom -100, top 100 and spacing 100 give x at -200,
            // -100, 0, 100 and 200 and y at -100, 0 and 100, so 15 medicines.
            while (j + medicineData.left <= medicineData.right)
            {
                while (k + medicineData.bottom <= medicineData.top)
                {
                    GameObject obj = Object.Instantiate(go);
                    obj.transform.SetParent(medicineLayer);
                    obj.transform.localScale = Vector3.one;

                    Medicine character = Singleton<CharacterManager>.Instance.CreateCharacter<Medicine>(obj);
                    int offset = 200;
                    // Every medicine gets id 200 and offset 200.
                    int id = offset;
                    character.CharacterData.InitIdentity(id, offset, character.GetType().Name);
                    // All medicines share the drop table whose id equals medicine_id and are given
                    // the same respawn_time.
                    character.CharacterData.InitConfigData(dropOutInfo, medicineData.respawn_time);
                    character.CharacterData.position = new IntVector2(j + medicineData.left, k + medicineData.bottom);
                    character.InitCompleted();
                    k += medicineData.spacing;
                }
                // k is reset so the next column starts again at bottom.
                k = 0;
                j += medicineData.spacing;
            }
        }
        // 创建 皮肤模型 对象池
        void CreateSkinPool()
        {
            // Creates one pool per skin or wing plane asset, named with the prefix plus the asset
            // path. Entries whose load failed are logged and skipped, so no pool exists for that
            // path.
            foreach (var pair in skinAssetMap)
            {
                LoadAssetInfo loadAssetInfo = loadAssetInfos[pair.Value];
                if (loadAssetInfo == null || loadAssetInfo.assetObject == null)
                {
                    Debug.LogError("can not load Asset " + pair.Key);
                    continue;
                }
                string poolName = "POOL_BATTLE_SKIN" + pair.Key;
                Singleton<PoolManager>.Instance.CreateGameObjectPool(poolName, loadAssetInfo.assetObject as GameObject, 1, 0);
            }
        }
        // 创建 怪物死亡爆炸 对象池
        void CreateMonsterBoomPool()
        {
            GameObject go = loadAssetInfos[assetPaths.FindIndex(c => c == "Assets/FX/Resources/FX_Prefabs/FX_FJ01_Baozha.prefab")].assetObject as GameObject;
            // The pool is sized from the number of monster born areas; for example, 5 areas give
            // the arguments 5 and 10.
            int maximum = SingletonPtr<ConfigData>.Instance.lanvaza_global.battle_monster_born_areas.Length;
            Singleton<PoolManager>.Instance.CreateGameObjectPool("POOL_BATTLE_MONSTER_BOOM", go, maximum, maximum * 2);
        }
        // 创建 飞机死亡爆炸管理
        void CreateAircraftBoomPool()
        {
            GameObject go = loadAssetInfos[assetPaths.FindIndex(c => c == "Assets/FX/Resources/FX_Prefabs/FX_FJ01_Baozha.prefab")].assetObject as GameObject;
            
            // Uses the same explosion prefab as the monster pool but a separate pool, sized by
            // seat count; for example, 4 seats give 4 and 8.
            int maximum = aircraftDatas.Length;
            Singleton<PoolManager>.Instance.CreateGameObjectPool("POOL_BATTLE_AIRCRAFT_BOOM", go, maximum, maximum * 2);
        }
        // 创建 战斗 子弹 资源
        void CreateBulletPool()
        {
            // Maps each bullet or explosion asset path to the pool name to create for it. Keys are
            // unique by path, so a path that is already present keeps its first pool name; if a
            // boom asset equals a bullet asset, only the POOL_BATTLE_BULLET pool is made for it.
            Dictionary<string, string> bulletAssetFlags = new Dictionary<string, string>();
            for (int i = 0; i < aircraftDatas.Length; i++)
            {
                // 查找Bullet配置
                lanvaza_aircraft_bullet bulletData = aircraftDatas[i].AircraftBulletConfig;
                // Each bullet level contributes its battle asset, and the bullet config
                // contributes its explosion asset once.
                if (bulletData != null)
                {
                    // 查找Bullet下各等级资源
                    lanvaza_bullet_level[] levelDatas = LANVAZAUtil.FindAll(
                            SingletonPtr<ConfigData>.Instance.lanvaza_bullet_levels, c => c.bullet_id == bulletData.id);
                    for (int j = 0; j < levelDatas.Length; j++)
                    {
                        if (!bulletAssetFlags.ContainsKey(levelDatas[j].battle_asset))
                        {
                            bulletAssetFlags.Add(levelDatas[j].battle_asset, "POOL_BATTLE_BULLET" + levelDatas[j].battle_asset);
                        }
                    }
                    // 查找Bullet爆炸资源
                    if (!bulletAssetFlags.ContainsKey(bulletData.boom_asset))
                    {
                        bulletAssetFlags.Add(bulletData.boom_asset, "POOL_BATTLE_BULLET_BOOM" + bulletData.boom_asset);
                    }
                }

                // 查找技能表子弹配置
                lanvaza_skill skillData = LANVAZAUtil.Find(SingletonPtr<ConfigData>.Instance.lanvaza_skills, c => c.id == aircraftDatas[i].AircraftConfig.skill_id);
                // The aircraft's skill adds its skill bullet and, if one is set, that bullet's
                // explosion; a skill_bullet_id of 0 or less means the skill has no bullet.
                if (skillData != null && skillData.skill_bullet_id > 0)
                {
                    // 查找Bullet配置
                    lanvaza_skill_bullet skill_bulletData = LANVAZAUtil.Find(SingletonPtr<ConfigData>.Instance.lanvaza_skill_bullets, c => c.id == skillData.skill_bullet_id);
                    if (skill_bulletData != null)
                    {
                        if (!bulletAssetFlags.ContainsKey(skill_bulletData.asset))
                        {
                            bulletAssetFlags.Add(skill_bulletData.asset, "POOL_BATTLE_BULLET" + skill_bulletData.asset);
                        }
                        // 查找Bullet爆炸资源
                        if (!string.IsNullOrEmpty(skill_bulletData.boom_asset) && !bulletAssetFlags.ContainsKey(skill_bulletData.boom_asset))
                        {
                            bulletAssetFlags.Add(skill_bulletData.boom_asset, "POOL_BATTLE_BULLET_BOOM" + skill_bulletData.boom_asset);
                        }
                    }
                }

                //僚机子弹

                // 查找僚机子弹配置
                lanvaza_wingplane_level[] wingPlaneData = aircraftDatas[i].WingPlaneLevelConfig;
                // Each wing plane level adds its normal bullet, its bullet explosion, and the
                // bullet and explosion of its own skill, using the same lookups as the aircraft
                // skill.
                if (wingPlaneData != null)
                    for (int wpl = 0; wpl < wingPlaneData.Length; wpl++)
                    {
                        //普通子弹
                        if (!bulletAssetFlags.ContainsKey(wingPlaneData[wpl].bullet_asset))
                        {
                            bulletAssetFlags.Add(wingPlaneData[wpl].bullet_asset,
                                "POOL_BATTLE_BULLET" + wingPlaneData[wpl].bullet_asset);
                        }
                        //子弹爆炸

                        if (!bulletAssetFlags.ContainsKey(wingPlaneData[wpl].bullet_boom_asset))
                        {
                            bulletAssetFlags.Add(wingPlaneData[wpl].bullet_boom_asset,
                                "POOL_BATTLE_BULLET_BOOM" + wingPlaneData[wpl].bullet_boom_asset);
                        }

                        //技能子弹
                        //查找技能表子弹配置
                        lanvaza_skill wingPlaneSkillData =
                            LANVAZAUtil.Find(SingletonPtr<ConfigData>.Instance.lanvaza_skills,
                                c => c.id == wingPlaneData[wpl].skill_id);
                        if (wingPlaneSkillData != null && wingPlaneSkillData.skill_bullet_id > 0)
                        {
                            // 查找Bullet配置
                            lanvaza_skill_bullet skill_wp_bulletData =
                                LANVAZAUtil.Find(SingletonPtr<ConfigData>.Instance.lanvaza_skill_bullets,
                                    c => c.id == wingPlaneSkillData.skill_bullet_id);
                            if (skill_wp_bulletData != null)
                            {
                                if (!bulletAssetFlags.ContainsKey(skill_wp_bulletData.asset))
                                {
                                    bulletAssetFlags.Add(skill_wp_bulletData.asset,
                                        "POOL_BATTLE_BULLET" + skill_wp_bulletData.asset);
                                }
                                // 查找Bullet爆炸资源
                                if (!string.IsNullOrEmpty(skill_wp_bulletData.boom_asset) &&
                                    !bulletAssetFlags.ContainsKey(skill_wp_bulletData.boom_asset))
                                {
                                    bulletAssetFlags.Add(skill_wp_bulletData.boom_asset,
                                        "POOL_BATTLE_BULLET_BOOM" +
                                        skill_wp_bulletData.boom_asset);
                                }
                            }
                        }
                    }

            }

            // Monster skills are scanned the same way; monster configs without a skill_ids array
            // are skipped.
            for (int i = 0; i < monsterDatas.Count; i++)
            {

                if (monsterDatas[i].skill_ids == null || monsterDatas.Count == 0)
                {
                    continue;
                }

                for (int j = 0; j < monsterDatas[i].skill_ids.Length; j++)
                {
                    // 查找技能表子弹配置
                    lanvaza_skill skillData = LANVAZAUtil.Find(SingletonPtr<ConfigData>.Instance.lanvaza_skills,
                        c => c.id == monsterDatas[i].skill_ids[j]);
                    if (skillData != null && skillData.skill_bullet_id > 0)
                    {
                        // 查找Bullet配置
                        lanvaza_skill_bullet skill_bulletData = LANVAZAUtil.Find(SingletonPtr<ConfigData>.Instance.lanvaza_skill_bullets,
                            c => c.id == skillData.skill_bullet_id);
                        if (skill_bulletData != null)
                        {
                            if (!bulletAssetFlags.ContainsKey(skill_bulletData.asset))
                            {
                                bulletAssetFlags.Add(skill_bulletData.asset, "POOL_BATTLE_BULLET" + skill_bulletData.asset);
                            }
                            // 查找Bullet爆炸资源
                            if (!string.IsNullOrEmpty(skill_bulletData.boom_asset) && !bulletAssetFlags.ContainsKey(skill_bulletData.boom_asset))
                            {
                                bulletAssetFlags.Add(skill_bulletData.boom_asset, "POOL_BATTLE_BULLET_BOOM" + skill_bulletData.boom_asset);
                            }
                        }
                    }
                }
            }
            // 开启异步加载子弹配置资源
            if (bulletAssetFlags.Count > 0)
            {
                // This local array shadows the field of the same name, and the field is left
                // unchanged. A Dictionary's Keys and Values enumerate in matching order, so
                // poolNames[i] is the pool for assetPaths[i] and for loadAssetInfos[i] in the
                // callback.
                string[] assetPaths = new string[bulletAssetFlags.Count];
                bulletAssetFlags.Keys.CopyTo(assetPaths, 0);
                string[] poolNames = new string[bulletAssetFlags.Count];
                bulletAssetFlags.Values.CopyTo(poolNames, 0);
                IProgress request = Singleton<LoadAssetManager>.Instance.LoadAssetsAsync(assetPaths, delegate(LoadAssetInfo[] loadAssetInfos)
                {
                    for (int i = 0; i < poolNames.Length; i++)
                    {
                        // Failed loads are logged with the pool name and skipped, so no pool is
                        // created for them.
                        if (loadAssetInfos[i] == null || loadAssetInfos[i].assetObject == null)
                        {
                            Debug.LogError("can not load Asset " + poolNames[i]);
                            continue;
                        }
                        Singleton<PoolManager>.Instance.CreateGameObjectPool(poolNames[i], loadAssetInfos[i].assetObject as GameObject, 1, 0);
                    }
                });
                // 以加权形式添加进 异步匹配队列
                asyncRequests.Add(request, 0.1f);
            }
        }
        #endregion

        #region 战斗资源加载协程
        /// <summary>
        /// Runs as the loading coroutine. Each frame it sums the weighted progress of asyncRequests
        /// and lets the shown value rise by at most 0.03 per frame; once the value reaches 1 it
        /// signals that loading has finished.
        /// </summary>
        IEnumerator Loading_Routine()
        {
            // Cleared at the start and set at the end, so other code can tell whether this routine
            // has run to completion.
            GameData.BattleStateData.LoadingCompeleted = false;

            float progress = 0F;
            while (progress < 1F)
            {
                // Yields first, so the first sum already includes both requests added in Enter.
                yield return null;

                float realProgress = 0F;
                foreach (KeyValuePair<IProgress, float> pair in asyncRequests)
                {
                    realProgress += pair.Key.Progress * pair.Value;
                }
                // The shown progress trails the real progress. Even when the real value is already
                // 1, the shown value goes 0.03, 0.06 and so on, taking 34 frames to reach 1; if
                // the real value is lower, the shown value is held to it.
                progress = Mathf.Min(realProgress, progress + 0.03F);

                if (GameData.BattleStateData.BattleMode == BattleMode.Chaos)
                {
                    // Chaos mode only updates the local loading panel.
                    Facade.Instance.SendMessageCommand("UpdateLoadingProgress", progress);
                }
                else
                {
                    // In team mode the percent is sent to the server as a truncated int, so 0.456
                    // becomes 45. AI seats get the same percent through a local message that
                    // carries their seat id.
                    TcpSendMsgFunc.SendTeamRoomLoadingProgress((int)(progress * 100));

                    foreach (PlayerFightInfo playerFightInfo in GameData.BattleStateData.BattleSeats)
                    {
                        if (playerFightInfo.is_ai)
                        {
                            Facade.Instance.SendMessageCommand("UpdateLoadingProgress", playerFightInfo.seat_id, (int)(progress * 100));
                        }
                    }
                }
            }

            yield return null;
            // The dictionary is released once loading is done; nothing in this class reads it
            // afterwards.
            asyncRequests = null;

            #region 通知中心数据服 客户端资源加载完毕
            if (GameData.BattleStateData.BattleMode == BattleMode.Chaos)
            {
                // On reconnect, the client closes its loading panel and starts the game itself by
                // posting LOCKSTEP_GAME_START and BattleInitCompleted; IsReconn is cleared first
                // so this happens once. On a normal load it only tells the room server that
                // loading has ended.
                if (GameData.BattleStateData.IsReconn)
                {
                    GameData.BattleStateData.IsReconn = false;
                    Singleton<UIManager>.Instance.CloseUI("Assets/LANVAZA/UI/Loading/Resources/Loading/UI_Loading.prefab", true);
                    Facade.Instance.SendMessageCommand("LOCKSTEP_GAME_START", null);
                    Facade.Instance.SendMessageCommand("BattleInitCompleted", null);
                }
                else
                {
                    TcpSendMsgFunc.SendChaosRoomEndLoading();
                }
            }
            else
            {
                // Team mode does the same, closing both loading panels it opened in Enter and
                // sending the team room end message otherwise.
                if (GameData.BattleStateData.IsReconn)
                {
                    GameData.BattleStateData.IsReconn = false;
                    Singleton<UIManager>.Instance.CloseUI("Assets/LANVAZA/UI/Loading/Resources/Loading/UI_Loading_Background.prefab", true);
                    Singleton<UIManager>.Instance.CloseUI("Assets/LANVAZA/UI/TeamMatching/Resources/TeamMatching/UI_TeamMatching_Loading.prefab", true);
                    Facade.Instance.SendMessageCommand("LOCKSTEP_GAME_START", null);
                    Facade.Instance.SendMessageCommand("BattleInitCompleted", null);
                }
                else
                {
                    TcpSendMsgFunc.SendTeamRoomEndLoading();
                }
            }
            #endregion

            // Set after the end of loading has been signalled, on both the reconnect path and the
            // normal path.
            GameData.BattleStateData.LoadingCompeleted = true;
        }
        #endregion
    }
}
