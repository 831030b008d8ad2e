/*
 * Gives a hexagon collision feedback: every contact point of a 2D collision plays a pooled
 * particle tinted with the outer image colour, while the hit sound plays at most once per
 * colliding object within a cooldown. OnCollisionEnter2D adds a CollisionTimer for each object
 * that triggers the sound, and Update counts those timers down and drops expired ones, allowing
 * that object to trigger the sound again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Six
{
	public class HexagonScript : MonoBehaviour
	{
		public ParticlePoolScript m_pool_particle;
		public Image m_imgInner;

		private AudioSource m_audioSource;
		private Rigidbody2D m_rigidBody;
		private Image m_imgOuter;
		private List<CollisionTimer> m_listCols = new List<CollisionTimer>();

		private void Awake()
		{
			m_audioSource = GetComponent<AudioSource>();
			m_rigidBody = GetComponent<Rigidbody2D>();
			m_imgOuter = GetComponent<Image>();
		}

		void Update()
		{
			// Expired timers are gathered first because removing from m_listCols inside its own
			// foreach would throw.
			List<CollisionTimer> listFinished = new List<CollisionTimer>();
			foreach (CollisionTimer col in m_listCols)
			{
				col.m_timer -= Time.deltaTime;
				if (col.m_timer <= 0)
				{
					listFinished.Add(col);
				}
			}
			foreach (CollisionTimer col in listFinished)
			{
				m_listCols.Remove(col);
			}
		}

		void OnCollisionEnter2D(Collision2D collision)
		{
			foreach (ContactPoint2D point in collision.contacts)
			{
				Vector2 pos = point.point;

				// create particle
				var myParticle = m_pool_particle.getPooledParticle();
				myParticle.transform.position = pos;
				var main = myParticle.main;
				main.startColor = m_imgOuter.color;
				myParticle.Play();
			}

			// check timeout
			bool timeout = false;
			foreach (CollisionTimer col in m_listCols)
			{
				if (col.m_obj == collision.gameObject)
				{
					timeout = true;
					break;
				}
			}

			if (false == timeout)
			{
				CollisionTimer col = new CollisionTimer(collision.gameObject);
				m_listCols.Add(col);

				// collision sound
				float speed = m_rigidBody.velocity.magnitude;
				// Volume grows with speed and reaches full at speed 2; for example, speed 0.5
				// gives 0.25, and speed 0.1 gives 0.05, which is raised to the 0.1 floor.
				float percent = speed / 2f;
				if (percent > 1f)
				{
					percent = 1f;
				}
				else if (percent < 0.1f)
				{
					percent = 0.1f;
				}
				m_audioSource.volume = percent;
				m_audioSource.Play();
			}
		}

		public void setColor(Color outerColor, Color innerColor)
		{
			m_imgInner.color = innerColor;
			m_imgOuter.color = outerColor;
		}

	}

	public class CollisionTimer
	{
		public GameObject m_obj;
		public float m_timer;

		public CollisionTimer(GameObject obj, float delay = 2)
		{
			m_obj = obj;
			m_timer = delay;
		}
	}
}
