/*
 * Shows saved statistics for draw-one and draw-three games and can wipe saved progress after a
 * confirmation dialog. refreshValues reads each mode's file with BufferSonic in the fixed order
 * WinningPanelScript.show writes: three longs, then seven ints. show activates the panel, fills it
 * and registers hide as an escape callback; hide removes that callback again.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Klondike{
public class StatisticsPanelScript : MonoBehaviour {
	/// <summary>
	/// Eleven labels per mode, indexed 0 to 10: games played, won, lost, best score, fastest,
	/// slowest and average time, fewest and most moves, current win streak and longest win streak.
	/// </summary>
	public Text[] m_textValues_drawOne;
	public Text[] m_textValues_drawThree;
	public LevelUIScript level;
	public ModalPanelScript modalPanel;
	
	public void show()
	{
		gameObject.SetActive(true);
		refreshValues ();

		Utility.myEscapeCallbacks.Add (hide);

		AdManager.getInstance().mBannerCount = 1;
		AdManager.getInstance ().bannerCount (false);
	}

	public void hide()
	{
		Utility.myEscapeCallbacks.Remove (hide);
		gameObject.SetActive (false);
	}

	public void refreshValues()
	{
		BufferSonic bufS1 = new BufferSonic ();
		// A missing file leaves the buffer empty and every read returns 0, so a mode never played
		// shows 0 games and dashes.
		bufS1.Load (Global.getInstance().getStatisticsFileName (1));
		long games_played1 = bufS1.ReadLong ();
		long games_won1 = bufS1.ReadLong();
		long best_score1 = bufS1.ReadLong();
		int fastest_time1 = bufS1.ReadInt();
		int slowest_time1 = bufS1.ReadInt();
		int avg_time1 = bufS1.ReadInt();
		int fewest_moves1 = bufS1.ReadInt();
		int most_moves1 = bufS1.ReadInt();
		int win_streak1 = bufS1.ReadInt();
		int longest_win_streak1 = bufS1.ReadInt();

		m_textValues_drawOne [0].text = games_played1.ToString();
		// The divisor falls back to 1 when no game was played, so the ratio is 0 rather than a
		// division by zero. For example, 3 wins of 4 games shows 3 with 75 percent.
		m_textValues_drawOne [1].text = string.Format("{0} ({1:P0})", games_won1, (float)games_won1 / (games_played1 == 0 ? 1 : games_played1));
		m_textValues_drawOne [2].text = (games_played1-games_won1).ToString();
		// With no games played, every stored value is 0 and means nothing, so dashes are shown
		// instead.
		if(games_played1 == 0)
		{
			m_textValues_drawOne [3].text = "--";
			m_textValues_drawOne [4].text = "--";
			m_textValues_drawOne [5].text = "--";
			m_textValues_drawOne [6].text = "--";
			m_textValues_drawOne [7].text = "--";
			m_textValues_drawOne [8].text = "--";
			m_textValues_drawOne [9].text = "--";
			m_textValues_drawOne [10].text = "--";
		}
		else
		{
			m_textValues_drawOne [3].text = best_score1.ToString ();
			// Times are stored in seconds and shown as minutes with two-digit seconds, so 125
			// becomes 2:05.
			m_textValues_drawOne [4].text = string.Format("{0}:{1:D2}", fastest_time1/60, fastest_time1%60);
			m_textValues_drawOne [5].text = string.Format("{0}:{1:D2}", slowest_time1/60, slowest_time1%60);
			m_textValues_drawOne [6].text = string.Format("{0}:{1:D2}", avg_time1/60, avg_time1%60);
			m_textValues_drawOne [7].text = fewest_moves1.ToString ();
			m_textValues_drawOne [8].text = most_moves1.ToString ();
			m_textValues_drawOne [9].text = win_streak1.ToString ();
			m_textValues_drawOne [10].text = longest_win_streak1.ToString ();
		}

		BufferSonic bufS3 = new BufferSonic ();
		bufS3.Load (Global.getInstance().getStatisticsFileName (3));
		long games_played3 = bufS3.ReadLong ();
		long games_won3 = bufS3.ReadLong();
		long best_score3 = bufS3.ReadLong();
		int fastest_time3 = bufS3.ReadInt();
		int slowest_time3 = bufS3.ReadInt();
		int avg_time3 = bufS3.ReadInt();
		int fewest_moves3 = bufS3.ReadInt();
		int most_moves3 = bufS3.ReadInt();
		int win_streak3 = bufS3.ReadInt();
		int longest_win_streak3 = bufS3.ReadInt();
		
		m_textValues_drawThree [0].text = games_played3.ToString();
		m_textValues_drawThree [1].text = string.Format("{0} ({1:P0})", games_won3, (float)games_won3 / (games_played3 == 0 ? 1 : games_played3));
		m_textValues_drawThree [2].text = (games_played3-games_won3).ToString();
		if(games_played3 == 0)
		{
			m_textValues_drawThree [3].text = "--";
			m_textValues_drawThree [4].text = "--";
			m_textValues_drawThree [5].text = "--";
			m_textValues_drawThree [6].text = "--";
			m_textValues_drawThree [7].text = "--";
			m_textValues_drawThree [8].text = "--";
			m_textValues_drawThree [9].text = "--";
			m_textValues_drawThree [10].text = "--";
		}
		else
		{
			m_textValues_drawThree [3].text = best_score3.ToString ();
			m_textValues_drawThree [4].text = string.Format("{0}:{1:D2}", fastest_time3/60, fastest_time3%60);
			m_textValues_drawThree [5].text = string.Format("{0}:{1:D2}", slowest_time3/60, slowest_time3%60);
			m_textValues_drawThree [6].text = string.Format("{0}:{1:D2}", avg_time3/60, avg_time3%60);
			m_textValues_drawThree [7].text = fewest_moves3.ToString ();
			m_textValues_drawThree [8].text = most_moves3.ToString ();
			m_textValues_drawThree [9].text = win_streak3.ToString ();
			m_textValues_drawThree [10].text = longest_win_streak3.ToString ();
		}

		level.refreshUI ();
	}

	public void resetStatistics()
	{
		List<string> btnNames = new List<string>();
		btnNames.Add(Global.getInstance().getString("Yes"));
		btnNames.Add(Global.getInstance().getString("No"));
		// The dialog passes the pressed button's label to resetMenuCB, which compares it with the
		// localized Yes string.
		modalPanel.show(btnNames, resetMenuCB, Global.getInstance().getString("ResetContent"));
	}

	private void resetMenuCB(string btnName)
	{
		// Only the localized Yes text triggers the reset; any other button leaves all data as it
		// was.
		if(btnName == Global.getInstance().getString("Yes"))
		{
			BufferSonic bufSTmp = new BufferSonic();
			// Saving an empty buffer overwrites the file with zero bytes, and later reads see all
			// zeros.
			bufSTmp.Save("record.adv");

			Global.getInstance().m_vecGameCodePlayed.Clear();

			BufferSonic bufSNew = new BufferSonic();
			// One empty buffer overwrites both modes' statistics files, so refreshValues then
			// shows zeros and dashes.
			bufSNew.Save(Global.getInstance().getStatisticsFileName(1));
			bufSNew.Save(Global.getInstance().getStatisticsFileName(3));

			BufferSonic bufStatus = new BufferSonic();
			bufStatus.Save("level.adv");

			// This buffer only serves to reach DelDir, which removes the record folder under
			// persistentDataPath with all its contents.
			bufSTmp.DelDir("record");

			// Redraws the panel from the now-empty files.
			refreshValues();
		}
	}
}

}
