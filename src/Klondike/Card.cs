/*
 * Binds a card value to a RectTransform that has front, back and hint-glow children, and animates
 * it. flip shows the face by hiding the back child, hintGlow pulses the glow image in an endless
 * fade loop, and getPriority ranks cards by value and height. The trans setter must run before
 * flip or hintGlow can do anything, since both check the child references it looks up; clearCard
 * unbinds them and resets the value to -1.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace Klondike {
	class Card {
		public int card;
		public Vector2 tarPos;
		public bool isFront;
		private RectTransform _trans;
		public Transform trans_cardF;
		private Transform trans_cardB;
		private Transform trans_hintglow;
		private Sequence mtSeq;

		public Card() {
			clearCard();
		}

		/// <summary>
		/// Assigning a transform looks up its children, shows the back and hides the glow, so a
		/// newly bound card looks face-down whatever isFront holds.
		/// </summary>
		public RectTransform trans {
			get {
				return this._trans;
			}
			set {
				this._trans = value;
				if (this._trans != null) {
					this.trans_cardF = this._trans.Find("cardfront");
					trans_cardB = this._trans.Find("cardback");
					trans_hintglow = this._trans.Find("hintglow");
					if (trans_cardB) {
						trans_cardB.gameObject.SetActive(true);
					}
					if (trans_hintglow) {
						trans_hintglow.gameObject.SetActive(false);
					}
				} else {
					trans_cardB = null;
					trans_hintglow = null;
				}
			}
		}

		public void clearCard() {
			this.card = -1;
			this.trans = null;
			this.trans_cardB = null;
			this.trans_hintglow = null;
			this.tarPos = Vector2.zero;
			this.isFront = false;
		}

		public int getPriority() {
			int pri = 0;
			if (trans != null) {
				// Height outweighs the value: card 5 at local y 1.5 gives 5 - 150 = -145.
				pri = this.card - (int)(trans.localPosition.y * 100);
			}
			return pri;
		}

		public void hintGlow(bool isShow) {
			if (null != this.trans_hintglow) {
				if (isShow) {
					this.trans_hintglow.gameObject.SetActive(true);
					Image hintImage = this.trans_hintglow.GetComponent<Image>();
					if (null != this.mtSeq) {
						this.mtSeq.Kill();
					}
					hintImage.DOKill();
					// Alpha starts at zero so each loop fades in over 0.6 s and out over 0.4 s.
					hintImage.color = new Color(hintImage.color.r, hintImage.color.g, hintImage.color.b, 0.0f);
					this.mtSeq = DOTween.Sequence();
					mtSeq.Append(hintImage.DOFade(1.0f, 0.6f));
					mtSeq.Append(hintImage.DOFade(0.0f, 0.4f));
					mtSeq.SetLoops(-1);
					mtSeq.OnComplete(() => {
						this.trans_hintglow.gameObject.SetActive(false);
					});
				} else {
					this.trans_hintglow.gameObject.SetActive(false);
				}
			}
		}

		public void flip(bool isShow, bool bAnim = true) {
			// isFront is stored even when no transform is bound.
			this.isFront = isShow;

			if(null != this.trans && null != this.trans_cardB) {
				// Which side shows is read from the back child, not from isFront, so a repeated
				// call asking for the side already shown does nothing.
				bool showsFront = !this.trans_cardB.gameObject.activeSelf;
				if(isShow != showsFront) {
					this.trans.DOKill();
					// Killing the running tween and zeroing the rotation keeps a half-finished
					// flip from leaving the card tilted.
					this.trans.eulerAngles = Vector3.zero;
					if(isShow) {
						if(bAnim) {
							// Turn 90 degrees edge-on, swap the back visibility while the face is
							// invisible, then turn back flat.
							trans.DORotate(new Vector3(0.0f, 90.0f, 0.0f), 0.2f).SetRelative().SetEase(Ease.Linear).OnComplete(() => {
								trans_cardB.gameObject.SetActive(false);
								trans.DORotate(new Vector3(0.0f, -90.0f, 0.0f), 0.2f).SetRelative().SetEase(Ease.Linear);
							});
						}
						else {
							trans_cardB.gameObject.SetActive(false);
						}
					}
					else {
						if(bAnim) {
							trans.DORotate(new Vector3(0.0f, -90.0f, 0.0f), 0.2f).SetRelative().SetEase(Ease.Linear).OnComplete(() => {
								trans_cardB.gameObject.SetActive(true);
								trans.DORotate(new Vector3(0.0f, 90.0f, 0.0f), 0.2f).SetRelative().SetEase(Ease.Linear);
							});
						}
						else {
							trans_cardB.gameObject.SetActive(true);
						}
					}
				}
			}
		}
	}
}
