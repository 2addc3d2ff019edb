using System.Collections.Generic;

namespace GameFramework
{
    /// <summary>
    /// Keeps which layers meet in collisions.
    /// </summary>
    public class ColliderManager : Singleton<ColliderManager>
    {
        readonly HashSet<string> layerPairs = new HashSet<string>();

        /// <summary>
        /// The first layer meets each of the other two.
        /// </summary>
        public void SetCollisionLayer(string layer, string other1, string other2)
        {
            layerPairs.Add(layer + "|" + other1);
            layerPairs.Add(layer + "|" + other2);
        }
    }
}
