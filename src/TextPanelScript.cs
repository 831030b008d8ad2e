/*
 * Opens a title-and-text panel. show adds hide as the newest escape callback and passes true to
 * bannerCount. hide removes the callback and passes false, so each show should be paired with one
 * hide.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// this script control text panel.
/// </summary>
public class TextPanelScript : MonoBehaviour {
    public Text text_title;
    public Text text_content;


    public void show(string title, string content)
    {
        this.gameObject.SetActive(true);
        text_title.text = title;
        text_content.text = content;
        Utility.myEscapeCallbacks.Add(hide);

        AdManager.getInstance().bannerCount(true);
    }


    public void hide()
    {
        Utility.myEscapeCallbacks.Remove(hide);
        AdManager.getInstance().bannerCount(false);
        this.gameObject.SetActive(false);
    }
 
}
