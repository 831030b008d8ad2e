/*
 * Drives the Klondike scene with the player's commands and reads the table back from card
 * positions. Load turns a short text layout into save.adv and restarts onto it, so each test
 * begins from a small, known position. That layout covers foundations, waste, stock and face-up or
 * face-down column cards, with every card it does not name tucked under the stock. Pile, Waste and
 * Col find cards by matching local positions against place markers within half a pixel, and Face
 * adds "#" to a card whose back is showing. Statistics and Win read and produce the per-draw-mode
 * statistics the later tests compare.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Klondike;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // Klondike through its scene and the player's commands. Most tests start on a saved game (Load): cards are
    // named rank + suit ("13s"), "#" marks a face-down card, columns are listed from their top.
    public class KlondikeTests : GameTest
    {
        // Column 0's ace to the foundation, the waste's 6h onto 7s, a king for the empty column 3, and 12c with no target.
        const string Moves = "9s# 3c|7s|4d||13h# 12c|5c# 13s|10d 8h";

        void Kl()
        {
            Start("Klondike");
            Run("wait 3");
        }

        /// <summary>
        /// Empty entries are dropped, so "" yields no cards and an empty segment between "|" yields
        /// an empty column.
        /// </summary>
        static string[] W(string s) { return s.Split(' ', StringSplitOptions.RemoveEmptyEntries); }
        /// <summary>
        /// Suit('h', 3) gives "1h 2h 3h".
        /// </summary>
        static string Suit(char s, int n) { return string.Join(" ", Enumerable.Range(1, n).Select(r => r + s.ToString())); }
        /// <summary>
        /// This is the FreeCell tests' encoding: "13s" → 12 | 3 &lt;&lt; 4 = 60.
        /// </summary>
        static int V(string c) { return int.Parse(c.Substring(0, c.Length - 1)) - 1 | "cdhs".IndexOf(c[c.Length - 1]) << 4; }

        // Starts on a saved game: the foundations ("c2 d2 h0 s0": the first cards of a suit), the waste, the stock
        // (top last; the cards placed nowhere else lie under it) and the seven columns ("|" between them).
        void Load(string found, string waste, string stock, string cols, int code = 777, string score = "100", int least = 1, string moves = "50")
        {
            // Start has not run yet, so the data path is set here to Data/Klondike, the folder
            // where the scene's save.adv is found.
            Application.persistentDataPath = Path.Combine(Data, "Klondike");
            Directory.CreateDirectory(Application.persistentDataPath);
            // "c2" becomes 1c 2c, and "h0" gives an empty foundation.
            var fs = W(found).Select(f => W(Suit(f[0], int.Parse(f.Substring(1))))).ToArray();
            var columns = cols.Split('|');
            var placed = fs.SelectMany(f => f).Concat(W(waste)).Concat(W(stock)).Concat(columns.SelectMany(W).Select(c => c.TrimEnd('#'))).ToList();
            // rest holds every card the arguments do not name; "#" is trimmed off column cards
            // before the comparison.
            var rest = "cdhs".SelectMany(s => W(Suit(s, 13))).Where(c => !placed.Contains(c));
            var b = new BufferSonic();
            foreach (var f in fs) b.WriteIntVector(f.Select(V).ToList());
            b.WriteIntVector(W(waste).Select(V).ToList());
            // The stock is rest followed by the listed stock cards, so the listed ones lie on top.
            // In the stock test, 8h–13h are all rest and 13h is drawn first.
            b.WriteIntVector(rest.Concat(W(stock)).Select(V).ToList());
            // Each column card becomes two ints, its value and then 1 for face up or 0 for face
            // down: "9s# 3c" → 56, 0, 2, 1.
            foreach (var col in columns) b.WriteIntVector(W(col).SelectMany(c => new[] { V(c.TrimEnd('#')), c.EndsWith("#") ? 0 : 1 }).ToList());
            // Then come the deal code, the score text, an int 100, the moves text, the draw mode
            // given as least, and an empty string list.
            b.WriteInt(code);
            b.WriteString(score);
            b.WriteInt(100);
            b.WriteString(moves);
            b.WriteInt(least);
            b.WriteStringVector(new List<string>());
            b.Save("save.adv");
            Start("Klondike");
            Run("wait 0.5");
        }

        IEnumerable<Transform> Cards()
        {
            var t = P.Find("Cards").transform;
            // The scene's card objects are the children of "Cards".
            for (int i = 0; i < t.childCount; ++i) yield return t.GetChild(i);
        }

        /// <summary>
        /// A card shows its back when its cardback child is active, and its name then gets a "#".
        /// </summary>
        static string Face(Transform c) { return c.Find("cardback").gameObject.activeSelf ? c.name + "#" : c.name; }
        Vector3 At(string place) { return P.Find(place).transform.localPosition; }
        /// <summary>
        /// Gives "" when no toast is showing.
        /// </summary>
        string Toast() { return P.Find("Toast") == null ? "" : P.Find("Toast").GetComponentInChildren<Text>().text; }

        // The cards on a foundation or the stock, bottom first.
        string Pile(string place)
        {
            var at = At(place);
            // x and y distances must add up to under 0.5, so fanned cards are left out. The order
            // is the child order of Cards.
            return string.Join(" ", Cards().Where(c => Math.Abs(c.localPosition.x - at.x) + Math.Abs(c.localPosition.y - at.y) < 0.5f).Select(Face));
        }

        // The waste, bottom first (its top cards fan out by 35 px).
        string Waste()
        {
            var at = At("Waste");
            // Cards at the waste's height and within 35.5 of its x, which takes in the fanned top
            // cards.
            return string.Join(" ", Cards().Where(c => Math.Abs(c.localPosition.y - at.y) < 0.5f && Math.Abs(c.localPosition.x - at.x) < 35.5f).Select(Face));
        }

        string Col(int i)
        {
            var at = At("Column" + i);
            // Cards at the column marker's x, at or below its y and above y -500. They are sorted
            // from the highest, so the playable card comes last.
            var cards = Cards().Where(c => Math.Abs(c.localPosition.x - at.x) < 0.5f && c.localPosition.y < at.y + 0.5f && c.localPosition.y > -500);
            return string.Join(" ", cards.OrderByDescending(c => c.localPosition.y).Select(Face));
        }

        string Glowing()
        {
            // Names are sorted as strings, so "13s" comes before "6h".
            return string.Join(" ", Cards().Where(c => c.Find("hintglow").gameObject.activeSelf).Select(c => c.name).OrderBy(n => n));
        }

        // Played, won, the current and the longest win streak.
        long[] Statistics(int draw)
        {
            var b = new BufferSonic();
            b.Load(Global.getInstance().getStatisticsFileName(draw));
            long played = b.ReadLong(), won = b.ReadLong();
            // The third long and five ints are skipped, and the two ints after them are the
            // streaks.
            b.ReadLong();
            for (int i = 0; i < 5; ++i) b.ReadInt();
            return new[] { played, won, b.ReadInt(), b.ReadInt() };
        }

        // A saved game one king from the end, won: the effect, a tap, the results, Close.
        void Win(int code, int least)
        {
            // Foundations c, d and h are complete, spades run up to the queen, and 13s sits alone
            // in column 0. least picks the draw mode the results label must show.
            Load("c13 d13 h13 s12", "", "", "13s||||||", code, "100", least);
            // Tapping 13s finishes the game. The auto-complete question is cancelled, and 7 s pass
            // before the win label is read.
            Run("tap 13s", "wait 0.5", "click MenuCancel", "wait 7");
            Assert.Equal("Tap to continue", Label("WinLabel"));
            Run("tap 320 600", "wait 5");
            Assert.Equal(least == 1 ? "(Draw one)" : "(Draw three)", Label("WinDraw"));
            Run("click WinClose", "wait 1");
        }

        void Settings(params string[] commands)
        {
            Run("click Settings", "wait 0.5");
            Run(commands);
        }

        [Fact]
        public void FirstStartDealsAnEasyGameAndPauseKeepsEveryFace()
        {
            Kl();
            // Column i holds i face-down cards and then one face-up card, and the other 24 cards
            // lie face down in the stock.
            Assert.True(Global.getInstance().isCodeInEasy(Global.getInstance().m_gameCode));
            for (int i = 0; i < 7; ++i)
            {
                Assert.Equal(Enumerable.Repeat(true, i).Append(false), W(Col(i)).Select(c => c.EndsWith("#")));
            }
            Assert.Equal(24, W(Pile("Stock")).Count(c => c.EndsWith("#")));
            Run("click Stock", "wait 0.5");
            // After one draw the whole table is captured as text. It must read the same after
            // pause and restart, with the move count at 1.
            string layout = string.Join("|", Enumerable.Range(0, 7).Select(Col)) + "|" + Pile("Stock") + "|" + Waste();
            Run("pause");
            Start("Klondike");
            Run("wait 0.5");
            Assert.Equal(layout, string.Join("|", Enumerable.Range(0, 7).Select(Col)) + "|" + Pile("Stock") + "|" + Waste());
            Assert.Equal("1", Label("Moves"));
        }

        [Fact]
        public void StockDrawsOneOrThreeThenTheWasteGoesBackInOrderForAHundred()
        {
            // Only 8h–13h are left, all in the stock with 13h on top.
            Load("c13 d13 h7 s13", "", "", "||||||");
            Run("click Stock", "wait 0.5");
            Assert.Equal("13h", Waste());
            Settings("click DrawThree", "click MenuCancel", "wait 0.5");
            // In draw-three mode the next two clicks take 12h 11h 10h, then the last two, 9h 8h.
            Run("click Stock", "wait 0.5", "click Stock", "wait 0.5");
            Assert.Equal("13h 12h 11h 10h 9h 8h", Waste());
            // With the stock empty, a click turns the waste back face down in its order. It costs
            // 100 (100 → 0) and counts as a move: 50 + 3 = 53.
            Run("click Stock", "wait 0.5");
            Assert.Equal("", Waste());
            Assert.Equal("8h# 9h# 10h# 11h# 12h# 13h#", Pile("Stock"));
            Assert.Equal("0", Label("Score"));
            Assert.Equal("53", Label("Moves"));
            Run("click Stock", "wait 0.5");
            Assert.Equal("13h 12h 11h", Waste());
            // Two undos take back the fresh draw and the recycle, so all six cards are in the
            // waste again.
            Run("click Undo", "wait 0.5", "click Undo", "wait 0.5");
            Assert.Equal("13h 12h 11h 10h 9h 8h", Waste());
        }

        [Fact]
        public void RecycleClampsTheScoreAtZeroAndToastsWhenNoMoveIsLeft()
        {
            Load("c13 d13 h13 s9", "", "11s", "10s# 12s|13s|||||", 777, "150");
            // A draw then a recycle gives 150 − 100 = 50. A move is still possible, so there is no
            // toast.
            Run("click Stock", "wait 0.2", "click Stock", "wait 0.5");
            Assert.Equal("50", Label("Score"));
            Assert.Equal("", Toast());
            // The second recycle would reach −50 but stops at 0, and with no move left the toast
            // says so.
            Run("click Stock", "wait 0.2", "click Stock", "wait 0.5");
            Assert.Equal("0", Label("Score"));
            Assert.Equal("No moves left", Toast());
            // Undo brings 11s back to the waste, but the score stays at 0.
            Run("click Undo", "wait 0.5");
            Assert.Equal("11s", Waste());
            Assert.Equal("0", Label("Score"));
        }

        [Fact]
        public void TapsAndDragsMoveCardsWithTheirScores()
        {
            Load("c2 d2 h0 s0", "6h", "", Moves);
            // 3c to the foundation is +10 and turning up 9s is +5, giving 115.
            Run("tap 3c", "wait 0.5");
            Assert.Equal("1c 2c 3c", Pile("Foundation0"));
            Assert.Equal("9s", Col(0));
            Assert.Equal("115", Label("Score"));
            // 6h from the waste onto 7s is +5, giving 120.
            Run("tap 6h", "wait 0.5");
            Assert.Equal("7s 6h", Col(1));
            Assert.Equal("120", Label("Score"));
            // A second tap takes 3c off the foundation onto 4d: −15, giving 105.
            Run("tap 3c", "wait 0.5");
            Assert.Equal("4d 3c", Col(2));
            Assert.Equal("105", Label("Score"));
            // 12c has no target. It is away from its column after 0.1 s and back after 0.5 s.
            Run("tap 12c", "wait 0.1");
            Assert.NotEqual(At("Column4").x, P.Find("12c").transform.localPosition.x);
            Run("wait 0.5");
            Assert.Equal("13h# 12c", Col(4));
            // 13s goes to the empty column 3 and turns 5c up, +5, giving 110.
            Run("tap 13s", "wait 0.5");
            Assert.Equal("13s", Col(3));
            Assert.Equal("5c", Col(5));
            Assert.Equal("110", Label("Score"));
            // Dragging 3c back up is +10, giving 120. The five moves take the count from 50 to 55;
            // the failed 12c tap is not one of them.
            Run("drag 3c Foundation0", "wait 0.5");
            Assert.Equal("1c 2c 3c", Pile("Foundation0"));
            Assert.Equal("120", Label("Score"));
            Assert.Equal("55", Label("Moves"));
        }

        [Fact]
        public void UndoTakesBackADrawAWasteMoveAndAFoundationMove()
        {
            Load("c2 d2 h0 s0", "6h", "", Moves);
            string stock = Pile("Stock");
            // A draw and its undo leave stock and waste as loaded.
            Run("click Stock", "wait 0.5", "click Undo", "wait 0.5");
            Assert.Equal(stock, Pile("Stock"));
            Assert.Equal("6h", Waste());
            // Undoing the waste move puts 6h back and returns the score to 100.
            Run("tap 6h", "wait 0.5", "click Undo", "wait 0.5");
            Assert.Equal("6h", Waste());
            Assert.Equal("7s", Col(1));
            Assert.Equal("100", Label("Score"));
            // 3c goes up and then down again: +10 +5 −15 = 100. Undoing the last move returns 3c
            // to the foundation with the score at 110.
            Run("tap 3c", "wait 0.5", "tap 3c", "wait 0.5");
            Assert.Equal("100", Label("Score"));
            Run("click Undo", "wait 0.5");
            Assert.Equal("1c 2c 3c", Pile("Foundation0"));
            Assert.Equal("4d", Col(2));
            Assert.Equal("110", Label("Score"));
        }

        // The undo of a column move gives the uncovered card its face back: face down takes the +5 off, face up costs nothing.
        [Fact]
        public void UndoOfAColumnMoveRestoresTheUncoveredFace()
        {
            Load("c2 d2 h0 s0", "6h", "", Moves);
            Run("tap 3c", "wait 0.5");
            // Once the flip has played, 9s's y rotation is back to 0.
            Assert.Equal(0f, P.Find("9s").transform.eulerAngles.y, 3);
            // 8h moves from column 6 onto 9s. 10d under it was already face up, so the score stays
            // at 115.
            Run("tap 8h", "wait 0.5");
            Assert.Equal("9s 8h", Col(0));
            Assert.Equal("115", Label("Score"));
            Run("click Undo", "wait 0.6");
            Assert.Equal("10d 8h", Col(6));
            Assert.Equal("115", Label("Score"));
            // Undoing the 3c move turns 9s face down again, and the score reads 95.
            Run("click Undo", "wait 0.6");
            Assert.Equal("9s# 3c", Col(0));
            Assert.Equal("1c 2c", Pile("Foundation0"));
            Assert.Equal("95", Label("Score"));
            // A move and its undo from this point leave 9s face down with its rotation at 0 again.
            Run("tap 3c", "wait 0.3", "click Undo", "wait 0.6");
            Assert.Equal("9s# 3c", Col(0));
            Assert.Equal(0f, P.Find("9s").transform.eulerAngles.y, 3);
        }

        [Fact]
        public void HintsGlowAfterTheDelayAndNeverAtTwentySeconds()
        {
            Load("c2 d2 h0 s0", "6h", "", Moves);
            // Nothing glows at 4 s. By 6 s the foundation move of 3c glows alone.
            Run("wait 4");
            Assert.Equal("", Glowing());
            Run("wait 2");
            Assert.Equal("3c", Glowing());
            // HintDelay option 4 is stored as hintDelay 20, and 25 s after the tap nothing glows.
            Settings("set HintDelay 4", "click MenuCancel", "wait 0.5", "tap 320 250", "wait 25");
            Assert.Equal(20, Global.getInstance().hintDelay);
            Assert.Equal("", Glowing());
        }

        // A foundation move is hinted alone (above); else the waste and every column run that fits; else the stock;
        // after a full pass through the stock with no move, nothing.
        [Fact]
        public void HintChoosesAFoundationMoveThenColumnMovesThenTheStock()
        {
            Load("c2 d2 h0 s0", "6h", "", Moves);
            // With 3c already up there is no foundation move. The waste's 6h and the fitting
            // column cards glow instead.
            Run("tap 3c", "wait 6");
            Assert.Equal("13s 6h 7s 8h", Glowing());
            // Nothing fits on the table, so the stock glows. Four clicks draw 11s, recycle, draw
            // and recycle again, and the glow is gone.
            Load("c13 d13 h13 s9", "", "11s", "10s# 12s|13s|||||");
            Run("wait 6");
            Assert.Equal("", Glowing());
            Assert.NotNull(P.Find("StockGlow"));
            Run("click Stock", "click Stock", "click Stock", "click Stock", "wait 6");
            Assert.Null(P.Find("StockGlow"));
        }

        [Fact]
        public void AutoCompleteFinishesAndTheWinCountsInTheLeastDrawMode()
        {
            // All foundations run from 1 to 10, 11h is in the stock, and the columns are ordered
            // runs. The save's draw mode is 3.
            Load("c10 d10 h10 s10", "", "11h", "13c 12c 11c|13d 12d 11d|13h 12h|13s 12s 11s|||", 777, "100", 3);
            // Tapping 11c brings up the auto-complete offer, which is cancelled here.
            Run("tap 11c", "wait 0.5", "click MenuCancel", "wait 0.5");
            Assert.NotNull(P.Find("AutoCom"));
            Run("click Undo", "wait 0.5");
            Assert.NotNull(P.Find("NewGame"));
            Assert.Null(P.Find("AutoCom"));
            Run("tap 11c", "wait 0.5");
            Assert.Equal("The cards are in order. Finish the game automatically?", Label("MenuTitleText"));
            Run("click Auto-complete", "wait 4");
            Assert.Equal(Suit('h', 13), Pile("Foundation2"));
            // Auto-complete plays every card, the hearts foundation ends complete, and the score
            // reads 215.
            Assert.Equal("215", Label("Score"));
            Run("wait 7", "tap 320 600", "wait 5");
            Assert.Equal("Deal #777", Label("WinCode"));
            Assert.Equal("(Draw one)", Label("WinDraw"));
            // The results say draw one, and the win is counted there: played, won, streak and
            // longest streak all reach 1. The draw-three statistics stay at zero.
            Assert.Equal(new long[] { 1, 1, 1, 1 }, Statistics(1));
            Assert.Equal(new long[] { 0, 0, 0, 0 }, Statistics(3));
            Assert.Equal(new List<int> { 777 }, Global.getInstance().m_vecGameCodePlayed);
            // A record file for 777 in draw one exists after the win.
            Assert.True(File.Exists(Path.Combine(Data, "Klondike", Global.getInstance().getRecordFileNameByCode(777, 1))));
            Run("wait 6");
            Assert.Equal(100, Global.getInstance().getExp());
            Assert.Equal("Lv. 2", Label("LevelLv"));
            // Replaying after the win adds a played game and ends the streak: 2, 1, 0, 1.
            Run("click WinNext", "wait 3", "click NewGame", "wait 0.5", "click Replay", "wait 3");
            Assert.Equal(new long[] { 2, 1, 0, 1 }, Statistics(1));
        }

        [Fact]
        public void ResultsPanelRefusesNextDuringTheCountUpSoTheWinKeepsItsCodeAndExperience()
        {
            Load("c13 d13 h13 s12", "", "", "13s||||||", 3);
            // WinNext 0.3 s into the results is refused. 10 s later the panel is still open, and
            // the code and 100 experience are kept.
            Run("tap 13s", "wait 0.5", "click MenuCancel", "wait 7", "tap 320 600", "wait 0.3", "click WinNext", "wait 10");
            Assert.NotNull(P.Find("WinningPanel"));
            Assert.Equal(new List<int> { 3 }, Global.getInstance().m_vecGameCodePlayed);
            Assert.Equal(100, Global.getInstance().getExp());
        }

        [Fact]
        public void RecordCheckWaitsForTheWholeMovesCount()
        {
            // The save's moves text is 199, and a record for deal 3 in draw one is written before
            // the win.
            Load("c13 d13 h13 s12", "", "", "13s||||||", 3, "100", 1, "199");
            var b = new BufferSonic();
            b.WriteInt(1);
            b.WriteIntVector(new List<int> { 3, 99999, 0, 180, 1 });
            b.Save(Global.getInstance().getRecordFileNameByCode(3, 1));
            Run("tap 13s", "wait 0.5", "click MenuCancel", "wait 7", "tap 320 600", "wait 4");
            // The final tap brings 199 to 200, and 4 s into the results WinMoves already shows the
            // full 200.
            Assert.Equal("200", Label("WinMoves"));
            Assert.Equal("0", Label("WinBestMoves"));
        }

        [Fact]
        public void NewGameMenuReplaysSelectsOrDealsAtRandom()
        {
            Kl();
            string code = Label("Game");
            // Replay keeps the code and counts one played game in draw one.
            Run("click NewGame", "wait 0.5", "click Replay", "wait 3");
            Assert.Equal(code, Label("Game"));
            Assert.Equal(new long[] { 1, 0, 0, 0 }, Statistics(1));
            // 0 is refused with the range toast, and 1234 is then accepted from the same panel.
            Run("click NewGame", "wait 0.5", "click Select deal", "wait 0.5", "set CodeInput 0", "click InputOK");
            Assert.Equal("Enter a deal number from 1 to 1000000", Toast());
            Run("set CodeInput 1234", "click InputOK", "wait 3");
            Assert.Equal("1234", Label("Game"));
            // Deal 1234 puts 4c in column 0 and 1c last in column 6.
            Assert.Equal("4c", Col(0));
            Assert.Equal("1c", W(Col(6)).Last());
            Run("click NewGame", "wait 0.5", "click Random deal", "wait 3");
            Assert.NotEqual("1234", Label("Game"));
            // Random deal picks an easy code.
            Assert.True(Global.getInstance().isCodeInEasy(Global.getInstance().m_gameCode));
        }

        [Fact]
        public void SettingsMenuShowsTextsAndStatisticsWithReset()
        {
            Kl();
            Settings("click How to play", "wait 0.5");
            Assert.StartsWith("Goal: move all 52 cards", Label("TextContent"));
            Run("click TextPanelClose");
            Settings("click Scoring", "wait 0.5");
            Assert.Contains("Turning the waste back: -100", Label("TextContent"));
            // The replay counts the left game as lost, so Lost1 reads 1, while Fastest3 stays "--"
            // without wins.
            Run("click TextPanelClose", "click NewGame", "wait 0.5", "click Replay", "wait 3");
            Settings("click Statistics", "wait 0.5");
            Assert.Equal("1", Label("Lost1"));
            Assert.Equal("--", Label("Fastest3"));
            // No keeps the statistics, and Yes clears them.
            Run("click StatsReset", "wait 0.5", "click No", "wait 0.5");
            Assert.Equal("1", Label("Played1"));
            Run("click StatsReset", "wait 0.5", "click Yes", "wait 0.5");
            Assert.Equal("0", Label("Played1"));
            Assert.Equal("--", Label("Fastest1"));
        }

        [Fact]
        public void SettingsRowSetsLayoutDrawSoundBackgroundAndHintDelay()
        {
            Load("c2 d2 h0 s0", "6h", "", Moves);
            Settings("click LeftHand", "click DrawThree", "click Sound");
            // LeftHand puts the foundations on the right and the stock on the left. DrawThree sets
            // drawCardsOnce to 3, and Sound off sets volume and slider to 0.
            Assert.True(At("Foundation0").x > 0 && At("Stock").x < 0);
            Assert.Equal(3, Global.getInstance().drawCardsOnce);
            Assert.Equal(0f, AudioListener.volume);
            Assert.Equal(0f, P.Find("Volume").GetComponent<Slider>().value);
            // Volume 0.5 turns Sound back on, background 2 shows sprite TableBg2, and HintDelay
            // option 1 is stored as 2.
            Run("set Volume 0.5", "set TableBg 2", "set HintDelay 1");
            Assert.Equal(0.5f, AudioListener.volume);
            Assert.True(P.Find("Sound").GetComponent<Toggle>().isOn);
            Assert.Equal("TableBg2", P.Find("CardPanel").GetComponent<Image>().sprite.name);
            Assert.Equal(2, Global.getInstance().hintDelay);
            Assert.Equal(new[] { "Hint at once", "2 seconds", "5 seconds", "10 seconds", "No hints" }, P.Find("HintDelay").GetComponent<Dropdown>().options.Select(o => o.text));
            Assert.Equal("2 seconds", P.Find("HintDelay").GetComponentInChildren<Text>().text);
            Run("click MenuCancel", "wait 0.5", "pause");
            Start("Klondike");
            Run("wait 0.5");
            Assert.True(At("Foundation0").x > 0);
            Assert.Equal("TableBg2", P.Find("CardPanel").GetComponent<Image>().sprite.name);
            // After the restart, layout and background are kept. Dragging 2c onto 8h is refused,
            // and 2c stays on the foundation.
            Run("drag 2c 8h", "wait 0.5");
            Assert.Equal("1c 2c", Pile("Foundation0"));
        }

        [Fact]
        public void BackKeyClosesThePanelThenQuitsOnASecondPressWithinThreeSeconds()
        {
            Kl();
            Settings("key escape", "wait 0.5");
            Assert.Null(P.Find("BottomMenu"));
            // The 3.5 s wait lets the first press lapse, so the next press is a first one again
            // and only shows the toast.
            Run("key escape", "wait 3.5", "key escape");
            Assert.Equal("Press back again to exit", Toast());
            Assert.False(P.Quit);
            Run("key escape");
            Assert.True(P.Quit);
            // Quitting leaves a non-empty save.adv behind.
            Assert.True(new FileInfo(Path.Combine(Data, "Klondike", "save.adv")).Length > 0);
        }

        [Fact]
        public void DetailsListWonDealsNewestFirstInPagesAndRedealInTheChosenMode()
        {
            Start("Klondike");
            // Codes 1–7 enter the played list before any win.
            for (int code = 1; code <= 7; ++code) Global.getInstance().addToGameCodePlayed(code);
            // The wins are 777 in draw one, then 888 and 777 in draw three, so the played list
            // ends 1–7, 777, 888.
            Win(777, 1);
            Win(888, 3);
            Win(777, 3);
            Settings("click Statistics", "wait 0.5", "click StatsDetails", "wait 0.5");
            var rows = P.Find("DetailsList").GetComponentsInChildren<DetailItemScript>();
            Func<Text[], string> line = texts => string.Join(" ", texts.Select(t => t.text)).Trim();
            // The first page shows seven rows, newest first. 888 has a draw-three entry only and
            // 777 has both. Codes 7 to 3 have no record in either mode and show blank.
            Assert.Equal(new[] { "888", "777 777", "", "", "", "", "" }, rows.Select(r => (r.m_texts_draw1[0].text + " " + r.m_texts_draw3[0].text).Trim()));
            Assert.Equal("", line(rows[0].m_texts_draw1));
            // The draw-one texts of 777's row, joined by spaces.
            Assert.Equal("777 2590 1:40 51 1", line(rows[1].m_texts_draw1));
            Assert.True(P.Find("DetailsNext").GetComponent<Button>().interactable);
            Assert.False(P.Find("DetailsPrev").GetComponent<Button>().interactable);
            Run("click DetailsNext");
            // The second page holds codes 2 and 1.
            Assert.Equal(2, P.Find("DetailsList").GetComponentsInChildren<DetailItemScript>().Length);
            // The first DetailItem(Clone) is 888's row, won only in draw three, so only
            // Replay(Draw three) exists. It deals 888 in draw three and closes both panels.
            Run("click DetailsPrev", "click DetailItem(Clone)", "wait 0.5");
            Assert.Null(P.Find("Replay(Draw one)"));
            Run("click Replay(Draw three)", "wait 3");
            Assert.Equal("888", Label("Game"));
            Assert.Equal(3, Global.getInstance().drawCardsOnce);
            Assert.Null(P.Find("StatisticsPanel"));
            Assert.Null(P.Find("DetailsPanel"));
        }
    }
}
