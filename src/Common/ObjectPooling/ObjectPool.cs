/*
 * Keeps one named pool per prefab under a shared root object, hands out instances and takes them
 * back. New instances reach the queue indirectly: GrowPool deactivates each one, which runs
 * PooledObject's OnDisable, and that calls ReturnToPool.
 */
using System.Collections.Generic;
using SellaRo.Assets.Scripts.Common;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common.ObjectPooling
{
	public class ObjectPool : MonoBehaviour
	{
		private static readonly Dictionary<string, ObjectPool> ObjectPoolMap = new Dictionary<string, ObjectPool>();
		private static GameObject _manager;

		[SerializeField] private GameObject _prefab;
		private string _name;

		private readonly Queue<PooledObject> _availableObjects = new Queue<PooledObject>();

		/// <summary>
		/// If the name already exists, the existing pool is returned and the prefab and count are
		/// ignored.
		/// </summary>
		public static ObjectPool CreateObjectPool(string name, GameObject prefab, int initialObjectCount)
		{
			if (_manager == null)
			{
				_manager = new GameObject("Object Pool Manager");
			}

			if (ObjectPoolMap.ContainsKey(name))
			{
				return ObjectPoolMap[name];
			}

			var poolGameObject = new GameObject(name);
			poolGameObject.transform.SetParent(_manager.transform);

			var newPool = poolGameObject.AddComponent<ObjectPool>();
			newPool._prefab = prefab;
			newPool._name = name;
			ObjectPoolMap.Add(name, newPool);

			newPool.GrowPool(initialObjectCount);

			return newPool;
		}

		/// <summary>
		/// Grows by one when the queue is empty, then moves the object to the scene root and
		/// activates it before raising its created event.
		/// </summary>
		public PooledObject GetObject()
		{
			if (_availableObjects.Count == 0)
				GrowPool(1);

			var theObj = _availableObjects.Dequeue();
			if (theObj == null || theObj.gameObject == null)
				Debug.LogWarning("This is very strange!");

			theObj.transform.SetParent(null);
			theObj.gameObject.SetActive(true);

			var pooledObject = theObj.GetComponent<PooledObject>();

			if (pooledObject != null)
				pooledObject.OnCreatedFromPool();

			return theObj;
		}

		public void ReturnToPool(PooledObject obj)
		{
			// Keeps an object that is disabled twice from being queued twice.
			if (_availableObjects.Contains(obj))
			{
				return;
			}
			_availableObjects.Enqueue(obj);
		}

		private void GrowPool(int count)
		{
			// Without a prefab, nothing is created.
			if (_prefab != null)
			{
				for (int i = 0; i < count; i++)
				{
					var newObj = Instantiate(_prefab, transform);
					var pooledObject = newObj.GetOrAddComponent<PooledObject>();

					pooledObject.SetPool(this);

					newObj.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Frees the name, so a later CreateObjectPool call builds a new pool under it.
		/// </summary>
		private void OnDestroy()
		{
			if (ObjectPoolMap.ContainsKey(_name))
				ObjectPoolMap.Remove(_name);
		}
	}
}
