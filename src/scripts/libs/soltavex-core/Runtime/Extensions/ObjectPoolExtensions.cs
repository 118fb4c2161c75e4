/*
 * Shared state is two static maps: prefab to its list of idle instances, and live instance to the
 * prefab it came from. Spawn pops from the end of a list and records the instance; Recycle reads
 * that record, removes it and pushes the instance back. Idle instances sit under one root that is
 * kept across scene loads.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SoltaVex
{
	/// <summary>
	/// Pools instances of prefabs: Spawn takes an inactive instance from the prefab's pool (or instantiates one),
	/// Recycle deactivates an instance and gives it back to its pool. Objects that were not spawned are destroyed.
	/// </summary>
	public static class ObjectPoolExtensions
	{
		static Dictionary<GameObject, List<GameObject>> _pooledObjects = new Dictionary<GameObject, List<GameObject>>();
		static Dictionary<GameObject, GameObject> _spawnedObjects = new Dictionary<GameObject, GameObject>();
		static Transform _poolRoot;

		static Transform poolRoot
		{
			get
			{
				// Also true after the root was destroyed, since Unity objects then compare equal
				// to null; a new root is made.
				if (_poolRoot == null)
				{
					GameObject root = new GameObject("ObjectPool");
					Object.DontDestroyOnLoad(root);
					_poolRoot = root.transform;
				}
				return _poolRoot;
			}
		}

		public static void CreatePool(GameObject prefab, int initialPoolSize)
		{
			// A second call for the same prefab neither grows nor refills its pool.
			if (prefab == null || _pooledObjects.ContainsKey(prefab))
			{
				return;
			}

			List<GameObject> pool = new List<GameObject>();
			_pooledObjects.Add(prefab, pool);

			for (int i = 0; i < initialPoolSize; i++)
			{
				GameObject instance = Object.Instantiate(prefab);
				instance.SetActive(false);
				instance.transform.SetParent(poolRoot, false);
				pool.Add(instance);
			}
		}

		public static GameObject Spawn(this GameObject prefab, Transform parent)
		{
			return Spawn(prefab, parent, false, Vector3.zero);
		}

		public static GameObject Spawn(this GameObject prefab, Transform parent, Vector3 position)
		{
			return Spawn(prefab, parent, true, position);
		}

		public static void Recycle(this GameObject instance)
		{
			if (instance == null)
			{
				return;
			}

			GameObject prefab;
			if (!_spawnedObjects.TryGetValue(instance, out prefab))
			{
				Object.Destroy(instance);
				return;
			}

			_spawnedObjects.Remove(instance);
			instance.SetActive(false);
			instance.transform.SetParent(poolRoot, false);

			List<GameObject> pool;
			if (!_pooledObjects.TryGetValue(prefab, out pool))
			{
				pool = new List<GameObject>();
				_pooledObjects.Add(prefab, pool);
			}
			pool.Add(instance);
		}

		static GameObject Spawn(GameObject prefab, Transform parent, bool setPosition, Vector3 position)
		{
			GameObject instance = null;

			List<GameObject> pool;
			if (_pooledObjects.TryGetValue(prefab, out pool))
			{
				// Pooled instances destroyed elsewhere compare equal to null and are dropped until
				// a live one turns up.
				while (instance == null && pool.Count > 0)
				{
					instance = pool[pool.Count - 1];
					pool.RemoveAt(pool.Count - 1);
				}
			}

			if (instance == null)
			{
				instance = Object.Instantiate(prefab);
			}

			// Local transform values are kept, so the position argument, set afterwards, is in
			// world space.
			instance.transform.SetParent(parent, false);
			if (setPosition)
			{
				instance.transform.position = position;
			}
			instance.SetActive(true);

			_spawnedObjects[instance] = prefab;
			return instance;
		}
	}
}
