using UnityEngine;

namespace ELDETEC
{
    /// <summary>
    /// Component singleton. Instance is the first active object of type T found in the scene, or null
    /// when there is none (callers check for null). A later duplicate destroys its GameObject in Awake.
    /// Unlike the global SingletonMonoBehaviour it does not keep the object across scene loads.
    /// </summary>
    public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get {
                if (instance == null)
                {
                    instance = (T)FindObjectOfType(typeof(T));
                }
                return instance;
            }
        }

        protected virtual void Awake()
        {
            if (instance == null)
            {
                instance = this as T;
            }
            else if (instance != this)
            {
                // The first instance is kept.
                Destroy(gameObject);
            }
        }
    }
}
