// Stand-in for Path-o-logical PoolManager (PathologicalGames): named pools that hand out and take back instances of their prefabs.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		// Like the engine's scene, the pools belong to one thread.
		[System.ThreadStatic]
		static SpawnPoolsDict pools;

		public static SpawnPoolsDict Pools
		{
			get { return pools ?? (pools = new SpawnPoolsDict()); }
		}
	}

	public class SpawnPoolsDict : Dictionary<string, SpawnPool>
	{
	}

	public class SpawnPool : MonoBehaviour
	{
		public string poolName = "";
		public Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>();

		readonly Dictionary<string, List<Transform>> mDespawned = new Dictionary<string, List<Transform>>();
		readonly Dictionary<Transform, string> mSpawned = new Dictionary<Transform, string>();

		void Awake()
		{
			if (string.IsNullOrEmpty(poolName))
				poolName = name.Replace("Pool", "");
			PoolManager.Pools[poolName] = this;
		}

		void OnDestroy()
		{
			SpawnPool registered;
			if (PoolManager.Pools.TryGetValue(poolName, out registered) && registered == this)
				PoolManager.Pools.Remove(poolName);
		}

		// Reuses a despawned instance of the prefab or makes a new one, then tells it OnSpawned.
		public Transform Spawn(string prefabName)
		{
			Transform instance = null;
			List<Transform> free;
			// A despawned instance destroyed since (with the object that held it) is dropped.
			while (instance == null && mDespawned.TryGetValue(prefabName, out free) && free.Count > 0)
			{
				instance = free[free.Count - 1];
				free.RemoveAt(free.Count - 1);
			}
			if (instance == null)
			{
				Transform prefab = prefabs[prefabName];
				instance = (Transform)Object.Instantiate(prefab);
				instance.name = prefab.name;
				instance.parent = transform;
			}
			mSpawned[instance] = prefabName;
			instance.gameObject.SetActive(true);
			instance.gameObject.SendMessage("OnSpawned", this, SendMessageOptions.DontRequireReceiver);
			return instance;
		}

		public void Despawn(Transform instance, Transform parent)
		{
			string prefabName;
			if (!mSpawned.TryGetValue(instance, out prefabName))
				return;
			mSpawned.Remove(instance);
			instance.gameObject.SendMessage("OnDespawned", this, SendMessageOptions.DontRequireReceiver);
			instance.parent = parent;
			instance.gameObject.SetActive(false);
			List<Transform> free;
			if (!mDespawned.TryGetValue(prefabName, out free))
				mDespawned[prefabName] = free = new List<Transform>();
			free.Add(instance);
		}
	}
}
