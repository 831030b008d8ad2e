/*
 * Checks rules kept by Global beneath both games: which deals count as easy or hard, how the
 * statistics file and the list of won codes change, how daily goals renew after a change of day
 * and count foundation moves, and how strings are looked up per scene. Rating recomputes a deal's
 * difficulty from FreeCellDealer alone, so isCodeInEasy and genGameCode can be checked against it.
 * The other tests write or patch saved files, restart with Start and read the state back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Freecell;
using Xunit;

namespace Tests
{
    // Global's rules the games rest on: deal ratings, saved progress, daily goals and per-scene strings.
    public class GlobalTests : GameTest
    {
        static readonly int[] HardCodes = { 454, 718, 1941, 6182, 8591, 13867, 14548, 20630, 21283, 21365, 25856 };

        // Cards lying on the four aces once the deal is laid out: from index 51 down, round-robin over 8 columns.
        static int Rating(int code)
        {
            var dealer = new FreeCellDealer(code);
            var columns = Enumerable.Range(0, 8).Select(_ => new List<int>()).ToArray();
            // Card 51 goes to column 0, card 50 to column 1 and so on, with card 43 back in column
            // 0. Columns 0–3 end with seven cards, columns 4–7 with six.
            for (int i = 51; i >= 0; --i) columns[(51 - i) % 8].Add(dealer.m_cards[i]);
            // card & 15 == 0 marks an ace, and the cards dealt after it in its column lie on it:
            // an ace in row 2 of a 7-card column adds 4.
            return columns.Sum(c => c.Select((card, row) => (card & 15) == 0 ? c.Count - 1 - row : 0).Sum());
        }

        static long[] Statistics()
        {
            var b = new BufferSonic();
            b.Load("statistics.adv");
            // The file holds three longs followed by seven ints, returned as one array of ten.
            return new[] { b.ReadLong(), b.ReadLong(), b.ReadLong() }.Concat(Enumerable.Range(0, 7).Select(_ => (long)b.ReadInt())).ToArray();
        }

        void Win()
        {
            Run("tap Table", "click TestWin", "wait 7", "tap Table", "wait 8");
        }

        [Fact]
        public void DealsAreRatedByTheCardsOnTheAces_EasyIsRatedAtMostFiveWithin32000_HardIsAListedDeal()
        {
            Start("Freecell");
            var g = Global.getInstance();
            // Deal 11982 rates 22, far above 5, and is not easy.
            Assert.Equal(22, Rating(11982));
            Assert.False(g.isCodeInEasy(11982));
            // Up to 3000, a deal is easy exactly when its rating is at most 5. The first code from
            // 32001 rated 5 or less shows that the easy range ends at 32000.
            foreach (int code in Enumerable.Range(1, 3000)) Assert.Equal(Rating(code) <= 5, g.isCodeInEasy(code));
            int outside = Enumerable.Range(32001, 5000).First(c => Rating(c) <= 5);
            Assert.False(g.isCodeInEasy(outside));
            for (int i = 0; i < 200; ++i)
            {
                int easy = g.genGameCode(Global.eGameCodeType.EGCT_Easy);
                Assert.InRange(easy, 1, 32000);
                Assert.True(Rating(easy) <= 5);
            }
            var hard = Enumerable.Range(0, 500).Select(_ => g.genGameCode(Global.eGameCodeType.EGCT_Hard)).ToList();
            // Over 500 draws every listed hard code appears, and no other code does.
            Assert.Equal(HardCodes, hard.Distinct().OrderBy(c => c));
        }

        [Fact]
        public void AConcedeAndAWinAreCountedInOneStatisticsFile()
        {
            Start("Freecell");
            Run("wait 3");
            var b = new BufferSonic();
            foreach (long l in new long[] { 4, 4, 2000000 }) b.WriteLong(l);
            foreach (int i in new[] { 100, 300, 200, 80, 120, 4, 4 }) b.WriteInt(i);
            b.Save("statistics.adv");
            // Leaving the running game for an easy deal counts it as played but not won (4 → 5),
            // and the last int drops from 4 to 0. The win then adds a game and a win (6, 5) and
            // sets that int to 1.
            Run("click New", "wait 0.5", "click Easy deal", "wait 3");
            Assert.Equal(new long[] { 5, 4, 2000000, 100, 300, 200, 80, 120, 4, 0 }, Statistics());
            Win();
            Assert.Equal(new long[] { 6, 5, 2000000, 0, 300, 160, 0, 120, 4, 1 }, Statistics());
        }

        [Fact]
        public void ARestartKeepsTheCodesWonOnceEachOldestFirstAndTheExperience()
        {
            Start("Freecell");
            Run("wait 3", "click New", "wait 0.5", "click Select deal", "wait 0.5", "set InputCode 5", "click InputOK", "wait 3");
            Win();
            // Adding 3, then 5 again after 5 was won, keeps a single 5 in front: codes are stored
            // once each, oldest first.
            Global.getInstance().addToGameCodePlayed(3);
            Global.getInstance().addToGameCodePlayed(5);
            Assert.Equal(100, Global.getInstance().getExp());
            Start("Freecell");
            Assert.Equal(new List<int> { 5, 3 }, Global.getInstance().m_vecGameCodePlayed);
            Assert.Equal(100, Global.getInstance().getExp());
        }

        [Fact]
        public void GoalsOfAnotherDayAreRenewedInPlaceAndTheNewDayIsSaved()
        {
            Start("Freecell");
            Run("wait 3", "click Toast", "wait 2");
            var g = Global.getInstance();
            Assert.False(g.isDailyShouldRenew());
            g.mDailyItems[0].mCom = true;
            g.saveDaily();
            string before = string.Join("|", g.mDailyItems.Select(Goal));
            string file = Path.Combine(Data, "Freecell", "daily.adv");
            var bytes = File.ReadAllBytes(file);
            var yesterday = DateTime.Now.AddDays(-1);
            // The first four bytes of daily.adv hold the date as year × 10000 + month × 100 + day.
            // Writing yesterday's date makes the saved goals belong to another day.
            BitConverter.GetBytes(yesterday.Year * 10000 + yesterday.Month * 100 + yesterday.Day).CopyTo(bytes, 0);
            File.WriteAllBytes(file, bytes);

            Start("Freecell");
            g = Global.getInstance();
            var items = g.mDailyItems.ToList();
            // The restart reads the goals unchanged. Opening the daily panel is what renews them,
            // in the same list.
            Assert.Equal(before, string.Join("|", items.Select(Goal)));
            Assert.True(g.isDailyShouldRenew());
            Run("wait 3", "click Toast", "wait 2");
            Assert.Equal(items, g.mDailyItems);
            Assert.False(items[0].mCom);
            Assert.All(items, i => Assert.NotEqual(DailyItem.eDailyItemType.EDIT_None, i.mEDIT));
            Start("Freecell");
            // The renewal saved today's date, so the next start does not renew.
            Assert.False(Global.getInstance().isDailyShouldRenew());
        }

        static string Goal(DailyItem i)
        {
            // Every field of a goal goes into one string, so goals can be compared across a
            // restart.
            return $"{i.mEDIT} {i.mEDIT_CT} {i.mCT_para} {i.mCom} {i.mCom_Total} {i.mCom_Cur} {i.mReward} {string.Join(",", i.mParas)}";
        }

        [Fact]
        public void MoveToFoundationGoalsCountTheirRankOrSuitOnlyWithinTheTimeLimit()
        {
            Start("Freecell");
            var items = Global.getInstance().mDailyItems;
            foreach (var item in items)
            {
                item.clearItem();
                item.mEDIT = DailyItem.eDailyItemType.EDIT_MoveToFoundation;
                item.mCom_Total = 3;
            }
            items[0].mParas.AddRange(new[] { 0, 7 });
            items[0].mEDIT_CT = DailyItem.eDITConditionType.EDIT_Condition_Time;
            items[0].mCT_para = 60;
            items[1].mParas.AddRange(new[] { 1, 2 });
            items[2].mParas.AddRange(new[] { 0, 7 });
            items[2].mCom = true;
            var g = Global.getInstance();
            g.mtfRefresh(7, 0, true, 60, 5);
            g.mtfRefresh(7, 2, true, 61, 6);
            g.mtfRefresh(8, 1, true, 10, 7);
            // The completed third goal is never counted, and the counts end at 1, 1 and 0. The
            // call with false then sets them all back to 0.
            Assert.Equal(new[] { 1, 1, 0 }, items.Select(i => i.mCom_Cur));
            g.mtfRefresh(7, 2, false, 30, 8);
            Assert.Equal(new[] { 0, 0, 0 }, items.Select(i => i.mCom_Cur));
        }

        [Fact]
        public void ASceneNamedKeyWinsOverThePlainKey()
        {
            Start("Freecell");
            // Freecell and Klondike each get their own HowToPlayContent and ResetContent, and a
            // key found nowhere comes back as itself.
            string freecell = Global.getInstance().getString("HowToPlayContent");
            Assert.Equal("Reset all statistics, records, experience and daily challenges?", Global.getInstance().getString("ResetContent"));
            Start("Klondike");
            string klondike = Global.getInstance().getString("HowToPlayContent");
            Assert.Equal("Reset all statistics, records and experience?", Global.getInstance().getString("ResetContent"));
            Assert.NotEqual(freecell, klondike);
            Assert.Contains("\n", klondike);
            Assert.DoesNotContain("HowToPlayContent", freecell + klondike);
            Assert.Equal("NoSuchKey", Global.getInstance().getString("NoSuchKey"));
        }

        [Fact]
        public void ASaveUnderTwoFoldersCreatesEachOfThem()
        {
            Start("Freecell");
            var b = new BufferSonic();
            b.WriteInt(7);
            // Saving under "a/b" creates both folders, so the file reads back.
            b.Save("a/b/c.adv");
            var read = new BufferSonic();
            read.Load("a/b/c.adv");
            Assert.Equal(7, read.ReadInt());
        }
    }
}
