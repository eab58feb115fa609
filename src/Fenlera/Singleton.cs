using UnityEngine;

namespace Fenlera {
    /// <summary>
    /// The scene's one object of T: Instance finds it (an object of T or of a subclass), or makes one
    /// on a new game object when the scene has none.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                    if (instance == null)
                    {
                        instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }
                return instance;
            }
        }

        /// <summary>True while the instance exists, without making one.</summary>
        public static bool IsAlive()
        {
            return instance != null || FindObjectOfType<T>() != null;
        }
    }
}
