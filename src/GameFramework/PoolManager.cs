using System;
using UnityEngine;

namespace GameFramework
{
    public class PoolManager : Singleton<PoolManager>
    {
        public void CreateGameObjectPool(string poolName, GameObject prefab, int a, int b)
        {
            throw new NotImplementedException();
        }
    }
}
