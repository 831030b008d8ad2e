/*
 * A numbered marker line. fadeOut fades the root image, each dash image and the label, then
 * destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Six
{
    public class DashLineScript : MonoBehaviour
    {
        public Text m_textNum;
        public Image[] m_dashLines;

        private Image m_image;
        private void Awake()
        {
            m_image = GetComponent<Image>();
        }

        public void setNum(int num)
        {
            m_textNum.text = num.ToString();
        }
        public void fadeOut()
        {
            // The root fade lasts 1.02 s, a little longer than the 1 s child fades, so the object
            // is destroyed only after they finish.
            m_image.DOFade(0, 1.02f).SetEase(Ease.OutSine).OnComplete(()=> {
                Destroy(gameObject);
            });
            foreach(Image img in m_dashLines)
            {
                img.DOFade(0, 1f).SetEase(Ease.OutSine);
            }
            m_textNum.DOFade(0, 1f).SetEase(Ease.OutSine);
        }
    }
}
