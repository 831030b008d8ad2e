/*
 * Lets the player enter a game code: enabling fills in a random one, and comfirm either stores a
 * code from 1 to 1000000 and restarts the game, or shows a toast. show and cancel add and remove
 * cancel as an escape handler.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Klondike {
	public class InputPanelScript : MonoBehaviour {
		public UnityEngine.UI.InputField inputField;
		public ToastScript m_toast;
		public GameControllerScript m_gameController;

		private void OnEnable() {
			this.inputField.text = Random.Range(1, 1000000).ToString();
		}

		public void comfirm() {
			int code;
			if (int.TryParse(this.inputField.text, out code) && code > 0 && code <= 1000000) {
				Global.getInstance().m_gameCode = code;
				this.m_gameController.reset();
				this.cancel();
			}
			else {
				this.m_toast.show(Global.getInstance().getString("InputWrong"), 88, null);
			}
		}

		public void cancel() {
			Utility.myEscapeCallbacks.Remove(cancel);
			this.gameObject.SetActive(false);
		}

		public void show() {
			this.gameObject.SetActive(true);
			Utility.myEscapeCallbacks.Add(cancel);
		}
	}
}
