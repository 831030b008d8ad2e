/*
 * Switches the play and renew buttons: showAll and hideAll set both, while showPlay leaves only
 * play visible.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Freecell
{
    public class DailyItemBottomBtnScript : MonoBehaviour
    {
		public GameObject mBtnPlay;
		public GameObject mBtnRenew;
		public void showAll()
		{
			mBtnPlay.SetActive(true);
			mBtnRenew.SetActive(true);
		}
		public void hideAll()
		{
            mBtnPlay.SetActive(false);
            mBtnRenew.SetActive(false);
		}
		public void showPlay()
		{
            mBtnPlay.SetActive(true);
            mBtnRenew.SetActive(false);
		}
    }
}
