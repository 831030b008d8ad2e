/*
 * Slides the experience panel down by its own height, then hands the gain to the level UI, queuing
 * gains that arrive while one is animating. After five seconds it polls every 0.4 s, starting the
 * next queued gain or, when none remain, sliding back up after two seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace Klondike {
    public class LevelTopPanelScript : MonoBehaviour {
		public LevelUIScript level;

		private Vector3 oriPos;
		private AudioSource mAudioSource;
		private List<int> listShouldAddExp = new List<int>();

		private void Awake() {
			this.mAudioSource = this.GetComponent<AudioSource>();
		}

		private void Start() {
			this.oriPos = this.transform.localPosition;
		}
		public void addExp(int addexp) {
			this.transform.SetAsLastSibling();
			if (!level.isAddingExp) {
				RectTransform mRect = (RectTransform)transform;
				this.level.refreshUI();
				this.level.isAddingExp = true;
				this.transform.DOKill(false);
				// The sound plays only when the panel starts from its resting place, not when it
				// is already lowered.
				if(this.transform.localPosition.y == this.oriPos.y) {
					this.mAudioSource.Play();
				}
				this.transform.DOLocalMoveY(this.oriPos.y - mRect.rect.height, 1.0f).SetEase(Ease.OutSine).OnComplete(() => {
					this.level.addExp(addexp);
				});
				this.CancelInvoke("checkHide");
				this.InvokeRepeating("checkHide", 5.0f, 0.4f);
			} else {
				this.listShouldAddExp.Add(addexp);
			}
		}

		private void checkHide() {
			if (!this.level.isAddingExp) {
				this.CancelInvoke("checkHide");
				if (this.listShouldAddExp.Count > 0) {
					this.addExp(this.listShouldAddExp[0]);
					this.listShouldAddExp.RemoveAt(0);
				}
				else {
					this.transform.DOLocalMoveY(this.oriPos.y, 1.0f).SetEase(Ease.OutSine).SetDelay(2.0f);
				}				
			}
		}
    }
}
