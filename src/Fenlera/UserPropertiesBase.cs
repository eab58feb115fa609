using System.Text;
using UnityEngine;

namespace Fenlera {
    /// <summary>
    /// The user's saved properties: one instance of T, loaded on first use; subclasses load and
    /// save their values through dataPersistence, files under the data folder that outlive a restart.
    /// </summary>
    public abstract class UserPropertiesBase<T> where T : UserPropertiesBase<T>, new()
    {
        private static T instance;

        protected readonly TorroVel.IPersistence dataPersistence = new TorroVel.FilePersistence(
            Application.persistentDataPath + "/userproperties/", Encoding.UTF8.GetBytes(Application.bundleIdentifier));

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new T();
                    instance.Load();
                }
                return instance;
            }
        }

        protected abstract void Load();

        /// <summary>True when everything was written.</summary>
        public abstract bool Save();
    }
}
