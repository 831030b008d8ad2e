/*
 * Shows a paged list of played game codes, newest first, with each code's saved draw-one and
 * draw-three results, and lets the player replay one of them. Awake creates as many rows as fit
 * the details area. show moves paging to the end of the played list and calls nextPage, which
 * steps backward through it, while prePage steps forward again. Each page is copied into
 * m_vecCode, and refreshContent reads two record files per code, fills a row and wires its click
 * to redealGame. redealGame opens the bottom menu and stores the code for the menu callback, which
 * resets the game.
 */
namespace Klondike {
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    public class DetailsPanelScript : MonoBehaviour {
        public RectTransform mDetails;

        public GameObject detailItemPrefab;

        /// <summary>
        /// Rows created once in Awake and reused on every page; its Count is the page size.
        /// </summary>
        private List<DetailItemScript> mListItems = new List<DetailItemScript>();

        public GameObject mTextEmpty;

        public Button btnPrev;

        public Button btnNext;

        public Freecell.BottomMenuScript m_bottomMenu;

        public GameControllerScript m_gameController;

        public StatisticsPanelScript m_statisticsPanel;

        /// <summary>
        /// A page shows indexes from m_rightIndex down to, but not including, m_leftIndex;
        /// m_leftIndex of -1 means the oldest code is on the page.
        /// </summary>
        private int m_leftIndex;
        private int m_rightIndex;

        /// <summary>
        /// Codes on the current page, newest first.
        /// </summary>
        private List<int> m_vecCode = new List<int>();
        /// <summary>
        /// Set by redealGame and read later by redealGameBtnCallback, since the menu callback
        /// receives only the button label.
        /// </summary>
        private int m_codeTemp;
        private int m_drawParaTemp;

        private void Awake() {
            // Rows go from the top edge downward, 86 units apart, while room remains. For a height
            // of 430, posY runs 215, 129, 43, -43 and stops because -43 is not above -43, giving
            // four rows.
            float detailsHeight = this.mDetails.rect.height;
            float posY = (detailsHeight / 2.0f);
            GameObject newDetail = GameObject.Instantiate(this.detailItemPrefab, this.mDetails);
            newDetail.transform.rotation = this.mDetails.rotation;
            newDetail.transform.localScale = this.mDetails.localScale;
            newDetail.transform.localPosition = new Vector3(0, posY, 0);
            mListItems.Add(newDetail.GetComponent<DetailItemScript>());
            while (posY > -detailsHeight / 2.0f + 172f) {
                posY -= 86f;
                GameObject nextDetail = GameObject.Instantiate(this.detailItemPrefab, this.mDetails);
                nextDetail.transform.rotation = this.mDetails.rotation;
                nextDetail.transform.localScale = this.mDetails.localScale;
                nextDetail.transform.localPosition = new Vector3(0, posY, 0);
                mListItems.Add(nextDetail.GetComponent<DetailItemScript>());
            }
        }

        public void show() {
            List<int> vecCodePlayed = Global.getInstance().m_vecGameCodePlayed;

            // Both indexes start at the last index so the first nextPage shows the newest codes.
            // With 12 codes and 4 rows, nextPage sets right 11 and left 7, which shows 11 to 8.
            this.m_rightIndex = vecCodePlayed.Count - 1;
            this.m_leftIndex = this.m_rightIndex;

            this.gameObject.SetActive(true);
            this.btnNext.interactable = false;
            this.btnPrev.interactable = false;

            foreach (DetailItemScript script in mListItems) {
                script.gameObject.SetActive(false);
            }

            // With no codes, nextPage returns at once, so only this text shows and both buttons
            // stay disabled.
            this.mTextEmpty.SetActive(vecCodePlayed.Count == 0);
            nextPage();

            // Paired with the Remove in hide so the escape key closes the panel while it is open.
            Utility.myEscapeCallbacks.Add(hide);
        }

        public void hide() {
            Utility.myEscapeCallbacks.Remove(hide);
            Global.getInstance().showABigAd();

            this.gameObject.SetActive(false);
        }

        public void nextPage() {
            List<int> vecCodePlayed = Global.getInstance().m_vecGameCodePlayed;
            if (vecCodePlayed.Count == 0) {
                return;
            }

            // The old exclusive bound becomes the new top. Continuing the example, the next page
            // is right 7 and left 3, which shows 7 to 4, then right 3 and left -1 after the clamp,
            // which shows 3 to 0.
            this.m_rightIndex = this.m_leftIndex;
            this.m_leftIndex -= mListItems.Count;
            if (this.m_leftIndex < 0) {
                this.m_leftIndex = -1;
            }

            this.m_vecCode.Clear();
            for (var i = this.m_rightIndex; i > this.m_leftIndex; i--) {
                this.m_vecCode.Add(vecCodePlayed[i]);
            }

            this.refreshContent();
        }

        public void prePage() {
            List<int> vecCodePlayed = Global.getInstance().m_vecGameCodePlayed;
            if (vecCodePlayed.Count == 0) {
                return;
            }

            // Forward move: the current top becomes the new exclusive bound. From right 3 and left
            // -1 this gives left 3 and right 7. The clamp keeps right at the last index.
            this.m_leftIndex = this.m_rightIndex;
            this.m_rightIndex += mListItems.Count;
            if (this.m_rightIndex > vecCodePlayed.Count - 1) {
                this.m_rightIndex = vecCodePlayed.Count - 1;
            }

            this.m_vecCode.Clear();
            for (var i = this.m_rightIndex; i > this.m_leftIndex; i--) {
                this.m_vecCode.Add(vecCodePlayed[i]);
            }

            this.refreshContent();
        }

        private void refreshContent() {
            // Next stays enabled while older codes remain below the page, and Prev while newer
            // codes remain above it.
            this.btnNext.interactable = this.m_leftIndex >= 0;

            List<int> vecCodePlayed = Global.getInstance().m_vecGameCodePlayed;
            this.btnPrev.interactable = this.m_rightIndex < vecCodePlayed.Count - 1;

            for (var i = 0; i < this.mListItems.Count; i++) {
                DetailItemScript item = this.mListItems[i];
                item.gameObject.SetActive(false);
                if (i < this.m_vecCode.Count) {
                    item.gameObject.SetActive(true);
                    item.disableAll();

                    Button btnItem = item.gameObject.GetComponent<Button>();
                    // Rows are reused across pages, so the listener from an earlier page is
                    // removed before a new one is added.
                    btnItem.onClick.RemoveAllListeners();

                    // Adds 1 when a draw-one record exists and 3 when a draw-three record exists,
                    // so 4 means both. redealGame turns 1, 3 and 4 into its buttons.
                    var btnPara = 0;
                    int gameCode = this.m_vecCode[i];

                    var fileName1 = Global.getInstance().getRecordFileNameByCode(gameCode, 1);
                    BufferSonic bs1 = new BufferSonic();
                    bs1.Load(fileName1);

                    List<int> vecData1 = new List<int>();
                    if (!bs1.Empty()) {
                        // A record file holds a count followed by that many int vectors. The first
                        // vector whose first element equals the code is used, and its first five
                        // values fill the row.
                        var recordCount = bs1.ReadInt();
                        for (var loop = 0; loop < recordCount; loop++) {
                            List<int> vecDataTemp = bs1.ReadIntVector();
                            if (vecDataTemp.Count > 0 && vecDataTemp[0] == gameCode) {
                                vecData1 = vecDataTemp;
                                break;
                            }
                        }
                    }

                    if (vecData1.Count > 0) {
                        item.setTexts_draw1(vecData1[0], vecData1[1], vecData1[2], vecData1[3], vecData1[4]);
                        btnPara++;
                    }

                    var fileName3 = Global.getInstance().getRecordFileNameByCode(gameCode, 3);
                    BufferSonic bs3 = new BufferSonic();
                    bs3.Load(fileName3);
                    List<int> vecData3 = new List<int>();
                    if (!bs3.Empty()) {
                        var recordCount = bs3.ReadInt();
                        for (var loop = 0; loop < recordCount; loop++) {
                            List<int> vecDataTemp = bs3.ReadIntVector();
                            if (vecDataTemp.Count > 0 && vecDataTemp[0] == gameCode) {
                                vecData3 = vecDataTemp;
                                break;
                            }
                        }
                    }

                    if (vecData3.Count > 0) {
                        item.setTexts_draw3(vecData3[0], vecData3[1], vecData3[2], vecData3[3], vecData3[4]);
                        btnPara += 3;
                    }

                    if (btnPara > 0) {
                        // gameCode and btnPara are declared inside the loop body, so each row's
                        // delegate keeps its own values.
                        btnItem.onClick.AddListener(
                            delegate() {
                                this.redealGame(gameCode, btnPara);
                            }
                        );
                    }
                }
            }
        }

        private void redealGame(int gameCode, int drawPara) {
            List<string> vecBtns = new List<string>();
            // The labels contain the localized DrawOne or DrawThree text, which is what
            // redealGameBtnCallback looks for with Contains.
            var szLeft = (Global.getInstance().getString("NewReplay") + "(" + Global.getInstance().getString("DrawOne") + ")");
            var szRight = (Global.getInstance().getString("NewReplay") + "(" + Global.getInstance().getString("DrawThree") + ")");

            if (drawPara == 1) {
                vecBtns.Add(szLeft);
            } else if (drawPara == 3) {
                vecBtns.Add(szRight);
            } else if (drawPara == 4) {
                vecBtns.Add(szLeft);
                vecBtns.Add(szRight);
            }

            var szText = string.Format(Global.getInstance().getString("LevelCode"), gameCode);
            this.m_bottomMenu.show(vecBtns, redealGameBtnCallback, szText);

            this.m_codeTemp = gameCode;
            this.m_drawParaTemp = drawPara;
        }

        private void redealGameBtnCallback(string btnName) {
            // The code and draw count are stored in Global before reset is called, and then the
            // statistics panel and this panel are closed. A label containing neither string does
            // nothing.
            if (btnName.Contains(Global.getInstance().getString("DrawOne"))) {
                Global.getInstance().m_gameCode = this.m_codeTemp;
                Global.getInstance().drawCardsOnce = 1;
                this.m_gameController.reset();
                this.m_statisticsPanel.hide();
                this.hide();
            } else if (btnName.Contains(Global.getInstance().getString("DrawThree"))) {
                Global.getInstance().m_gameCode = this.m_codeTemp;
                Global.getInstance().drawCardsOnce = 3;
                this.m_gameController.reset();
                this.m_statisticsPanel.hide();
                this.hide();
            }
        }

    }

}
