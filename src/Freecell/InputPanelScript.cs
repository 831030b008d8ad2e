/*
 * Lets the player pick a game number. On enable, the field is filled with a random suggestion.
 * comfirm accepts only whole numbers from 1 to 1000000, stores the number globally, resets the
 * game and closes the panel; otherwise it shows a toast. show and cancel keep the panel's
 * visibility paired with its entry in the escape-callback list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Freecell
{
    public class InputPanelScript : MonoBehaviour
    {
        [SerializeField]
        public InputField inputField;
        public ToastScript m_toast;
        public GameControllerScript m_gameController;
        void OnEnable()
        {
            // Integer Random.Range excludes its upper bound, so the suggestion is 1 to 999999 and
            // always passes comfirm's range check.
            inputField.text = UnityEngine.Random.Range(1,1000000).ToString();
        }

        public void comfirm()
        {
            int code;
            // Non-numeric or overflowing text makes TryParse fail; code becomes 0, which the range
            // check rejects.
            if (!int.TryParse(inputField.text, out code))
            {
                code = 0;
            }
            if (code > 0 && code <= 1000000)
            {
                Global.getInstance().m_gameCode = code;
                this.m_gameController.reset();
                cancel();
            }
            else
            {
                m_toast.show(Global.getInstance().getString("InputWrong"), 88, null);
            }


        }

        public void cancel()
        {
            Utility.myEscapeCallbacks.Remove(cancel);
            this.gameObject.SetActive(false);
        }

        public void show()
        {
            this.gameObject.SetActive(true);
            Utility.myEscapeCallbacks.Add(cancel);
        }
    }
}
