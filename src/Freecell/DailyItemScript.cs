/*
 * Drives one card of the daily challenge panel. It binds by mItemIndex to an entry of Global's
 * mDailyItems, counts progress toward that entry after each finished game, and renders its text,
 * progress slider, reward and buttons. checkCom updates the item and sets mIsNewCom when the item
 * has just completed; the next syncToDailyItem reads that flag to grant the reward experience and
 * animate the ticks, then clears it. flipAndRefresh runs a two-stage flip that re-renders at the
 * halfway point. The play and renew buttons go through the modal panel, and a renewal stores this
 * index on the daily panel before showing a video.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

namespace Freecell
{
	public class DailyItemScript : MonoBehaviour 
	{
		public Text mTextMain;
		public DailySliderAndTickScript mSliderAndTick;
		public Slider mSlider;
		public Text mTextCom;
		public Text mTextReward;
		public DailyItemBottomBtnScript mBottomBtns;

		public DailyOverviewItemScript mOverviewItem;

		public LevelTopPanelScript mLevelTopPanel;

		public GameControllerScript mGameController;
		public DailyPanelScript mDailyPanel;
		public ModalPanelScript mModalPanel;

		public int mItemIndex;

		public AudioClip mAudioClip_flip2;
		AudioSource mAudioSource;

		DailyItem mDailyItem;

		bool mIsNewCom = false;

		// Use this for initialization
		void Awake ()
		{
			mAudioSource = GetComponent<AudioSource> ();
		}
		
		void Start ()
		{
		
		}

		/// <summary>
		/// Binds lazily on first use; if mItemIndex is past the end of the list, mDailyItem stays
		/// null.
		/// </summary>
		void checkDailyItem()
		{
			if (mDailyItem == null) {
				List<DailyItem> dailyItems = Global.getInstance ().mDailyItems;
				if (mItemIndex < dailyItems.Count) {
					mDailyItem = dailyItems [mItemIndex];
				}
			}
		}

		/// <summary>
		/// Returns true only on the call that completes the item. For win items, a game counts only
		/// if the item's condition holds: time and moves must not exceed mCT_para, no undo may have
		/// been used, and cards moved at a time must not exceed mCT_para.
		/// </summary>
		public bool checkCom(int gameCode, int timeUsed, int moves)
		{

			checkDailyItem ();

			// Cleared on each call so only this game's outcome is reported.
			mIsNewCom = false;

			if (mDailyItem.mEDIT == DailyItem.eDailyItemType.EDIT_WinSpecific
				|| mDailyItem.mEDIT == DailyItem.eDailyItemType.EDIT_WinRandom) {
				
				bool conditionSatisfied = true;

				if (mDailyItem.mEDIT_CT == DailyItem.eDITConditionType.EDIT_Condition_Time) {
					if (timeUsed > mDailyItem.mCT_para) {
						conditionSatisfied = false;
					}
				} else if (mDailyItem.mEDIT_CT == DailyItem.eDITConditionType.EDIT_Condition_Move) {
					if (moves > mDailyItem.mCT_para) {
						conditionSatisfied = false;
					}
				} else if (mDailyItem.mEDIT_CT == DailyItem.eDITConditionType.EDIT_Condition_WithoutUndo) {
					if (Global.getInstance().m_undoUsedPerLevel > 0) {
						conditionSatisfied = false;
					}
				} else if (mDailyItem.mEDIT_CT == DailyItem.eDITConditionType.EDIT_Condition_CardsAtATime) {
					if (Global.getInstance().m_cardsAtATimePerLevel > mDailyItem.mCT_para) {
						conditionSatisfied = false;
					}
				}

				if (conditionSatisfied) {

					if (mDailyItem.mCom == false) {
						// For a specific-win item, mParas is laid out as [n, code1, done1, ...,
						// codeN, doneN]; for example, [2, 101, 0, 205, 1] lists game 101 still
						// open and game 205 already won.
						List<int> paras = mDailyItem.mParas;
						int iPara = 0;

						if (mDailyItem.mEDIT == DailyItem.eDailyItemType.EDIT_WinSpecific) {
							int nSpePara = paras [iPara++];
							for (int i = 0; i < nSpePara; ++i) {
								int paraGC = paras [iPara++];
								int paraFinished = paras [iPara++];

								if (gameCode == paraGC) {
									if (paraFinished == 0) {
										mDailyItem.mCom_Cur += 1;

										// Flagging the pair as done keeps a replay of the same
										// game code from counting twice; the write goes into the
										// item's own list, because paras refers to mParas.
										paras [iPara - 1] = 1;

										// Completion is an exact match, so the item is marked only
										// on the win that brings mCom_Cur up to mCom_Total.
										if (mDailyItem.mCom_Cur == mDailyItem.mCom_Total) {
											mDailyItem.mCom = true;
											mIsNewCom = true;
										}
									}
								}
							}
						} else if (mDailyItem.mEDIT == DailyItem.eDailyItemType.EDIT_WinRandom) {
							// Any win that meets the condition counts, whatever the game code.
							mDailyItem.mCom_Cur += 1;
							
							if (mDailyItem.mCom_Cur == mDailyItem.mCom_Total) {
								mDailyItem.mCom = true;
								mIsNewCom = true;
							}
						}
					}
				}
			} else if (mDailyItem.mEDIT == DailyItem.eDailyItemType.EDIT_MoveToFoundation) {
				// This branch never advances mCom_Cur; it only turns a counter that has already
				// reached the total into completion.
				if (mDailyItem.mCom == false) {
					if (mDailyItem.mCom_Cur == mDailyItem.mCom_Total) {
						mDailyItem.mCom = true;
						mIsNewCom = true;
					}
				}
			}

			return mIsNewCom;
		}

		public bool isDailyCom()
		{
			checkDailyItem ();
			return (mDailyItem.mCom);
		}

		public void renewDaily()
		{
			mDailyItem.genOneItem ();
		}

		/// <summary>
		/// Builds the condition phrase for the main text, which stays empty when there is no
		/// condition. The time limit is compared in the same units as timeUsed but shown in whole
		/// minutes by integer division: 300 shows 5, and 90 shows 1.
		/// </summary>
		string genSubConStr()
		{
			string subConStr = string.Empty;

			if (mDailyItem.mEDIT_CT == DailyItem.eDITConditionType.EDIT_Condition_None) {
			} else if (mDailyItem.mEDIT_CT == DailyItem.eDITConditionType.EDIT_Condition_Time) {
				int min = mDailyItem.mCT_para / 60;
				subConStr = string.Format (Global.getInstance ().getString ("DI_Time"), min);
			} else if (mDailyItem.mEDIT_CT == DailyItem.eDITConditionType.EDIT_Condition_Move) {
				subConStr = string.Format (Global.getInstance ().getString ("DI_Move"), mDailyItem.mCT_para);
			} else if (mDailyItem.mEDIT_CT == DailyItem.eDITConditionType.EDIT_Condition_WithoutUndo) {
				subConStr = Global.getInstance ().getString ("DI_WithoutUndo");
			} else if (mDailyItem.mEDIT_CT == DailyItem.eDITConditionType.EDIT_Condition_CardsAtATime) {
				subConStr = string.Format (Global.getInstance ().getString ("DI_CardsAtATime"), mDailyItem.mCT_para);
			}

			return (subConStr);
		}

		/// <summary>
		/// Re-renders the card from the item. The buttons default to all of them when a video is
		/// available and to play only otherwise, and the slider and reward text are shown; the
		/// branches below then hide what a case does not use.
		/// </summary>
		public void syncToDailyItem()
		{
			checkDailyItem ();

			mSliderAndTick.showSlider ();
			mTextReward.gameObject.SetActive (true);
			List<string> vecAds = AdManager.getInstance ().mArrayAvails_video;
			int nAds = vecAds.Count;
			if (nAds > 0) {
				mBottomBtns.showAll ();
			} else {
				mBottomBtns.showPlay ();
			}

			string mainStr = string.Empty;

			int iPara = 0;
			if (mDailyItem.mEDIT == DailyItem.eDailyItemType.EDIT_None) {
				mainStr = Global.getInstance().getString("Empty");
				mSliderAndTick.hide ();
				mTextReward.gameObject.SetActive (false);
				mBottomBtns.hideAll ();
			} else if (mDailyItem.mEDIT == DailyItem.eDailyItemType.EDIT_WinSpecific) {
				string numStr = string.Empty;
				// Walks the same [n, code, done, ...] layout and greys won codes with a rich-text
				// color tag; for example, [2, 101, 0, 205, 1] gives " #101,<color=#808080ff>
				// #205</color>".
				int nVecPara = mDailyItem.mParas[iPara++];
				for(int i = 0; i < nVecPara; ++i) 
				{
					if(i > 0) {
						numStr += ",";
					}

					int paraGC = mDailyItem.mParas[iPara++];

					int paraWin = mDailyItem.mParas[iPara++];
					if(paraWin == 0) {
						numStr += " #" + paraGC.ToString();
					} else {
						numStr += "<color=#808080ff> #"+ paraGC.ToString() + "</color>";
					}
				}

				// Passing the literal "{0}" as the second argument leaves a placeholder in the
				// result, which the next Format fills with the condition phrase.
				mainStr = string.Format (Global.getInstance ().getString ("DI_WinSpe"), numStr, "{0}");

				string subConStr = genSubConStr ();
				mainStr = string.Format (mainStr, subConStr);


			} else if (mDailyItem.mEDIT == DailyItem.eDailyItemType.EDIT_WinRandom) {
				// Uses the plural template only when more than one win is needed.
				if(mDailyItem.mCom_Total > 1) {
					mainStr = string.Format (Global.getInstance ().getString ("DI_WinRans"), mDailyItem.mCom_Total, "{0}");
				} else {
					mainStr = Global.getInstance().getString ("DI_WinRan");
				}

				string subConStr = genSubConStr ();
				mainStr = string.Format (mainStr, subConStr);
			} else if (mDailyItem.mEDIT == DailyItem.eDailyItemType.EDIT_MoveToFoundation) {
				string cardStr = string.Empty;

				// Here mParas is [0, rank] for any suit or [type, suit] otherwise; ranks 11 to 13
				// show as J, Q and K, and lower ranks show as their number.
				int type = mDailyItem.mParas[iPara++];
				if(type == 0) {  // any suit
					int rank = mDailyItem.mParas[iPara++];

					string rankStr = string.Empty;
					if(rank <= 10) {
						rankStr = rank.ToString();
					} else if(rank == 11) {
						rankStr = "J";
					} else if(rank == 12) {
						rankStr = "Q";
					} else if(rank == 13) {
						rankStr = "K";
					}

					// Only totals of 1 and 5 have any-suit wording; any other total leaves cardStr
					// empty.
					if(mDailyItem.mCom_Total == 1) {
						cardStr = Global.getInstance().getString("DI_Any") + " <size=30>" + rankStr + "</size>";
					} else if(mDailyItem.mCom_Total == 5) {
						cardStr = Global.getInstance().getString("DI_Five") + " <size=30>" + rankStr + "</size>";
					}
				} else {  // 1 suit
					int suit = mDailyItem.mParas[iPara++];
					cardStr = mDailyItem.mCom_Total.ToString() + " <size=36>" + mDailyItem.getSuitByIndex(suit).ToString() + "</size>";
				}

				
				mainStr = string.Format (Global.getInstance ().getString ("DI_MTF"), cardStr, "{0}");

				string subConStr = genSubConStr ();
				mainStr = string.Format (mainStr, subConStr);
			}

			// Progress shows only for multi-step items; for example, 2 of 5 gives "2/5" and a
			// slider value of 0.4. The float cast keeps the division from truncating to 0.
			if (mDailyItem.mCom_Total > 1) {
				mTextCom.text = string.Format ("{0}/{1}", mDailyItem.mCom_Cur, mDailyItem.mCom_Total);
				mSlider.value = mDailyItem.mCom_Cur / (float)mDailyItem.mCom_Total;
			} else {
				mSliderAndTick.hide();
			}

			mTextReward.text = Global.getInstance ().getString (mDailyItem.mCom ? "DI_Earned" : "DI_Reward") + mDailyItem.mReward.ToString ();

			mTextMain.text = mainStr;

			// The reward is added only when checkCom has just completed the item. Clearing
			// mIsNewCom afterward keeps later refreshes from paying it again or replaying the tick
			// animation.
			if (mDailyItem.mCom) {
				if(mIsNewCom) {
					mLevelTopPanel.addExp(mDailyItem.mReward);
				}

				mSliderAndTick.showTick (mIsNewCom);

				mBottomBtns.hideAll();

				mOverviewItem.showTick(mIsNewCom);

				mIsNewCom = false;
			} else {
				mOverviewItem.showNum();
			}
		}

		public void flipAndRefresh()
		{
			// A flip already in progress is not restarted. The angles are zeroed so that this
			// first half-turn runs from 0 to 180 degrees over 0.8 seconds, and flipHalf finishes
			// the full revolution.
			if (!DOTween.IsTweening (transform)) {
				mAudioSource.Play ();

				transform.eulerAngles = Vector3.zero;
				transform.DORotate (new Vector3 (180f, 0f, 0f), 0.8f, RotateMode.Fast)
					.SetRelative ()
						.SetEase (Ease.Linear)
					.OnComplete (()=>flipHalf());
			}
		}

		/// <summary>
		/// Runs after the first half-turn: it re-renders the card, plays the second sound and turns
		/// a further 180 degrees relative to the current angle.
		/// </summary>
		void flipHalf()
		{
			syncToDailyItem ();

			mAudioSource.PlayOneShot (mAudioClip_flip2);

			transform.DORotate (new Vector3 (180f, 0f, 0f), 0.8f, RotateMode.Fast)
				.SetRelative ()
					.SetEase (Ease.Linear);
		}

		public void playBtn()
		{
			checkDailyItem ();
			
			// A deal in progress would be replaced, so the player first confirms with Cancel or
			// Redeal.
			if (mGameController.isStatePlaying ()) {
				List<string> vecNames = new List<string>();
				vecNames.Add(Global.getInstance().getString("Cancel"));
				vecNames.Add(Global.getInstance().getString("Redeal"));
				mModalPanel.show(vecNames, playBtnCB, Global.getInstance().getString("DI_DealInProgress"));
			} else {
				gotoDeal();
			}
		}

		void playBtnCB(string btnName)
		{
			// The modal passes back the pressed button's localized label, so it is matched against
			// the same string.
			if (btnName == Global.getInstance ().getString ("Redeal")) {
				gotoDeal ();
			}
		}

		void gotoDeal()
		{
			// Specific-win items deal the first code whose done flag is 0; if every code is done,
			// no new deal is set up but the panel still hides. Other item types set a random game
			// code before resetting.
			checkDailyItem ();

			if(mDailyItem.mEDIT == DailyItem.eDailyItemType.EDIT_WinSpecific) {
				int iPara = 0;
				int paraSize = mDailyItem.mParas[iPara++];
				for(int i = 0; i < paraSize; ++i) {
					int paraGC = mDailyItem.mParas[iPara++];
					int paraWin = mDailyItem.mParas[iPara++];

					if(paraWin == 0) {
						Global.getInstance().m_gameCode = paraGC;
						mGameController.reset();
						break;
					}
				}
			} else {
				Global.getInstance().genGameCodeAndSet (Global.eGameCodeType.EGCT_Random);
				mGameController.reset ();
			}

			mDailyPanel.hide ();
		}

		public void renewBtn()
		{
			checkDailyItem ();

			List<string> vecNames = new List<string>();
			vecNames.Add(Global.getInstance().getString("Cancel"));
			vecNames.Add(Global.getInstance().getString("Watch"));
			mModalPanel.show(vecNames, renewBtnCB, Global.getInstance().getString("DI_Renew"));
		}

		void renewBtnCB(string btnName)
		{
			if (btnName == Global.getInstance ().getString ("Watch")) {
				List<string> vecAds = AdManager.getInstance ().mArrayAvails_video;
				int nAds = vecAds.Count;
				if (nAds > 0) {
					// The daily panel keeps this index so that its video-finished handler renews
					// this item; the first available video is the one shown.
					mDailyPanel.mVideoRenewIndex = mItemIndex;
					AdManager.getInstance().showVideo(vecAds[0]);
				}
			}
		}
	}
}
