/*
 * Loads the saved left-hand, sound and table background preferences into the settings controls on
 * Start, then writes each later change back to PlayerPrefs. The sound toggle and slider keep each
 * other in step, and both also set the global AudioListener volume. The background choice is
 * passed on to the game controller.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Freecell
{
    public class SettingsButtonScript : MonoBehaviour
    {
        public Toggle mToggle_leftHand;
        public Toggle mToggle_sfx;
        public Slider mSlider_sfx;
        public Dropdown mDropdown_tableBg;

        public GameControllerScript mGameController;
        
        private void Start()
        {
            // Left-hand mode is stored as an int; only 1 counts as on, and a missing key means
            // off.
            bool leftHand = PlayerPrefs.GetInt("LeftHand", 0) == 1;
            mToggle_leftHand.isOn = leftHand;

            float sfx = PlayerPrefs.GetFloat("Sfx", 1);
            // A stored volume of 0 leaves the toggle off, and any positive level turns it on.
            mToggle_sfx.isOn = sfx > 0;
            mSlider_sfx.value = sfx;

            int bgIndex = PlayerPrefs.GetInt("TableBg", 0);
            mDropdown_tableBg.value = bgIndex;
        }
        
        public void sfxToggle( bool isOn )
        {
            // The toggle jumps straight to full volume or to silence and drops any slider level in
            // between.
            float target = isOn ? 1 : 0;
            mSlider_sfx.value = target;

            PlayerPrefs.SetFloat("Sfx", target);
            AudioListener.volume = target;

        }

        public void sfxSlider( float value )
        {
            float target = value;
            mToggle_sfx.isOn = target > 0;
            mSlider_sfx.value = target;
            
            PlayerPrefs.SetFloat("Sfx", target);
            AudioListener.volume = target;

        }

        public void tableBg( int bgIndex )
        {
            mGameController.changeBg(bgIndex);
            
            PlayerPrefs.SetInt("TableBg", bgIndex);
        }
    }
}
