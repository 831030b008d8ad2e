/*
 * Builds the Klondike scene from code and returns its camera, main canvas and top canvas. Build
 * fills a GameControllerScript with the table slots (foundations, waste, a clickable stock and
 * seven columns), 52 cards with front, back and glow images, the labels, buttons, clips and
 * panels. The statistics and details panels start as empty backdrops so each can be handed the
 * other, and both are filled only after the modal and bottom menu exist. The button sound is
 * attached only to the buttons of four panels.
 */
using UnityEngine;
using UnityEngine.UI;
using Klondike;
using static Player.SceneKit;
using static Player.CommonPanels;

namespace Player
{
    // The Klondike scene: the table (foundations, waste, stock, columns, 52 cards), the top bar, the status bar and the panels.
    public static class KlondikeScene
    {
        /// <summary>
        /// Card size; the slots step by 90 pixels, which leaves a 6-pixel gap between 84-wide
        /// cards.
        /// </summary>
        const float CW = 84, CH = 120;
        /// <summary>
        /// Rows names the stat texts, e.g. "Played1" and "Played3" through statColumn; RowCaptions
        /// holds their captions at the same index, so the two arrays must keep the same length and
        /// order.
        /// </summary>
        static readonly string[] Rows = { "Played", "Won", "Lost", "BestScore", "Fastest", "Slowest", "Average", "FewestMoves", "MostMoves", "Streak", "LongestStreak" };
        static readonly string[] RowCaptions = { "Games played", "Games won", "Games lost", "Best score", "Fastest time", "Slowest time", "Average time", "Fewest moves", "Most moves", "Current streak", "Longest streak" };

        public static GameObject[] Build()
        {
            var camera = Camera("Main Camera", 568);
            var canvas = Canvas("Canvas").transform;
            var top = Canvas("TopCanvas").transform;
            var go = Node("GameController", canvas);
            go.AddComponent<AudioSource>();
            var gc = go.AddComponent<GameControllerScript>();

            // The table is shifted left by half a card, so that the left-hand layout (x mirrored) stays symmetric.
            gc.m_cardPanel = Image("CardPanel", canvas, 0, 0, 640, 1136);
            // Four named sprites, TableBg0 to TableBg3, one for each of the four TableBg dropdown
            // options in settingsRow.
            gc.mPanelBgs = new Sprite[4];
            for (int i = 0; i < 4; ++i) gc.mPanelBgs[i] = new Sprite { name = "TableBg" + i };
            // The -42 shift moves every slot: column 0's left edge becomes -270 - 42 = -312 and
            // column 6's becomes 270 - 42 = 228, so its right edge is at 312.
            var table = Node("Table", gc.m_cardPanel.transform, -CW / 2, 0).transform;
            gc.m_transform_foundations = new RectTransform[4];
            for (int i = 0; i < 4; ++i) gc.m_transform_foundations[i] = Corner(Image("Foundation" + i, table, -270 + 90 * i, 490, CW, CH));
            // Waste at 135 and stock at 270 share the foundations' row at y 490.
            gc.m_transform_waste = Corner(Image("Waste", table, 135, 490, CW, CH));
            // The lambda calls drawCards when the stock is tapped; the button has no label.
            gc.m_transform_stock = Corner(Button("Stock", table, 270, 490, CW, CH, null, () => gc.drawCards()));
            // The glow is 8 pixels wider and taller than the stock.
            gc.m_transform_stock.gameObject.AddComponent<StockHintGlow>().mHintGlow = Image("StockGlow", gc.m_transform_stock, CW / 2, -CH / 2, CW + 8, CH + 8).transform;
            gc.m_transform_tableaus = new RectTransform[7];
            for (int i = 0; i < 7; ++i) gc.m_transform_tableaus[i] = Corner(Image("Column" + i, table, -270 + 90 * i, 350, CW, CH));
            gc.m_transform_card = (RectTransform)Node("Cards", table, 0, 0, CW, CH).transform;
            foreach (char suit in "cdhs")
            {
                for (int rank = 1; rank <= 13; ++rank) card(rank.ToString() + suit, gc.m_transform_card);
            }
            gc.m_parSys_foundations = new GameObject[4];
            // Named Sparks_c, Sparks_d, Sparks_h and Sparks_s, one per foundation.
            for (int i = 0; i < 4; ++i) gc.m_parSys_foundations[i] = sparks("Sparks_" + "cdhs"[i]);

            var bar = Image("TopBar", canvas, 0, 540, 640, 56).transform;
            gc.m_labelCode = Text("Game", bar, -240, 0, 150, 40);
            gc.m_labelScore = Text("Score", bar, -80, 0, 150, 40);
            gc.m_labelTime = Text("Time", bar, 80, 0, 150, 40);
            gc.m_labelMoves = Text("Moves", bar, 240, 0, 150, 40);

            // Test buttons: test_Win and test_unityVideo (public methods no code calls).
            Button("TestWin", canvas, -270, -550, 90, 30, "Win", gc.test_Win);
            Button("TestVideo", canvas, 270, -550, 90, 30, "Video", gc.test_unityVideo);

            // The status bar rests below the screen; moveStatus(true) lifts it into view.
            gc.m_statusPanel = StatusPanel(canvas);
            var status = gc.m_statusPanel.transform;
            gc.m_btnPlay = Button("NewGame", status, -200, 0, 180, 70, "New game", gc.playBtn).gameObject;
            // AutoCom occupies the same slot as NewGame at x -200.
            gc.m_btnAutoCom = Button("AutoCom", status, -200, 0, 180, 70, "Auto", gc.autoCom).gameObject;
            gc.m_btnUndo = Button("Undo", status, 0, 0, 180, 70, "Undo", gc.rollBack).gameObject;
            Button("Settings", status, 200, 0, 180, 70, "Settings", gc.settingsBtn);

            gc.m_camera = camera;
            gc.m_GR = canvas.GetComponent<GraphicRaycaster>();
            gc.m_GR_top = top.GetComponent<GraphicRaycaster>();
            gc.m_audioClip_shuffle = Clip("shuffle");
            gc.m_audioClip_deal = Clip("deal");
            gc.m_audioClip_dropcard = Clip("dropcard");
            gc.m_audioClip_error = Clip("error");
            gc.m_audioClip_harp = Clip("harp");
            gc.m_audioClip_undo = Clip("undo");
            gc.m_audioClip_btn = Clip("btn");
            gc.m_audioClip_victory = Clip("victory");
            gc.m_audioClips_score = new AudioClip[10];
            for (int i = 0; i < 10; ++i) gc.m_audioClips_score[i] = Clip("score" + i);
            // Three fling clips, indexed 0 to 2.
            gc.m_audioClips_flingcard = new[] { Clip("fling0"), Clip("fling1"), Clip("fling2") };

            // The win effect goes on the main canvas here, not on the top canvas.
            gc.m_winningEffect = WinningEffect(canvas);

            // Both backdrops exist before either is filled: statisticsPanel binds details.show and
            // detailsPanel takes stats.
            var stats = Backdrop("StatisticsPanel", top).AddComponent<StatisticsPanelScript>();
            var details = Backdrop("DetailsPanel", top).AddComponent<DetailsPanelScript>();
            gc.m_statisticsPanel = stats;
            // The input panel is built before the toast, so its m_toast is set once Toast exists.
            gc.m_inputPanel = inputPanel(top, gc);
            gc.m_winningPanel = winningPanel(top, gc);
            gc.m_textPanel = TextPanel(top);
            // The level top panel is reachable only through the win panel.
            gc.m_winningPanel.m_levelTopPanel = levelTopPanel(top);
            gc.m_bottomMenu = BottomMenu(top);
            var modal = ModalPanel(top);
            gc.m_toast = Toast(top);
            gc.m_inputPanel.m_toast = gc.m_toast;
            // Run after the modal and bottom menu exist: statisticsPanel takes the modal and
            // detailsPanel reads gc.m_bottomMenu.
            statisticsPanel(stats, details, modal);
            detailsPanel(details, gc, stats);
            settingsRow(gc.m_bottomMenu.settingsBtn, gc);
            // Only these four panels' buttons get the button sound; true reaches their inactive
            // children, while the bottom menu, modal, toast and text panel buttons are left out.
            foreach (var panel in new Component[] { stats, details, gc.m_inputPanel, gc.m_winningPanel })
            {
                foreach (var b in panel.gameObject.GetComponentsInChildren<Button>(true)) b.onClick.AddListener(gc.btnSfx);
            }

            return new[] { camera.gameObject, canvas.gameObject, top.gameObject };
        }

        /// <summary>
        /// Two value columns, draw one at x 120 and draw three at x 250, beside captions at -150;
        /// rows at y 290 - 50i run down to -210 for i = 10.
        /// </summary>
        static void statisticsPanel(StatisticsPanelScript s, DetailsPanelScript details, ModalPanelScript modal)
        {
            var p = s.transform;
            Text("StatsTitle", p, 0, 500, 600, 60, "Statistics");
            s.level = LevelUI<LevelUIScript>("StatsLevel", p, 0, 420);
            Text("DrawOneCaption", p, 120, 340, 130, 40, "Draw one");
            Text("DrawThreeCaption", p, 250, 340, 130, 40, "Draw three");
            for (int i = 0; i < Rows.Length; ++i) Text(Rows[i] + "Caption", p, -150, 290 - 50 * i, 260, 40, RowCaptions[i]);
            // statColumn names its texts with the suffix, e.g. "BestScore1" and "BestScore3".
            s.m_textValues_drawOne = statColumn(p, "1", 120);
            s.m_textValues_drawThree = statColumn(p, "3", 250);
            s.modalPanel = modal;
            Button("StatsReset", p, -200, -330, 180, 70, "Reset", s.resetStatistics);
            Button("StatsDetails", p, 0, -330, 180, 70, "Details", details.show);
            Button("StatsClose", p, 200, -330, 180, 70, "Close", s.hide);
        }

        // The won deals, a row a deal: its draw-one record on the upper line, its draw-three record on the lower one.
        static void detailsPanel(DetailsPanelScript d, GameControllerScript gc, StatisticsPanelScript stats)
        {
            var p = d.transform;
            Text("DetailsTitle", p, 0, 500, 600, 60, "Deals won");
            string[] heads = { "Deal", "Score", "Time", "Moves", "Won" };
            // Header x is -220 + 110i, from -220 to 220, the same x detailTexts uses for each
            // line.
            for (int i = 0; i < 5; ++i) Text("DetailsHead" + heads[i], p, -220 + 110 * i, 440, 100, 36, heads[i]);
            Text("DetailsNote", p, 0, 400, 600, 36, "Upper line: draw one; lower line: draw three");
            d.mDetails = (RectTransform)Node("DetailsList", p, 0, 0, 600, 688).transform;
            // A button prefab with a null parent, label and action, kept only as detailItemPrefab.
            var row = Button("DetailItem", null, 0, 0, 600, 80, null, null).gameObject;
            var item = row.AddComponent<DetailItemScript>();
            // The two lines sit 18 pixels above and below the row's centre line, inside its
            // 80-pixel height.
            item.m_texts_draw1 = detailTexts(row.transform, "One", 18);
            item.m_texts_draw3 = detailTexts(row.transform, "Three", -18);
            d.detailItemPrefab = row;
            d.mTextEmpty = Text("DetailsEmpty", p, 0, 0, 600, 60, "No deal won yet").gameObject;
            d.btnPrev = Button("DetailsPrev", p, -200, -460, 180, 70, "Previous", d.prePage);
            d.btnNext = Button("DetailsNext", p, 0, -460, 180, 70, "Next", d.nextPage);
            Button("DetailsClose", p, 200, -460, 180, 70, "Close", d.hide);
            d.m_bottomMenu = gc.m_bottomMenu;
            d.m_gameController = gc;
            d.m_statisticsPanel = stats;
        }

        /// <summary>
        /// Builds the deal-number input panel; Build links its toast later.
        /// </summary>
        static InputPanelScript inputPanel(Transform top, GameControllerScript gc)
        {
            var p = Backdrop("InputPanel", top).AddComponent<InputPanelScript>();
            Text("InputTitle", p.transform, 0, 140, 560, 60, "Deal number (1 to 1000000)");
            p.inputField = InputField("CodeInput", p.transform, 0, 40, 360, 80);
            Button("InputOK", p.transform, -120, -80, 200, 80, "OK", p.comfirm);
            Button("InputCancel", p.transform, 120, -80, 200, 80, "Cancel", p.cancel);
            p.m_gameController = gc;
            return p;
        }

        /// <summary>
        /// Laid out like FreeCell's win panel but adds the draw-mode text, puts the total below the
        /// rows and uses its own clips.
        /// </summary>
        static WinningPanelScript winningPanel(Transform top, GameControllerScript gc)
        {
            var go = Backdrop("WinningPanel", top);
            go.AddComponent<AudioSource>();
            var w = go.AddComponent<WinningPanelScript>();
            w.border = Image("WinBorder", go.transform, 0, 0, 580, 760).transform;
            w.content = Node("WinContent", w.border, 0, 0, 580, 760);
            var c = w.content.transform;
            w.text_top = Text("WinTop", c, 0, 320, 540, 70);
            w.text_levelcode = Text("WinCode", c, 0, 250, 540, 50);
            w.text_drawcards = Text("WinDraw", c, 0, 200, 540, 50);
            // With y 60 the rows sit at 60, -10 and -80, the headers at 130, and WinTotal below
            // them at -130.
            var cols = WinRows(c, 60, "New best");
            w.vecLabel_score = cols[0];
            w.vecLabel_time = cols[1];
            w.vecLabel_moves = cols[2];
            w.text_totalcom = Text("WinTotal", c, 0, -130, 540, 50);
            w.m_btnGroup = WinButtons(w.border, -300, w.btnCallback);
            w.m_audioClip_score = Clip("winscore");
            w.m_audioClip_victory = Clip("winvictory");
            w.m_gameController = gc;
            return w;
        }

        // Rests above the screen's top edge and slides down to show the experience gained.
        static LevelTopPanelScript levelTopPanel(Transform top)
        {
            // 568 is the canvas's top edge, so the panel starts 50 pixels above it.
            var p = Image("LevelTopPanel", top, 0, 568 + 50, 640, 100);
            p.gameObject.AddComponent<AudioSource>();
            var l = p.gameObject.AddComponent<LevelTopPanelScript>();
            l.level = LevelUI<LevelUIScript>("Level", p.transform, 0, -20);
            return l;
        }

        // The settings row of the bottom menu, two lines high (pivot a quarter up, so the menu stacks it above Cancel):
        // left-hand layout, draw three, table background; sound on/off, volume, hint delay.
        static void settingsRow(GameObject row, GameControllerScript gc)
        {
            var r = (RectTransform)row.transform;
            // 176 pixels is two 88-pixel lines.
            r.sizeDelta = new Vector2(600, 176);
            r.pivot = new Vector2(0.5f, 0.25f);
            var sb = row.AddComponent<SettingsButtonScript>();
            sb.mGameController = gc;
            sb.mToggle_leftHand = Toggle("LeftHand", r, -240, 88, 110, 80, false, gc.changeLayout);
            Text("LeftHandCaption", sb.mToggle_leftHand.transform, 0, 0, 110, 80, "Left hand");
            sb.mToggle_drawThree = Toggle("DrawThree", r, -110, 88, 110, 80, false, sb.drawThreeToggle);
            Text("DrawThreeToggleCaption", sb.mToggle_drawThree.transform, 0, 0, 110, 80, "Draw three");
            sb.mDropdown_tableBg = Dropdown("TableBg", r, 120, 88, 200, 70, new[] { "Green", "Blue", "Red", "Gray" }, sb.tableBg);
            sb.mToggle_sfx = Toggle("Sound", r, -240, 0, 110, 80, true, sb.sfxToggle);
            Text("SoundCaption", sb.mToggle_sfx.transform, 0, 0, 110, 80, "Sound");
            sb.mToggle_sfx.gameObject.AddComponent<ToggleSingleImage>().graphic = Image("SoundOff", sb.mToggle_sfx.transform, 0, 0, 60, 60);
            sb.mSlider_sfx = Slider("Volume", r, -60, 0, 200, 40, 1, sb.sfxSlider);
            // Five hint-delay choices; a change goes to sb.hintDelay.
            sb.mDropdown_hint = Dropdown("HintDelay", r, 180, 0, 220, 70, new[] { "At once", "2 seconds", "5 seconds", "10 seconds", "No hints" }, sb.hintDelay);
        }

        // A card, face down and below the screen.
        static void card(string name, Transform parent)
        {
            // y -600 is below the canvas's bottom edge at -568.
            var go = Node(name, parent, 0, -600, CW, CH);
            go.tag = "Card";
            Corner(go.transform);
            // cardback is the later sibling, so it draws over cardfront; the glow is 8 pixels
            // wider and taller than the card and starts hidden.
            Image("cardfront", go.transform, CW / 2, -CH / 2, CW, CH);
            Image("cardback", go.transform, CW / 2, -CH / 2, CW, CH);
            Image("hintglow", go.transform, CW / 2, -CH / 2, CW + 8, CH + 8).gameObject.SetActive(false);
        }

        // A particle prefab that removes itself when done.
        static GameObject sparks(string name)
        {
            var go = new GameObject(name);
            go.AddComponent<ParticleSystem>();
            // Uses the Freecell namespace's DestroyFinishedParticle, the same component FreeCell's
            // sparks use.
            go.AddComponent<Freecell.DestroyFinishedParticle>();
            return go;
        }

        /// <summary>
        /// One value text per stat row, at each row's y and the given x.
        /// </summary>
        static Text[] statColumn(Transform panel, string suffix, float x)
        {
            var texts = new Text[Rows.Length];
            for (int i = 0; i < Rows.Length; ++i) texts[i] = Text(Rows[i] + suffix, panel, x, 290 - 50 * i, 130, 40);
            return texts;
        }

        /// <summary>
        /// One line of a detail row: five texts named with the prefix, e.g. "OneCode" or
        /// "ThreeScore", at the header x positions.
        /// </summary>
        static Text[] detailTexts(Transform row, string prefix, float y)
        {
            string[] names = { "Code", "Score", "Time", "Moves", "Played" };
            var texts = new Text[5];
            for (int i = 0; i < 5; ++i) texts[i] = Text(prefix + names[i], row, -220 + 110 * i, y, 100, 36);
            return texts;
        }
    }
}
