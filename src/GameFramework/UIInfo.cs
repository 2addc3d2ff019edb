using UnityEngine;

namespace GameFramework
{
    /// <summary>
    /// A cached UI: its prefab path, the loaded prefab and, once opened, its one instance.
    /// </summary>
    public class UIInfo
    {
        public string assetName;
        public GameObject prefab;

        internal GameObject instance;
    }
}
