/*
 * Plays the win celebration. On enable it starts one randomly chosen particle system, and whenever
 * that one stops it picks another, avoiding a repeat where it can. show bounces in a localized win
 * label, and three seconds later the label starts blinking faster and faster. showContinue stops
 * the blink and switches to a looping fade of a tap-to-continue label. show and hide adjust the ad
 * manager's banner count, and hide does so only while the object is active.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

namespace Freecell
{
    public class WinningEffectScript : MonoBehaviour
    {
        public ParticleSystem[] pars;
        public GameObject winningLabel;

        private int preIndex = 0;
        private ParticleSystem activatedPar;

        private float blinkPer = 0;
        public bool isConShowing = false;
        public bool isOver = false;
        private void OnEnable()
        {
            activateOne();
        }

        private void Update()
        {
            // When a particle system stops on its own, the next pick starts, so effects keep
            // chaining while the object stays enabled.
            if (activatedPar != null && !activatedPar.isPlaying)
            {
                activateOne();
            }
		}
		
		private void activateOne()
		{
            int index = 0;
			for (int i = 0; i < 3; ++i)
			{
				// Integer Random.Range excludes its upper bound, so index lies in 0..Length-1. Up
				// to three tries avoid repeating the previous pick; after that a repeat is kept.
				index = Random.Range(0, pars.Length);
				if (index != preIndex)
				{
					break;
				}
			}
			// Every system is stopped first, so only the new pick plays.
			foreach (ParticleSystem par in pars)
			{
				par.Stop();
			}
			preIndex = index;
			activatedPar = pars[index].GetComponent<ParticleSystem>();
            activatedPar.Play();
        }

        public bool isActive()
        {
            return gameObject.activeInHierarchy;
        }

        public void show()
        {
            gameObject.SetActive(true);
            
            winningLabel.SetActive(true);
            Text label = winningLabel.GetComponent<Text>();
            // Stops the looping fade that showContinue started on an earlier win.
            label.DOKill();
            label.text = Global.getInstance().getString("Win");
            label.color = new Color(label.color.r, label.color.g, label.color.b, 1);
            // The scale starts again from zero so the bounce plays in full on every show.
            label.transform.localScale = new Vector2(0, 0);
		    label.transform.DOScale(1, 1).SetEase(Ease.OutBounce).OnComplete(()=> {
                // Invoke finds the method by its name, so renaming blinkLabel would keep the blink
                // from starting.
                Invoke("blinkLabel", 3f);
            });

            isConShowing = false;
            isOver = false;

            AdManager.getInstance().bannerCount(true);
        }

        public void hide()
        {
            if (gameObject.activeSelf)
            {
                AdManager.getInstance().bannerCount(false);
                gameObject.SetActive(false);
            }
        }

        public void blinkLabel()
        {
            winningLabel.SetActive(true);
            blinkPer = 0;
            StartCoroutine("blinkCouroutine");
        }

        private IEnumerator blinkCouroutine()
        {
            for (; ; )
            {
                // Each pass flips visibility, and the wait shrinks by 0.03 s per pass: 0.37 s
                // first, down to a floor of 0.08 s.
                winningLabel.SetActive(!winningLabel.activeSelf);

                blinkPer += 0.03f;
                if (blinkPer > 0.32f)
                {
                    blinkPer = 0.32f;
                }
                yield return new WaitForSeconds(0.4f - blinkPer);
            }
        }

        public void showContinue()
        {   
            isConShowing = true;
            
            // The coroutine is stopped by the same name it was started with. The pending
            // blinkLabel invoke is cancelled too, so the blink cannot start again later.
            StopCoroutine("blinkCouroutine");
            CancelInvoke("blinkLabel");
            winningLabel.SetActive(true);
            
            Text label = winningLabel.GetComponent<Text>();
            label.text = Global.getInstance().getString("TapToContinue");
            label.DOKill();

            label.color = new Color(label.color.r, label.color.g, label.color.b, 1);
            Sequence s = DOTween.Sequence();
            s.Append(label.DOFade(0, 0.4f).SetEase(Ease.OutSine));
            s.Append(label.DOFade(1, 0.4f).SetEase(Ease.OutSine));
            // The fade loops forever and targets the label, so DOKill on the label, as in show,
            // ends it.
            s.SetLoops(-1).SetTarget(label);
        }
    }

}
