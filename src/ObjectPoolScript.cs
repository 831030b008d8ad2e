/*
 * Pools Transforms: Start adds the prefab and m_iniCount inactive clones, and getPooledObject
 * returns the first inactive entry, or a new clone when every entry is active; the returned object
 * is still inactive, so callers activate it themselves.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPoolScript: MonoBehaviour
{

	public Transform m_prefab;
	public int m_iniCount;

	List<Transform> m_listObjs = new List<Transform>();

	// Use this for initialization
	void Start()
	{
		// The prefab itself is in the list, so it can be handed out whenever it is inactive.
		m_listObjs.Add(m_prefab);
		for (int i = 0; i < m_iniCount; ++i)
		{
			newAObject();
		}
	}

	Transform newAObject()
	{
		Transform obj = Instantiate(m_prefab, transform);
		obj.gameObject.SetActive(false);
		m_listObjs.Add(obj);
		return obj;
	}

	public Transform getPooledObject()
	{
		Transform obj = null;
		foreach (Transform o in m_listObjs)
		{
			if (!o.gameObject.activeInHierarchy)
			{
				obj = o;
				break;
			}
		}

		if (null == obj)
		{
			obj = newAObject();
		}

		return obj;
	}

}
