/*
 * Writes one record row's five texts: game code, score, time as minutes and zero-padded seconds,
 * moves and times played.
 */
using UnityEngine;

namespace Freecell
{
	public class DetailItemScript : MonoBehaviour 
	{
		public UnityEngine.UI.Text[] m_texts;

		public void setTexts(int gameCode, int score, int time, int moves, int playedTimes)
		{
			m_texts [0].text = gameCode.ToString ();
			m_texts [1].text = score.ToString ();
			// For example, 125 seconds shows as 2:05.
			m_texts [2].text = string.Format("{0}:{1:D2}", time / 60, time % 60);
			m_texts [3].text = moves.ToString ();
			m_texts [4].text = playedTimes.ToString ();
		}
	}
}
