using UnityEngine;

namespace GameFramework
{
    /// <summary>
    /// A MonoBehaviour with one instance in the scene. Instance finds it, or makes a GameObject
    /// named after the type to hold it; a destroyed instance (after a scene reset) is made again.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType<T>();
                    if (!instance)
                    {
                        instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }
                return instance;
            }
        }

        private void Awake()
        {
            instance = (T)this;
            SingletonAwake();
        }

        protected virtual void SingletonAwake()
        {
        }
    }
}
