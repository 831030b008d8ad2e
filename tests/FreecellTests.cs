/*
 * Plays FreeCell through text commands sent to the player (tap, click, drag, set, key, wait,
 * pause) and checks the results through card positions, labels, saved files and Global's state. Fc
 * starts the scene and, given a code, deals it through the New game menu. FoundationOpening and
 * RunOpening build on Fc with fixed taps on deal 1, so several tests share one known position. Col
 * and Pile rebuild piles from rounded local positions, so they depend on the table layout.
 * SaveGame writes save.adv directly, and a restart then opens a position near the end of a game.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Freecell;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // FreeCell through its scene and the player's commands. Deal 1 (columns, top card first):
    // 0: JD KD 2S 4C 3S 6D 6S   1: 2D KC KS 5C TD 8S 9C   2: 9H 9S 9D TS 4S 8D 2H   3: JC 5S QD QH TH QS 6H
    // 4: 5D AD JS 4H 8H 6C      5: 7H QC AS AC 2C 3D      6: 7C KH AH 4D JH 8C      7: 5H 3H 3C 7S 7D TC
    public class FreecellTests : GameTest
    {
        // Starts FreeCell and, for a code, deals it through New game → Select deal.
        void Fc(int code = 0)
        {
            // Without a code the scene keeps what it opens with: a fresh deal on first start, or
            // the restored save after a pause.
            Start("Freecell");
            Run("wait 3");
            // The code goes in through the same dialog a player uses: New, Select deal, typing
            // into InputCode, then OK.
            if (code > 0) Run("click New", "wait 0.5", "click Select deal", "wait 0.5", "set InputCode " + code, "click InputOK", "wait 3");
        }

        void Taps(params string[] cards)
        {
            // Card names are a rank from 1 to 13 plus a suit letter, so "12c" is the QC of the
            // deal comment. Each tap is followed by a 0.3 s wait.
            foreach (var card in cards) Run("tap " + card, "wait 0.3");
        }

        // Deal 1: 9C and 3D to free cells, AC 2C AS to the foundations (score 30, 6 moves).
        void FoundationOpening()
        {
            // Trace on deal 1, where each column's playable card is listed last. 9c from column 1
            // and 3d from column 5 go to cells, and 2c lands in the third cell. Then 1c goes up,
            // 2c follows it from its cell, and 1s goes up.
            Fc(1);
            Taps("9c", "3d", "2c", "1c", "2c", "1s");
        }

        // Then QC to a cell, 7H onto 8S, 6C onto 7H, 8H to the emptied column 5: one free cell left, no empty column.
        void RunOpening()
        {
            FoundationOpening();
            // 12c takes the cell that 2c freed. 7h leaving empties column 5, and 8h, uncovered in
            // column 4 once 6c has left, fills it.
            Taps("12c", "7h", "6c", "8h");
        }

        string ToastText() { return P.Find("Toast").GetComponentInChildren<Text>().text; }
        /// <summary>
        /// The first long of statistics.adv is the played count, as the replay test's +1 shows.
        /// </summary>
        static long GamesPlayed() { var b = new BufferSonic(); b.Load("statistics.adv"); return b.ReadLong(); }
        /// <summary>
        /// Both coordinates are rounded (Math.Round's default sends .5 to the even number), so
        /// positions compare as text such as "-317,358".
        /// </summary>
        static string Key(Vector3 v) { return Math.Round(v.x) + "," + Math.Round(v.y); }
        string At(string name) { return Key(P.Find(name).transform.localPosition); }
        /// <summary>
        /// The 52 names come in the order 1c..13c, 1d..13d, 1h..13h, 1s..13s. Pile lists cards in
        /// this order, not in stacking order.
        /// </summary>
        static IEnumerable<string> Cards() { return "cdhs".SelectMany(s => Enumerable.Range(1, 13).Select(r => r + s.ToString())); }

        // The cards of a column, top first, by their places on the table.
        string Col(int i)
        {
            var x = P.Find("Column" + i).transform.localPosition.x;
            // A card belongs to column i when its rounded x equals the column marker's and its y
            // is at most 380.5. This keeps out cards higher on the table that share a column's x;
            // in the layout test FreeCell0 sits at y 500.
            var cards = Cards().Select(c => P.Find(c).transform).Where(t => Math.Round(t.localPosition.x) == Math.Round(x) && t.localPosition.y <= 380.5f);
            // Highest card first, so the first name is the first card dealt and the last is the
            // playable one; an empty column gives "".
            return string.Join(" ", cards.OrderByDescending(t => t.localPosition.y).Select(t => t.name));
        }

        // The cards lying on a free cell or foundation.
        string Pile(string place)
        {
            // Cards must sit exactly on the place's rounded position, and they are listed in
            // Cards() order, e.g. "1c 2c".
            return string.Join(" ", Cards().Where(c => At(c) == At(place)));
        }

        static void SaveGame(List<int>[] foundations, List<int>[] columns, int code)
        {
            // The write order is four foundation vectors, four ints of -1, eight column vectors,
            // the deal code, then the remaining fields. Card lists use CardValue's encoding.
            var b = new BufferSonic();
            foreach (var f in foundations) b.WriteIntVector(f);
            for (int i = 0; i < 4; ++i) b.WriteInt(-1);
            foreach (var c in columns) b.WriteIntVector(c);
            b.WriteInt(code);
            b.WriteString("440");
            b.WriteInt(100);
            b.WriteString("100");
            b.WriteStringVector(new List<string>());
            b.Save("save.adv");
        }

        // test_Win puts every card on the foundations; then the effect, "Tap to continue" and the results.
        void WinAndContinue()
        {
            Run("click TestWin", "wait 7");
            Assert.Equal("Tap to continue", Label("WinLabel"));
            Run("tap Table", "wait 5");
        }

        [Fact]
        public void FirstStartDealsAnEasyGameAndPauseKeepsIt()
        {
            Fc();
            int code = Global.getInstance().m_gameCode;
            Assert.True(Global.getInstance().isCodeInEasy(code));
            // The deal gives columns 0–3 seven cards each and columns 4–7 six each.
            Assert.Equal(new[] { 7, 7, 7, 7, 6, 6, 6, 6 }, Enumerable.Range(0, 8).Select(i => Col(i).Split(' ').Length));
            var dealer = new FreeCellDealer(code);
            // m_cards[51] is column 0's first card, the same round-robin from index 51 that
            // GlobalTests.Rating uses. CardValue turns the name back into that number.
            Assert.Equal(dealer.m_cards[51], CardValue(Col(0).Split(' ')[0]));
            string[] columns = Enumerable.Range(0, 8).Select(Col).ToArray();
            Run("pause");
            // After the pause, a bare Fc() restarts the scene, which brings back the same code and
            // every column instead of dealing anew.
            Fc();
            Assert.Equal(code.ToString(), Label("GameCode"));
            Assert.Equal(columns, Enumerable.Range(0, 8).Select(Col));
            Run("click New", "wait 0.5", "click Select deal", "wait 0.5", "set InputCode 1", "click InputOK", "wait 3");
            // This is deal 1's first row, JD 2D 9H JC 5D 7H 7C 5H in the class comment's notation.
            Assert.Equal("11d 2d 9h 11c 5d 7h 7c 5h", string.Join(" ", Enumerable.Range(0, 8).Select(i => Col(i).Split(' ')[0])));
        }

        static int CardValue(string name)
        {
            // Operator precedence makes this (rank − 1) | (suit index << 4): "11d" → 10 | 16 = 26,
            // and "12h" → 11 | 32 = 43.
            return int.Parse(name.Substring(0, name.Length - 1)) - 1 | "cdhs".IndexOf(name[name.Length - 1]) << 4;
        }

        [Fact]
        public void TapMovesToFoundationThenColumnThenEmptyColumnThenFreeCell()
        {
            RunOpening();
            Assert.Equal("9c", Pile("FreeCell0"));
            Assert.Equal("1c 2c", Pile("Foundation0"));
            Assert.Equal("2d 13c 13s 5c 10d 8s 7h 6c", Col(1));
            Assert.Equal("8h", Col(5));
            // Cells 9c, 3d and 12c are taken and no column is empty, so 4h can only go to the last
            // cell, FreeCell3. The move count becomes 6 + 4 + 1 = 11.
            Taps("4h");
            Assert.Equal("4h", Pile("FreeCell3"));
            Assert.Equal("11", Label("Moves"));
        }

        [Fact]
        public void DragMovesOntoTheOverlappedCellFoundationOrColumn()
        {
            Fc(1);
            // A drag picks its own target: 9c lands on FreeCell2 and the clubs build on
            // Foundation2, not on the first free places a tap would choose.
            Run("drag 9c FreeCell2", "wait 0.3");
            Taps("3d");
            Run("drag 2c FreeCell3", "wait 0.3", "drag 1c Foundation2", "wait 0.3", "drag 2c Foundation2", "wait 0.3");
            Taps("1s", "12c");
            Run("drag 7h 8s", "wait 0.3");
            Assert.Equal("9c", Pile("FreeCell2"));
            Assert.Equal("1c 2c", Pile("Foundation2"));
            Assert.Equal("2d 13c 13s 5c 10d 8s 7h", Col(1));
            // Once 7h is dragged onto 8s, column 5 is left empty.
            Assert.Equal("", Col(5));
        }

        [Fact]
        public void TapOnAMixedColumnCondensesAndSpreadsIt_TapOnTheTableMovesTheStatusBar()
        {
            Fc(1);
            // 11d is column 0's first card, with six cards over it. The first tap moves 13d to y
            // 358 and 6s to y 248, and the second tap brings 13d back to y 336.
            Run("tap 11d", "wait 0.5");
            Assert.Equal("-317,358", At("13d"));
            Assert.Equal("-317,248", At("6s"));
            Run("tap 11d", "wait 0.5");
            Assert.Equal("-317,336", At("13d"));
            Assert.Equal("0,-612", At("StatusPanel"));
            // A tap on the bare table moves the status panel from y -612 to y -524.
            Run("tap Table", "wait 0.5");
            Assert.Equal("0,-524", At("StatusPanel"));
        }

        [Fact]
        public void ScorePerFoundationCard_UndoTakesFifteenFromAColumnCard()
        {
            FoundationOpening();
            Assert.Equal("30", Label("Score"));
            Assert.Equal("6", Label("Moves"));
            // Undo puts 1s back under 12c in column 5 and drops the score from 30 to 15. It still
            // adds to the move count (6 → 7).
            Run("click Undo", "wait 0.3");
            Assert.Equal("7h 12c 1s", Col(5));
            Assert.Equal("15", Label("Score"));
            Assert.Equal("7", Label("Moves"));
        }

        [Fact]
        public void AutoCompleteIsOfferedWhenEveryColumnIsARunAndFinishesTheGame()
        {
            Start("Freecell");
            // Each suit's foundation holds ranks 1–11, i.e. values r | s << 4 for r from 0 to 10.
            var found = Enumerable.Range(0, 4).Select(s => Enumerable.Range(0, 11).Select(r => r | s << 4).ToList()).ToArray();
            // By CardValue's encoding: 12 = 13c over 43 = 12h, 28 = 13d over 59 = 12s, 44 = 13h
            // over 11 = 12c, 60 = 13s over 27 = 12d. The other four columns are empty.
            var cols = new[] { new List<int> { 12, 43 }, new List<int> { 28, 59 }, new List<int> { 44, 11 }, new List<int> { 60, 27 },
                new List<int>(), new List<int>(), new List<int>(), new List<int>() };
            // Start runs first so the save lands in this test's data folder, and Fc() then
            // restarts the scene onto it.
            SaveGame(found, cols, 5);
            Fc();
            Assert.Equal("13c 12h", Col(0));
            Assert.Null(P.Find("BottomMenu"));
            Taps("12h");
            // The first tap on 12h opens the auto-complete question. Cancelling it leaves the
            // AutoCom button, and an undo swaps that back for New.
            Run("click MenuCancel", "wait 0.5");
            Assert.NotNull(P.Find("AutoCom"));
            Run("click Undo", "wait 0.3");
            Assert.NotNull(P.Find("New"));
            Assert.Null(P.Find("AutoCom"));
            Taps("12h");
            Assert.Equal("The cards are in order. Finish the game automatically?", Label("MenuTitleText"));
            Run("click Auto-complete", "wait 3");
            Assert.NotNull(P.Find("WinningEffect"));
            // 110 is 100 plus the tap, its undo, the second tap and seven automatic moves for the
            // seven cards still on the table.
            Assert.Equal("110", Label("Moves"));
        }

        [Fact]
        public void WinShowsResultsSavesStatisticsRecordAndExperienceThenThePromotePanel()
        {
            Fc(1);
            Run("tap Table");
            WinAndContinue();
            Assert.Equal("Deal #1", Label("WinCode"));
            Assert.Equal("1002520", Label("WinScore"));
            Assert.Equal("1002520", Label("WinBestScore"));
            Assert.Equal("New record!", Label("WinTop"));
            var record = new BufferSonic();
            record.Load(Global.getInstance().getRecordFileNameByCode(1));
            Assert.Equal(1, record.ReadInt());
            // The record file holds a count and then one vector per win, starting with the deal
            // code.
            Assert.Equal(new List<int> { 1, 1002520, 0, 0, 1 }, record.ReadIntVector());
            Run("wait 4");
            // The level label and the experience are read only after a further 4 s wait.
            Assert.Equal("Lv. 2", Label("TopLevelLv"));
            Assert.Equal(100, Global.getInstance().getExp());
            Run("click WinClose", "wait 1.5");
            Assert.Null(P.Find("WinningPanel"));
            Run("click PromoteNoThanks", "wait 0.5");
            Assert.Null(P.Find("PromotePanel"));
            // Declining the promote panel counts one showing in PlayerPrefs.
            Assert.Equal(1, PlayerPrefs.GetInt("Prefs_PromoteShowedTimes"));
        }

        [Fact]
        public void NewGameMenuReplaysDealsHardEasyRandomSelectsAndOpensTheDaily()
        {
            Fc(1);
            Taps("9c");
            Run("click New", "wait 0.5");
            string menu = At("MenuBottom");
            // The played count is read first so that two Replay clicks in a row can be shown to
            // add only one game.
            long played = GamesPlayed();
            Run("click Replay", "click Replay", "wait 3");
            Assert.Equal(played + 1, GamesPlayed());
            Assert.Equal("1", Label("GameCode"));
            Assert.Equal("0", Label("Moves"));
            // Replay restores deal 1 completely: 9c, moved to a cell before, is back at the end of
            // column 1.
            Assert.EndsWith("9c", Col(1));
            Run("click New", "wait 0.5", "click Hard deal", "wait 3");
            // Hard deals come only from this list, the same one GlobalTests pins down.
            Assert.Contains(Global.getInstance().m_gameCode, new[] { 454, 718, 1941, 6182, 8591, 13867, 14548, 20630, 21283, 21365, 25856 });
            Run("click New", "wait 0.5", "click Easy deal", "wait 3");
            Assert.True(Global.getInstance().isCodeInEasy(int.Parse(Label("GameCode"))));
            string easy = Label("GameCode");
            Run("click New", "wait 0.5", "click Random deal", "wait 3");
            Assert.NotEqual(easy, Label("GameCode"));
            // Neither a non-number nor 0 is accepted. The input panel stays open under the range
            // toast until InputCancel.
            foreach (var wrong in new[] { "abc", "0" })
            {
                Run("click New", "wait 0.5", "click Select deal", "wait 0.5", "set InputCode " + wrong, "click InputOK", "wait 0.5");
                Assert.Equal("Enter a deal number from 1 to 1000000", ToastText());
                Assert.NotNull(P.Find("InputPanel"));
                Run("click InputCancel", "wait 4.5");
            }
            // Escape 0.1 s after opening closes the menu mid-opening. Reopening must still put
            // MenuBottom where it stood the first time.
            Run("click New", "wait 0.1", "key escape", "wait 1", "click New", "wait 0.5");
            Assert.Equal(menu, At("MenuBottom"));
            Run("key escape", "wait 1");
            Run("click New", "wait 0.5", "click Daily challenges (new)", "wait 1");
            Assert.NotNull(P.Find("DailyPanel"));
        }

        [Fact]
        public void SettingsRowSwapsTheLayoutSetsSoundAndBackgroundAndKeepsThem()
        {
            Fc(1);
            Taps("9c");
            Run("click Settings", "wait 0.5", "click LeftHand", "click Sound");
            // LeftHand moves the foundations to the right half (x > 0), and 9c moves along with
            // FreeCell0.
            Assert.True(P.Find("Foundation0").transform.localPosition.x > 0);
            Assert.Equal(At("FreeCell0"), At("9c"));
            // 9c onto 8s is not a legal move, so the card goes back to its cell.
            Run("key escape", "wait 0.5", "drag 9c 8s", "wait 0.5");
            Assert.Equal(At("FreeCell0"), At("9c"));
            Run("click Settings", "wait 0.5");
            // Sound off sets both the listener volume and the slider to 0. Moving the slider to
            // 0.5 turns the toggle back on.
            Assert.Equal(0f, AudioListener.volume);
            Assert.Equal(0f, P.Find("Volume").GetComponent<Slider>().value);
            Run("set Volume 0.5", "set TableBg 2");
            Assert.True(P.Find("Sound").GetComponent<Toggle>().isOn);
            Assert.Equal(0.5f, AudioListener.volume);
            // Background option 2 shows the sprite named "Red".
            Assert.Equal("Red", P.Find("Table").GetComponent<Image>().sprite.name);
            Run("key escape", "wait 0.5", "pause");
            Fc();
            // After the restart, the left-hand layout puts FreeCell0 at -317,500 with 9c still on
            // it, and the background and volume are kept too.
            Assert.Equal("-317,500", At("FreeCell0"));
            Assert.Equal(At("FreeCell0"), At("9c"));
            Assert.Equal("Red", P.Find("Table").GetComponent<Image>().sprite.name);
            Assert.Equal(0.5f, AudioListener.volume);
        }

        [Fact]
        public void SettingsMenuOpensTheTextPanelsAndThePromotePanel()
        {
            Fc();
            foreach (var item in new[] { "How to play", "Tips", "Scoring" })
            {
                // Each item opens the shared text panel with its own title and non-empty content,
                // and TextPanelClose removes the panel.
                Run("click Settings", "wait 0.5", "click " + item, "wait 0.5");
                Assert.Equal(item, Label("TextTitle"));
                Assert.NotEqual("", Label("TextContent"));
                Run("click TextPanelClose");
                Assert.Null(P.Find("TextPanel"));
            }
            Run("click Settings", "wait 0.5", "click Play Klondike", "wait 1");
            // Run returns the output of its commands, which here must contain the store address
            // the download button opens.
            Assert.Contains("market://details?id=com.evretra.klondike", Run("click PromoteDownload"));
        }

        [Fact]
        public void StatisticsDetailsPageNewestFirstRedealAndReset()
        {
            Start("Freecell");
            var records = new BufferSonic();
            // One record file with seven entries for codes 1–7, each with a score of 100 × code
            // and a time of 65. Every code is also added to the played list.
            records.WriteInt(7);
            for (int code = 1; code <= 7; ++code)
            {
                Global.getInstance().addToGameCodePlayed(code);
                records.WriteIntVector(new List<int> { code, 100 * code, 65, 90, 1 });
            }
            records.Save(Global.getInstance().getRecordFileNameByCode(1));
            Fc();
            Run("click Settings", "wait 0.5", "click Statistics", "wait 0.5", "click StatsDetails", "wait 0.5");
            var rows = P.Find("DetailsList").GetComponentsInChildren<DetailItemScript>();
            // The details list runs newest first, six rows a page: 7 down to 2 here, with 1 alone
            // on the next page.
            Assert.Equal("7 6 5 4 3 2", string.Join(" ", rows.Select(r => r.m_texts[0].text)));
            // The time column shows 65 as 1:05.
            Assert.Equal("1:05", rows[0].m_texts[2].text);
            Run("click DetailsNext");
            Assert.Equal("1", string.Join(" ", P.Find("DetailsList").GetComponentsInChildren<DetailItemScript>().Select(r => r.m_texts[0].text)));
            Run("click DetailsPrev");
            rows = P.Find("DetailsList").GetComponentsInChildren<DetailItemScript>();
            // rows[4] is code 3, and its button opens the replay choice.
            rows[4].GetComponent<Button>().onClick.Invoke();
            Run("wait 0.5", "click Replay", "wait 3");
            Assert.Equal("3", Label("GameCode"));
            Assert.Null(P.Find("StatisticsPanel"));
            Run("click Settings", "wait 0.5", "click Statistics", "wait 0.5", "click StatsReset", "wait 0.5", "click Yes", "wait 0.5");
            // After the reset, Stat0 reads 0, Stat3 reads "--" and the played list is empty.
            Assert.Equal("0", Label("Stat0"));
            Assert.Equal("--", Label("Stat3"));
            Assert.Empty(Global.getInstance().m_vecGameCodePlayed);
        }

        [Fact]
        public void DailyToastOpensThreeGoalsPlayAsksFirstAndAWinCompletesThem()
        {
            Fc();
            // The first start shows the daily toast, and tapping it opens the panel with a
            // countdown in hh:mm:ss.
            Assert.Equal("New daily challenges! Tap here to see them", ToastText());
            Run("click Toast", "wait 2");
            Assert.Matches(@"^\d\d:\d\d:\d\d$", Label("DailyTimeLeft"));
            var items = Global.getInstance().mDailyItems;
            // The three goals are rewritten in place before any play: a specific-deal win, a
            // random-deal win, and 13 moves to the foundation worth 300. The first two are worth
            // 200 each and need one completion.
            items[0].clearItem();
            items[0].mEDIT = DailyItem.eDailyItemType.EDIT_WinSpecific;
            items[0].mParas.AddRange(new[] { 1, 1, 0 });
            items[1].clearItem();
            items[1].mEDIT = DailyItem.eDailyItemType.EDIT_WinRandom;
            items[2].clearItem();
            items[2].mEDIT = DailyItem.eDailyItemType.EDIT_MoveToFoundation;
            items[2].mParas.AddRange(new[] { 1, 0 });
            items[2].mCom_Total = 13;
            foreach (var item in items) item.mReward = item == items[2] ? 300 : 200;
            items[0].mCom_Total = items[1].mCom_Total = 1;
            // Starting goal 0's deal while a game is running asks first. Redeal is clicked twice,
            // yet only one game is counted.
            Run("click DailyPlay0", "wait 0.5");
            Assert.Equal("A deal is in progress. Leave it and play this goal's deal?", Label("ModalText"));
            Run("click Redeal", "click Redeal", "wait 3");
            Assert.Equal(1, GamesPlayed());
            Assert.Equal("1", Label("GameCode"));
            Run("tap Table");
            WinAndContinue();
            Run("wait 3");
            Assert.True(items.All(i => i.mCom));
            Assert.Equal("Earned: 300", Label("DailyReward2"));
            Assert.NotNull(P.Find("DailyBonusTick"));
            Assert.Null(P.Find("DailyCount0"));
            Run("wait 40");
            // 1800 = 100 for the win + the rewards 200 + 200 + 300 + 1000, read after the 40 s
            // wait.
            Assert.Equal(100 + 200 + 200 + 300 + 1000, Global.getInstance().getExp());
        }

        [Fact]
        public void DailyRenewByVideoReplacesTheGoal()
        {
            Fc();
            Run("click Toast", "wait 2");
            var item = Global.getInstance().mDailyItems[0];
            // 99 marks the current goal. Renewing by video replaces the goal, so its total no
            // longer reads 99.
            item.mCom_Total = 99;
            Run("click DailyRenew0", "wait 0.5", "click Watch", "wait 2");
            Assert.NotEqual(99, item.mCom_Total);
        }

        [Fact]
        public void BackKeyClosesTheNewestPanelThenTwiceQuitsAfterSaving()
        {
            Fc(1);
            // Escape first closes the newest panel, Statistics, instead of quitting.
            Run("click Settings", "wait 0.5", "click Statistics", "wait 0.5", "key escape", "wait 0.5");
            Assert.Null(P.Find("StatisticsPanel"));
            // The 3.5 s wait lets the first back press lapse, so the next press counts as a first
            // one again and only shows the toast. The press after that quits.
            Run("key escape", "wait 3.5", "key escape");
            Assert.False(P.Quit);
            Assert.Equal("Press back again to exit", ToastText());
            Run("key escape");
            Assert.True(P.Quit);
            var save = new BufferSonic();
            save.Load("save.adv");
            Assert.False(save.Empty());
        }

        [Fact]
        public void DealerDisplayPrintsTheDealToTheLog()
        {
            Fc(1);
            var log = new StringWriter();
            var stderr = Console.Error;
            // TestDeal prints to standard error. That output is caught in a StringWriter, and the
            // old writer comes back in finally even if Run throws.
            Console.SetError(log);
            try { Run("click TestDeal"); }
            finally { Console.SetError(stderr); }
            // "\r" is removed so the line break compares as "\n" on any platform.
            Assert.Contains("GAME #1\nJD 2D 9H JC 5D 7H 7C 5H", log.ToString().Replace("\r", ""));
        }

        [Fact]
        public void SupermoveLimitIsFreeCellsPlusOne_TheToastSaysSo()
        {
            RunOpening();
            // 4h fills the last cell, leaving no free cell and no empty column. The two-card run
            // 7h 6c then exceeds the limit of 0 + 1, stays put and raises the toast.
            Taps("4h", "7h");
            Assert.Equal("You can move only 1 card at once: no free cell or empty column", ToastText());
            Assert.EndsWith("8s 7h 6c", Col(1));
            // Undo frees the cell again, so the limit is 1 + 1 = 2, and the same tap moves 7h 6c
            // onto 8c in column 6.
            Run("click Undo", "wait 0.3");
            Assert.Equal("5d 1d 11s 4h", Col(4));
            Taps("7h");
            Assert.Equal("7c 13h 1h 4d 11h 8c 7h 6c", Col(6));
        }

        [Fact]
        public void UndoOfARunFromAColumnPutsItBack()
        {
            RunOpening();
            // Tapping 7h moves the run 7h 6c onto 8c, and undo must put both cards back on 8s.
            Taps("7h");
            Run("click Undo", "wait 0.3");
            Assert.Equal("2d 13c 13s 5c 10d 8s 7h 6c", Col(1));
            Assert.Equal("7c 13h 1h 4d 11h 8c", Col(6));
        }

        [Fact]
        public void UndoOfAFreeCellCardPutOnTheFoundationPutsItBackAndTakesItsPointsAndDailyCount()
        {
            Fc(1);
            var item = Global.getInstance().mDailyItems[0];
            // Goal 0 becomes a move-to-foundation goal with paras {1, 0} and a total of 40, so its
            // count can be read off.
            item.clearItem();
            item.mEDIT = DailyItem.eDailyItemType.EDIT_MoveToFoundation;
            item.mParas.AddRange(new[] { 1, 0 });
            item.mCom_Total = 40;
            // These are FoundationOpening's moves with 1s before 2c, so the last move is 2c from
            // its cell to the foundation. The goal counts 2.
            Taps("9c", "3d", "2c", "1c", "1s", "2c");
            Assert.Equal("30", Label("Score"));
            Assert.Equal(2, item.mCom_Cur);
            // Undo returns 2c to FreeCell2 and drops the score from 30 to 15. Repeating the move
            // and undoing it again leaves 10, and the goal count falls from 2 to 1.
            Run("click Undo", "wait 0.3");
            Assert.Equal("2c", Pile("FreeCell2"));
            Assert.Equal("1c", Pile("Foundation0"));
            Assert.Equal("15", Label("Score"));
            Taps("2c");
            Run("click Undo", "wait 0.3");
            Assert.Equal("10", Label("Score"));
            Assert.Equal(1, item.mCom_Cur);
        }

        [Fact]
        public void SavedLayoutIsReadBackWithItsMovesScoreAndUndo()
        {
            FoundationOpening();
            // Pause saves, and the bare Fc() restarts onto that save with cells, foundations,
            // columns, score, moves and undo history.
            Run("pause");
            Fc();
            Assert.Equal("9c", Pile("FreeCell0"));
            Assert.Equal("3d", Pile("FreeCell1"));
            Assert.Equal("1c 2c", Pile("Foundation0"));
            Assert.Equal("1s", Pile("Foundation1"));
            Assert.Equal("7h 12c", Col(5));
            Assert.Equal("30", Label("Score"));
            Assert.Equal("6", Label("Moves"));
            Run("click Undo", "wait 0.3");
            Assert.Equal("7h 12c 1s", Col(5));
        }

        [Fact]
        public void StatisticsAfterAWinThenNextDealsAgain()
        {
            Fc(1);
            // Two taps, then TestWin wins the game. WinNext then deals a different game with seven
            // cards in column 0.
            Taps("9c", "3d");
            Run("wait 4");
            WinAndContinue();
            Run("wait 3", "click WinNext", "wait 4", "click PromoteNoThanks", "wait 0.5", "click Settings", "wait 0.5", "click Statistics", "wait 0.5");
            Assert.NotEqual("1", Label("GameCode"));
            Assert.Equal(7, Col(0).Split(' ').Length);
            // The eleven Stat labels are compared as one string joined by "|".
            Assert.Equal("2|1 (50 %)|1|202500|0:04|0:04|0:04|2|2|1|1", string.Join("|", Enumerable.Range(0, 11).Select(i => Label("Stat" + i))));
            Run("key escape", "wait 0.5", "tap Table", "click TestWin", "wait 1");
            // After a second TestWin, WinLabel is sampled four times 0.15 s apart and must be
            // fully opaque each time.
            for (int i = 0; i < 4; ++i)
            {
                Run("wait 0.15");
                Assert.Equal(1f, P.Find("WinLabel").GetComponent<Text>().color.a);
            }
        }

        /// <summary>
        /// Goal 1 becomes a random-deal win that must be won without undo, so the win completes it
        /// only when no undo was used.
        /// </summary>
        void DailyWithoutUndo(bool undo)
        {
            Fc(1);
            Run("click Toast", "wait 2");
            var item = Global.getInstance().mDailyItems[1];
            item.clearItem();
            item.mEDIT = DailyItem.eDailyItemType.EDIT_WinRandom;
            item.mEDIT_CT = DailyItem.eDITConditionType.EDIT_Condition_WithoutUndo;
            item.mCom_Total = 1;
            Run("click DailyClose", "wait 0.5");
            Taps("9c");
            if (undo) Run("click Undo", "wait 0.3");
            WinAndContinue();
            Run("wait 2");
            Assert.Equal(!undo, item.mCom);
        }

        [Fact]
        public void DailyWithoutUndoIsKeptByAWinWithoutUndo() { DailyWithoutUndo(false); }

        [Fact]
        public void DailyWithoutUndoIsBrokenByAnUndo() { DailyWithoutUndo(true); }
    }
}
