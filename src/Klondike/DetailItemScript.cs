using UnityEngine;

namespace Klondike
{
	/// <summary>
	/// One row of the details list: a group of five texts (code, score, time, moves, played) for
	/// each draw mode; a mode without a record stays blank.
	/// </summary>
	public class DetailItemScript : MonoBehaviour 
	{
		public UnityEngine.UI.Text[] m_texts_draw1;
		public UnityEngine.UI.Text[] m_texts_draw3;

		public void disableAll()
		{
			foreach (var t in m_texts_draw1) {
				t.text = string.Empty;
			}
			foreach (var t in m_texts_draw3) {
				t.text = string.Empty;
			}
		}

		public void setTexts_draw1(int gameCode, int score, int time, int moves, int playedTimes)
		{
			setTexts (m_texts_draw1, gameCode, score, time, moves, playedTimes);
		}

		public void setTexts_draw3(int gameCode, int score, int time, int moves, int playedTimes)
		{
			setTexts (m_texts_draw3, gameCode, score, time, moves, playedTimes);
		}

		// Time is in seconds, shown as m:ss, e.g. 125 becomes 2:05.
		void setTexts(UnityEngine.UI.Text[] texts, int gameCode, int score, int time, int moves, int playedTimes)
		{
			texts [0].text = gameCode.ToString ();
			texts [1].text = score.ToString ();
			texts [2].text = string.Format("{0}:{1:D2}", time / 60, time % 60);
			texts [3].text = moves.ToString ();
			texts [4].text = playedTimes.ToString ();
		}
	}
}
