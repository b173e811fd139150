namespace ELDETEC
{
    /// <summary>
    /// Plain (non-component) singleton. The instance is made with new T() on first use of Instance.
    /// </summary>
    public class Singleton<T> where T : class, new()
    {
        private static T instance;

        public static T Instance
        {
            get {
                if (instance == null)
                {
                    instance = new T();
                }
                return instance;
            }
        }
    }
}
