/*
 * Builds the FreeCell scene from code and returns its camera, main canvas and top canvas as three
 * root objects. Build creates the GameControllerScript first and fills its fields with the table
 * slots, the 52 cards, the top-bar labels, the status-bar buttons, the sound clips and the panels.
 * The controller is the object most panels are linked back to. The private helpers each fill one
 * panel and receive what it must reference, so Build's order matters: a helper that reads a gc
 * field runs only after that field is set. The button-sound listener is added last so it reaches
 * the top-canvas buttons built before it.
 */
using UnityEngine;
using UnityEngine.UI;
using Freecell;
using static Player.SceneKit;
using static Player.CommonPanels;

namespace Player
{
    // The FreeCell scene: the table (foundations, free cells, 8 columns, 52 cards), the top bar, the status bar and the panels.
    public static class FreecellScene
    {
        /// <summary>
        /// Card width and height in canvas pixels; colX steps the slots by 80, which leaves a
        /// 6-pixel gap between 74-wide cards.
        /// </summary>
        const float CW = 74, CH = 100;
        /// <summary>
        /// The statistics rows in display order; statisticsPanel makes one caption and one value
        /// text per entry, so an index here is the same index into m_textValues.
        /// </summary>
        static readonly string[] StatCaptions = { "Games played", "Games won", "Games lost", "Best score", "Fastest time", "Slowest time",
            "Average time", "Fewest moves", "Most moves", "Longest streak", "Current streak" };

        /// <summary>
        /// Returns the camera, the main canvas and the top canvas, in that order.
        /// </summary>
        public static GameObject[] Build()
        {
            // 568 is half the 1136-pixel height of the full-screen table and panels.
            var camera = Camera("Main Camera", 568);
            var canvas = Canvas("Canvas").transform;
            // The panels live on this second canvas; the controller is given a GraphicRaycaster
            // for each canvas below.
            var top = Canvas("CanvasTop").transform;
            var go = Node("GameController", canvas);
            go.AddComponent<AudioSource>();
            var gc = go.AddComponent<GameControllerScript>();
            gc.m_camera = camera;
            gc.m_GR = canvas.GetComponent<GraphicRaycaster>();
            gc.m_GR_top = top.GetComponent<GraphicRaycaster>();

            // The table: foundations on the left and free cells on the right (the left-hand layout swaps them), columns below.
            gc.m_cardPanel = Image("Table", canvas, 0, 0, 640, 1136);
            // Sprites carrying only a name; their order, Green, Blue, Red, matches the options of
            // the TableBg dropdown in settingsRow, and the table starts on the first one.
            gc.mPanelBgs = new[] { new Sprite { name = "Green" }, new Sprite { name = "Blue" }, new Sprite { name = "Red" } };
            gc.m_cardPanel.sprite = gc.mPanelBgs[0];
            var table = gc.m_cardPanel.transform;
            gc.m_transform_foundations = new RectTransform[4];
            gc.m_transform_freecells = new RectTransform[4];
            for (int i = 0; i < 4; ++i)
            {
                // Foundations take colX(0..3) and free cells colX(4..7) on one row, e.g.
                // Foundation0 at x -317 and FreeCell0 at colX(4) = 3; after Corner that x is the
                // slot's left edge.
                gc.m_transform_foundations[i] = Corner(Image("Foundation" + i, table, colX(i), 500, CW, CH));
                gc.m_transform_freecells[i] = Corner(Image("FreeCell" + i, table, colX(i + 4), 500, CW, CH));
            }
            gc.m_transform_tableaus = new RectTransform[8];
            // The eight columns sit under the top row at the same x positions.
            for (int i = 0; i < 8; ++i) gc.m_transform_tableaus[i] = Corner(Image("Column" + i, table, colX(i), 380, CW, CH));
            gc.m_transform_card = (RectTransform)Node("Cards", table, 0, 0, CW, CH).transform;
            foreach (char suit in "cdhs")
            {
                for (int rank = 1; rank <= 13; ++rank)
                {
                    // Named rank then suit, from "1c" to "13s"; y -700 is below the canvas's
                    // bottom edge at -568, so every card starts out of sight, and the true flag
                    // makes each card a raycast target.
                    var card = Image(rank.ToString() + suit, gc.m_transform_card, 0, -700, CW, CH, true);
                    card.gameObject.tag = "Card";
                    Corner(card);
                }
            }
            gc.m_parSys_foundations = new GameObject[4];
            for (int i = 0; i < 4; ++i)
            {
                // Root objects with no canvas parent and not among the returned roots; "cdhs"[i]
                // gives the names FoundationSparksc, FoundationSparksd, FoundationSparksh and
                // FoundationSparkss.
                gc.m_parSys_foundations[i] = new GameObject("FoundationSparks" + "cdhs"[i]);
                gc.m_parSys_foundations[i].AddComponent<ParticleSystem>();
                gc.m_parSys_foundations[i].AddComponent<DestroyFinishedParticle>();
            }

            var bar = Node("TopBar", canvas, 0, 540, 640, 56).transform;
            gc.m_labelCode = Text("GameCode", bar, -240, 0, 150, 40);
            gc.m_labelScore = Text("Score", bar, -80, 0, 150, 40, "0");
            gc.m_labelTime = Text("Time", bar, 80, 0, 150, 40, "0:00");
            gc.m_labelMoves = Text("Moves", bar, 240, 0, 150, 40, "0");

            // Test buttons: test_Win (a public method no code calls) and FreeCellDealer.display of the current deal.
            Button("TestWin", canvas, -270, -550, 90, 30, "Win", gc.test_Win);
            // The lambda reads the game code when the button is clicked, not when the scene is
            // built.
            Button("TestDeal", canvas, -170, -550, 90, 30, "Deal", () => new FreeCellDealer(Global.getInstance().m_gameCode).display());

            gc.m_statusPanel = StatusPanel(canvas);
            var status = gc.m_statusPanel.transform;
            gc.m_btnPlay = Button("New", status, -225, 0, 180, 72, "New", gc.playBtn).gameObject;
            // AutoCom shares New's position at x -225 and starts hidden, so the two buttons use
            // one slot.
            gc.m_btnAutoCom = Button("AutoCom", status, -225, 0, 180, 72, "Auto", gc.autoCom).gameObject;
            gc.m_btnAutoCom.SetActive(false);
            gc.m_btnUndo = Button("Undo", status, 0, 0, 180, 72, "Undo", gc.rollBack).gameObject;
            Button("Settings", status, 225, 0, 180, 72, "Settings", gc.settingsBtn);

            gc.m_audioClip_shuffle = Clip("shuffle");
            gc.m_audioClip_deal = Clip("deal");
            gc.m_audioClip_flingcard = Clip("flingcard");
            gc.m_audioClip_dropcard = Clip("dropcard");
            gc.m_audioClip_error = Clip("error");
            gc.m_audioClip_harp = Clip("harp");
            gc.m_audioClip_undo = Clip("undo");
            gc.m_audioClip_btn = Clip("btn");
            gc.m_audioClip_victory = Clip("victory");
            // Ten clips, loaded as score0 to score9 and indexed 0 to 9.
            gc.m_audioClips_score = new AudioClip[10];
            for (int i = 0; i < 10; ++i) gc.m_audioClips_score[i] = Clip("score" + i);
            // A straight line from (0, 0) to (1, 1).
            gc.m_animationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

            // The top canvas: the panels, front-most last.
            gc.m_winningEffect = WinningEffect(top);
            // 568 is the canvas's top edge, so the panel is placed 60 pixels above it, out of
            // sight.
            var levelTop = Image("LevelTopPanel", top, 0, 568 + 60, 640, 120).gameObject;
            levelTop.AddComponent<AudioSource>();
            var levelTopPanel = levelTop.AddComponent<LevelTopPanelScript>();
            levelTopPanel.level = LevelUI<LevelUIScript>("TopLevel", levelTop.transform, 0, -20);
            gc.m_toast = Toast(top);
            // The one modal dialog, shared by the statistics panel and each of the three daily
            // items.
            var modal = ModalPanel(top);

            var input = Backdrop("InputPanel", top);
            gc.m_inputPanel = input.AddComponent<InputPanelScript>();
            Text("InputTitle", input.transform, 0, 160, 560, 60, "Deal number (1-1000000)");
            // The input panel gets the toast and the controller so its own buttons can reach both.
            gc.m_inputPanel.inputField = InputField("InputCode", input.transform, 0, 60, 400, 80);
            gc.m_inputPanel.m_toast = gc.m_toast;
            gc.m_inputPanel.m_gameController = gc;
            Button("InputOK", input.transform, 140, -60, 220, 80, "OK", gc.m_inputPanel.comfirm);
            Button("InputCancel", input.transform, -140, -60, 220, 80, "Cancel", gc.m_inputPanel.cancel);

            // The win panel and the daily items share the same LevelTopPanelScript.
            gc.m_winningPanel = winningPanel(top, gc, levelTopPanel);
            gc.m_statisticsPanel = statisticsPanel(top, modal);
            // Created empty here and filled by detailsPanel only at the end, since that helper
            // reads gc.m_bottomMenu and gc.m_statisticsPanel, which are set just before it runs.
            var details = Backdrop("DetailsPanel", top).AddComponent<DetailsPanelScript>();
            gc.m_dailyPanel = dailyPanel(top, gc, levelTopPanel, modal);
            // The daily panel is built after the win panel, so this link is made afterwards; the
            // promote panel link below follows the same order.
            gc.m_winningPanel.m_dailyPanel = gc.m_dailyPanel;
            gc.m_promotePanel = promotePanel(top);
            gc.m_winningPanel.m_promotePanel = gc.m_promotePanel;
            gc.m_textPanel = TextPanel(top);
            gc.m_bottomMenu = BottomMenu(top);
            // Fills the bottom menu's inactive SettingsRow node with this game's controls.
            settingsRow(gc.m_bottomMenu.settingsBtn, gc);
            detailsPanel(details, gc);

            // The statistics panel's Details button is added here because statisticsPanel is not
            // given the details panel.
            Button("StatsDetails", gc.m_statisticsPanel.transform, 0, -420, 180, 80, "Details", details.show);
            // The panels' buttons also play the button sound (btnSfx).
            foreach (var button in top.gameObject.GetComponentsInChildren<Button>(true)) button.onClick.AddListener(gc.btnSfx);
            return new[] { camera.gameObject, canvas.gameObject, top.gameObject };
        }

        /// <summary>
        /// The left x of column i: column 0 starts at -317 and column 7 at 243, ending at 317 with
        /// width 74, so the eight columns sit evenly about the centre of the 640-wide table.
        /// </summary>
        static float colX(int i) { return -317 + 80 * i; }

        /// <summary>
        /// Builds the win panel's 600x900 border, its content texts, the results rows and the
        /// Next/Close row, and links the controller and the level top panel.
        /// </summary>
        static WinningPanelScript winningPanel(Transform top, GameControllerScript gc, LevelTopPanelScript levelTop)
        {
            var go = Backdrop("WinningPanel", top);
            go.AddComponent<AudioSource>();
            var wp = go.AddComponent<WinningPanelScript>();
            wp.border = Image("WinBorder", go.transform, 0, 0, 600, 900).transform;
            wp.content = Node("WinContent", wp.border, 0, 60, 560, 700);
            var c = wp.content.transform;
            wp.text_top = Text("WinTop", c, 0, 300, 500, 60);
            wp.text_levelcode = Text("WinCode", c, 0, 220, 500, 50);
            wp.text_totalcom = Text("WinTotal", c, 0, 160, 500, 50);
            // With y 20 the rows sit at 20, -50 and -120 and the headers at 90; index 0, 1 and 2
            // give score, time and moves, each as {this game, best}.
            var labels = WinRows(c, 20, "Best");
            wp.vecLabel_score = labels[0];
            wp.vecLabel_time = labels[1];
            wp.vecLabel_moves = labels[2];
            // Both buttons report to btnCallback, Next with true and Close with false.
            wp.m_btnGroup = WinButtons(wp.border, -380, wp.btnCallback);
            wp.m_audioClip_score = Clip("score");
            wp.m_audioClip_victory = Clip("victory");
            wp.m_gameController = gc;
            wp.m_levelTopPanel = levelTop;
            return wp;
        }

        /// <summary>
        /// One caption and one value text per row at y 300 - 56i, so the eleventh row (i = 10)
        /// lands at -260, above the Reset and Close buttons at -420.
        /// </summary>
        static StatisticsPanelScript statisticsPanel(Transform top, ModalPanelScript modal)
        {
            var go = Backdrop("StatisticsPanel", top);
            var sp = go.AddComponent<StatisticsPanelScript>();
            Text("StatsTitle", go.transform, 0, 500, 600, 60, "Statistics");
            sp.level = LevelUI<LevelUIScript>("StatsLevel", go.transform, 0, 400);
            sp.m_textValues = new Text[StatCaptions.Length];
            for (int i = 0; i < StatCaptions.Length; ++i)
            {
                Text("StatCaption" + i, go.transform, -120, 300 - 56 * i, 320, 44, StatCaptions[i]);
                sp.m_textValues[i] = Text("Stat" + i, go.transform, 180, 300 - 56 * i, 200, 44);
            }
            sp.modalPanel = modal;
            Button("StatsReset", go.transform, -210, -420, 180, 80, "Reset", sp.resetStatistics);
            Button("StatsClose", go.transform, 210, -420, 180, 80, "Close", sp.hide);
            return sp;
        }

        /// <summary>
        /// Fills the details backdrop made in Build: five headers, the list area, a row prefab, the
        /// empty message and the paging and close buttons.
        /// </summary>
        static void detailsPanel(DetailsPanelScript dp, GameControllerScript gc)
        {
            var t = dp.transform;
            Text("DetailsTitle", t, 0, 500, 600, 60, "Won deals");
            string[] heads = { "Deal", "Score", "Time", "Moves", "Won" };
            // Header x is -240 + 120i, from -240 to 240; the row texts use the same x so values
            // line up under their headers.
            for (int i = 0; i < 5; ++i) Text("DetailsHead" + heads[i], t, -240 + 120 * i, 420, 110, 40, heads[i]);
            dp.mDetails = (RectTransform)Node("DetailsList", t, 0, 40, 600, 448).transform;
            // Created with a null parent, so it is a prefab held in detailItemPrefab rather than
            // part of the scene; the added Button makes each row clickable.
            var row = Image("DetailItem", null, 0, 0, 600, 60, true).gameObject;
            row.AddComponent<Button>();
            var item = row.AddComponent<DetailItemScript>();
            item.m_texts = new Text[5];
            for (int i = 0; i < 5; ++i) item.m_texts[i] = Text("Detail" + heads[i], row.transform, -240 + 120 * i, 0, 110, 40);
            dp.detailItemPrefab = row;
            dp.mTextEmpty = Text("DetailsEmpty", t, 0, 200, 500, 60, "No deal won yet").gameObject;
            dp.btnPrev = Button("DetailsPrev", t, -210, -300, 180, 80, "Previous", dp.prePage);
            dp.btnNext = Button("DetailsNext", t, 210, -300, 180, 80, "Next", dp.nextPage);
            Button("DetailsClose", t, 0, -420, 180, 80, "Close", dp.hide);
            dp.m_bottomMenu = gc.m_bottomMenu;
            dp.m_gameController = gc;
            dp.m_statisticsPanel = gc.m_statisticsPanel;
        }

        /// <summary>
        /// Builds the daily panel: a header with three numbered overview marks and a bonus mark,
        /// then three challenge cards, each linked to its overview mark, the level top panel, the
        /// controller, the modal and its own index.
        /// </summary>
        static DailyPanelScript dailyPanel(Transform top, GameControllerScript gc, LevelTopPanelScript levelTop, ModalPanelScript modal)
        {
            var go = Backdrop("DailyPanel", top);
            go.AddComponent<AudioSource>();
            var dp = go.AddComponent<DailyPanelScript>();
            dp.mBorder = Image("DailyBorder", go.transform, 0, 0, 620, 1040).transform;
            var b = dp.mBorder;
            Text("DailyTitle", b, 0, 480, 500, 50, "Daily challenges");
            dp.mText_timeleft = Text("DailyTimeLeft", b, 0, 430, 300, 40);
            dp.mLevelTopPanel = levelTop;
            // The bonus mark sits to the right of the three overview marks at x -210, -90 and 30.
            var bonus = Node("DailyBonus", b, 210, 360, 120, 60).AddComponent<DailyOverviewBonusScript>();
            bonus.mTextNum = Text("DailyBonusNum", bonus.transform, 0, 0, 120, 40);
            bonus.mTick = Image("DailyBonusTick", bonus.transform, 40, 0, 40, 40).gameObject;
            bonus.mTick.SetActive(false);
            dp.mDailyOverviewBonus = bonus;
            dp.mDailyItems = new DailyItemScript[3];
            for (int i = 0; i < 3; ++i)
            {
                var overview = Node("DailyOverview" + i, b, -210 + 120 * i, 360, 80, 60).AddComponent<DailyOverviewItemScript>();
                // The overview mark shows its challenge number, 1 to 3.
                overview.mTextNum = Text("DailyOverviewNum" + i, overview.transform, 0, 0, 60, 40, (i + 1).ToString()).gameObject;
                overview.mTick = Image("DailyOverviewTick" + i, overview.transform, 0, 0, 40, 40).gameObject;
                overview.mTick.SetActive(false);

                // Challenge cards stack at y 190, -50 and -290, 240 apart with height 220.
                var card = Image("DailyItem" + i, b, 0, 190 - 240 * i, 580, 220).gameObject;
                card.AddComponent<AudioSource>();
                var item = card.AddComponent<DailyItemScript>();
                var t = card.transform;
                item.mTextMain = Text("DailyText" + i, t, -60, 50, 440, 100);
                item.mTextReward = Text("DailyReward" + i, t, 200, 80, 160, 40);
                // Holds the progress slider and its tick; the tick starts hidden.
                item.mSliderAndTick = Node("DailyProgress" + i, t, -60, -30, 300, 30).AddComponent<DailySliderAndTickScript>();
                item.mSlider = Slider("DailySlider" + i, item.mSliderAndTick.transform, 0, 0, 300, 20, 0, null);
                item.mSlider.interactable = false;
                item.mSliderAndTick.mSlider = item.mSlider.gameObject;
                item.mSliderAndTick.mTick = Image("DailyTick" + i, item.mSliderAndTick.transform, 0, 0, 40, 40).gameObject;
                item.mSliderAndTick.mTick.SetActive(false);
                // The count text is a child of the slider, placed to its right.
                item.mTextCom = Text("DailyCount" + i, item.mSlider.transform, 200, 0, 100, 40);
                item.mBottomBtns = Node("DailyButtons" + i, t, 0, -80, 560, 60).AddComponent<DailyItemBottomBtnScript>();
                item.mBottomBtns.mBtnPlay = Button("DailyPlay" + i, item.mBottomBtns.transform, 150, 0, 200, 56, "Play", item.playBtn).gameObject;
                item.mBottomBtns.mBtnRenew = Button("DailyRenew" + i, item.mBottomBtns.transform, -150, 0, 200, 56, "Renew", item.renewBtn).gameObject;
                item.mOverviewItem = overview;
                item.mLevelTopPanel = levelTop;
                item.mGameController = gc;
                item.mDailyPanel = dp;
                item.mModalPanel = modal;
                item.mItemIndex = i;
                item.mAudioClip_flip2 = Clip("flip2");
                dp.mDailyItems[i] = item;
            }
            Button("DailyClose", b, 160, -470, 200, 70, "Close", dp.hide);
            Button("DailyTestAd", b, -160, -470, 200, 70, "Test ad", dp.testRenewDaily);
            return dp;
        }

        static PromotePanelScript promotePanel(Transform top)
        {
            var go = Backdrop("PromotePanel", top);
            var pp = go.AddComponent<PromotePanelScript>();
            Text("PromoteText", go.transform, 0, 120, 560, 200, "Try Klondike solitaire, from the makers of this game.");
            pp.mDownloadBtn = Button("PromoteDownload", go.transform, 0, -80, 300, 90, "Download", pp.downloadCB).transform;
            Button("PromoteNoThanks", go.transform, 0, -200, 300, 80, "No thanks", pp.noThankCB);
            return pp;
        }

        // The settings row of the bottom menu: left-hand layout, sound on/off, volume, table background.
        static void settingsRow(GameObject row, GameControllerScript gc)
        {
            // Initial states: left-hand layout off, sound on, volume 1.
            var sb = row.AddComponent<SettingsButtonScript>();
            sb.mGameController = gc;
            sb.mToggle_leftHand = Toggle("LeftHand", row.transform, -240, 0, 110, 80, false, gc.changeLayout);
            Text("LeftHandCaption", sb.mToggle_leftHand.transform, 0, 0, 110, 80, "Left hand");
            sb.mToggle_sfx = Toggle("Sound", row.transform, -110, 0, 110, 80, true, sb.sfxToggle);
            Text("SoundCaption", sb.mToggle_sfx.transform, 0, 0, 110, 80, "Sound");
            // The SoundOff image becomes the toggle's graphic through ToggleSingleImage.
            sb.mToggle_sfx.gameObject.AddComponent<ToggleSingleImage>().graphic = Image("SoundOff", sb.mToggle_sfx.transform, 0, 0, 60, 60);
            sb.mSlider_sfx = Slider("Volume", row.transform, 50, 0, 180, 40, 1, sb.sfxSlider);
            // Three options with the same names and order as mPanelBgs.
            sb.mDropdown_tableBg = Dropdown("TableBg", row.transform, 225, 0, 130, 70, new[] { "Green", "Blue", "Red" }, sb.tableBg);
        }
    }
}
