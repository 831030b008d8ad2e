/*
 * Shows a menu that slides up from the bottom. show stacks an optional settings button, one cloned
 * button per label and an optional title above the cancel button, then activates the object so
 * that OnEnable slides the panel in and fades the backdrop. A pressed button or the escape handler
 * runs easeOut, which slides the panel back down. Only when that slide ends does over pass the
 * chosen label to the callback, destroy the clones and hide the menu.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace Freecell
{
	public class BottomMenuScript : MonoBehaviour
	{
		public GameObject otherButton;//own
		public GameObject settingsBtn;//own
		public Transform titleTransform;//own
		public Transform bottom;//own
		public RectTransform cancelButton;//own
		/// <summary>
		/// Running top edge of the stack while show places items; after show it is the distance the
		/// panel slides in and out.
		/// </summary>
		private float itemHeightY;
		public BottomMenuScript.BtnCallback myCallback;
		private List<GameObject> listOtherBtns = new List<GameObject>();
		private string mBtnName;
		private Image background;


		#region Unity lifecycle

		void Awake()
		{
			background = GetComponent<Image>();
		}


		void Start()
		{
		}

		void Update()
		{
		}

		#endregion

		/// <summary>
		/// Wired to each cloned button. The label is kept until over runs after the slide-out, so
		/// the callback fires only then.
		/// </summary>
		public void buttonDown(string str)
		{
			GetComponent<AudioSource>().Play();
			mBtnName = str;
			easeOut();
		}


		//for show
		public void show(List<string> btns, BottomMenuScript.BtnCallback callback, string title = "", bool isSettings = false)
		{
			myCallback = callback;

			// Stacking starts 2 units above the cancel button's top edge; e.g. a cancel button at
			// y 10 with height 80 puts the first item at 92.
			itemHeightY = cancelButton.localPosition.y + cancelButton.rect.height + 2;

			settingsBtn.SetActive(isSettings);
			if (isSettings)
			{
				settingsBtn.transform.localPosition = new Vector2(settingsBtn.transform.localPosition.x, itemHeightY);
				RectTransform settingsRect = (RectTransform)settingsBtn.transform;
				itemHeightY += settingsRect.rect.height + 2;
			}


			foreach (var btnName in btns)
			{
				GameObject otherBtn = Instantiate(otherButton, bottom);
				otherBtn.transform.localPosition = new Vector3(cancelButton.localPosition.x, itemHeightY, cancelButton.localPosition.z);
				otherBtn.transform.rotation = cancelButton.rotation;
				otherBtn.transform.localScale = cancelButton.localScale;

				// The foreach variable is fresh on each pass, so each listener passes its own
				// label.
				otherBtn.GetComponent<Button>().onClick.AddListener(() => {
					buttonDown(btnName);
				});
				otherBtn.GetComponentInChildren<Text>(true).text = btnName;
				itemHeightY += 92;


				listOtherBtns.Add(otherBtn);
			}



			if (string.IsNullOrEmpty(title))
			{
				titleTransform.gameObject.SetActive(false);
			}
			else
			{
				titleTransform.GetComponentInChildren<Text>(true).text = title;
				titleTransform.gameObject.SetActive(true);

				titleTransform.localPosition = new Vector2(titleTransform.localPosition.x, itemHeightY);
				itemHeightY += 92;
			}

			// Cleared so that closing by escape, which never sets a label, does not fire an
			// earlier choice again.
			mBtnName = string.Empty;

			// itemHeightY must be final before this line, because activation runs OnEnable and
			// easeIn reads it.
			gameObject.SetActive(true);
			Utility.myEscapeCallbacks.Add(easeOut);
		}

		void OnEnable()
		{
			easeIn();
		}

		private void easeIn()
		{
			Vector3 oriPos = bottom.localPosition;
			bottom.localPosition = new Vector2(bottom.localPosition.x, oriPos.y - itemHeightY);
			bottom.DOLocalMove(oriPos, 0.3f).SetEase(Ease.OutSine);
			background.color = new Color(Color.black.r, Color.black.g, Color.black.b, 0f);
			background.DOFade(0.7843137f, 0.4f);
		}

		private void easeOut()
		{
			// A slide still running is finished first, so the resting position is read after it.
			// If that slide was the slide-out, the menu has already closed.
			bottom.DOKill(true);
			if (!gameObject.activeSelf)
			{
				return;
			}
			background.color = new Color(Color.black.r, Color.black.g, Color.black.b, 0.7843137f);
			background.DOFade(0, 0.2f);

			Vector3 oriPos = bottom.localPosition;
			bottom.DOLocalMove(new Vector2(bottom.localPosition.x, bottom.localPosition.y - itemHeightY), 0.3f).SetEase(Ease.OutSine).OnComplete(() => {
				// Restored so the next easeIn starts from the resting position rather than the
				// lowered one.
				bottom.transform.localPosition = oriPos;
				over();
			});
		}

		private void over()
		{
            // An empty label, as after escape, closes the menu without calling back.
            if (myCallback != null && !string.IsNullOrEmpty(mBtnName))
            {
                myCallback(mBtnName);
            }

			foreach (var otherBtn in listOtherBtns)
			{
				Destroy(otherBtn);
			}
			listOtherBtns.Clear();

			gameObject.SetActive(false);
			Utility.myEscapeCallbacks.Remove(easeOut);

		}

		public delegate void BtnCallback(string btnName);

	}
}
