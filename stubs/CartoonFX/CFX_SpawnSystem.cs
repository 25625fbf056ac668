// Stand-in for the Cartoon FX spawn system (CartoonFX): a pool of instances per prefab.
using System.Collections.Generic;
using UnityEngine;

public static class CFX_SpawnSystem {
	static readonly Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

	static CFX_SpawnSystem() { Engine.Resetting += () => pools.Clear(); }

	/// <summary>The next free (inactive) instance of the prefab, or a new one when all are in use.</summary>
	public static GameObject GetNextObject(GameObject sourceObj, bool activateObject = true) {
		List<GameObject> pool;
		if (!pools.TryGetValue(sourceObj, out pool)) pools[sourceObj] = pool = new List<GameObject>();
		pool.RemoveAll(o => o == null);
		GameObject next = pool.Find(o => !o.activeSelf);
		if (next == null) {
			next = Object.Instantiate(sourceObj);
			pool.Add(next);
		}
		next.SetActive(activateObject);
		return next;
	}
}
