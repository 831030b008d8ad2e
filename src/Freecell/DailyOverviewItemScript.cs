/*
 * Toggles a daily item's overview slot between its number and a tick, optionally bouncing the tick
 * in from scale 0.1 to full size over one second.
 */
using UnityEngine;
using DG.Tweening;

namespace Freecell
{
	public class DailyOverviewItemScript : MonoBehaviour 
	{
		public GameObject mTextNum;
		public GameObject mTick;

		public void showNum()
		{
			mTextNum.SetActive (true);
			mTick.SetActive (false);
		}

		public void showTick(bool bAnim = false)
		{
			mTextNum.SetActive (false);
			mTick.SetActive (true);
			if (bAnim) {
				mTick.transform.localScale = new Vector2 (0.1f, 0.1f);
				mTick.transform.DOScale (1f, 1f)
					.SetEase (Ease.OutBounce);
			}
		}
	}
}
