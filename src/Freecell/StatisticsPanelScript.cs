/*
 * Shows the statistics panel. It reads ten saved counters from statistics.adv and formats them
 * into eleven text fields. After a yes/no confirmation it can wipe saved progress. Showing the
 * panel adds hide to the shared escape callback list and sets the ad manager's banner count;
 * hiding removes that entry again. A reset overwrites four save files with empty buffers, clears
 * the played game codes and the dailies, deletes the record directory, then refreshes the display.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Freecell
{
    public class StatisticsPanelScript : MonoBehaviour
    {

        public Text[] m_textValues;
        public LevelUIScript level;
        public ModalPanelScript modalPanel;

        public void show()
        {
            gameObject.SetActive(true);
            refreshValues();
            Utility.myEscapeCallbacks.Add(this.hide);
            AdManager mgr = AdManager.getInstance();
            mgr.mBannerCount = 1;
            mgr.bannerCount(false);
        }

        public void hide()
        {
            Utility.myEscapeCallbacks.Remove(this.hide);
            gameObject.SetActive(false);
        }

        public void refreshValues()
        {
            BufferSonic b = new BufferSonic();
            b.Load("statistics.adv");
            // The read order must match the order the fields are written in: three longs, then
            // seven ints.
            long totalGames = b.ReadLong();
            long totalCompleted = b.ReadLong();
            long bestScore = b.ReadLong();
            int timeMin = b.ReadInt();
            int timeMax = b.ReadInt();
            int timeAverage = b.ReadInt();
            int movesMin = b.ReadInt();
            int movesMax = b.ReadInt();
            int bestStreak = b.ReadInt();
            int currentStreak = b.ReadInt();
            m_textValues[0].text = totalGames.ToString();
            // The divisor is at least 1, so zero games shows 0 percent; e.g. 3 completed out of 4
            // games shows 3 followed by 75 percent.
            m_textValues[1].text = string.Format("{0} ({1:P0})",totalCompleted,(float)totalCompleted / ( totalGames == 0 ? 1 : totalGames) );
            m_textValues[2].text = (totalGames - totalCompleted).ToString();

            // With no games played, the remaining fields show placeholders instead of zeroed
            // values.
            if (totalGames == 0)
            {
                m_textValues[3].text = "--";
                m_textValues[4].text = "--";
                m_textValues[5].text = "--";
                m_textValues[6].text = "--";
                m_textValues[7].text = "--";
                m_textValues[8].text = "--";
                m_textValues[9].text = "--";
                m_textValues[10].text = "--";
            }
            else
            {
                m_textValues[3].text = bestScore.ToString();
                // Seconds are shown as m:ss; e.g. 125 gives 2:05.
                m_textValues[4].text = string.Format("{0}:{1:D2}", timeMin / 60, timeMin % 60);
                m_textValues[5].text = string.Format("{0}:{1:D2}", timeMax / 60, timeMax % 60);
                m_textValues[6].text = string.Format("{0}:{1:D2}", timeAverage / 60, timeAverage % 60);
                m_textValues[7].text = movesMin.ToString();
                m_textValues[8].text = movesMax.ToString();
                m_textValues[9].text = bestStreak.ToString();
                m_textValues[10].text = currentStreak.ToString();
            }

            // The level UI is refreshed as well, so a reset shows there too.
            level.refreshUI();
        }

        public void resetStatistics()
        {
            List<string> vecText = new List<string>();
            vecText.Add(Global.getInstance().getString("Yes"));
            vecText.Add(Global.getInstance().getString("No"));
            // Nothing is reset here; the work happens in the callback, once the player picks the
            // localized Yes label.
            modalPanel.show(vecText, this.resetMenuCB, Global.getInstance().getString("ResetContent"));
        }

        private void resetMenuCB(string btnName)
        {
            // The match is against the localized string, so the button labels must come from the
            // same lookup, as they do in resetStatistics.
            if (btnName == Global.getInstance().getString("Yes"))
            {
                BufferSonic b = new BufferSonic();
                // Each file is overwritten by saving a newly created buffer that has nothing
                // written to it.
                b.Save("record.adv");
                Global.getInstance().m_vecGameCodePlayed.Clear();
                new BufferSonic().Save("statistics.adv");
                new BufferSonic().Save("level.adv");
                new BufferSonic().Save("daily.adv");
                Global.getInstance().resetDailys();

                b.DelDir("record");
                refreshValues();
            }
        }
    }

}
