/*
 * Shows a full-screen promotion with a pulsing download button. show registers hide with the
 * escape callbacks, activates the panel, scales it in and fades the dark background up. hide
 * scales the panel to zero and fades the background out; over then deactivates it and unregisters.
 * noThankCB counts declines in PlayerPrefs and closes the panel. downloadCB sets that count to 999
 * and opens an external link.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Freecell
{
    public class PromotePanelScript : MonoBehaviour
    {
        public Transform mDownloadBtn;
        private Image mBackground;

        void Awake()
        {
            mBackground = this.GetComponent<Image>();
            Global.getInstance().runTween_heartBeat(mDownloadBtn);
        }
        public void show()
        {
            Utility.myEscapeCallbacks.Add(hide);
            this.gameObject.SetActive(true);
            easeIn();
        }

        public void hide()
        {
            easeOut();
        }

        void easeIn()
        {
            // Starts slightly shrunk, so the bounce ease settles it at full size.
            this.transform.localScale = new Vector2(0.9f, 0.9f);
            this.transform.DOScale(1f, 0.4f).SetEase(Ease.OutBounce);

            mBackground.color = new Color(Color.black.r, Color.black.g, Color.black.b, 0);
            mBackground.DOFade(0.8627451f, 0.4f);
        }

        void easeOut()
        {
            // The fade-out starts from a fixed alpha, whatever point the fade-in had reached.
            mBackground.color = new Color(Color.black.r, Color.black.g, Color.black.b, 0.78431374f);
            mBackground.DOFade(0.0f, 0.2f);

            this.transform.DOScale(0f, 0.2f).OnComplete(()=>
            {
                over();
            });
        }
        void over()
        {
            // The activeSelf guard means that when several hide calls finish, only the first
            // unregisters and deactivates.
            if ( this.gameObject.activeSelf )
            {
                Utility.myEscapeCallbacks.Remove(hide);
                this.gameObject.SetActive(false);
            }
        }

        public void noThankCB()
        {
            int showedTimes = PlayerPrefs.GetInt("Prefs_PromoteShowedTimes",0);
            showedTimes++;
            PlayerPrefs.SetInt("Prefs_PromoteShowedTimes", showedTimes);
            hide();
        }
        public void downloadCB()
        {
            // Unlike noThankCB, this leaves the panel open.
            PlayerPrefs.SetInt("Prefs_PromoteShowedTimes",999);
            string appUrl = string.Format("market://details?id={0}", "com.evretra.klondike");
            Application.OpenURL(appUrl);
        }
    }
}
