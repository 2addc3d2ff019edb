namespace GameFramework
{
    /// <summary>
    /// One asset loaded by LoadAssetManager.LoadAssetsAsync.
    /// </summary>
    public class LoadAssetInfo
    {
        public string assetPath;
        public UnityEngine.Object assetObject;
    }
}
