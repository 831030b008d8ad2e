/*
 * Sets the interactable flag on every Button under this object, including its own, or reports
 * whether all of them are interactable. Each call searches the hierarchy again.
 */
using UnityEngine;
using UnityEngine.UI;

public class BtnGroupScript : MonoBehaviour 
{
	public void disableAll()
	{
		Button[] buttons = GetComponentsInChildren<Button> ();
		foreach(Button button in buttons)
		{
			button.interactable = false;
		}
	}

	public void enableAll()
	{
		Button[] buttons = GetComponentsInChildren<Button> ();
		foreach(Button button in buttons)
		{
			button.interactable = true;
		}
	}

	public bool isAllEnabled()
	{
		bool allEnabled = true;
		Button[] buttons = GetComponentsInChildren<Button> ();
		foreach(Button button in buttons)
		{
			// Stops at the first button that is not interactable. With no buttons found, the
			// result stays true.
			if(!button.IsInteractable())
			{
				allEnabled = false;
				break;
			}
		}
		return allEnabled;
	}
}
