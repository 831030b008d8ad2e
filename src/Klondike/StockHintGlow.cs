/*
 * Pulses a hint glow image. Showing restarts an endless fade in and out; hiding deactivates the
 * glow object.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Klondike{
public class StockHintGlow : MonoBehaviour
{
	public Transform mHintGlow;
	Image h_img;
	Sequence mtSeq;
	
	void Awake()
	{
		// The Image is cached once and the glow starts hidden.
		h_img = mHintGlow.GetComponent<Image> ();
		hintGlow (false);
	}

	public void hintGlow(bool isShow)
	{
		if (null != mHintGlow) 
		{
			if(isShow)
			{
				mHintGlow.gameObject.SetActive (true);

				if(null != mtSeq)
					mtSeq.Kill(false);

				// Killing the old sequence and the image's tweens first keeps repeated calls from
				// stacking fades.
				DOTween.Kill (h_img, false);
				h_img.color = new Color (h_img.color.r, h_img.color.g, h_img.color.b, 0.0f);
				
				mtSeq = DOTween.Sequence ();
				mtSeq.Append (h_img.DOFade (1.0f, 0.6f));
				mtSeq.Append (h_img.DOFade (0.0f, 0.4f));
				// -1 loops the 0.6 s fade-in and 0.4 s fade-out without end.
				mtSeq.SetLoops (-1);
				mtSeq.OnComplete (()=>{mHintGlow.gameObject.SetActive (false);});
			}
			else
			{
				mHintGlow.gameObject.SetActive (false);
			}
		}
	}

}

}
