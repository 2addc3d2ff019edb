using System;

namespace GameFramework
{
    public class ColliderManager : Singleton<ColliderManager>
    {
        public void SetCollisionLayer(string a, string b, string c)
        {
            throw new NotImplementedException();
        }
    }
}
