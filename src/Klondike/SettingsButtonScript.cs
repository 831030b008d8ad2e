/*
 * Copies stored settings into the panel's controls when it is enabled and writes changes back.
 * Draw count and hint delay go to Global; sound level and table background go to PlayerPrefs, and
 * the sound level is also applied to AudioListener.volume. Hint delays of 0, 2, 5 and 10 seconds
 * map to dropdown indices 0 to 3 and back, with index 4 standing for every other delay.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Klondike {
	public class SettingsButtonScript : MonoBehaviour {
		// Use this for initialization
		void Start() {

		}

		public Toggle mToggle_leftHand;
		public Toggle mToggle_drawThree;
		public Toggle mToggle_sfx;
		public Slider mSlider_sfx;
		public Dropdown mDropdown_tableBg;
		public Dropdown mDropdown_hint;
		
		public GameControllerScript mGameController;

		public void OnEnable() {
			bool leftHand = PlayerPrefs.GetInt("LeftHand", 0) == 1;
			this.mToggle_leftHand.isOn = leftHand;

			bool drawThree = Global.getInstance().drawCardsOnce == 3;
			this.mToggle_drawThree.isOn = drawThree;

			float sfx = PlayerPrefs.GetFloat("Sfx", 1.0f);
			// A stored level of zero shows the toggle off, while the slider keeps the exact level.
			this.mToggle_sfx.isOn = sfx > 0;
			this.mSlider_sfx.value = sfx;

			int bgIndex = PlayerPrefs.GetInt("TableBg", 0);
			this.mDropdown_tableBg.value = bgIndex;

			int hintIndex = 0;
			switch (Global.getInstance().hintDelay) {
				case 0:
					hintIndex = 0;
					break;
				case 2:
					hintIndex = 1;
					break;
				case 5:
					hintIndex = 2;
					break;
				case 10:
					hintIndex = 3;
					break;
				default:
					hintIndex = 4;
					break;
			}
			this.mDropdown_hint.value = hintIndex;
			// Labels come from Global.getString each time the panel opens: indices 0 to 3 get
			// delay texts and the last index gets the do-not-show text.
			for (int i = 0; i< this.mDropdown_hint.options.Count; i++) {
				string t = string.Empty;
				if(i == 0) {
					t = Global.getInstance().getString("Hint_AtOnce");
				} else if(i == 1) {
					t = string.Format("2 {0}", Global.getInstance().getString("Seconds"));
				} else if(i == 2) {
					t = string.Format("5 {0}", Global.getInstance().getString("Seconds"));
				} else if(i == 3) {
					t = string.Format("10 {0}", Global.getInstance().getString("Seconds"));
				} else if(i == (this.mDropdown_hint.options.Count - 1)) {
					t = Global.getInstance().getString("Hint_DonotShow");
				}
				this.mDropdown_hint.options[i].text = t;
			}
			// Copies the selected option's new text into the caption so the shown value uses it
			// too.
			this.mDropdown_hint.captionText.text = this.mDropdown_hint.options[this.mDropdown_hint.value].text;
		}

		public void drawThreeToggle(bool isOn) {
			Global.getInstance().drawCardsOnce = isOn ? 3 : 1;
		}

		public void sfxToggle(bool isOn) {
			float target = isOn ? 1.0f : 0.0f;
			this.mSlider_sfx.value = target;
			PlayerPrefs.SetFloat("Sfx", target);
			AudioListener.volume = target;
		}

		public void sfxSlider(float value) {
			float target = value;
			this.mToggle_sfx.isOn = target > 0.0f;
			this.mSlider_sfx.value = target;
			PlayerPrefs.SetFloat("Sfx", target);
			AudioListener.volume = target;
		}

		public void tableBg(int bgIndex) {
			this.mGameController.changeBg(bgIndex);
			PlayerPrefs.SetInt("TableBg", bgIndex);
		}

		public void hintDelay(int hintIndex) {
			int delay = 0;
			switch (hintIndex) {
				case 0:
					delay = 0;
					break;
				case 1:
					delay = 2;
					break;
				case 2:
					delay = 5;
					break;
				case 3:
					delay = 10;
					break;
				default:
					// Any index past 3, the do-not-show choice, is stored as 20 seconds.
					delay = 20;
					break;
			}
			Global.getInstance().hintDelay = delay;
		}
    }
}
