using UnityEngine;
using DG.Tweening;

/// <summary>
/// this script produce toast
/// </summary>
public class ToastScript : MonoBehaviour {
	public delegate void ToastCallback();
	public ToastCallback myCallback;
	public UnityEngine.UI.Text middleText;

	private UnityEngine.UI.Image border;
	private AudioSource mAudioSource;
	private Vector3 oriPos;

	private void Awake() {
		border = GetComponent<UnityEngine.UI.Image>();
		oriPos = transform.localPosition;
		mAudioSource = GetComponent<AudioSource>();
	}

	/// <summary>
	/// Show the specified message.
	/// message : what you want to show, height : how far the toast moves up, callback : if it is set, the toast can be clicked and stays longer.
	/// </summary>
	public void show(string message, int height = 0, ToastCallback callback = null) {
		this.gameObject.SetActive(true);
		middleText.text = message;

		// Kills running fades so a toast shown mid-hide does not finish hiding and deactivate
		// itself.
		middleText.DOKill ();
		border.DOKill ();

		// Starts from the stored spot each time so repeated shows do not stack their upward moves.
		transform.localPosition = oriPos;
		transform.DOLocalMoveY (height, 0.3f).SetRelative().SetEase (Ease.OutSine);

		// Zero duration sets the text fully transparent at once, so the fade-in starts from
		// nothing.
		middleText.CrossFadeAlpha(0, 0, false);
		border.color = new Color (border.color.r, border.color.g, border.color.b, 0);

		middleText.CrossFadeAlpha (1f, 0.6f, false);
        border.DOFade(0.94f, 0.8f).SetEase(Ease.OutSine);
        myCallback = callback;
		bool bClickHide = callback != null;
		float waitTime = bClickHide ? 10 : 4;
		UnityEngine.UI.Button myBtn = GetComponent<UnityEngine.UI.Button> ();
		myBtn.interactable = bClickHide;
		if (bClickHide) {
			// Drops the listener of a previous toast so only the current callback fires.
			myBtn.onClick.RemoveAllListeners ();
			myBtn.onClick.AddListener (() => {
				myCallback();
				hide ();
			});

			mAudioSource.Play ();
		}

		// Cancels the timer of an earlier toast so a new one gets its full time on screen.
		CancelInvoke ("hide");
		Invoke ("hide", waitTime);
    }


    /// <summary>
    /// dissapear with ease.
    /// </summary>
    private void hide() {
		// Stops the fade-in so it cannot fight the fade-out when the toast is clicked early.
		middleText.DOKill ();
		border.DOKill ();

		middleText.CrossFadeAlpha(0, 0.6f, false);
        border.DOFade(0, 1).SetEase(Ease.InSine).OnComplete (() => {
            this.gameObject.SetActive(false);
        });
    }
}
