/*
 * Runs the main menu panel: Start restores the sfx toggle and the chosen hexagon toggle from
 * PlayerPrefs, and the handlers save changes back and pass them to the game controller. show and
 * hide work as a pair, because show registers hide as an escape callback and counts a banner
 * request, and hide undoes both.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Six
{
	public class MainPanelScript : MonoBehaviour
	{

		public Toggle mToggle_sfx;
		public Text mText_best;
		public Text mText_score;
		public Toggle[] mToggle_hexs;
		public GameControllerScript m_gameController;

		private AudioSource m_audioSource;

		private void Awake()
		{
			m_audioSource = GetComponent<AudioSource>();
		}

		void Start()
		{
			// init toggles
			float sfx = PlayerPrefs.GetFloat("Sfx", 1f);
			mToggle_sfx.isOn = (sfx > 0f);
			int hex = PlayerPrefs.GetInt("Hex", 0);
			// A stored index outside the toggle array leaves all hexagon toggles as the scene set
			// them.
			if (hex >=0 && hex < mToggle_hexs.Length)
			{
				mToggle_hexs[hex].isOn = true;
			}
		}

		public void OnEnable()
		{
		}

		public void sfxToggle(bool isOn)
		{
			float val = isOn? 1f: 0f;
			PlayerPrefs.SetFloat("Sfx", val);
			// This mutes or unmutes all game audio through the global listener, not only this
			// panel.
			AudioListener.volume = val;

			m_audioSource.Play();
		}

		public void show(int score)
		{
			gameObject.SetActive(true);

			mText_best.text = Global.getInstance().getRecord().ToString();
			mText_score.text = score.ToString();

			if (m_gameController.m_isGameOver)
			{
				m_gameController.cancelPause();
			}

			Utility.myEscapeCallbacks.Add(hide);

			AdManager.getInstance().bannerCount(true);
		}

		public void playBtn()
		{	
			m_gameController.playSch();
			hide();
		}

		public void hide()
		{
			Utility.myEscapeCallbacks.Remove(hide);

			gameObject.SetActive(false);

			AdManager.getInstance().bannerCount(false);
		}

		public void hexChosen(int index)
		{
			PlayerPrefs.SetInt("Hex", index);
			m_gameController.changeHexColor(index);

			m_audioSource.Play();
		}

	}
}
