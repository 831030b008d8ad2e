/*
 * Manages a stack of blocks: Awake collects a BlockScript from each child, and Start paints them
 * with the shared block colour, advances that colour for the next stack, and randomly flips the
 * stack by 180 degrees on each axis. Update destroys the stack once it has no children left.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Six
{

	public class StackScript : MonoBehaviour
	{
		public List<BlockScript> m_blocks = new List<BlockScript>();

		private void Awake()
		{
			foreach (Transform child in transform)
			{
				m_blocks.Add(child.GetComponent<BlockScript>());
			}
		}

		// Use this for initialization
		void Start()
		{
			foreach (BlockScript b in m_blocks)
			{
				b.setColor(Global.getInstance().m_blockColor);
			}

			Global.getInstance().blockColorInc();

			// random init rotation
			bool flipX = Utility.randomInt(0, 100) < 50;
			bool flipY = Utility.randomInt(0, 100) < 50;
			bool flipZ = Utility.randomInt(0, 100) < 50;
			transform.localEulerAngles = new Vector3(flipX? 180: 0, flipY? 180: 0, flipZ? 180: 0);
		}

		// Update is called once per frame
		void Update()
		{
			if (transform.childCount == 0)
			{
				Destroy(gameObject);
			}
		}
	}
}
