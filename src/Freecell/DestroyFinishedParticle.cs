using UnityEngine;

namespace Freecell
{
	/// <summary>
	/// Removes its object once the particle system stops playing.
	/// </summary>
	public class DestroyFinishedParticle : MonoBehaviour 
	{
		ParticleSystem m_par;

		// Use this for initialization
		void Start () 
		{
			m_par = GetComponent<ParticleSystem> ();
		}
		
		// Update is called once per frame
		void Update () 
		{
			if (m_par.isPlaying) {
				return;
			}

			Destroy (gameObject);
		}
	}
}
