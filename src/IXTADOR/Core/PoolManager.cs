using System;
using System.Collections.Generic;
using UnityEngine;

namespace IXTADOR.Core
{
	/// <summary>
	/// Keeps inactive instances of prefabs for reuse. The prefabs listed in pooledPrefabs are made
	/// ahead, count of each; instances handed back with Release join the pool of their prefab. One
	/// lives in the gameplay scene; Instance finds it, or makes an empty one.
	/// </summary>
	public class PoolManager : MonoBehaviour
	{
		[Serializable]
		public class PooledPrefab
		{
			public GameObject prefab;
			public int count;
		}

		public PooledPrefab[] pooledPrefabs;

		static PoolManager _instance;

		Dictionary<GameObject, List<GameObject>> m_Pools;
		Dictionary<GameObject, GameObject> m_PrefabOf;

		public static PoolManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<PoolManager>();
					if (_instance == null)
						_instance = new GameObject("_PoolManager").AddComponent<PoolManager>();
				}
				return _instance;
			}
		}

		void Awake()
		{
			Prepare();
		}

		/// <summary>
		/// Makes the listed instances once; Get and Release call it too, as they may come before Awake.
		/// </summary>
		void Prepare()
		{
			if (m_Pools != null)
				return;

			m_Pools = new Dictionary<GameObject, List<GameObject>>();
			m_PrefabOf = new Dictionary<GameObject, GameObject>();
			if (pooledPrefabs == null)
				return;

			foreach (PooledPrefab entry in pooledPrefabs)
			{
				for (int i = 0; i < entry.count; i++)
				{
					Keep(Instantiate(entry.prefab), entry.prefab);
				}
			}
		}

		void Keep(GameObject inst, GameObject prefab)
		{
			List<GameObject> pool;
			if (!m_Pools.TryGetValue(prefab, out pool))
			{
				pool = new List<GameObject>();
				m_Pools.Add(prefab, pool);
			}
			pool.Add(inst);
			m_PrefabOf[inst] = prefab;
			inst.SetActive(false);
			inst.transform.SetParent(transform);
		}

		/// <summary>
		/// A free (inactive) instance of the prefab, taken out from under the pool, or null when
		/// there is none. The caller activates it.
		/// </summary>
		public GameObject Get(GameObject prefab)
		{
			Prepare();
			List<GameObject> pool;
			if (prefab == null || !m_Pools.TryGetValue(prefab, out pool))
				return null;

			for (int i = pool.Count - 1; i >= 0; i--)
			{
				GameObject inst = pool[i];
				if (inst == null)
				{
					pool.RemoveAt(i);
				}
				else if (!inst.activeSelf)
				{
					inst.transform.SetParent(null);
					return inst;
				}
			}
			return null;
		}

		/// <summary>
		/// Takes an instance back: deactivated, under the prefab it was made from here, or under
		/// prefab for one made elsewhere. One with neither is destroyed.
		/// </summary>
		public void Release(GameObject inst, GameObject prefab)
		{
			Prepare();
			if (m_PrefabOf.ContainsKey(inst))
			{
				inst.SetActive(false);
				inst.transform.SetParent(transform);
			}
			else if (prefab != null)
			{
				Keep(inst, prefab);
			}
			else
			{
				Destroy(inst);
			}
		}
	}
}
