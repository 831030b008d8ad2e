/*
 * Slides the panel up by its own height, or back to where it started, with a 0.4 second tween, and
 * keeps the current state in mIsUp.
 */
using UnityEngine;
using DG.Tweening;

namespace Freecell
{
    public class StatusPanelScript : MonoBehaviour
    {
        private Vector3 oriPos;
        private RectTransform rectTrans;
        public bool mIsUp = false;
        private void Awake()
        {
            rectTrans = transform as RectTransform;
            oriPos = rectTrans.localPosition;
        }

        private void Start()
        {
        }

        public void moveStatus( bool isUp )
        {
            // A request that arrives while the panel is sliding is dropped, not queued, so mIsUp
            // keeps matching the tween that was last started.
            if (DOTween.IsTweening(rectTrans))
            {
                return;
            }
            if (mIsUp != isUp)
            {
                mIsUp = isUp;
                rectTrans.DOLocalMove(new Vector2(oriPos.x, mIsUp ? oriPos.y + rectTrans.rect.height : oriPos.y), 0.4f)
                    .SetEase(Ease.OutSine);
            }
        }

    }

}
