/*
 * Shows the level, experience within the level, a title and a progress slider, and animates
 * experience gains. addExp stores the new total at once and flies a "+N" label to the counter,
 * then animateSch fills the bar about once per frame. A full bar calls lvUpAnimate, which
 * recomputes the level and resumes filling through lvUpOver until the gain is used up, ending in
 * refreshUI. isAddingExp stays true throughout and is read by the top panel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Klondike {
	public class LevelUIScript : MonoBehaviour {
		public Text text_lv;
		public Text text_exp;
		public Text text_designation;
		public Text text_addExp;
		public AudioClip audioClip_levelexpin;

		public bool isAddingExp;
		private AudioSource mAudioSource_levelUp;
		private AudioSource mAudioSource_levelProgress;

		private Slider mSlider;

		//set by refreshUI()
		private int curExp;
		private int levelUpExp;
		private int lv;
		//set when addExp()
		private int shouldAddExp;
		//set when addExp()
		private int leftAddExp;
		private int curTolExp;

		private void Awake() {
			this.mSlider = this.GetComponent<Slider>();
			AudioSource[] myAudios = this.GetComponents<AudioSource>();
			// The object needs two AudioSource components: the first plays the level-up and gain
			// sounds, the second the progress sound.
			this.mAudioSource_levelUp = myAudios[0];
			this.mAudioSource_levelProgress = myAudios[1];
		}

		public void refreshUI() {
			int exp = Global.getInstance().getExp();
			this.refreshValues(exp);
			this.text_addExp.gameObject.SetActive(false);
			this.isAddingExp = false;
			this.text_lv.text = string.Format("Lv. {0}", lv);
			this.text_exp.text = string.Format("{0}/{1}", curExp, levelUpExp);
			this.mSlider.value = (float)curExp / levelUpExp;
			this.text_designation.text = Global.getInstance().getString(this.getLvName(this.lv));
		}

		private string getLvName(int level) {
			int lvType = 1;
			// Levels 1 to 4 map to themselves, 5 to 24 share a title per two levels, and 25 up get
			// 14: level 10 gives 4 + 6 / 2 = 7, so key Lv7.
			if(level <= 4) {
				lvType = level;
			} else if(level <= 24) {
				lvType = 4 + (level - 4) / 2;
			} else {
				lvType = 14;
			}
			return string.Format("Lv{0}", lvType);
		}

		/// <summary>
		/// Subtracts each level's cost from the total until it goes negative, leaving lv, the
		/// remainder curExp and that level's cost levelUpExp; costs grow by 50 below level 10, by
		/// 100 below 15, then by 200. For 120 exp, 120 - 100 leaves 20 at level 2 and 20 - 150 goes
		/// negative, so the result is level 2 at 20/150.
		/// </summary>
		private void refreshValues(int exp) {
			this.lv = 1;
			bool over = false;

			while(true) {				
				if(this.lv < 10) {
					levelUpExp = 100 + (this.lv - 1) * 50; 
				} else if(this.lv < 15) {
					levelUpExp = 500 + (this.lv - 10) * 100;
				} else {
					levelUpExp = 1000 + (this.lv - 15) * 200;
				}
				// The check sits after the cost formula so the last pass computes levelUpExp for
				// the final level before leaving.
				if(over) {
					break;
				}
				curExp = exp;
				exp -= levelUpExp;
				
				if (exp >= 0) {
					this.lv++;
				} else {
					over = true;
				}
			}

			if(levelUpExp <= 0) {
				levelUpExp = 100;
			}
		}

		public void addExp(int addExp) {
			this.isAddingExp = true;
			shouldAddExp = addExp;
			this.leftAddExp = addExp;
			int exp = Global.getInstance().getExp();
			curTolExp = exp;
			Global.getInstance().setExp(exp + addExp);
			this.mAudioSource_levelUp.PlayOneShot(this.audioClip_levelexpin);

			this.text_addExp.gameObject.SetActive(true);
			this.text_addExp.text = string.Format("+{0}", addExp);
			this.text_addExp.color = new Color(this.text_addExp.color.r, this.text_addExp.color.g, this.text_addExp.color.b, 1.0f);
			this.text_addExp.transform.localPosition = new Vector2(16, 0);
			this.text_addExp.transform.localScale = new Vector2(0, 0);
			Sequence mySequence = DOTween.Sequence();
			mySequence.Append(this.text_addExp.transform.DOScale(1.1f, 0.8f).SetEase(Ease.OutBounce));
			mySequence.Append(this.text_addExp.transform.DOLocalMoveX(this.text_exp.transform.localPosition.x, 1.0f).SetEase(Ease.OutSine).SetDelay(0.2f).OnComplete(animateBar));
			mySequence.Append(this.text_addExp.DOFade(0.0f, 1.0f));
		}

		private void animateBar() {
			if (!this.IsInvoking("animateSch")) {
				this.mAudioSource_levelProgress.Play();
				this.InvokeRepeating("animateSch", 1.0f / 60.0f, 1.0f / 60.0f);
			}
		}

		private void animateSch() {
			float progress = Time.deltaTime / 1.0f;
			// Each tick adds the gain times the frame time, at least 1: a gain of 60 at 1/60 s
			// adds 1 per tick. The step is then capped by what the level and the gain have left.
			int addProgress = (int)(shouldAddExp * progress);
			if (addProgress <= 0) {
				addProgress = 1;
			}
			if (this.curExp + addProgress > levelUpExp) {
				addProgress = levelUpExp - this.curExp;
			}

			if (this.leftAddExp - addProgress < 0) {
				addProgress = this.leftAddExp;
			}

			this.curExp += addProgress;
			this.curTolExp += addProgress;
			this.leftAddExp -= addProgress;
			this.text_exp.text = string.Format("{0}/{1}", curExp, levelUpExp);
			this.mSlider.value = (float)curExp / levelUpExp;

			// A full bar is checked first, so a gain that exactly fills a level still plays the
			// level-up.
			if (this.curExp == levelUpExp) {
				this.CancelInvoke("animateSch");
				this.mAudioSource_levelProgress.Stop();
				this.lvUpAnimate();
			} else if (this.leftAddExp <= 0) {
				this.CancelInvoke("animateSch");
				this.mAudioSource_levelProgress.Stop();
				this.isAddingExp = false;
			}
		}

		// bar animates to full and get level up
		private void lvUpAnimate() {
			curExp = 0;
			// Recomputing from the running total gives the new level, its cost and any amount
			// already past it.
			refreshValues(curTolExp);
			this.mAudioSource_levelUp.Play();
			this.text_lv.text = string.Format("Lv. {0}", lv);

			string curDesignationName = Global.getInstance().getString(this.getLvName(lv));
			if (!this.text_designation.text.Equals(curDesignationName)) {
				this.text_designation.text = curDesignationName;
				Sequence mySequence = DOTween.Sequence();
				mySequence.Append(this.text_designation.transform.DOScale(1.5f, 1.3f).SetEase(Ease.OutSine));
				mySequence.Append(this.text_designation.transform.DOScale(1.0f, 1.0f).SetEase(Ease.InSine));
			}

			this.text_lv.transform.localScale = new Vector2(0, 0);
			this.text_lv.transform.DOScale(1.0f, 2.0f).SetEase(Ease.OutBounce).OnComplete(() => {
				this.lvUpOver();
			});
		}

		private void lvUpOver() {
			if(this.leftAddExp > 0) {
				this.mAudioSource_levelProgress.Play();
				this.InvokeRepeating("animateSch", 1.0f / 60.0f, 1.0f / 60.0f);
			} else {
				this.refreshUI();
			}
		}
	}
}
