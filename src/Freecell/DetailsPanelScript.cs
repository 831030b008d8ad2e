/*
 * Shows a paged list of played games, newest first, using a fixed pool of row items built once in
 * Awake. Each page covers the indexes of Global's m_vecGameCodePlayed from m_rightIndex down to,
 * but not including, m_leftIndex; nextPage moves toward older games and prePage toward newer ones.
 * Each visible row loads its game's record from file and, when clicked, offers to redeal that game
 * through the bottom menu. hide unregisters the escape handler that show added.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Freecell
{
	public class DetailsPanelScript : MonoBehaviour
	{
		public RectTransform mDetails;
		public GameObject detailItemPrefab;
		public GameObject mTextEmpty;

		public Button btnPrev;
		public Button btnNext;

		public BottomMenuScript m_bottomMenu;

		public GameControllerScript m_gameController;

		public StatisticsPanelScript m_statisticsPanel;
		// Use this for initialization
		List<DetailItemScript> mListItems = new List<DetailItemScript>();
		void Awake ()
		{
			// Rows are stacked 64 units apart, from the top edge down to 128 units above the
			// bottom, so their number depends on the container height; for example, a height of
			// 640 gives rows from 320 down to -192, nine in all.
			float fHeight = mDetails.rect.height;
			float fHeightHalf = fHeight / 2;
			
			float posY = fHeightHalf;
			
			GameObject insObj = Instantiate (detailItemPrefab, mDetails);
			insObj.transform.rotation = mDetails.rotation;
			insObj.transform.localScale = mDetails.localScale;
			insObj.transform.localPosition = new Vector3(0, posY, 0);

			mListItems.Add(insObj.GetComponent<DetailItemScript>());

			while (posY > -(fHeightHalf - 64 * 2)) {
				posY -= 64;

				insObj = Instantiate (detailItemPrefab, mDetails);
				insObj.transform.rotation = mDetails.rotation;
				insObj.transform.localScale = mDetails.localScale;
				insObj.transform.localPosition = new Vector3(0, posY, 0);

				mListItems.Add(insObj.GetComponent<DetailItemScript>());
			}
		}

		List<int> m_vecCode = new List<int>();
		int m_leftIndex;
		int m_rightIndex;
		public void show ()
		{
			List<int> vecGameCodePlayed = Global.getInstance().m_vecGameCodePlayed;
			// Both indexes start at the newest entry so that the nextPage call below yields the
			// first page.
			m_rightIndex = vecGameCodePlayed.Count - 1;
			m_leftIndex = m_rightIndex;

			gameObject.SetActive (true);

			btnNext.interactable = false;
			btnPrev.interactable = false;

			foreach(var item in mListItems) {
				item.gameObject.SetActive(false);
			}
			mTextEmpty.SetActive (vecGameCodePlayed.Count == 0);

			nextPage ();

			Utility.myEscapeCallbacks.Add (hide);
		}

		public void hide ()
		{
			Utility.myEscapeCallbacks.Remove (hide);

			Global.getInstance ().showABigAd ();

			gameObject.SetActive (false);
		}
		public void nextPage()
		{
			List<int> vecGameCodePlayed = Global.getInstance().m_vecGameCodePlayed;
			if (vecGameCodePlayed.Count == 0) {
				return;
			}

			// With 20 codes and nine rows, the first page shows 19 down to 11, the next 10 down to
			// 2, and the last 1 and 0. On the last page m_leftIndex is clamped to -1, which also
			// disables the next button.
			m_rightIndex = m_leftIndex;
			m_leftIndex -= mListItems.Count;
			if (m_leftIndex < 0) {
				m_leftIndex = -1;
			}

			m_vecCode.Clear ();
			for(int i = m_rightIndex; i > m_leftIndex; i--){
				m_vecCode.Add (vecGameCodePlayed[i]);
			}

			refreshContent ();
		}

		public void prePage()
		{
			List<int> vecGameCodePlayed = Global.getInstance().m_vecGameCodePlayed;
			if (vecGameCodePlayed.Count == 0) {
				return;
			}

			// Reverses nextPage: the old right edge becomes the exclusive left edge, and the new
			// right edge is clamped to the newest index.
			m_leftIndex = m_rightIndex;
			m_rightIndex += mListItems.Count;
			if (m_rightIndex > vecGameCodePlayed.Count - 1) {
				m_rightIndex = vecGameCodePlayed.Count - 1;
			}

			m_vecCode.Clear ();
			for(int i = m_rightIndex; i > m_leftIndex; i--){
				m_vecCode.Add (vecGameCodePlayed[i]);
			}

			refreshContent ();
		}

		void refreshContent()
		{
			btnNext.interactable = m_leftIndex >= 0;
			
			List<int> vecGameCodePlayed = Global.getInstance().m_vecGameCodePlayed;
			btnPrev.interactable = m_rightIndex < vecGameCodePlayed.Count - 1;

			for(int i = 0; i < mListItems.Count; i++) {
				
				DetailItemScript detailItem = mListItems[i];
				detailItem.gameObject.SetActive(false);

				if(i < m_vecCode.Count) {
					int gameCode = m_vecCode[i];
					
					// The record file holds a count followed by that many int vectors, and the one
					// starting with this game code is used, laid out as [code, score, time, moves,
					// played times]. A missing or unmatched record leaves the row hidden.
					string strFileName = Global.getInstance().getRecordFileNameByCode(gameCode);
					BufferSonic buffer = new BufferSonic ();
					buffer.Load (strFileName);
					List<int> vecData = new List<int>();
					if(!buffer.Empty()) {
						int n = buffer.ReadInt();
						for(int j = 0; j < n; j++) {
							List<int> vecDataTemp = buffer.ReadIntVector();
							if(vecDataTemp.Count > 0 && vecDataTemp[0] == gameCode) {
								vecData = vecDataTemp;
								break;
							}
						}
					}

					if(vecData.Count > 0) {
						detailItem.gameObject.SetActive(true);
						detailItem.setTexts(vecData[0], vecData[1], vecData[2], vecData[3], vecData[4]);
						
						
						Button btn = detailItem.gameObject.GetComponent<Button>();
						// Rows are reused across pages, so old listeners are removed first;
						// vecData is declared per row, so each handler redeals its own code.
						btn.onClick.RemoveAllListeners();
						btn.onClick.AddListener(delegate{redealGame(vecData[0]);});
					}
				}
			}
		}

		int m_codeTemp;
		void redealGame(int gameCode)
		{
			List<string> vecNames = new List<string>();
			vecNames.Add(Global.getInstance().getString("NewReplay"));

			string strConent = string.Format (Global.getInstance ().getString ("LevelCode"), gameCode);

			m_bottomMenu.show(vecNames, redealGameBtnCallback, strConent, false);
			// Kept for the menu callback, which receives only the pressed button's label.
			m_codeTemp = gameCode;
		}

		void redealGameBtnCallback(string btnName)
		{
			if (Global.getInstance ().getString ("NewReplay") == btnName) {
				Global.getInstance ().m_gameCode = m_codeTemp;
				m_gameController.reset ();

				m_statisticsPanel.hide ();
				hide ();
			}
		}
	}
}
