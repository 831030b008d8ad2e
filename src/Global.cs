using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using Freecell;

/// <summary>
/// State shared by the three games: strings, deal codes, saved progress, settings and the daily
/// challenges. Files live under the persistent data path, written with BufferSonic.
/// </summary>
public class Global
{
	static Global mInstance;

	public static Global getInstance()
	{
		if (mInstance == null) {
			mInstance = new Global ();
		}
		return mInstance;
	}

	Global()
	{
		BufferSonic b = new BufferSonic ();
		b.Load ("record.adv");
		m_vecGameCodePlayed = b.ReadIntVector ();

		for (int i = 0; i < 3; i++) {
			mDailyItems.Add (new DailyItem ());
		}
		loadDaily ();
	}

	#region strings
	Dictionary<string, string> m_strings;

	/// <summary>
	/// "Scene.key" wins over "key"; an unknown key comes back as it is.
	/// </summary>
	public string getString(string key)
	{
		if (m_strings == null) {
			m_strings = new Dictionary<string, string> ();
			foreach (string line in Resources.Load<TextAsset> ("strings").text.Split ('\n')) {
				int eq = line.IndexOf ('=');
				if (eq > 0) {
					m_strings [line.Substring (0, eq)] = line.Substring (eq + 1).TrimEnd ('\r').Replace ("\\n", "\n");
				}
			}
		}
		string str;
		if (m_strings.TryGetValue (SceneManager.GetActiveScene ().name + "." + key, out str) || m_strings.TryGetValue (key, out str)) {
			return str;
		}
		return key;
	}
	#endregion

	#region game codes
	public enum eGameCodeType
	{
		EGCT_Random = 0,
		EGCT_Easy,
		EGCT_Hard,
	};

	public int m_gameCode;

	// The hardest of the deals 1 to 32000.
	static readonly int[] kHardCodes = { 454, 718, 1941, 6182, 8591, 13867, 14548, 20630, 21283, 21365, 25856 };

	public int genGameCode(eGameCodeType type)
	{
		if (type == eGameCodeType.EGCT_Easy) {
			int code;
			do {
				code = Utility.randomInt (1, 32000);
			} while (!isCodeInEasy (code));
			return code;
		} else if (type == eGameCodeType.EGCT_Hard) {
			return kHardCodes [Utility.randomInt (0, kHardCodes.Length - 1)];
		}
		return Utility.randomInt (1, 1000000);
	}

	public void genGameCodeAndSet(eGameCodeType type)
	{
		m_gameCode = genGameCode (type);
	}

	/// <summary>
	/// Easy deals are those of 1 to 32000 whose four aces are covered by at most 5 cards.
	/// </summary>
	public bool isCodeInEasy(int code)
	{
		return code >= 1 && code <= 32000 && acesCoverCount (code) <= 5;
	}

	/// <summary>
	/// Cards lying on the four aces in the FreeCell deal: the dealer's array is dealt from index 51
	/// down, round-robin over 8 columns, so index i has i / 8 cards dealt on it. Game 11982 gives 22.
	/// </summary>
	int acesCoverCount(int code)
	{
		FreeCellDealer dealer = new FreeCellDealer (code);
		int cover = 0;
		for (int i = 0; i < 52; i++) {
			if ((dealer.m_cards [i] & 15) == 0) {
				cover += i / 8;
			}
		}
		return cover;
	}
	#endregion

	#region records, experience and statistics
	// Codes won, oldest first, each once; kept in record.adv.
	public List<int> m_vecGameCodePlayed;

	public void addToGameCodePlayed(int code)
	{
		if (!m_vecGameCodePlayed.Contains (code)) {
			m_vecGameCodePlayed.Add (code);
			BufferSonic b = new BufferSonic ();
			b.WriteIntVector (m_vecGameCodePlayed);
			b.Save ("record.adv");
		}
	}

	public int getExp()
	{
		BufferSonic b = new BufferSonic ();
		b.Load ("level.adv");
		return b.ReadInt ();
	}

	public void setExp(int exp)
	{
		BufferSonic b = new BufferSonic ();
		b.WriteInt (exp);
		b.Save ("level.adv");
	}

	// Each file holds the records (code, score, time, moves, wins) of up to 1000 codes.
	public string getRecordFileNameByCode(int code)
	{
		return "record/" + (code / 1000) + ".adv";
	}

	public string getRecordFileNameByCode(int code, int draw)
	{
		return "record/draw" + draw + "_" + (code / 1000) + ".adv";
	}

	public string getStatisticsFileName(int draw)
	{
		return "statistics_draw" + draw + ".adv";
	}

	/// <summary>
	/// A lost FreeCell game: games played + 1, current streak (the last int) back to 0.
	/// </summary>
	public void concede()
	{
		countLost ("statistics.adv", 6);
	}

	/// <summary>
	/// A lost Klondike game; Klondike keeps its current streak in the sixth int.
	/// </summary>
	public void concede(int draw)
	{
		countLost (getStatisticsFileName (draw), 5);
	}

	// Layout of the WinningPanelScripts: three longs, then seven ints.
	void countLost(string fileName, int streakIndex)
	{
		BufferSonic b = new BufferSonic ();
		b.Load (fileName);
		long[] longs = { b.ReadLong (), b.ReadLong (), b.ReadLong () };
		int[] ints = new int[7];
		for (int i = 0; i < ints.Length; i++) {
			ints [i] = b.ReadInt ();
		}
		longs [0]++;
		ints [streakIndex] = 0;
		b.Clear ();
		foreach (long l in longs) {
			b.WriteLong (l);
		}
		foreach (int i in ints) {
			b.WriteInt (i);
		}
		b.Save (fileName);
	}

	// Per deal, for the daily conditions: undos used and the most cards moved at once.
	public int m_undoUsedPerLevel = 0;
	public int m_cardsAtATimePerLevel = 0;

	public void clearUndoUsedAndCAAT()
	{
		m_undoUsedPerLevel = 0;
		m_cardsAtATimePerLevel = 0;
	}
	#endregion

	#region settings
	// Klondike: cards drawn from the stock at once, 1 or 3.
	public int drawCardsOnce {
		get { return PlayerPrefs.GetInt ("DrawCardsOnce", 1); }
		set { PlayerPrefs.SetInt ("DrawCardsOnce", value); }
	}

	// Klondike: seconds without a move before a hint (0, 2, 5, 10; 20 means none).
	public int hintDelay {
		get { return PlayerPrefs.GetInt ("HintDelay", 5); }
		set { PlayerPrefs.SetInt ("HintDelay", value); }
	}

	// Six: best score.
	public int getRecord()
	{
		return PlayerPrefs.GetInt ("Record", 0);
	}

	public void setRecord(int record)
	{
		PlayerPrefs.SetInt ("Record", record);
	}

	public float m_referencePixelsPerUnit = 100f;

	// Six: each new stack takes the next hue of the cycle.
	public Color m_blockColor = Color.HSVToRGB (0f, 0.45f, 0.75f);
	float m_blockHue = 0f;

	public void blockColorInc()
	{
		m_blockHue = (m_blockHue + 0.07f) % 1f;
		m_blockColor = Color.HSVToRGB (m_blockHue, 0.45f, 0.75f);
	}
	#endregion

	#region daily
	public List<DailyItem> mDailyItems = new List<DailyItem> ();
	public int mDailyItemRanSeed = 0;
	// The day the goals were made, as yyyymmdd; 0 when there are none.
	int mDailyDay = 0;

	int today()
	{
		DateTime now = DateTime.Now;
		return now.Year * 10000 + now.Month * 100 + now.Day;
	}

	public bool isDailyShouldRenew()
	{
		return mDailyDay != today ();
	}

	public void renewDaily()
	{
		foreach (DailyItem item in mDailyItems) {
			item.genOneItem ();
		}
		mDailyDay = today ();
		saveDaily ();
	}

	public void resetDailys()
	{
		foreach (DailyItem item in mDailyItems) {
			item.clearItem ();
		}
		mDailyDay = 0;
	}

	public TimeSpan spanNowToEndOfDay()
	{
		return DateTime.Today.AddDays (1) - DateTime.Now;
	}

	// daily.adv: day, seed, then for each item its type, condition, condition value, completed,
	// total, current, reward and parameters.
	public void saveDaily()
	{
		BufferSonic b = new BufferSonic ();
		b.WriteInt (mDailyDay);
		b.WriteInt (mDailyItemRanSeed);
		foreach (DailyItem item in mDailyItems) {
			b.WriteInt ((int)item.mEDIT);
			b.WriteInt ((int)item.mEDIT_CT);
			b.WriteInt (item.mCT_para);
			b.WriteBool (item.mCom);
			b.WriteInt (item.mCom_Total);
			b.WriteInt (item.mCom_Cur);
			b.WriteInt (item.mReward);
			b.WriteIntVector (item.mParas);
		}
		b.Save ("daily.adv");
	}

	void loadDaily()
	{
		BufferSonic b = new BufferSonic ();
		b.Load ("daily.adv");
		mDailyDay = b.ReadInt ();
		mDailyItemRanSeed = b.ReadInt ();
		foreach (DailyItem item in mDailyItems) {
			item.mEDIT = (DailyItem.eDailyItemType)b.ReadInt ();
			item.mEDIT_CT = (DailyItem.eDITConditionType)b.ReadInt ();
			item.mCT_para = b.ReadInt ();
			item.mCom = b.ReadBool ();
			item.mCom_Total = b.ReadInt ();
			item.mCom_Cur = b.ReadInt ();
			item.mReward = b.ReadInt ();
			item.mParas = b.ReadIntVector ();
		}
	}

	/// <summary>
	/// A card of rank symbol (1-13) and suit (0-3) put on (isAdd) or taken back from a foundation
	/// counts for each open move-to-foundation goal it matches: mParas [0, rank] or [1, suit],
	/// while the time or moves are within a time or move condition.
	/// </summary>
	public void mtfRefresh(int symbol, int suit, bool isAdd, int time, int moves)
	{
		foreach (DailyItem item in mDailyItems) {
			if (item.mEDIT != DailyItem.eDailyItemType.EDIT_MoveToFoundation || item.mCom) {
				continue;
			}
			if ((item.mEDIT_CT == DailyItem.eDITConditionType.EDIT_Condition_Time && time > item.mCT_para)
			    || (item.mEDIT_CT == DailyItem.eDITConditionType.EDIT_Condition_Move && moves > item.mCT_para)) {
				continue;
			}
			if (item.mParas [1] != (item.mParas [0] == 0 ? symbol : suit)) {
				continue;
			}
			if (isAdd && item.mCom_Cur < item.mCom_Total) {
				item.mCom_Cur++;
			} else if (!isAdd && item.mCom_Cur > 0) {
				item.mCom_Cur--;
			}
		}
	}
	#endregion

	public void runTween_bounce(Transform t)
	{
		t.localScale = new Vector2 (0.1f, 0.1f);
		t.DOScale (1f, 0.6f).SetEase (Ease.OutBounce);
	}

	// A pulse that repeats forever.
	public void runTween_heartBeat(Transform t)
	{
		Sequence seq = DOTween.Sequence ();
		seq.Append (t.DOScale (1.1f, 0.5f).SetEase (Ease.InOutSine));
		seq.Append (t.DOScale (1f, 0.5f).SetEase (Ease.InOutSine));
		seq.SetLoops (-1);
	}

	public void showABigAd()
	{
		AdManager.getInstance ().showInters ("admob");
	}
}
