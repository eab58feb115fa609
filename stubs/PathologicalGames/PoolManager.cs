// Stand-in for the pooling library (PathologicalGames): named pools that hand out copies of a
// prefab and take them back. A despawned copy is deactivated and kept under the pool's object
// until a spawn of the same prefab reuses it. A pool is made on first use of its name.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public sealed class PoolTable
        {
            private readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

            public SpawnPool this[string name]
            {
                get
                {
                    if (!pools.TryGetValue(name, out SpawnPool pool) || pool == null)
                        pools[name] = pool = new GameObject(name).AddComponent<SpawnPool>();
                    return pool;
                }
            }
        }

        public static readonly PoolTable Pools = new PoolTable();
    }

    public class SpawnPool : MonoBehaviour
    {
        private readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>(ReferenceEqualityComparer.Instance);
        private readonly List<Transform> despawned = new List<Transform>();

        public Transform Spawn(Transform prefab) { return Spawn(prefab, transform); }

        public Transform Spawn(Transform prefab, Transform parent)
        {
            foreach (Transform gone in prefabOf.Keys.Where(t => t == null).ToList()) prefabOf.Remove(gone);
            despawned.RemoveAll(t => t == null);
            Transform instance = despawned.Find(t => prefabOf[t] == prefab);
            if (instance != null)
            {
                despawned.Remove(instance);
                instance.SetParent(parent, false);
            }
            else
            {
                instance = Instantiate(prefab, parent);
                prefabOf[instance] = prefab;
            }
            instance.gameObject.SetActive(true);
            return instance;
        }

        public Transform Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            Transform instance = Spawn(prefab.transform);
            instance.position = position;
            instance.rotation = rotation;
            return instance;
        }

        public void Despawn(Transform instance)
        {
            if (!prefabOf.ContainsKey(instance) || despawned.Contains(instance)) return;
            instance.gameObject.SetActive(false);
            instance.SetParent(transform, false);
            despawned.Add(instance);
        }
    }
}
