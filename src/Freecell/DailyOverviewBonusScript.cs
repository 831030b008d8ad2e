/*
 * Shows the bonus for completing all dailies. The label reads +1000, and check shows the tick only
 * when every daily item is complete, which also holds for an empty list. showTick can pop the tick
 * in from scale 0.1 with a bounce.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace Freecell
{
	public class DailyOverviewBonusScript : MonoBehaviour 
	{
		public UnityEngine.UI.Text mTextNum;
		public GameObject mTick;

		// Use this for initialization
		void Start ()
		{
			mTextNum.text = "+" + 1000.ToString ();
		}

		public void check()
		{
			List <DailyItem> vecItems = Global.getInstance ().mDailyItems;
			bool bAllCom = true;
			foreach (var item in vecItems) {
				if (item.mCom == false) {
					bAllCom = false;
					break;
				}
			}

			if (bAllCom) {
				showTick ();
			} else {
				hideTick ();
			}
		}

		public void showTick(bool bAnim = false)
		{
			mTick.SetActive (true);
			if (bAnim) {
				mTick.transform.localScale = new Vector2 (0.1f, 0.1f);
				mTick.transform.DOScale (1f, 1f)
					.SetEase (Ease.OutBounce);
			}
		}

		void hideTick()
		{
			mTick.SetActive (false);
		}
	}
}
