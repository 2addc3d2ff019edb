namespace GameFramework
{
    /// <summary>
    /// A plain singleton: one object of T, made on first use.
    /// </summary>
    public class SingletonPtr<T> where T : new()
    {
        private static readonly T instance = new T();

        public static T Instance
        {
            get
            {
                return instance;
            }
        }
    }
}
