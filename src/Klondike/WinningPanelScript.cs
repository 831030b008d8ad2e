/*
 * Runs the victory screen. show folds time and moves into the final score, updates the draw mode's
 * statistics file and slides the panel in. When the slide ends, onAnimOver updates the per-code
 * record file and sets m_isAnimOver, which lets Update count the labels up for 2.5 seconds. After
 * that Update checks for new bests and chains addExp and enableBtns through Invoke. hide only acts
 * once those buttons are enabled again; it slides the panel out, and over then resets or clears
 * the game as btnCallback chose.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

namespace Klondike{
public class WinningPanelScript : MonoBehaviour {
	public Transform border;
	public GameObject content;
	public Text text_levelcode;
	public Text text_totalcom;
	public Text text_drawcards;
	public Text text_top;
	public Text[] vecLabel_score;
	public Text[] vecLabel_time;
	public Text[] vecLabel_moves;
	public AudioClip m_audioClip_score;
	public AudioClip m_audioClip_victory;
	public GameControllerScript m_gameController;
	public BtnGroupScript m_btnGroup;
	public LevelTopPanelScript m_levelTopPanel;

	/// <summary>
	/// Number of wins of the current game code, read from the record file; addExp divides the
	/// reward by it.
	/// </summary>
	private int m_playedTimes = 0;
	private int m_score = 0;
	private int m_timeUsed = 0;
	private int m_moves = 0;
	private int m_gameDrawLeast = 0;
	/// <summary>
	/// Earlier record for this code as [code, best score, best time, fewest moves, plays]. A -1 in
	/// any of the three best slots means no earlier value.
	/// </summary>
	private List<int> m_preRecord = new List<int>();
	private bool m_isAnimOver = false;
	/// <summary>
	/// Seconds since the count-up started. At 2.5 the counting phase ends and the record check
	/// runs.
	/// </summary>
	private float m_dt = 0.0f;
	/// <summary>
	/// Target for the total-completed counter: the number of game codes played.
	/// </summary>
	private int m_total = 0;
	/// <summary>
	/// Keeps the record check and the addExp chain to a single run per show.
	/// </summary>
	private bool m_checked = false;
	private int curTotal = 0;

	private AudioSource m_audioSource;
	private bool m_shouldResetWhenOver = false;

	public bool m_isHiding = false;
	
	void Awake()
	{
		m_audioSource = GetComponent<AudioSource> ();
	}

	void Update () 
	{
		if(m_isAnimOver)
		{
			float dtInc = Time.deltaTime;
			m_dt += Time.deltaTime;
			if(m_dt < 2.5f)
			{
				// Each frame adds target * deltaTime / 2, at least 1, capped at the target, so
				// counters reach their targets in about two seconds. A 2300 score at 0.016 s per
				// frame rises by 18 per frame.
				int inc = (int)(m_total * dtInc / 2);
				if(inc < 1)
					inc = 1;
				curTotal += inc;
				if(curTotal > m_total)
					curTotal = m_total;
				text_totalcom.text = string.Format (Global.getInstance().getString("TotalCom"), curTotal);

				if(vecLabel_score.Length > 0)
				{
					Text textScore = vecLabel_score[0];
					// The label text holds the running value between frames, so it must stay a
					// plain integer.
					int curScore = int.Parse(textScore.text);
					inc = (int)(m_score * dtInc / 2);
					if(inc < 1)
						inc = 1;
					curScore += inc;
					if(curScore > m_score)
						curScore = m_score;
					textScore.text = curScore.ToString();

					m_audioSource.PlayOneShot(m_audioClip_score, 0.2f);
				}

				if(vecLabel_time.Length > 0)
				{
					Text textTime = vecLabel_time[0];
					string[] vecTime = textTime.text.Split(':');
					// The m:ss label is parsed back into seconds, so 2:05 becomes 125.
					int curTimeUsed = int.Parse(vecTime[0])*60 + int.Parse(vecTime[1]);
					inc = (int)(m_timeUsed * dtInc / 2);
					if(inc < 1)
						inc = 1;
					curTimeUsed += inc;
					if(curTimeUsed > m_timeUsed)
						curTimeUsed = m_timeUsed;
					textTime.text = string.Format("{0}:{1:D2}", curTimeUsed/60, curTimeUsed%60);
				}
			}
			// The moves counter sits outside the 2.5 second gate, so it keeps stepping toward its
			// target every frame.
			if(vecLabel_moves.Length > 0)
			{
				Text textMoves = vecLabel_moves[0];
				int curMoves = int.Parse(textMoves.text);
				int inc = (int)(m_moves * dtInc / 2);
				if(inc < 1)
					inc = 1;
				curMoves += inc;
				if(curMoves > m_moves)
					curMoves = m_moves;
				textMoves.text = curMoves.ToString();
			}

			if(m_dt > 2.5f && !m_checked)
			{
				m_checked = true;

				bool isBreak = false;

				if(vecLabel_score.Length > 0)
				{
					Text textScore = vecLabel_score[0];
					int curScore = int.Parse(textScore.text);
					// Index 1 of each label array is the best-value label, so these arrays need at
					// least two entries.
					Text textBest = vecLabel_score[1];
					int preScore = m_preRecord[1];
					// A higher score is a new best. A previous value of -1 means the code had no
					// record, so any first win counts.
					if(curScore > preScore || preScore < 0)
					{
						isBreak = true;
						textBest.text = textScore.text;
						Global.getInstance().runTween_bounce(textBest.transform);
					}
				}
				if(vecLabel_time.Length > 0)
				{
					Text textTime = vecLabel_time[0];
					string[] vecTime = textTime.text.Split(':');
					int curTimeUsed = int.Parse(vecTime[0])*60 + int.Parse(vecTime[1]);
					// Counting may stop short of the real time, so the label is set to the real
					// value before comparing.
					if(m_timeUsed > curTimeUsed)
					{
						curTimeUsed = m_timeUsed;
						textTime.text = string.Format("{0}:{1:D2}", curTimeUsed/60, curTimeUsed%60);
					}
					Text textBest = vecLabel_time[1];
					int preTimeUsed = m_preRecord[2];
					// For time, lower is better; -1 again means no earlier record.
					if(curTimeUsed < preTimeUsed || preTimeUsed < 0)
					{
						isBreak = true;
						textBest.text = textTime.text;
						Global.getInstance().runTween_bounce(textBest.transform);
					}
				}
				if(vecLabel_moves.Length > 0)
				{
					Text textMoves = vecLabel_moves[0];
					int curMoves = int.Parse(textMoves.text);
					// The moves counter is snapped the same way.
					if(m_moves > curMoves)
					{
						curMoves = m_moves;
						textMoves.text = curMoves.ToString();
					}
					Text textBest = vecLabel_moves[1];
					int preMoves = m_preRecord[3];
					if(curMoves < preMoves || preMoves < 0)
					{
						isBreak = true;
						textBest.text = textMoves.text;
						Global.getInstance().runTween_bounce(textBest.transform);
					}
				}

				// With a new record the banner tween lasts 0.7 seconds, so addExp waits for it to
				// finish.
				float waitTime = 0.01f;

				if(isBreak)
				{
					m_audioSource.PlayOneShot(m_audioClip_victory);
					text_top.text = Global.getInstance().getString("BreakRecord");
					text_top.transform.localScale = new Vector2(0.1f, 0.1f);
					Sequence seq = DOTween.Sequence();
					seq.Append(text_top.transform.DOScale(1.1f, 0.6f));
					seq.Append(text_top.transform.DOScale(1.0f, 0.1f));

					waitTime += 0.7f;
				}

				Invoke ("addExp", waitTime);
			}
		}
	}

	void addExp()
	{
		int exp = 100;

		// Keeps the division below away from zero.
		if (m_playedTimes < 1)
						m_playedTimes = 1;

		// Integer division, so the third win of the same code gives 100 / 3 = 33.
		exp /= m_playedTimes;

		m_levelTopPanel.addExp (exp);

		// Buttons return half a second after the reward. hide checks them, so the panel cannot be
		// dismissed before this point.
		Invoke ("enableBtns", 0.5f);
	}

	void enableBtns()
	{
		m_btnGroup.enableAll ();
	}

	public void show(int score, int timeUsed, int moves, int gameLeastDraw)
	{
		m_score = score;
		m_timeUsed = timeUsed;
		m_moves = moves;
		m_gameDrawLeast = gameLeastDraw;
		m_isAnimOver = false;
		m_dt = 0.0f;
		m_checked = false;
		curTotal = 0;
		foreach(Text text in vecLabel_score)
		{
			text.text= "0";
		}
		foreach(Text text in vecLabel_time)
		{
			text.text= "0:00";
		}
		foreach(Text text in vecLabel_moves)
		{
			text.text = "0";
		}
		
		// Faster and shorter games earn more. Score 500 with 99 seconds and 120 moves gives 500 +
		// 1000 + 800 = 2300. More than 200 moves subtracts, and the result is floored at 0.
		m_score += 100000/(m_timeUsed+1) + (200-m_moves)*10;
		if(m_score < 0)
			m_score = 0;

		//GameDate
		string fileName = Global.getInstance().getStatisticsFileName (m_gameDrawLeast);
		BufferSonic bufS = new BufferSonic();
		// A missing statistics file reads as all zeros, which the checks below treat as no
		// previous value.
		bufS.Load(fileName);
		
		long games_played = bufS.ReadLong();
		long games_won = bufS.ReadLong();
		long best_score = bufS.ReadLong();
		int fastest_time = bufS.ReadInt();
		int slowest_time = bufS.ReadInt();
		int avg_time = bufS.ReadInt();
		int fewest_moves = bufS.ReadInt();
		int most_moves = bufS.ReadInt();
		int win_streak = bufS.ReadInt();
		int longest_win_streak = bufS.ReadInt();
		
		// Total time is rebuilt from the average. With 3 wins averaging 100 seconds and a new 140
		// second win, the average becomes (300 + 140) / 4 = 110.
		long cum_time = games_won * avg_time;
		games_played ++;
		games_won ++;
		if(m_score > best_score)
		{
			best_score = m_score;		
		}
		// Zero means nothing stored yet, so the first win always sets fastest, slowest, fewest and
		// most.
		if(fastest_time == 0 || m_timeUsed < fastest_time)
		{
			fastest_time = m_timeUsed;
		}
		if(slowest_time == 0 || m_timeUsed > slowest_time)
		{
			slowest_time = m_timeUsed;
		}
		cum_time += m_timeUsed;
		avg_time = (int)(cum_time / games_won);	
		if(fewest_moves == 0 || m_moves < fewest_moves)
		{
			fewest_moves = m_moves;
		}
		if(most_moves == 0 || m_moves > most_moves)
		{
			most_moves = m_moves;
		}
		// The current win streak grows by one, and the longest streak follows it.
		win_streak ++;
		if(win_streak > longest_win_streak)
		{
			longest_win_streak = win_streak;		
		}
		
		// Written in the same order that StatisticsPanelScript.refreshValues reads.
		bufS.Clear ();
		bufS.WriteLong (games_played);
		bufS.WriteLong (games_won);
		bufS.WriteLong (best_score);
		bufS.WriteInt (fastest_time);
		bufS.WriteInt (slowest_time);
		bufS.WriteInt (avg_time);
		bufS.WriteInt (fewest_moves);
		bufS.WriteInt (most_moves);
		bufS.WriteInt (win_streak);
		bufS.WriteInt (longest_win_streak);
		
		bufS.Save (fileName);

		gameObject.SetActive (true);
		// Buttons stay disabled until enableBtns, which blocks hide during the animations.
		m_btnGroup.disableAll ();
		content.SetActive (false);

		m_shouldResetWhenOver = false;

		// The border starts below the screen, and onAnimOver runs when the 0.8 second slide
		// finishes.
		border.localPosition = new Vector2(0.0f, -Screen.height/2 - 1000);
		border.DOLocalMove (Vector2.zero, 0.8f).OnComplete (()=>{onAnimOver();});

		Utility.myEscapeCallbacks.Add (hide);

		AdManager.getInstance().bannerCount (true);

		m_isHiding = false;
	}
	
	public void hide()
	{
		// Disabled buttons mean the win sequence is still running, so the call is ignored.
		if (m_btnGroup.isAllEnabled()) 
		{
			m_isHiding = true;

			border.DOLocalMove (new Vector2(0.0f, -Screen.height/2 - 1000), 0.8f).OnComplete (()=>{over();});
		}
	}
	
	public void over()
	{
		// The flag comes from btnCallback and is true when the next game was chosen.
		if (m_shouldResetWhenOver) 
		{
			m_gameController.reset();
		} 
		else 
		{
			m_gameController.clearCardAndStatus();
			m_gameController.moveStatus(true);
		}


		Utility.myEscapeCallbacks.Remove (hide);
		AdManager.getInstance ().bannerCount (false);
		Global.getInstance ().showABigAd ();

		gameObject.SetActive (false);
	}

	private void onAnimOver()
	{
		content.SetActive (true);
		
		BufferSonic bufSTmp = new BufferSonic ();
		// Saving an empty buffer overwrites save.adv with zero bytes.
		bufSTmp.Save ("save.adv");

		int code = Global.getInstance ().m_gameCode;
		string fileName = Global.getInstance ().getRecordFileNameByCode (code, m_gameDrawLeast);
		BufferSonic bufS = new BufferSonic();
		bufS.Load(fileName);
		List<List<int>> recordAll = new List<List<int>> ();
		int ind = - 1;
		m_playedTimes = 1;
		// File layout is an int count followed by that many int vectors. Empty vectors are
		// dropped, and the last vector matching the code is the one used.
		if (!bufS.Empty ()) 
		{
			int recordCount = bufS.ReadInt();
			for (int i = 0; i < recordCount; i++) 
			{
				List<int> record = bufS.ReadIntVector ();
				if(record.Count > 0)
				{
					recordAll.Add(record);
					if(record[0] == code)
					{
						ind = recordAll.Count - 1;
					}
				}
			}
		}

		if (ind >= 0) 
		{
			List<int> record = recordAll[ind];
			// Old values are copied before the update, so the count-up compares against the bests
			// from before this win.
			m_preRecord = new List<int>(record);
			if(m_score > record[1])
				record[1] = m_score;
			if(m_timeUsed < record[2])
				record[2] = m_timeUsed;
			if(m_moves < record[3])
				record[3] = m_moves;
			// record[4] counts wins of this code and becomes m_playedTimes for addExp.
			record[4] ++;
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
			recordAll.Add(record);
			m_preRecord.Clear();
			m_preRecord.Add(code);
			// The -1 values mark the bests as absent, so a first win always shows as a broken
			// record.
			m_preRecord.Add(-1);
			m_preRecord.Add(-1);
			m_preRecord.Add(-1);
			m_preRecord.Add(0);
		}

		Global.getInstance ().addToGameCodePlayed (code);

		// Rewrites every record, including the updated or added one.
		bufS.Clear ();
		bufS.WriteInt (recordAll.Count);
		foreach (List<int> vec in recordAll) 
		{
			bufS.WriteIntVector(vec);
		}
		bufS.Save (fileName);

		m_total = Global.getInstance ().m_vecGameCodePlayed.Count;
		text_levelcode.text = string.Format (Global.getInstance().getString("LevelCode"), code);
		text_drawcards.text = string.Format ("({0})", Global.getInstance().getString(1 == m_gameDrawLeast ? "DrawOne" : "DrawThree"));
		text_totalcom.text = string.Format (Global.getInstance().getString("TotalCom"), 0);

		text_top.text = Global.getInstance().getString("Congra");
		text_top.transform.localScale = new Vector2(0.1f, 0.1f);
		text_top.transform.DOScale (1.0f, 0.9f).SetEase (Ease.OutBounce);

		// Starts the count-up in Update.
		m_isAnimOver = true;
	}

	public void btnCallback(bool isNext)
	{
		// over reads this after hide's slide finishes.
		m_shouldResetWhenOver = isNext;
		if (isNext) 
		{
			// With more than 6 played codes the next code is random; otherwise an easy one is
			// chosen.
			if(Global.getInstance().m_vecGameCodePlayed.Count > 6)
				Global.getInstance().genGameCodeAndSet(
					Global.eGameCodeType.EGCT_Random);
			else
				Global.getInstance().genGameCodeAndSet(
					Global.eGameCodeType.EGCT_Easy);
		} 
	
		hide ();
	}
}

}
