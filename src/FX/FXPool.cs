using System.Collections.Generic;
using UnityEngine;

namespace TinyArmies.FX
{
    /// <summary>
    /// Keeps effect objects for reuse: a freed object waits under the pool until its type is asked
    /// for again; new ones are copied from the type's prefab.
    /// </summary>
    public class FXPool : MonoBehaviour
    {
        public enum PoolType { DeathCycleFx, SkillHealthFx }

        public static FXPool Instance;

        /// <summary>
        /// One prefab per PoolType, in its order.
        /// </summary>
        [SerializeField]
        private GameObject[] prefabs;

        private readonly Dictionary<GameObject, PoolType> pooledTypes = new Dictionary<GameObject, PoolType>();
        private readonly List<GameObject> freeObjects = new List<GameObject>();

        private void Awake()
        {
            Instance = this;
        }

        public GameObject GetPooledObject(PoolType poolType)
        {
            GameObject pooled = freeObjects.Find(o => pooledTypes[o] == poolType);
            if (pooled != null)
            {
                freeObjects.Remove(pooled);
            }
            else
            {
                pooled = Instantiate(prefabs[(int)poolType], transform);
                pooledTypes[pooled] = poolType;
            }

            pooled.SetActive(true);
            return pooled;
        }

        public void FreePooledObject(GameObject pooled)
        {
            pooled.SetActive(false);
            pooled.transform.SetParent(transform);
            freeObjects.Add(pooled);
        }
    }
}
