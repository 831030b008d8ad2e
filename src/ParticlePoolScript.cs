/*
 * Pools particle systems the same way as the Transform pool: Start stops the prefab and adds it
 * along with m_iniCount stopped clones, and getPooledParticle returns the first one that IsAlive
 * reports as finished, cloning another when all are still alive.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticlePoolScript: MonoBehaviour
{

	public ParticleSystem m_prefab;
	public int m_iniCount;

	List<ParticleSystem> m_listPars = new List<ParticleSystem>();

	// Use this for initialization
	void Start()
	{
		m_prefab.Stop();
		m_listPars.Add(m_prefab);
		for (int i = 0; i < m_iniCount; ++i)
		{
			newAParticle();
		}
	}

	ParticleSystem newAParticle()
	{
		ParticleSystem par = Instantiate(m_prefab, transform);
		par.Stop();
		m_listPars.Add(par);
		return par;
	}

	public ParticleSystem getPooledParticle()
	{
		ParticleSystem par = null;
		foreach (ParticleSystem p in m_listPars)
		{
			if (!p.IsAlive())
			{
				par = p;
				break;
			}
		}

		if (null == par)
		{
			par = newAParticle();
		}

		return par;
	}

}
