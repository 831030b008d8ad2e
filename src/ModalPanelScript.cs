/*
 * Shows a modal dialog with labelled buttons. On enable it bounces the border in and fades a black
 * backdrop up to about 0.78 alpha. show wires each button to buttonDown, which plays a sound,
 * stores the pressed name and starts easeOut. Escape reaches easeOut through
 * Utility.myEscapeCallbacks without setting a name. When the shrink ends, over hides the panel and
 * removes easeOut from the escape list.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// this script control modal panel.
/// </summary>
public class ModalPanelScript : MonoBehaviour {
	public Transform border;
	public UnityEngine.UI.Text textContent;
	public GameObject[] mBtns;
    public BtnCallback myCallback;
    private string mBtnName;


    private UnityEngine.UI.Image background;
    private void Awake() {
        background = GetComponent<UnityEngine.UI.Image>();
    }

    private void OnEnable() {
        easeIn();
    }

    private void easeIn() {
		border.localScale = new Vector2 (0.9f, 0.9f);
		border.DOScale (1f, 0.4f).SetEase (Ease.OutBounce);
        background.color = new Color(Color.black.r, Color.black.g, Color.black.b, 0);
        background.DOFade(0.78431374f, 0.4f);
    }


    private void easeOut() {
        // A second press during the shrink restarts it, so over runs once.
        border.DOKill();
        background.color = new Color(Color.black.r, Color.black.g, Color.black.b, 0.78431374f);
        background.DOFade(0, 0.2f);
        border.DOScale(0, 0.2f).OnComplete(()=> {
            over();
        });
    }

    private void over() {
		// Escape-key closes leave mBtnName empty, so the callback runs only for real button
		// presses.
		if (myCallback != null && !string.IsNullOrEmpty(mBtnName)) {
            myCallback(mBtnName);
        }
        this.gameObject.SetActive(false);
        Utility.myEscapeCallbacks.Remove(easeOut);
    }

    /// <summary>
    ///  produce modal panel.
    /// </summary>
    /// <param name="btns">Button names.</param>
    /// <param name="callback">Callback.</param>
    /// <param name="content">Content text.</param>
    public void show(List<string> btns, BtnCallback callback, string content) {
		myCallback = callback;

		// Names beyond mBtns.Length are dropped, and buttons past the last name keep their earlier
		// label and listener.
		int i = 0;
		foreach(string btnName in btns) {
			if (i < mBtns.Length) {
				GameObject g = mBtns [i];
				// Clearing first keeps listeners from earlier show calls from stacking up on the
				// same button.
				g.GetComponent<UnityEngine.UI.Button> ().onClick.RemoveAllListeners ();
				g.GetComponent<UnityEngine.UI.Button> ().onClick.AddListener (() => {
					buttonDown (btnName);
				});
				g.GetComponentInChildren<UnityEngine.UI.Text> (true).text = btnName;
				i++;
			}
		}

		textContent.text = content;

        // Cleared on every show so a name from the previous dialog is never reported again.
        mBtnName = string.Empty;
        gameObject.SetActive(true);
        // Added as the newest entry, which GameControllerScript.Update calls first on Escape, so
        // this panel closes before anything opened earlier.
        Utility.myEscapeCallbacks.Add(easeOut);
    }


    public void buttonDown(string str) {
		GetComponent<AudioSource> ().Play ();
        mBtnName = str;
        easeOut();
	}


    public delegate void BtnCallback(string btnName);
}
