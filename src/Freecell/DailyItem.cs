/*
 * Builds one daily task. genOneItem wipes the item and advances a counter held in Global to pick
 * the task type in turn. It then rolls how many wins or moves are needed, an optional extra
 * condition with its limit, and the type-specific values kept in mParas. Each branch adds bonuses
 * to a local reward and stores 100 plus that in mReward. Tasks to win specific games ask Global
 * for game codes, and the first code's difficulty sets the condition limits. getSuitByIndex maps 0
 * to 3 onto four suit symbols.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Freecell
{
    public class DailyItem
    {
		public enum eDailyItemType
		{
            EDIT_None = 0,
            EDIT_WinSpecific, //完成摸个牌局的游戏
            EDIT_WinRandom, //完成x次随机牌局游戏
            EDIT_MoveToFoundation, //把扑克牌移到归位区
		};
		/// <summary>
		/// The numeric values 1 to 3 are what genOneItem casts the counter to, so the order of
		/// these members decides the rotation.
		/// </summary>
		public eDailyItemType mEDIT;

		public enum eDITConditionType
		{
            EDIT_Condition_None = 0,
            EDIT_Condition_Time,
			EDIT_Condition_Move,
			EDIT_Condition_WinInARow,
			EDIT_Condition_WithoutUndo,
			EDIT_Condition_CardsAtATime,
		};
		public eDITConditionType mEDIT_CT;
		/// <summary>
		/// Limit for the extra condition: for time, minutes times 60; for moves, a count times 10;
		/// 2 for cards at a time; 0 when no limit is set.
		/// </summary>
		public int mCT_para;

		public bool mCom; //is completed or not
		public int mCom_Total; //completed 's total(cur)
		public int mCom_Cur;

		public int mReward; //Fun
		/// <summary>
		/// Layout depends on type: for specific games [count, code, done flag, code, done flag,
		/// ...]; for moving to the foundation [flag, value]; empty for random wins.
		/// </summary>
		public List<int> mParas = new List<int>(); //para0...

        public DailyItem()
        {
			clearItem();
        }

		/// <summary>
		/// Resets every field and empties mParas, so a regenerated item keeps nothing from before.
		/// </summary>
		public void clearItem()
		{
            mEDIT = eDailyItemType.EDIT_None;
            mEDIT_CT = eDITConditionType.EDIT_Condition_None;
            mCT_para = 0;
            mCom = false;
            mCom_Total = 0;
            mCom_Cur = 0;
            mReward = 0;
            mParas.Clear();
		}

		public void genOneItem()
        {
            clearItem();
            // The counter runs 1, 2, 3, 1, ...; e.g. from 3 it goes to 4, wraps to 1, and the next
            // task is a specific-game win. Because the counter lives in Global, calls on different
            // items share the rotation.
            Global.getInstance().mDailyItemRanSeed++;
            if (Global.getInstance().mDailyItemRanSeed > 3)
            {
                Global.getInstance().mDailyItemRanSeed = 1;
            }

            mEDIT = (eDailyItemType)Global.getInstance().mDailyItemRanSeed; //通过后面mDailyItemRanSeed，来使用这个设备的日常任务随机概率

			// Stays None unless a branch below picks a condition.
			mEDIT_CT = eDITConditionType.EDIT_Condition_None;

            //默认1个牌局
            //其他情况下的外在条件：比如 5分钟内赢， 无撤消赢,，5步内赢，，用2张一payload牌玩
            //parameter1 第一个 localGameCode . 玩牌后使用
            int firstLocalGameCode = 9998;  //在进行UI提示用。因为第一个是比较好的例子。比如，随机牌的比generallzied牌ok，

            if (mEDIT == eDailyItemType.EDIT_WinSpecific) 
            {
                int reward = 0;

                // A roll under 70 gives one game, under 90 two, otherwise three; each game adds 50
                // to the reward.
                int rate = Utility.randomInt(1, 100);
                if (rate < 70)
                {
                    mCom_Total = 1;
                }
                else if (rate < 90)
                {
                    mCom_Total = 2;
                }
                else
                {
                    mCom_Total = 3;
                }
                reward += mCom_Total * 50;

                mParas.Add(mCom_Total);
                for (int i = 0; i < mCom_Total; i++)
                {
                    Global.eGameCodeType egct = Global.eGameCodeType.EGCT_Easy;
                    // With several games, a game becomes random only on a low roll and otherwise
                    // stays easy; a single game is usually random or hard.
                    if (mCom_Total > 1) //多个牌局的话，类型上简单点
                    {
                        if (Utility.randomInt(1, 100) < 10)
                        {
                            egct = Global.eGameCodeType.EGCT_Random;
                            reward += 100;
                        }
                    }
                    else if (Utility.randomInt(1, 100) < 90)
                    {
                        if (Utility.randomInt(1, 100) < 50)
                        {
                            egct = Global.eGameCodeType.EGCT_Random;
                            reward += 50;
                        }
                        else
                        {
                            egct = Global.eGameCodeType.EGCT_Hard;
                            reward += 200;
                        }
                    }

                    // Each code is followed by its done flag, so codes sit at the odd indexes of
                    // mParas.
                    int localGameCode = Global.getInstance().genGameCode(egct);
                    if (i == 0)
                    {
                        firstLocalGameCode = localGameCode;
                    }
                    mParas.Add(localGameCode);
                    mParas.Add(0);//0 not completed ，1 completed
                }

                // E.g. one hard game gives 100 + 50 + 200 = 350; three easy games give 100 + 150 =
                // 250.
                mReward = 100 + reward;

                // With one game this is that game's code; when it is not easy, the limits below
                // are looser.
                bool isEasy = Global.getInstance().isCodeInEasy(firstLocalGameCode);

                //1个牌局的时候的任务条件
                if (mCom_Total == 1)
                {
                    int extraConditionRate = Utility.randomInt(1, 100);
                    // Rolls of 90 and up leave no extra condition. No bonus is added for a
                    // condition here, unlike in random-win tasks.
                    if (extraConditionRate < 35)
                    {
                        mEDIT_CT = eDITConditionType.EDIT_Condition_Time;
                        int conditionPara;
                        conditionPara = Utility.randomInt(5, 6);
                        if (!isEasy)
                        {
                            conditionPara = Utility.randomInt(10, 14);
                        }
                        // E.g. a roll of 5 becomes 300; a non-easy game's 12 becomes 720.
                        conditionPara *= 60;
                        mCT_para = conditionPara;
                    }
                    else if (extraConditionRate < 70)
                    {
                        mEDIT_CT = eDITConditionType.EDIT_Condition_Move;
                        int conditionPara;
                        conditionPara = Utility.randomInt(5, 7);
                        if (!isEasy)
                        {
                            conditionPara = Utility.randomInt(11, 16);
                        }
                        // E.g. 6 becomes 60; a non-easy game's 11 to 16 become 110 to 160.
                        conditionPara *= 10;
                        mCT_para = conditionPara;
                    }
                    else if (extraConditionRate < 80)
                    {
                        mEDIT_CT = eDITConditionType.EDIT_Condition_WithoutUndo;
                    }
                    else if (extraConditionRate < 90)
                    {
                        mEDIT_CT = eDITConditionType.EDIT_Condition_CardsAtATime;
                        mCT_para = 2;
                    }
                }

            }
            else if (mEDIT == eDailyItemType.EDIT_WinRandom)
            {
                int reward = 0;

                int rate = Utility.randomInt(1, 100);
                if (rate < 70)
                {
                    mCom_Total = 1;
                }
                else if (rate < 90)
                {
                    mCom_Total = 2;
                }
                else
                {
                    mCom_Total = 3;
                }
                reward += mCom_Total * 50;

                // A single random win may get a condition worth 50 more, with rolls of 80 and up
                // getting none. Two or three wins get a win-in-a-row condition on a roll under 50.
                if (mCom_Total == 1)
                {
                    int extraRate = Utility.randomInt(1, 100);
                    if (extraRate < 30)
                    {
                        mEDIT_CT = eDITConditionType.EDIT_Condition_Time;
                        int conditionPara;
                        conditionPara = Utility.randomInt(5, 8);
                        conditionPara *= 60;
                        mCT_para = conditionPara;

                        reward += 50;
                    }
                    else if (extraRate < 60)
                    {
                        mEDIT_CT = eDITConditionType.EDIT_Condition_Move;
                        int conditionPara;
                        conditionPara = Utility.randomInt(6, 15);
                        conditionPara *= 10;
                        mCT_para = conditionPara;

                        reward += 50;
                    }
                    else if (extraRate < 70)
                    {
                        mEDIT_CT = eDITConditionType.EDIT_Condition_WithoutUndo;

                        reward += 50;
                    }
                    else if (extraRate < 80)
                    {
                        mEDIT_CT = eDITConditionType.EDIT_Condition_CardsAtATime;
                        mCT_para = 2;

                        reward += 50;
                    }
                }
                else
                {
                    int extraRate = Utility.randomInt(1, 100);
                    if (extraRate < 50)
                    {
                        mEDIT_CT = eDITConditionType.EDIT_Condition_WinInARow;

                        reward += 50;
                    }
                }

                // E.g. two wins in a row give 100 + 100 + 50 = 250.
                mReward = 100 + reward;
            }
            else if (mEDIT == eDailyItemType.EDIT_MoveToFoundation)
            {
                int reward = 0;

                int rate = Utility.randomInt(1, 100);
                if (rate < 33)
                {
                    mCom_Total = 1;
                }
                else if (rate < 66)
                {
                    mCom_Total = 5;
                }
                else
                {
                    // Multiples of 5 from 8 × 5 upward; any total of 10 or more takes the last
                    // branch below.
                    mCom_Total = Utility.randomInt(8, 10) * 5;
                }

                if (mCom_Total == 1)
                {
                    int extraRate = Utility.randomInt(1, 100);
                    // First entry is 0 here and for the five-move case, and 1 for the large
                    // totals; the range of the second entry depends on the case.
                    mParas.Add(0);
                    if (extraRate < 33)
                    {
                        // Each sub-case pairs a range for the second entry with a limit: here one
                        // minute (60) or ten moves (1 × 10).
                        mParas.Add(Utility.randomInt(2, 4));
                        if (Utility.randomInt(1, 100) < 60)
                        {
                            mEDIT_CT = eDITConditionType.EDIT_Condition_Time;
                            int conditionPara = 1;
                            conditionPara *= 60;
                            mCT_para = conditionPara;
                            reward += 50;
                        }
                        else
                        {
                            mEDIT_CT = eDITConditionType.EDIT_Condition_Move;
                            int conditionPara = 1;
                            conditionPara *= 10;
                            mCT_para = conditionPara;
                            reward += 50;
                        }
                    }
                    else if (extraRate < 66)
                    {
                        mParas.Add(Utility.randomInt(5, 7));
                        if (Utility.randomInt(1, 100) < 60)
                        {
                            mEDIT_CT = eDITConditionType.EDIT_Condition_Time;
                            int conditionPara;
                            conditionPara = Utility.randomInt(2, 3);
                            conditionPara *= 60;
                            mCT_para = conditionPara;

                            reward += 50;
                        }
                        else
                        {
                            mEDIT_CT = eDITConditionType.EDIT_Condition_Move;
                            int conditionPara;
                            conditionPara = 5;
                            conditionPara *= 10;
                            mCT_para = conditionPara;

                            reward += 50;
                        }
                    }
                    else
                    {
                        // Only a time limit here: 4 × 60 = 240.
                        mParas.Add(Utility.randomInt(11, 12));
                        mEDIT_CT = eDITConditionType.EDIT_Condition_Time;
                        int conditionPara;
                        conditionPara = 4;
                        conditionPara *= 60;
                        mCT_para = conditionPara;

                        reward += 50;
                    }
                }
                else if (mCom_Total < 10)
                {
					mParas.Add(0);
                    mParas.Add(Utility.randomInt(5, 8));
                    reward += 100;
                }
                else
                {
                    mParas.Add(1);
                    // No extra condition is set for totals above 1, so only the flat 100 bonus
                    // applies.
                    mParas.Add(Utility.randomInt(0, 3));
                    reward += 100;
                }

                // E.g. a total of 1 with a time limit gives 100 + 50 = 150; a total of 5 gives 100
                // + 100 = 200.
                mReward = 100 + reward;
            }
        }

        /// <summary>
        /// Indexes the four-character string directly, so an index outside 0 to 3 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public char getSuitByIndex(int index) //0-3
        {
            char charSuit = '♣';
            
            string charSuits = "♣♦♥♠";
            charSuit = charSuits[index];

            return charSuit;
        }
    }
}
