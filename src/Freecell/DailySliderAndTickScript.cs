/*
 * Switches this indicator between a slider and a tick, activating itself on each show call, and
 * can pop the tick in with a bounce.
 */
using DG.Tweening;
using UnityEngine;

namespace Freecell
{
    public class DailySliderAndTickScript : MonoBehaviour
    {
        public GameObject mSlider;
        public GameObject mTick;

        public void showSlider()
        {
            gameObject.SetActive(true);
            mSlider.SetActive(true);
            mTick.SetActive(false);
        }

        public void showTick(bool bAnim = false)
        {
            gameObject.SetActive(true);
            mSlider.SetActive(false);
            mTick.SetActive(true);

            if (bAnim)
            {
                // The tick starts at one-tenth scale so the one-second DOTween scale to 1 bounces
                // up from nearly invisible.
                mTick.transform.localScale = new Vector2(0.1f, 0.1f);
                mTick.transform.DOScale(1f, 1f).SetEase(Ease.OutBounce);
            }
        }

        public void hide()
        {
            gameObject.SetActive(false);
        }
    }
}
