/*
 * Shows the linked graphic only while the toggle is off. It syncs once in Awake and then again on
 * every value change; a null graphic is skipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleSingleImage : MonoBehaviour
{
    public Graphic graphic;

    private Toggle mToggle;
    private void Awake()
    {
        mToggle = this.GetComponent<Toggle>();
        mToggle.onValueChanged.AddListener((bool value) =>
        {
            OnValueChanged(value);
        });

        if (graphic != null)
        {
            graphic.enabled = !mToggle.isOn;
        }

    }
    private void OnValueChanged(bool value)
    {
        if (graphic != null)
        {
            graphic.enabled = !value;
        }
    }
}
