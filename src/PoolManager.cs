using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses effect, bullet and missile objects: one list of copies per prefab, kept under this
/// object. A returned copy is only deactivated, and the next request for its prefab wakes it.
/// </summary>
public class PoolManager : MonoBehaviour
{
	public static PoolManager ins;

	Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

	void Awake()
	{
		ins = this;
	}

	public GameObject GetObjectFromPool(GameObject prefab, Vector3 pos, Quaternion rot)
	{
		List<GameObject> pool;
		if (!pools.TryGetValue(prefab, out pool)) pools[prefab] = pool = new List<GameObject>();
		pool.RemoveAll(x => !x);
		GameObject go = pool.Find(x => !x.activeSelf);
		if (go)
		{
			go.transform.position = pos;
			go.transform.rotation = rot;
			go.SetActive(true);
		}
		else
		{
			go = Instantiate(prefab, pos, rot) as GameObject;
			go.transform.parent = transform;
			pool.Add(go);
		}
		return go;
	}

	public void ReturnObjToPool(GameObject go)
	{
		go.SetActive(false);
	}
}
