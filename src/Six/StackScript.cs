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
				// Every direct child is expected to carry a BlockScript.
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

			// Advanced once per stack, so a stack's blocks share one colour and the next stack
			// gets the next colour.
			Global.getInstance().blockColorInc();

			// random init rotation
			bool b1 = Utility.randomInt(0, 100) < 50;
			bool b2 = Utility.randomInt(0, 100) < 50;
			bool b3 = Utility.randomInt(0, 100) < 50;
			// Each axis is flipped by 180 degrees with roughly even odds.
			transform.localEulerAngles = new Vector3(b1? 180: 0, b2? 180: 0, b3? 180: 0);
		}

		// Update is called once per frame
		void Update()
		{
			// The stack removes itself once its last child is gone.
			if (transform.childCount == 0)
			{
				Destroy(gameObject);
			}
		}
	}
}
