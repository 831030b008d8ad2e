/*
 * Hosts the daily challenge panel. On enable it starts a once-per-second countdown to the end of
 * the day, re-renders every item and updates the all-complete bonus. When Global reports that the
 * dailies are due, it also renews them and flips the cards one after another. show registers the
 * escape handler and ad listeners, and hide eases out, with over unregistering them before
 * deactivating. After a game, checkComAll feeds the result to every item and pays the bonus when
 * the last one completes, and a finished video renews the item whose index was stored in
 * mVideoRenewIndex.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Freecell
{
	public class DailyPanelScript : MonoBehaviour 
	{
		public Text mText_timeleft;
		long mTimeLeft;

		public Transform mBorder;

		public DailyItemScript[] mDailyItems;

		public DailyOverviewBonusScript mDailyOverviewBonus;

		public LevelTopPanelScript mLevelTopPanel;

		Image mBackground;

		int mRenewItemIndex;

		AudioSource mAudioSource;

		/// <summary>
		/// -1 means no renewal is waiting for a video to finish.
		/// </summary>
		public int mVideoRenewIndex = -1;

		// Use this for initialization
		void Awake ()
		{
			mBackground = GetComponent<Image> ();

			mAudioSource = GetComponent<AudioSource> ();
		}

		void OnEnable ()
		{
			TimeSpan timeSpan = Global.getInstance ().spanNowToEndOfDay ();
			mTimeLeft = timeSpan.Ticks;
			// The guard keeps a re-enable from stacking a second repeating timer.
			if(!IsInvoking ("timeCount")) {
				InvokeRepeating ("timeCount", 0f, 1f);
			}

			easeIn ();

			foreach (var item in mDailyItems) {
				item.syncToDailyItem ();
			}

			mDailyOverviewBonus.check ();

			if(Global.getInstance().isDailyShouldRenew()) {
				Global.getInstance().renewDaily();
				// Cards flip 0.5 seconds apart, starting with index 0, and the chain ends by
				// re-checking the bonus.
				mRenewItemIndex = 0;
				CancelInvoke("renewItemSch");
				Invoke("renewItemSch", 0.5f);
			}
		}

		void OnDisable ()
		{
			CancelInvoke ("timeCount");
		}

		public void testRenewDaily()
		{
			AdManager.getInstance ().showInters ("admob");
		}

		// checkComAll

		public bool checkComAll(int gameCode, int timeUsed, int moves)
		{
			// Every item is checked, even after one completes, so each one records this game. The
			// bonus is scheduled only when some item has just completed and all items are now
			// complete, so it is paid once, one second later.
			bool bChanged = false;
			bool bAllCom = true;
			foreach(var item in mDailyItems) {
				if(item.checkCom(gameCode, timeUsed, moves)) {
					bChanged = true;
				}

				if(!item.isDailyCom()) {
					bAllCom = false;
				}
			}

			if(bChanged && bAllCom) {
				Invoke ("addBonus", 1f);
			}

			return (bChanged);
		}

		void addBonus()
		{
			mDailyOverviewBonus.showTick (true);
			mLevelTopPanel.addExp (1000);
			mAudioSource.Play ();
		}

		void renewItemSch()
		{
			if (mRenewItemIndex >= mDailyItems.Length) {
				mDailyOverviewBonus.check();
				return;
			}

			mDailyItems [mRenewItemIndex].flipAndRefresh ();
			mRenewItemIndex++;
			Invoke("renewItemSch", 0.5f);
		}

		void easeIn()
		{
			mBorder.localScale = new Vector2 (0.9f, 0.9f);
			mBorder.DOScale (1f, 0.4f)
				.SetEase (Ease.OutBounce);

			// The background fades from transparent black to alpha 200/255 while the border
			// bounces from 0.9 to full size.
			mBackground.color = new Color (Color.black.r, Color.black.g, Color.black.b, 0);
			mBackground.DOFade (200f / 255f, 0.4f);
		}

		void easeOut()
		{
			mBackground.color = new Color (Color.black.r, Color.black.g, Color.black.b, 200f/255f);	
			mBackground.DOFade (0f, 0.2f);

			mBorder.DOScale (0f, 0.2f)
				.OnComplete (()=>over());
		}

		void over()
		{
			// Unregisters only while the panel is still active, so the listeners and escape
			// handler are not removed twice.
			if (gameObject.activeSelf) {
				Utility.myEscapeCallbacks.Remove (hide);
				
				AdManager.getInstance ().bannerCount (false);
				AdManager.getInstance ().mEventVideoChange.RemoveListener (onVideoChange);
				AdManager.getInstance ().mEventVideoFin.RemoveListener (onVideoFin);
				
				gameObject.SetActive (false);
			}
		}

		public void show()
		{
			Utility.myEscapeCallbacks.Add (hide);

			AdManager.getInstance ().bannerCount (true);

			AdManager.getInstance().mEventVideoChange.AddListener(onVideoChange);
			AdManager.getInstance().mEventVideoFin.AddListener(onVideoFin);

			AdManager.getInstance ().checkVideo ();

			gameObject.SetActive (true);

			onVideoChange ();
		}

		public void hide()
		{
			easeOut ();
		}

		void onVideoChange()
		{
			List<string> vecAds = AdManager.getInstance ().mArrayAvails_video;
			int nAds = vecAds.Count;
			foreach (var item in mDailyItems) {
				if (nAds > 0) {
					if (!item.isDailyCom ()) {
						item.mBottomBtns.showAll ();
					}
				} else {
					item.mBottomBtns.showPlay ();
				}
			}
		}

		void onVideoFin()
		{
			if (mVideoRenewIndex >= 0 && mVideoRenewIndex <= mDailyItems.Length) {
				mDailyItems[mVideoRenewIndex].renewDaily();
				mDailyItems[mVideoRenewIndex].flipAndRefresh();
				mVideoRenewIndex = -1;
			}
		}


		void timeCount()
		{
			// One second is subtracted before drawing, so the first tick at enable already shows
			// one second less, and the text stops updating once the count reaches zero. For
			// example, 3 h 5 min 9 s shows as 03:05:09.
			mTimeLeft -= TimeSpan.TicksPerSecond;

			if (mTimeLeft > 0) {
				TimeSpan timeSpan = new TimeSpan (mTimeLeft);

				mText_timeleft.text = String.Format ("{0:D2}:{1:D2}:{2:D2}", 
					timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);

				AdManager.getInstance ().checkVideo ();
			}
		}
	}
}
