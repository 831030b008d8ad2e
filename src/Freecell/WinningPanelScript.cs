/*
 * Runs the win screen. show computes the final score, folds the win into statistics.adv, disables
 * the button group and slides the border in. When the slide ends, onAnimOver updates the per-game
 * record file and sets m_isAnimOver. From then on Update counts the total, score and time labels
 * up over about 2.5 seconds, and the moves label counts up without that limit. Once that window
 * has passed, Update compares against the previous record and may play a record fanfare; addExp
 * then awards experience, may open the daily panel and re-enables the buttons. hide slides the
 * border out, and over then either resets the game or clears the table, as btnCallback chose.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

namespace Freecell
{
    public class WinningPanelScript : MonoBehaviour
    {
        public Transform border;
        public GameObject content;
        public Text text_levelcode;
        public Text text_totalcom;
        public Text text_top;
        public Text[] vecLabel_score;
        public Text[] vecLabel_time;
        public Text[] vecLabel_moves;

        public AudioClip m_audioClip_score;
        public AudioClip m_audioClip_victory;

        public GameControllerScript m_gameController;
        public BtnGroupScript m_btnGroup;
        public LevelTopPanelScript m_levelTopPanel;
        public DailyPanelScript m_dailyPanel;
        public PromotePanelScript m_promotePanel;

        /// <summary>
        /// The number of wins of this game code, taken from its record; addExp divides the 100
        /// experience by it.
        /// </summary>
        private int m_playedTimes = 0;
        private int m_score = 0;
        private int m_timeUsed = 0;
        private int m_moves = 0;

        /// <summary>
        /// A copy of the stored record from before this win, laid out as code, score, time, moves
        /// and win count; -1 in a field means there was no earlier record.
        /// </summary>
        private List<int> m_preRecord = new List<int>();

        /// <summary>
        /// Set by onAnimOver; Update does nothing until it is true.
        /// </summary>
        private bool m_isAnimOver = false;
        /// <summary>
        /// Seconds since counting began; this drives the 2.5 second tally window.
        /// </summary>
        private float m_dt = 0;
        
        /// <summary>
        /// The count of m_vecGameCodePlayed after this win was added; the total label counts up to
        /// it.
        /// </summary>
        private int m_total = 0;

        /// <summary>
        /// Makes sure the record check in Update runs only once.
        /// </summary>
        private bool m_checked = false;
        private int curTotal = 0;
        private AudioSource m_audioSource;

        /// <summary>
        /// Set by btnCallback; it decides whether over resets the game or only clears the table.
        /// </summary>
        private bool m_shouldResetWhenOver = false;
        /// <summary>
        /// Set when the exit slide starts and cleared again by show.
        /// </summary>
        public bool m_isHiding = false;
        
        void Awake()
        {        
            m_audioSource = GetComponent<AudioSource>();
        }

        void Update()
        {
            if (m_isAnimOver)
            {
                float dt = Time.deltaTime;
                m_dt += Time.deltaTime;
                if (m_dt < 2.5f)
                {
                    // Each frame adds the share of the target that would fill it in 2 seconds,
                    // with a minimum of 1. E.g. a total of 60 at 0.016 s gives 0.48, so 1 is added
                    // per frame. The 2.5 second window leaves some slack.
                    int totalInc = (int)(m_total * dt / 2f);
                    if (totalInc < 1)
                    {
                        totalInc = 1;
                    }
                    curTotal += totalInc;
                    if (curTotal > m_total)
                    {
                        curTotal = m_total;
                    }
                    text_totalcom.text = string.Format(Global.getInstance().getString("TotalCom"), curTotal);
                    if (vecLabel_score.Length > 0)
                    {
                        Text textScore = vecLabel_score[0];
                        // The label itself holds the running value, so it must start as a plain
                        // integer; show sets it to 0.
                        int curScore = int.Parse(textScore.text);
                        int scoreInc = (int)(m_score * dt / 2f);
                        if (scoreInc < 1)
                        {
                            scoreInc = 1;
                        }
                        curScore += scoreInc;
                        if (curScore > m_score)
                        {
                            curScore = m_score;
                        }
                        textScore.text = curScore.ToString();
                        
                        // A tick sound plays on every frame of the window, even once the value has
                        // reached its target.
                        m_audioSource.PlayOneShot(m_audioClip_score, 0.2f);
                    }
                    if (vecLabel_time.Length > 0)
                    {
                        Text textTime = vecLabel_time[0];
                        string[] vecTime = textTime.text.Split(':');
                        // The time is parsed back from m:ss; e.g. 2:05 gives 125 seconds.
                        int curTimeUsed = int.Parse(vecTime[0]) * 60 + int.Parse(vecTime[1]);
                        int timeInc = (int)(m_timeUsed * dt / 2f);
                        if (timeInc < 1)
                        {
                            timeInc = 1;
                        }
                        curTimeUsed += timeInc;
                        if (curTimeUsed > m_timeUsed)
                        {
                            curTimeUsed = m_timeUsed;
                        }
                        textTime.text = string.Format("{0}:{1:D2}", curTimeUsed / 60, curTimeUsed % 60);
                    }
                }
                // Moves counting sits outside the window check, so it keeps stepping every frame
                // until it reaches m_moves.
                if (vecLabel_moves.Length > 0)
                {
                    Text textMoves = vecLabel_moves[0];
                    int curMoves = int.Parse(textMoves.text);
                    int movesInc = (int)(m_moves * dt / 2f);
                    if (movesInc < 1)
                    {
                        movesInc = 1;
                    }
                    curMoves += movesInc;
                    if (curMoves > m_moves)
                    {
                        curMoves = m_moves;
                    }
                    textMoves.text = curMoves.ToString();
                }
                // Runs once, after the tally window. The time and moves labels are snapped to the
                // final values because truncated steps can stop short.
                if (m_dt > 2.5f && !m_checked)
                {
                    m_checked = true;
                    bool isBreakRecord = false;
                    if (vecLabel_score.Length > 0)
                    {
                        Text textScore = vecLabel_score[0];
                        int curScore = int.Parse(textScore.text);
                        Text textBest = vecLabel_score[1];
                        // Index 1 of the previous record is the score. A negative value means this
                        // code had no record, so any score counts as a best.
                        int preScore = m_preRecord[1];
                        if (curScore > preScore || preScore < 0)
                        {
                            isBreakRecord = true;
                            textBest.text = textScore.text;
                            Global.getInstance().runTween_bounce(textBest.transform);
                        }
                    }
                    if (vecLabel_time.Length > 0)
                    {
                        Text textTime = vecLabel_time[0];
                        string[] vecTime = textTime.text.Split(':');
                        int curTimeUsed = int.Parse(vecTime[0]) * 60 + int.Parse(vecTime[1]);
                        if (m_timeUsed > curTimeUsed)
                        {
                            curTimeUsed = m_timeUsed;
                            textTime.text = string.Format("{0}:{1:D2}", curTimeUsed / 60, curTimeUsed % 60);
                        }
                        Text textBest = vecLabel_time[1];
                        int preTimeUsed = m_preRecord[2];
                        // For time and moves, lower is better, so these comparisons run the other
                        // way from the score check.
                        if (curTimeUsed < preTimeUsed || preTimeUsed < 0)
                        {
                            isBreakRecord = true;
                            textBest.text = textTime.text;
                            Global.getInstance().runTween_bounce(textBest.transform);
                        }
                    }
                    if (vecLabel_moves.Length > 0)
                    {
                        Text textMoves = vecLabel_moves[0];
                        int curMoves = int.Parse(textMoves.text);
                        if (m_moves > curMoves)
                        {
                            curMoves = m_moves;
                            textMoves.text = curMoves.ToString();
                        }
                        Text textBest = vecLabel_moves[1];
                        int preMoves = m_preRecord[3];
                        if (curMoves < preMoves || preMoves < 0)
                        {
                            isBreakRecord = true;
                            textBest.text = textMoves.text;
                            Global.getInstance().runTween_bounce(textBest.transform);
                        }
                    }
                    // With a new record, experience waits 0.7 s longer so that the 0.6 s plus 0.1
                    // s scale sequence can finish first.
                    float delay = 0.01f;
                    if (isBreakRecord)
                    {
                        m_audioSource.PlayOneShot(m_audioClip_victory);
                        text_top.text = Global.getInstance().getString("BreakRecord");
                        text_top.transform.localScale = new Vector2(0.1f, 0.1f);
                        Sequence seq = DOTween.Sequence();
                        seq.Append(text_top.transform.DOScale(1.1f, 0.6f));
                        seq.Append(text_top.transform.DOScale(1, 0.1f));
                        delay += 0.7f;
                    }
                    base.Invoke("addExp", delay);
                }
            }
        }
		
		private void addExp()
        {
            // Experience shrinks with repeat wins of the same code: 100 for the first, 50 for the
            // second, 33 for the third by integer division. A value below 1 is raised to 1 so the
            // division never hits zero.
            int add = 100;
            if (m_playedTimes < 1)
            {
                m_playedTimes = 1;
            }
            add /= m_playedTimes;
            m_levelTopPanel.addExp(add);

            int code = Global.getInstance().m_gameCode;
            // The daily panel opens only when checkComAll returns true for this code, time and
            // moves.
            if (m_dailyPanel.checkComAll(code, m_timeUsed, m_moves))
            {
                m_dailyPanel.show();
            }
            // The buttons stay disabled for another half second. Because hide does nothing until
            // they are all enabled, the panel cannot close during the tally.
            base.Invoke("enableBtns", 0.5f);
        }
		
		private void enableBtns()
		{
            m_btnGroup.enableAll();
            Global.getInstance().saveDaily();
        }

        public void show(int score, int timeUsed, int moves)
        {
            m_score = score;
            m_timeUsed = timeUsed;
            m_moves = moves;
            m_isAnimOver = false;
            m_dt = 0;
            m_checked = false;
            curTotal = 0;
            foreach (Text text in vecLabel_score)
            {
                text.text = "0";
            }
            foreach (Text text in vecLabel_time)
            {
                text.text = "0:00";
            }
            foreach (Text text in vecLabel_moves)
            {
                text.text = "0";
            }
            // The final score adds a time bonus and a moves bonus. E.g. base 500, 120 seconds and
            // 80 moves gives 500 + 1000000/121 (8264) + 1200 = 9964. More than 200 moves makes the
            // moves term negative.
            m_score = m_score + 1000000 / (m_timeUsed + 1) + (200 - m_moves) * 10;
            
            BufferSonic stat = new BufferSonic();
            stat.Load("statistics.adv");
            long totalGames = stat.ReadLong();
            long totalCompleted = stat.ReadLong();
            long bestScore = stat.ReadLong();
            int timeMin = stat.ReadInt();
            int timeMax = stat.ReadInt();
            int timeAverage = stat.ReadInt();
            int movesMin = stat.ReadInt();
            int movesMax = stat.ReadInt();
            int bestStreak = stat.ReadInt();
            int currentStreak = stat.ReadInt();
            // The old average times the number of completed games rebuilds the total time, so the
            // new average can include this win. E.g. an average of 100 over 3 wins plus a 140
            // second win gives 440 / 4 = 110.
            long totalTime = totalCompleted * (long)timeAverage;
            totalGames += 1;
            totalCompleted += 1;
            if (m_score > bestScore)
            {
                bestScore = m_score;
            }
            // Zero stands for "no value yet", so the first win sets the minimum and maximum
            // directly.
            if (timeMin == 0 || m_timeUsed < timeMin)
            {
                timeMin = m_timeUsed;
            }
            if (timeMax == 0 || m_timeUsed > timeMax)
            {
                timeMax = m_timeUsed;
            }
            totalTime += m_timeUsed;
            timeAverage = (int)(totalTime / totalCompleted);
            if (movesMin == 0 || m_moves < movesMin)
            {
                movesMin = m_moves;
            }
            if (movesMax == 0 || m_moves > movesMax)
            {
                movesMax = m_moves;
            }
            currentStreak += 1;
            if (currentStreak > bestStreak)
            {
                bestStreak = currentStreak;
            }
            // Fields are written back in the order they were read; refreshValues on the statistics
            // panel relies on this same order.
            stat.Clear();
            stat.WriteLong(totalGames);
            stat.WriteLong(totalCompleted);
            stat.WriteLong(bestScore);
            stat.WriteInt(timeMin);
            stat.WriteInt(timeMax);
            stat.WriteInt(timeAverage);
            stat.WriteInt(movesMin);
            stat.WriteInt(movesMax);
            stat.WriteInt(bestStreak);
            stat.WriteInt(currentStreak);
            stat.Save("statistics.adv");
            gameObject.SetActive(true);
            m_btnGroup.disableAll();
            content.SetActive(false);
            // Cleared here, so a close that does not go through btnCallback only clears the table.
            m_shouldResetWhenOver = false;
            
            // The border starts well below the screen and slides to the centre over 0.8 s;
            // onAnimOver runs when it lands.
            border.localPosition = new Vector2(0, -Screen.height / 2 - 1000);
            border.DOLocalMove(Vector3.zero, 0.8f).OnComplete(()=> {
                onAnimOver();
            });
            Utility.myEscapeCallbacks.Add(this.hide);
            AdManager.getInstance().bannerCount(true);
            m_isHiding = false;
        }
        
        public void hide()
        {
            // Calls made before enableBtns has run are ignored.
            if (m_btnGroup.isAllEnabled())
            {
                m_isHiding = true;
                border.DOLocalMove(new Vector2(0, -Screen.height / 2 - 1000), 0.8f).OnComplete(()=> {
                    over();
                });
            }
        }

        public void over()
        {
            // When Next was chosen, btnCallback has already called genGameCodeAndSet before this
            // runs, so reset works with that code.
            if (m_shouldResetWhenOver)
            {
                m_gameController.reset();
            }
            else
            {
                m_gameController.clearCardAndStatus();
                m_gameController.moveStatus(true);
            }
            Utility.myEscapeCallbacks.Remove(this.hide);
            AdManager.getInstance().bannerCount(false);
            Global.getInstance().showABigAd();
            int gamesCompleted = Global.getInstance().m_vecGameCodePlayed.Count;
            // The promote panel opens only after at least one completed game, and only while the
            // stored show count is at most 1.
            if (gamesCompleted >= 1 && PlayerPrefs.GetInt("Prefs_PromoteShowedTimes",0) <= 1 )
            {
                m_promotePanel.show();
            }

            gameObject.SetActive(false);
        }

        private void onAnimOver()
        {
            content.SetActive(true);
            BufferSonic b = new BufferSonic();
            // Saving a new, unwritten buffer over save.adv empties it once the win has landed.
            b.Save("save.adv");

            int code = Global.getInstance().m_gameCode;
            string filename = Global.getInstance().getRecordFileNameByCode(code);

            BufferSonic recordStorage = new BufferSonic();
            recordStorage.Load(filename);
            List<List<int>> records = new List<List<int>>();
            int recordIndex = -1;
            m_playedTimes = 1;
            // The record file holds a count followed by that many int vectors. Each vector holds
            // the code, best score, best time, fewest moves and win count.
            if (!recordStorage.Empty())
            {
                int recordCount = recordStorage.ReadInt();
                for (int i = 0; i < recordCount; i++)
                {
                    List<int> record = recordStorage.ReadIntVector();
                    // Empty vectors are skipped, so they are dropped when the file is rewritten
                    // below. If a code appears twice, the last copy is the one that gets updated.
                    if (record.Count > 0)
                    {
                        records.Add(record);
                        if (record[0] == code)
                        {
                            recordIndex = records.Count - 1;
                        }
                    }
                }
            }
            if (recordIndex >= 0)
            {
                List<int> record = records[recordIndex];
                // The copy is taken before the update so that Update compares against the old
                // bests.
                m_preRecord = new List<int>(record);
                if (m_score > record[1])
                {
                    record[1] = m_score;
                }
                if (m_timeUsed < record[2])
                {
                    record[2] = m_timeUsed;
                }
                if (m_moves < record[3])
                {
                    record[3] = m_moves;
                }
                // The win count goes up by one, and it becomes the divisor addExp uses.
                record[4]++;
                m_playedTimes = record[4];
            }
            else
            {
                List<int> record = new List<int>();
                record.Add(code);
                record.Add(m_score);
                record.Add(m_timeUsed);
                record.Add(m_moves);
                record.Add(1);
                records.Add(record);
                m_preRecord.Clear();
                m_preRecord.Add(code);
                // -1 marks each best as absent, so on a first win every record check in Update
                // passes.
                m_preRecord.Add(-1);
                m_preRecord.Add(-1);
                m_preRecord.Add(-1);
                m_preRecord.Add(0);
            }
            
            Global.getInstance().addToGameCodePlayed(code);
            recordStorage.Clear();
            recordStorage.WriteInt(records.Count);
            foreach (List<int> record in records)
            {
                recordStorage.WriteIntVector(record);
            }
            recordStorage.Save(filename);
            // Read after addToGameCodePlayed, so any change it makes is counted.
            m_total = Global.getInstance().m_vecGameCodePlayed.Count;
            text_levelcode.text = string.Format(Global.getInstance().getString("LevelCode"), code);
            text_totalcom.text = string.Format(Global.getInstance().getString("TotalCom"), 0);
            text_top.text = Global.getInstance().getString("Congra");
            text_top.transform.localScale = new Vector2(0.1f, 0.1f);
            text_top.transform.DOScale(1, 0.9f).SetEase(Ease.OutBounce);
            // Set last, so Update's count-up starts only after the labels hold their starting
            // text.
            m_isAnimOver = true;
        }

        public void btnCallback(bool isNext)
        {
            m_shouldResetWhenOver = isNext;
            if (isNext)
            {
                // Once more than six games have been played, new codes come from the random pool
                // instead of the easy one.
                if (Global.getInstance().m_vecGameCodePlayed.Count > 6)
                {
                    Global.getInstance().genGameCodeAndSet(Global.eGameCodeType.EGCT_Random);
                }
                else
                {
                    Global.getInstance().genGameCodeAndSet(Global.eGameCodeType.EGCT_Easy);
                }
            }
            hide();
        }
    }

}
