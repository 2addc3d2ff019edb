using GameFramework;
using UnityEngine;

namespace LANVAZA
{
    /// <summary>
    /// A wing plane of an aircraft, at its slot position.
    /// </summary>
    public class BattleWingPlane
    {
        public Aircraft aircraft;
        public lanvaza_wingplane_level config;
        public IntVector2 position;

        public BattleWingPlane(Aircraft aircraft, lanvaza_wingplane_level config, IntVector2 position)
        {
            this.aircraft = aircraft;
            this.config = config;
            this.position = position;

            // The model stands beside the aircraft and follows the aircraft's slot
            // "Model/WingPlane/<i>" whose local position is this one.
            Transform slot = null;
            foreach (Transform child in aircraft.transform.Find("Model/WingPlane"))
            {
                if (slot == null && new IntVector2(child.localPosition) == position)
                {
                    slot = child;
                }
            }
            // A model that did not load (CreateSkinPool has logged it) leaves the wing plane without
            // one, and the battle's build goes on.
            GameObject asset = Singleton<LoadAssetManager>.Instance.LoadAsset<GameObject>(config.asset);
            if (asset == null)
            {
                return;
            }
            GameObject model = Object.Instantiate(asset);
            model.transform.SetParent(aircraft.transform.parent);
            model.transform.localScale = Vector3.one;
            WingPlaneFollowController follow = model.AddComponent<WingPlaneFollowController>();
            follow.Init(slot, this, aircraft);
            follow.Reset();
        }
    }
}
