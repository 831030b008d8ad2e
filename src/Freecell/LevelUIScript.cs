/*
 * Shows the level, experience bar and title, and animates gains. refreshUI derives all of them
 * from the total experience held in Global. addExp saves the new total at once, plays a "+n"
 * label, and then animateBar ticks the bar up about 60 times a second through animateSch. When the
 * bar fills, lvUpAnimate recomputes the level from the running total and pops the level text.
 * lvUpOver then resumes ticking or redraws the panel. isAddingExp stays true from addExp until the
 * gain ends, and the top panel reads it to queue gains.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Freecell
{
    public class LevelUIScript : MonoBehaviour
    {
        public Text text_lv;
        public Text text_exp;
        public Text text_designation;
        public Text text_addExp;

        public AudioClip audioClip_levelexpin;

        private AudioSource mAudioSource_levelUp;
        private AudioSource mAudioSource_levelProgress;

        private Slider mSlider;
        private int curExp;
        private int levelUpExp;
        private int lv;
        private int shouldAddExp;
        private int leftAddExp;
        private int curTolExp;
        public bool isAddingExp;


        void Awake()
        {
            mSlider = this.GetComponent<Slider>();
            // Needs at least two AudioSources on this object: the first plays gain and level-up
            // sounds, the second the progress loop.
            AudioSource[] audioSources = this.GetComponents<AudioSource>();
            mAudioSource_levelUp = audioSources[0];
            mAudioSource_levelProgress = audioSources[1];
        }

        public void refreshUI()
        {
            int exp = Global.getInstance().getExp();
            refreshValues(exp);
            text_addExp.gameObject.SetActive(false);
            isAddingExp = false;
            text_lv.text = string.Format("Lv. {0}", lv);
            text_exp.text = string.Format("{0}/{1}", curExp, levelUpExp);
            // levelUpExp is always at least 100 after refreshValues, so this never divides by
            // zero.
            mSlider.value = curExp / (float)levelUpExp;
            text_designation.text = Global.getInstance().getString(getLvName(lv));
        }
        /// <summary>
        /// Levels 1-4 map to titles 1-4, and levels 5-24 use integer halving: level 5 gives 4,
        /// level 6 gives 5 and level 24 gives 14. Higher levels stay at 14.
        /// </summary>
        string getLvName(int level)
        {
            int id = 1;
            if (level <= 4)
            {
                id = level;
            }
            else if (level <= 24)
            {
                id = 4 + (level - 4 ) / 2;
            }
            else
            {
                id = 14;
            }
            return string.Format("Lv{0}", id);
        }
        /// <summary>
        /// Subtracts each level's threshold until the total runs short. Thresholds are 100 to 500
        /// in steps of 50 for levels 1-9, 500 to 900 for levels 10-14, and 1000 plus 200 per level
        /// from 15. For exp 260: 260-100 gives level 2, 160-150 gives level 3, and 10-200 goes
        /// negative, so the result is level 3 at 10/200.
        /// </summary>
        void refreshValues(int exp)
        {
            lv = 1;
            bool over = false;
            while (true)
            {
                if (lv < 10)
                {
                    levelUpExp = 100 + (lv - 1) * 50;
                }
                else if (lv < 15)
                {
                    levelUpExp = 500 + (lv - 10) * 100;
                }
                else
                {
                    levelUpExp = 1000 + (lv - 15) * 200;
                }
                // Once over is set, the next pass recomputes the same threshold for the unchanged
                // lv and exits.
                if (over)
                {
                    break;
                }
                curExp = exp;
                exp -= levelUpExp;
                if (exp >= 0)
                {
                    lv++;
                }
                else
                {
                    over = true;
                }

            }
            if (levelUpExp <= 0)
            {
                levelUpExp = 100;
            }
        }


        public void addExp(int addExp)
        {
            isAddingExp = true;
            shouldAddExp = addExp;
            leftAddExp = addExp;
            int exp = Global.getInstance().getExp();
            curTolExp = exp;
            // The total is saved before any animation, so the stored experience is final even if
            // the display is interrupted.
            Global.getInstance().setExp(exp + addExp);

            mAudioSource_levelUp.PlayOneShot(audioClip_levelexpin);

            text_addExp.gameObject.SetActive(true);
            text_addExp.text = string.Format("+{0}", addExp);
            // Resets alpha, position and scale, because the previous gain left the label faded out
            // and moved.
            text_addExp.color = new Color(text_addExp.color.r, text_addExp.color.g, text_addExp.color.b, 1);
            text_addExp.transform.localPosition = new Vector2(16, 0);
            text_addExp.transform.localScale = new Vector2(0, 0);
            Sequence s = DOTween.Sequence();
            s.Append(text_addExp.transform.DOScale(1.1f, 0.8f).SetEase(Ease.OutBounce));
            // The bar starts filling only once the label reaches the exp text. The fade runs after
            // that.
            s.Append(text_addExp.transform.DOLocalMoveX(text_exp.transform.localPosition.x, 1f).SetEase(Ease.OutSine).SetDelay(0.2f).OnComplete(() =>
            {
                animateBar();

            }));
            s.Append(text_addExp.DOFade(0, 1));
        }

        void animateBar()
        {
            // Prevents a second repeating tick if a bar animation is already running.
            if (!IsInvoking("animateSch"))
            {
                mAudioSource_levelProgress.Play();

                InvokeRepeating("animateSch", 1.0f / 60, 1.0f / 60);
            }
        }
        void animateSch()
        {
            float weight = Time.deltaTime / 1.0f;
            // The step is the gain times the frame time, so a gain takes about one second of
            // ticks. For example, a gain of 600 at 0.02 s per frame adds 12 per tick, and small
            // gains fall back to 1.
            int addOnce = (int)(shouldAddExp * weight);
            if (addOnce <= 0)
                addOnce = 1;
            // Clamped so the bar stops exactly at the level threshold and never adds more than
            // remains.
            if (curExp + addOnce > levelUpExp)
            {
                addOnce = levelUpExp - curExp;
            }
            if (leftAddExp - addOnce < 0)
            {
                addOnce = leftAddExp;
            }
            curExp += addOnce;
            curTolExp += addOnce;
            leftAddExp -= addOnce;
            text_exp.text = string.Format("{0}/{1}", curExp, levelUpExp);
            mSlider.value = curExp / (float)levelUpExp;
            // A full bar is checked first. If the gain fills it exactly, lvUpOver later finds
            // nothing left and calls refreshUI, which clears isAddingExp.
            if (curExp == levelUpExp)
            {
                CancelInvoke("animateSch");
                mAudioSource_levelProgress.Stop();
                lvUpAnimate();
            }
            else if (leftAddExp <= 0)
            {
                CancelInvoke("animateSch");
                mAudioSource_levelProgress.Stop();
                isAddingExp = false;
            }

        }

        void lvUpAnimate()
        {
            curExp = 0;
            // The running total has just crossed a threshold, so this yields the next level with
            // curExp 0.
            refreshValues(curTolExp);
            mAudioSource_levelUp.Play();
            text_lv.text = string.Format("Lv. {0}", lv);
            string curDesignationName = Global.getInstance().getString(getLvName(lv));
            // The title animates only when it changes. Going from level 5 to 6 changes Lv4 to Lv5,
            // but going from 6 to 7 keeps Lv5.
            if (!text_designation.text.Equals(curDesignationName))
            {
                text_designation.text = curDesignationName;
                # region 称号变化动画
                Sequence s = DOTween.Sequence();
                s.Append(text_designation.transform.DOScale(1.5f, 1.3f).SetEase(Ease.OutSine));
                s.Append(text_designation.transform.DOScale(1, 1).SetEase(Ease.InSine));
                # endregion
            }


            text_lv.transform.localScale = new Vector2(0, 0);
            text_lv.transform.DOScale(1, 2f).SetEase(Ease.OutBounce).OnComplete(() =>
            {
                lvUpOver();
            });
        }


        /// <summary>
        /// animateSch was cancelled before the level-up, so restarting it here cannot double the
        /// tick. When nothing is left, refreshUI redraws from the saved total and clears
        /// isAddingExp.
        /// </summary>
        void lvUpOver()
        {
            if (leftAddExp > 0)
            {
                mAudioSource_levelProgress.Play();

                InvokeRepeating("animateSch", 1.0f / 60, 1.0f / 60);
                return;
            }
            refreshUI();
        }
    }
}
