/*
 * Sets up object pools: MegaPool holds a list sized for the expected number of pools, while GPool
 * and TPool each hand out the first item not marked active, marking it active, or create a new
 * instance when none is free. PoolItem pairs an instance with that active flag, and PoolObject
 * declares lifecycle hooks for pooled objects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belnoren {
	public static class MegaPool {

		static List<Pool> pools;
		public static void Initialize(int _pools = 25) {
			pools = new List<Pool>(_pools);
		}

		public static void NewGameObjectPool(GameObject go) {

		}

		public static void NewPool(GameObject go) { }
		public static void NewPool(PoolObject go) { }

	}

	public class Pool {

	}

	public class GPool : Pool {

		GameObject mPrefab;
		List<PoolItem<GameObject>> pool;
		public GPool(GameObject _prefab, int _expected = 32) {
			mPrefab = _prefab;
			pool = new List<PoolItem<GameObject>>(_expected);
		}

		public GameObject Get() {
			foreach (var item in pool) {
				if (!item.poolActive) {
					item.poolActive = true;
					return item.instance;
				}
			}
			return GameObject.Instantiate(mPrefab);
		}

	}

	public class TPool : Pool {

		GameObject mPrefab;
		List<PoolItem<PoolObject>> pool;
		public TPool(int _expected = 32) {
			pool = new List<PoolItem<PoolObject>>(_expected);
		}
		public TPool(GameObject _prefab, int _expected = 32) {
			mPrefab = _prefab;
			pool = new List<PoolItem<PoolObject>>(_expected);
		}

		public PoolObject Get() {
			foreach (var item in pool) {
				if (!item.poolActive) {
					item.poolActive = true;
					return item.instance;
				}
			}
			// With a prefab the instance comes from Instantiate; without one, a plain PoolObject
			// is built and recorded as active.
			if (mPrefab != null) {
				var go = GameObject.Instantiate(mPrefab);
				return go.GetComponent<PoolObject>();
			} else {
				PoolObject po = new PoolObject();
				pool.Add(new PoolItem<PoolObject>(po, true));
				return po;
			}
		}

	}

	class PoolItem<T> {

		/// <summary>
		/// True while the instance is handed out; Get skips such items.
		/// </summary>
		public bool poolActive = false;
		public T instance;

		public PoolItem(T _instance, bool _active = true) {
			instance = _instance;
			poolActive = _active;
		}

	}

	public class PoolObject {

		public virtual void OnCreate() {

		}

		public virtual void OnGet() {

		}

		public virtual void OnReturn() {

		}

	}

}
