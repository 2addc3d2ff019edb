using UnityEngine;

namespace GameFramework
{
    /// <summary>
    /// Pools of copies of a prefab. Each pool is a child object named after it that holds its
    /// inactive copies.
    /// </summary>
    public class PoolManager : Singleton<PoolManager>
    {
        /// <summary>
        /// Makes the pool with count copies at once. maxCount, the most the pool keeps, matters
        /// only when copies come back to it, which no code here does.
        /// </summary>
        public void CreateGameObjectPool(string poolName, GameObject prefab, int count, int maxCount)
        {
            Transform pool = new GameObject(poolName).transform;
            pool.SetParent(transform);
            for (int i = 0; i < count; i++)
            {
                Instantiate(prefab, pool).SetActive(false);
            }
        }

        /// <summary>
        /// Destroys every pool with its copies.
        /// </summary>
        public void Clear()
        {
            foreach (Transform pool in transform)
            {
                Destroy(pool.gameObject);
            }
        }
    }
}
