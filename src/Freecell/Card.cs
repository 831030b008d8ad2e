/*
 * Holds a card value, its transform and target position; clearCard resets them to -1, null and
 * zero.
 */
using UnityEngine;

namespace Freecell
{
	internal class Card
	{
		public int card;
		public RectTransform trans;
		public Vector2 tarPos;

		public Card()
		{
			clearCard ();
		}

		public void clearCard()
		{
			card = -1;
			trans = null;
			tarPos = Vector2.zero;
		}
	}
}
