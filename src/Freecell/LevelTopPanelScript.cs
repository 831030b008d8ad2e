/*
 * Slides this banner down to show one experience gain at a time. addExp either starts a gain or
 * queues the amount if LevelUIScript's isAddingExp is already set. Starting a gain refreshes the
 * level UI, sets isAddingExp and slides the panel down by its own height. When the slide ends, the
 * amount goes to LevelUIScript.addExp. A checkHide poll, starting after 5 s and repeating every
 * 0.4 s, waits for isAddingExp to clear, then starts the next queued amount or slides the banner
 * back after a 2 s delay.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace Freecell
{
    public class LevelTopPanelScript : MonoBehaviour
    {
        public LevelUIScript level;
        List<int> listShouldAddExp = new List<int>();
        Vector3 oriPos;
        AudioSource mAudioSource;
        void Awake()
        {
            mAudioSource = this.GetComponent<AudioSource>();
        }
        void Start()
        {
            // Captured in Start so both slides are measured from the resting position that layout
            // produced.
            oriPos = this.transform.localPosition;
        }

        public void addExp(int addexp)
        {
            this.transform.SetAsLastSibling();
            if (!level.isAddingExp)
            {
                RectTransform mRect = (RectTransform)this.transform;
                level.refreshUI();
                level.isAddingExp = true;
                // Stops a pending slide-back so it does not run against the slide down.
                DOTween.Kill(this.transform);
                // The sound plays only when the banner starts from rest, not when it is still
                // lowered from the previous gain.
                if ( this.transform.localPosition.y == oriPos.y )
                {
                    this.mAudioSource.Play();
                }
                this.transform.DOLocalMoveY(oriPos.y-mRect.rect.height, 1.0f).SetEase(Ease.OutSine).OnComplete(delegate {
                    level.addExp(addexp);
                });

                // Cancelling first keeps a single poll running; when checkHide starts a queued
                // gain, this re-arms it.
                CancelInvoke("checkHide");
                InvokeRepeating("checkHide", 5.0f, 0.4f);
            }
            else
            {
                listShouldAddExp.Add(addexp);
            }

        }
        void checkHide()
        {
            if (!level.isAddingExp)
            {
                CancelInvoke("checkHide");
                if (listShouldAddExp.Count > 0)
                {
                    // Queued gains run in arrival order. addExp reads the element before it is
                    // removed.
                    addExp(listShouldAddExp[0]);
                    listShouldAddExp.RemoveAt(0);
                }
                else
                {
                    this.transform.DOLocalMoveY(oriPos.y, 1.0f).SetEase(Ease.OutSine).SetDelay(2.0f);
                }
            }

        }
    }
}
