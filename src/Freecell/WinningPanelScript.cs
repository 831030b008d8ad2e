using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

namespace Freecell
{
    /// <summary>
    /// Win screen. show updates lifetime statistics and slides the panel in. onAnimOver then saves
    /// the per-code record, Update tallies the counters and checks for new bests, and addExp awards
    /// experience before the buttons return.
    /// </summary>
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

        private int m_playedTimes = 0;
        private int m_score = 0;
        private int m_timeUsed = 0;
        private int m_moves = 0;

        private List<int> m_preRecord = new List<int>();

        private bool m_isAnimOver = false;
        private float m_dt = 0;
        
        private int m_total = 0;

        private bool m_checked = false;
        private int curTotal = 0;
        private AudioSource m_audioSource;

        private bool m_shouldResetWhenOver = false;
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
                    // Each frame adds half the target per second of dt, with a minimum of 1 per
                    // frame. A total of 40 at dt 0.016 gives 0.32, so the step is 1.
                    int java = (int)((float)m_total * dt / 2f);
                    if (java < 1)
                    {
                        java = 1;
                    }
                    curTotal += java;
                    if (curTotal > m_total)
                    {
                        curTotal = m_total;
                    }
                    text_totalcom.text = string.Format(Global.getInstance().getString("TotalCom"), curTotal);
                    if (vecLabel_score.Length > 0)
                    {
                        Text text = vecLabel_score[0];
                        // The running value is parsed back from the label, so show must reset the
                        // labels to "0" and "0:00" first.
                        int curScore = int.Parse(text.text);
                        int inc = (int)((float)m_score * dt / 2f);
                        if (inc < 1)
                        {
                            inc = 1;
                        }
                        curScore += inc;
                        if (curScore > m_score)
                        {
                            curScore = m_score;
                        }
                        text.text = curScore.ToString();
                        
                        m_audioSource.PlayOneShot(m_audioClip_score, 0.2f);
                    }
                    if (vecLabel_time.Length > 0)
                    {
                        Text text2 = vecLabel_time[0];
                        string text3 = text2.text;
                        string[] filterText = text3.Split(new char[]
                        {
                        ':'
                        });
                        // Time labels are "m:ss" and are turned back into seconds: "2:05" is 125.
                        int curTimeUsed = int.Parse(filterText[0]) * 60 + int.Parse(filterText[1]);
                        int inc2 = (int)((float)m_timeUsed * dt / 2f);
                        if (inc2 < 1)
                        {
                            inc2 = 1;
                        }
                        curTimeUsed += inc2;
                        if (curTimeUsed > m_timeUsed)
                        {
                            curTimeUsed = m_timeUsed;
                        }
                        text2.text = string.Format("{0}:{1:D2}", curTimeUsed / 60, curTimeUsed % 60);
                    }
                }
                // Moves sit outside the 2.5s window and keep advancing every frame until capped at
                // m_moves.
                if (vecLabel_moves.Length > 0)
                {
                    Text text4 = vecLabel_moves[0];
                    int curMoves = int.Parse(text4.text);
                    int inc3 = (int)((float)m_moves * dt / 2f);
                    if (inc3 < 1)
                    {
                        inc3 = 1;
                    }
                    curMoves += inc3;
                    if (curMoves > m_moves)
                    {
                        curMoves = m_moves;
                    }
                    text4.text = curMoves.ToString();
                }
                // Runs once, after the tally window. The time and moves labels are snapped to the
                // final values because truncated steps can stop short.
                if (m_dt > 2.5f && !m_checked)
                {
                    m_checked = true;
                    bool isBreakRecord = false;
                    if (vecLabel_score.Length > 0)
                    {
                        Text text5 = vecLabel_score[0];
                        int curScore2 = int.Parse(text5.text);
                        Text text6 = vecLabel_score[1];
                        // m_preRecord holds code, best score, best time, least moves and win
                        // count. A value of -1 means no earlier record, so any result counts as a
                        // new best.
                        int preScore = m_preRecord[1];
                        // Score is better when higher; time and moves are better when lower.
                        if (curScore2 > preScore || preScore < 0)
                        {
                            isBreakRecord = true;
                            text6.text = text5.text;
                            Global.getInstance().runTween_bounce(text6.transform);
                        }
                    }
                    if (vecLabel_time.Length > 0)
                    {
                        Text text7 = vecLabel_time[0];
                        string text8 = text7.text;
                        string[] filterText2 = text8.Split(new char[]
                        {
                        ':'
                        });
                        int curTimeUsed2 = int.Parse(filterText2[0]) * 60 + int.Parse(filterText2[1]);
                        if (m_timeUsed > curTimeUsed2)
                        {
                            curTimeUsed2 = m_timeUsed;
                            text7.text = string.Format("{0}:{1:D2}", curTimeUsed2 / 60, curTimeUsed2 % 60);
                        }
                        Text text9 = vecLabel_time[1];
                        int preTimeUsed = m_preRecord[2];
                        if (curTimeUsed2 < preTimeUsed || preTimeUsed < 0)
                        {
                            isBreakRecord = true;
                            text9.text = text7.text;
                            Global.getInstance().runTween_bounce(text9.transform);
                        }
                    }
                    if (vecLabel_moves.Length > 0)
                    {
                        Text text10 = vecLabel_moves[0];
                        int curMoves2 = int.Parse(text10.text);
                        if (m_moves > curMoves2)
                        {
                            curMoves2 = m_moves;
                            text10.text = curMoves2.ToString();
                        }
                        Text text11 = vecLabel_moves[1];
                        int preMoves = m_preRecord[3];
                        if (curMoves2 < preMoves || preMoves < 0)
                        {
                            isBreakRecord = true;
                            text11.text = text10.text;
                            Global.getInstance().runTween_bounce(text11.transform);
                        }
                    }
                    float delay = 0.01f;
                    if (isBreakRecord)
                    {
                        m_audioSource.PlayOneShot(m_audioClip_victory);
                        text_top.text = Global.getInstance().getString("BreakRecord");
                        text_top.transform.localScale = new Vector2(0.1f, 0.1f);
                        Sequence seq = DOTween.Sequence();
                        seq.Append(text_top.transform.DOScale(1.1f, 0.6f));
                        seq.Append(text_top.transform.DOScale(1, 0.1f));
                        // Matches the 0.6s plus 0.1s scale sequence, so experience follows the
                        // banner.
                        delay += 0.7f;
                    }
                    base.Invoke("addExp", delay);
                }
            }
        }
		
		private void addExp()
        {
            // Experience is 100 divided by the wins on this code: 100, then 50, then 33.
            int add = 100;
            if (m_playedTimes < 1)
            {
                m_playedTimes = 1;
            }
            add /= m_playedTimes;
            m_levelTopPanel.addExp(add);

            int code = Global.getInstance().m_gameCode;
            if (m_dailyPanel.checkComAll(code, m_timeUsed, m_moves))
            {
                m_dailyPanel.show();
            }
            // hide does nothing until enableBtns runs, because it requires every button to be
            // enabled.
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
            Text[] array = vecLabel_score;
            for (int i = 0; i < array.Length; i++)
            {
                Text text = array[i];
                text.text = "0";
            }
            Text[] array2 = vecLabel_time;
            for (int j = 0; j < array2.Length; j++)
            {
                Text text2 = array2[j];
                text2.text = "0:00";
            }
            Text[] array3 = vecLabel_moves;
            for (int k = 0; k < array3.Length; k++)
            {
                Text text3 = array3[k];
                text3.text = "0";
            }
            // Adds a bonus for speed and few moves. Score 500 in 99s with 120 moves gives 500 +
            // 10000 + 800 = 11300. Above 200 moves the move bonus is negative, and the +1 keeps a
            // zero-second time from dividing by zero.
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
            // Only the average is stored, so the total is rebuilt from it. An average of 90 over 4
            // wins is 360; adding 150 gives 510, for a new average of 102 with integer truncation.
            long totalTime = totalCompleted * (long)timeAverage;
            totalGames += 1;
            totalCompleted += 1;
            if (m_score > bestScore)
            {
                bestScore = m_score;
            }
            // Zero marks an unset minimum or maximum, as after a statistics reset.
            if (timeMin == 0 || m_timeUsed < timeMin)
            {
                timeMin = m_timeUsed;
            }
            if (timeMax == 0 || m_timeUsed > timeMax)
            {
                timeMax = m_timeUsed;
            }
            totalTime += (long)m_timeUsed;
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
            // Write order must match the read order in StatisticsPanelScript.refreshValues.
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
            // Buttons stay disabled until addExp finishes, so the panel cannot be dismissed
            // mid-tally.
            m_btnGroup.disableAll();
            content.SetActive(false);
            // Starts false, so an escape dismissal clears the table instead of resetting, unless
            // btnCallback(true) sets it.
            m_shouldResetWhenOver = false;
            
            // The panel starts below the screen and slides up; hide moves it back to the same
            // point.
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
            // The promote panel appears after at least one completed game while its show count is
            // at most 1. This code does not change that count.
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
            b.Save("save.adv");

            int code = Global.getInstance().m_gameCode;
            string filename = Global.getInstance().getRecordFileNameByCode(code);

            BufferSonic recordStorage = new BufferSonic();
            recordStorage.Load(filename);
            List<List<int>> records = new List<List<int>>();
            int recordIndex = -1;
            m_playedTimes = 1;
            // File layout is a count, then one int vector per code: code, best score, best time,
            // least moves, wins. Empty vectors are skipped.
            if (!recordStorage.Empty())
            {
                int recordCount = recordStorage.ReadInt();
                for (int i = 0; i < recordCount; i++)
                {
                    List<int> record = recordStorage.ReadIntVector();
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
                // Copied before the update, so the tally compares against the previous best.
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
                m_preRecord.Add(-1);
                m_preRecord.Add(-1);
                m_preRecord.Add(-1);
                m_preRecord.Add(0);
            }
            
            // Added before m_total is read, so the total includes this game.
            Global.getInstance().addToGameCodePlayed(code);
            recordStorage.Clear();
            recordStorage.WriteInt(records.Count);
            foreach (List<int> record in records)
            {
                recordStorage.WriteIntVector(record);
            }
            recordStorage.Save(filename);
            m_total = Global.getInstance().m_vecGameCodePlayed.Count;
            text_levelcode.text = string.Format(Global.getInstance().getString("LevelCode"), code);
            text_totalcom.text = string.Format(Global.getInstance().getString("TotalCom"), 0);
            text_top.text = Global.getInstance().getString("Congra");
            text_top.transform.localScale = new Vector2(0.1f, 0.1f);
            text_top.transform.DOScale(1, 0.9f).SetEase(Ease.OutBounce);
            m_isAnimOver = true;
        }

        public void btnCallback(bool isNext)
        {
            // Stored before hide, so over() knows whether to start a new game.
            m_shouldResetWhenOver = isNext;
            if (isNext)
            {
                // More than six distinct completed codes switch new deals from easy to random.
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
