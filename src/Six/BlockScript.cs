/*
 * Controls one tappable block. It hit-tests screen points against its 2D collider, tints its
 * images from one colour, and fires a pooled particle burst sized to its rect. m_isTopTwo is fixed
 * once in Awake from where the block sits inside its parent, so later moves do not change it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Six
{
    public class BlockScript : MonoBehaviour {
        private Collider2D m_collider;
        private Image m_imgBorder;
        private Image[] m_imgInners;
        private RectTransform m_rectTrans;
        private bool m_isTopTwo;

        private void Awake() {
            m_collider = GetComponent<Collider2D>();
            m_imgBorder = GetComponent<Image>();
            // GetComponentsInChildren also returns this object's own Image, so setColor first
            // paints it the inner colour and then overwrites it with the border colour.
            m_imgInners = GetComponentsInChildren<Image>();
            m_rectTrans = GetComponent<RectTransform>();

            // This is the block's bottom edge in parent space: centre y minus half the height. For
            // example, y 300 with height 512 gives 44, which is at least -1, so the block counts
            // as top.
            float lowestY = m_rectTrans.localPosition.y - m_rectTrans.rect.height / 2;
            m_isTopTwo = lowestY >= -1f;
        }


        private void Start() {
        }
        public bool isScreenPosHit(Vector2 screenPos) {
            Vector2 worldPos = Camera.main.ScreenToWorldPoint(screenPos);
            return m_collider.OverlapPoint(worldPos);
        }
        public void setColor(Color innerCl) {
            float H, S, V;
            Color.RGBToHSV(innerCl, out H, out S, out V);

            //top two block.
            if (m_isTopTwo) {
                // Top blocks get 0.1 more saturation before the inner images are painted.
                S += 0.1f;
                innerCl = Color.HSVToRGB(H, S, V);
            }

            foreach (Image img in m_imgInners) {
                img.color = innerCl;
            }
            // The border starts from the possibly raised S, so top blocks also get more saturated
            // borders. V + 0.14 lightens it.
            float newV = V + 0.14f;
            float newS = S + 0.06f;
            Color newBorderCl = Color.HSVToRGB(H, newS, newV);
            m_imgBorder.color = newBorderCl;
        }

        public void showParticle(ParticlePoolScript parPool) {
            ParticleSystem ps = parPool.getPooledParticle();
            ps.transform.position = transform.position;
            ParticleSystem.MainModule pm = ps.main;
            pm.startColor = m_imgBorder.color;
            ParticleSystem.ShapeModule psShapeModule = ps.shape;
            float referencePixelsPerUnit = Global.getInstance().m_referencePixelsPerUnit;
            // Converts the rect size from canvas pixels to world units with the canvas reference
            // pixels per unit, so the emitter shape covers the block.
            psShapeModule.scale = new Vector3(m_rectTrans.rect.width / referencePixelsPerUnit, m_rectTrans.rect.height / referencePixelsPerUnit, 0);
            ParticleSystem.EmissionModule emissionModule = ps.emission;
            // The burst scales with area. A 128×128 block gives 16384 / 512 = 32, so between 32
            // and 64 particles.
            short count = (short)(m_rectTrans.rect.width * m_rectTrans.rect.height / 512f);
            emissionModule.SetBursts(new ParticleSystem.Burst[] { new ParticleSystem.Burst(0f, count, (short)(count * 2)) });
            ps.Play();
        }
    }
}
