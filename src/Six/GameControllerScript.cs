/*
 * Runs an endless tap-to-clear game: a hexagon physics body rests on stacks of blocks, and the
 * player taps blocks away so it sinks. Whenever the hexagon gets close enough to the floor edge
 * collider, the edge drops one stack height and a random stack spawns beneath. Every third stack
 * adds a numbered dash line, which scores once it scrolls past the top marker. Update handles
 * pausing, the throttled score counter, Escape and taps. LateUpdate follows the hexagon with the
 * camera, spawns stacks and detects game over. reset rebuilds the board.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Advertisements;

namespace Six
{
    /// <summary>
    /// 六角形爆破
    /// </summary>
    public class GameControllerScript : MonoBehaviour {
        /// <summary>
        /// Stack prefabs; each spawned stack picks one at random.
        /// </summary>
        public Transform[] m_stacks;
        public Transform m_dash_line;
        public GraphicRaycaster m_GR;
        public ChosenHexScript[] m_chosenHexs;

        public AudioClip m_audioClip_pass;
        public AudioClip m_audioClip_remove;
        public AudioClip m_audioClip_fall;
        public AudioClip m_audioClip_play;
        public AudioClip m_audioClip_tap;
        public AudioClip m_audioClip_newrecord;

        /// <summary>
        /// Every live block across all stacks. touchBegan searches it, and EdgeDetector and
        /// touchBegan remove from it.
        /// </summary>
        public List<BlockScript> m_blocks = new List<BlockScript>();
        public List<DashLineScript> m_dashLines = new List<DashLineScript>();

        public Transform m_hexagon;
        private HexagonScript m_hexagonScript;
        public ParticlePoolScript m_pool_blockParticle;
        private Rigidbody2D m_hexRigid;
        public Transform m_camera;
        public Transform m_canvasBg;
        public Transform m_canvasPhysics;
        public Transform m_topDash;
        public Text m_text_score;
        public Text m_text_highScore;
        public ObjectPoolScript m_pool_score;
        public GameObject m_tutoHand;
        public MainPanelScript m_mainPanel;
        public ToastScript m_toast;

        private int m_score;
        /// <summary>
        /// Camera-to-hexagon offset captured in Awake; LateUpdate keeps the camera at this offset
        /// as the hexagon sinks.
        /// </summary>
        private Vector3 m_offset;
        /// <summary>
        /// Hexagon height above the edge in the scene layout. A new stack spawns once the gap falls
        /// 32 below this.
        /// </summary>
        private float m_disThresToEdge;

        /// <summary>
        /// Height of one stack in canvas units. It is also the step by which the edge drops.
        /// </summary>
        private const float kStackHeight = 512;

        private EdgeCollider2D m_edge;
        private Vector2 m_oriPos_hexagon;
        private Vector2 m_oriPos_camera;
        private float m_oriPosY_edge;
        /// <summary>
        /// Stacks spawned since reset. A dash line is added at each multiple of 3 and labelled with
        /// index / 3.
        /// </summary>
        private int m_dashLineIndex;


        public bool m_isGameOver;
        private bool m_isBreakRecord;

        private AudioSource m_audioSource;
        private bool m_isTutoShowed;
        private bool m_isPause;

        /// <summary>
        /// Scaled seconds since the last big ad. It stops growing while paused because timeScale is
        /// then 0.
        /// </summary>
        private float m_adsTimeDt;

        /// <summary>
        /// Frame counter that limits checkScore(true) to every third frame.
        /// </summary>
        private int m_showScoreCount;
        private bool m_isExitPressed;


        private void Awake() {
            m_edge = m_canvasPhysics.GetComponent<EdgeCollider2D>();
            m_hexagonScript = m_hexagon.GetComponent<HexagonScript>();
            m_hexRigid = m_hexagon.GetComponent<Rigidbody2D>();
            m_audioSource = GetComponent<AudioSource>();

            // Scene positions are captured here, before Start's reset moves anything, so every
            // restart returns to the same layout.
            m_offset = m_camera.localPosition - m_hexagon.position;
            m_oriPos_hexagon = m_hexagon.localPosition;
            m_oriPos_camera = m_camera.position;
            m_oriPosY_edge = m_edge.points[0].y;

            // Shared so BlockScript.showParticle can convert block sizes from pixels to world
            // units.
            Global.getInstance().m_referencePixelsPerUnit = m_canvasBg.GetComponent<Canvas>().referencePixelsPerUnit;
        }

        private void Start() {
            Global g = Global.getInstance();
            // Measured before reset raises the hexagon by 146, so the threshold reflects the scene
            // layout.
            m_disThresToEdge = m_hexagon.localPosition.y - m_edge.points[0].y;

            // With nothing saved, volume is full and colour choice 0 is used.
            AudioListener.volume = PlayerPrefs.GetFloat("Sfx", 1);

			int chosenIndex = PlayerPrefs.GetInt("Hex", 0);
            changeHexColor(chosenIndex);
            reset();
        }
        /// <summary>
        /// change the hexagon color.
        /// </summary>
        /// <param name="index"></param>
        public void changeHexColor(int index) {
            // An out-of-range saved index leaves the hexagon's current colours unchanged.
            if (index >= 0 && index < m_chosenHexs.Length) {
                m_hexagonScript.setColor(m_chosenHexs[index].mImgOuter.color, m_chosenHexs[index].mImgInner.color);
            }
        }

        /// <summary>
        /// the reset of the state of game.
        /// when killed or restarted we must clean up something , this function is just for this.
        /// </summary>
        public void reset() {
            m_audioSource.PlayOneShot(m_audioClip_play);
            //clean blocks
            foreach (BlockScript b in m_blocks) {
                // Destroy takes effect at the end of the frame, so the list can be walked and then
                // cleared safely.
                Destroy(b.gameObject);
            }
            m_showScoreCount = 0;
            m_blocks.Clear();
            m_isGameOver = false;
            m_isBreakRecord = false;
            m_edge.enabled = true;


            //clean dash lines
            foreach(DashLineScript dash in m_dashLines) {
                Destroy(dash.gameObject);
            }
            m_dashLines.Clear();
            m_dashLineIndex = 0;

            //tuto hand
            m_isTutoShowed = PlayerPrefs.GetInt("TutoShowed", 0) == 1;
            m_tutoHand.SetActive(!m_isTutoShowed);

            m_score = 0;
            m_text_score.text = m_score.ToString();

            m_text_highScore.text = Global.getInstance().getRecord().ToString();

            // The hexagon restarts 146 units above its scene spot with all motion zeroed, so it
            // drops onto the fresh stacks.
            m_hexagon.localPosition = new Vector2(m_oriPos_hexagon.x, m_oriPos_hexagon.y + 146);
            m_hexagon.localEulerAngles = Vector3.zero;
            m_hexRigid.velocity = Vector2.zero;
            m_hexRigid.angularVelocity = 0;
            m_camera.position = m_oriPos_camera;
            m_canvasBg.position = Vector3.zero;
            m_canvasPhysics.position = Vector3.zero;
            // Both edge points return to the saved height and keep their x values.
            m_edge.points = new Vector2[] { new Vector2(m_edge.points[0].x, m_oriPosY_edge), new Vector2(m_edge.points[1].x, m_oriPosY_edge) };

            //create three stack and a dash line.
            Vector2 lastStackPos = new Vector2(0, m_edge.points[0].y + 256);
            // Stack centres begin 256 above the edge and climb by 512. With the edge at -800 they
            // sit at -544, -32 and 480. m_dashLineIndex ends at 3, so the first line reads 1.
            for (int i = 0; i < 3; i++) {
                Transform stack = genAStack();
                stack.localPosition = lastStackPos;
                lastStackPos.y += kStackHeight;
            }
            genADashLine();
        }

        private Transform genAStack() {
            Transform stack = Transform.Instantiate(m_stacks[Utility.randomInt(0, m_stacks.Length - 1)], m_canvasPhysics);
            StackScript stackScript = stack.GetComponent<StackScript>();
            // Only blocks listed in StackScript.m_blocks become tappable.
            m_blocks.AddRange(stackScript.m_blocks);
            m_dashLineIndex++;
            return stack;
        }
        private Transform genADashLine() {
            Transform dashLine = Transform.Instantiate(m_dash_line, m_canvasBg);
            // The line sits at the edge's current height in physics-canvas space. It is converted
            // to world space because it is parented to the background canvas.
            Vector2 localPos = new Vector2(m_topDash.localPosition.x, m_edge.points[0].y);
            Vector2 worldPos = m_canvasPhysics.TransformPoint(localPos);
            dashLine.position = worldPos;

            DashLineScript dls = dashLine.GetComponent<DashLineScript>();
            // Integer division: index 3 shows 1, and index 6 shows 2.
            dls.setNum(m_dashLineIndex/3);
            m_dashLines.Add(dls);
            return dashLine;
        }

        private void addScore(int score, Vector2 position) {
            m_score += score;
            Transform scorePopup = m_pool_score.getPooledObject();
            Text scorePopupText = scorePopup.GetComponent<Text>();
            scorePopupText.text = "+" + score.ToString();
            scorePopup.gameObject.SetActive(true);

            // Alpha is set back to 0.8 because a reused popup may still be faded from its last
            // use.
            scorePopupText.color = new Color(scorePopupText.color.r, scorePopupText.color.g, scorePopupText.color.b, 0.8f);
            scorePopup.position = position;
            // The popup travels for 1.6 s while its fade starts after 0.8 s and lasts 0.8 s, so
            // both end together. It is deactivated only if the game is still running.
            scorePopup.DOLocalMove(m_text_score.transform.localPosition + new Vector3(2, 0, 0), 1.6f).OnComplete(()=> {
                if (!m_isGameOver) {
                    scorePopup.gameObject.SetActive(false);
                }
            });
            scorePopupText.DOFade(0, 0.8f).SetDelay(0.8f);
        }

        private void LateUpdate() {
            if (!m_isGameOver) {
                //deal with camera.
                Vector2 cameraHighestPos = m_hexagon.position + m_offset;
                Vector2 originalPos = m_camera.position;
                // Steps toward the target at 3 units per second of smoothed time. The clamp below
                // keeps the camera from ever rising.
                cameraHighestPos = Vector2.MoveTowards(originalPos, cameraHighestPos, 3.0f * Time.smoothDeltaTime);
                if (cameraHighestPos.y > originalPos.y) {
                    cameraHighestPos.y = originalPos.y;
                }
                m_camera.position = new Vector2(originalPos.x, cameraHighestPos.y);
                // This is zero or negative, because the camera only moves down.
                float cameraMovedDt = m_camera.position.y - originalPos.y;

                //move all the dashlines.
                foreach(DashLineScript dls in m_dashLines) {
                    // Each line moves up by exactly the distance the camera descended this frame.
                    dls.transform.position = new Vector2(dls.transform.position.x, dls.transform.position.y - cameraMovedDt);
                }

                //the edge move.
                float distanceToEdge = m_hexagon.localPosition.y - m_edge.points[0].y;
                // At most one stack spawns per frame. With a threshold of 400, the edge drops 512
                // once the gap falls under 368.
                if (distanceToEdge < m_disThresToEdge - 32) {
                    m_edge.points = new Vector2[] { new Vector2(m_edge.points[0].x, m_edge.points[0].y - kStackHeight), new Vector2(m_edge.points[1].x, m_edge.points[1].y - kStackHeight) };
                    Transform stack = genAStack();
                    stack.localPosition = new Vector2(0, m_edge.points[0].y + 256);

                    // Checked after genAStack has incremented the index, so every third stack
                    // brings a line.
                    if (m_dashLineIndex % 3 == 0) {
                        genADashLine();
                    }
                }

                //dash line check.
                if (m_dashLines.Count > 0) {
                    // Lines are added in spawn order and only the first is tested, so at most one
                    // line scores per frame.
                    DashLineScript dls = m_dashLines[0];
                    Vector2 dashLinePos = dls.transform.localPosition;
                    Vector2 topDashPos = m_topDash.localPosition;
                    if (dashLinePos.y >= topDashPos.y) {
                        this.addScore(10, dls.transform.position);
                        dls.fadeOut();
                        m_dashLines.RemoveAt(0);

                        m_audioSource.PlayOneShot(m_audioClip_pass);
                    }
                }

                //game over ???
                Vector2 hexLocalPos = m_hexagon.localPosition;
                float hexSpeedY = m_hexRigid.velocity.y;
                // Ends the run when falling faster than 30, or when past ±450 sideways while
                // falling faster than 16.
                if (hexSpeedY < -30 || hexLocalPos.x > 450 || hexLocalPos.x < -450) {
                    if (m_hexRigid.velocity.y < -16) {
                        m_isGameOver = true;
                        // Disabling the edge lets the hexagon fall through.
                        m_edge.enabled = false;
                        m_audioSource.PlayOneShot(m_audioClip_fall);
                        // Shows the final score at once. The record is saved only if it was
                        // beaten.
                        this.checkScore(false);
                        if (m_isBreakRecord) {
                            Global.getInstance().setRecord(m_score);
                        }
                        // The main panel opens after 2 seconds unless cancelPause cancels it
                        // first.
                        Invoke("pauseBtn", 2f);
                    }
                }
            }
        }

        /// <summary>
        /// score number add 1.
        /// </summary>
        private void checkScore(bool bStep) {
            // The displayed text holds the counter's state. Step mode adds 1 per call, so a
            // 10-point gain takes about 30 frames.
            int cachedScore = int.Parse(m_text_score.text);
            if (bStep) {
                if (cachedScore < m_score) {
                    cachedScore += 1;
                }
            } else {
                cachedScore = m_score;
            }
            m_text_score.text = cachedScore.ToString();

            // The record sound plays only once per run, because m_isBreakRecord is cleared only in
            // reset.
            int highScore = int.Parse(m_text_highScore.text);
            if (highScore < cachedScore) {
                highScore = cachedScore;
                m_text_highScore.text = cachedScore.ToString();

                if (!m_isBreakRecord) {
                    m_audioSource.PlayOneShot(m_audioClip_newrecord);
                }
                m_isBreakRecord = true;
            }
        }

        private void Update() {
            m_isPause = m_mainPanel.gameObject.activeInHierarchy;
            // While the main panel is open, physics and scaled time are frozen.
            Time.timeScale = m_isPause ? 0f : 1f;

            m_adsTimeDt += Time.deltaTime;

            // Still counts while paused, because frames keep running.
            m_showScoreCount ++;
            if (m_showScoreCount > 2) {
                m_showScoreCount = 0;
                this.checkScore(true);
            }

            if (Input.GetKeyDown(KeyCode.Escape)) {
                List<Utility.EscapeKeyCallback> esckeys = Utility.myEscapeCallbacks;
                if (esckeys.Count > 0) {
                    // The newest escape callback runs first. Otherwise a second press within 3
                    // seconds quits the app.
                    esckeys[esckeys.Count - 1]();
                }else if (m_isExitPressed) {
                    Application.Quit();
                } else {
                    m_isExitPressed = true;
                    Invoke("exitTimer", 3);
                    m_toast.show(Global.getInstance().getString("Exit"), 88);
                }
            }

            if (m_isPause || m_isGameOver) {

            } else {
                // On mobile, every touch that begins this frame is handled. Elsewhere only a
                // left-click is.
                if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
                    foreach (Touch touch in Input.touches) {
                        if (touch.phase == TouchPhase.Began && this.checkRaycast(touch.position)) {
                            this.touchBegan(touch.position);
                        }
                    }
                } else {
                    if (Input.GetMouseButtonDown(0)) {
                        Vector2 msPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                        if (this.checkRaycast(msPos)) {
                            this.touchBegan(msPos);
                        }
                    }
                }
            }
        }

        private void exitTimer() {
            m_isExitPressed = false;
        }

        /// <summary>
        /// check if a touch is block
        /// </summary>
        /// <param name="screenPos"></param>
        private void touchBegan(Vector2 screenPos) {
            Debug.Log("touchBegan" + screenPos);
            Vector2 worldPos = Camera.main.ScreenToWorldPoint(screenPos);
            // Removing from m_blocks inside foreach is possible only because the loop breaks right
            // after. Each tap clears at most one block.
            foreach (BlockScript b in m_blocks) {
                if (b.isScreenPosHit(screenPos)) {
                    this.addScore(5, b.transform.position);
                    m_audioSource.PlayOneShot(m_audioClip_remove);
                    b.showParticle(m_pool_blockParticle);
                    Destroy(b.gameObject);
                    m_blocks.Remove(b);

                    //tuto hand
                    if (!m_isTutoShowed) {
                        m_isTutoShowed = true;
                        m_tutoHand.SetActive(false);
                        PlayerPrefs.SetInt("TutoShowed", 1);
                    }
                    break;
                }
            }
        }
        private void touchMoved(Vector2 screenPos, Vector2 deltaPos) {

        }
        private void touchEnded(Vector2 screenPos) {

        }

        /// <summary>
        /// check if hit UIs
        /// </summary>
        /// <param name="screenPos"></param>
        /// <returns></returns>
        private bool checkRaycast(Vector2 screenPos) {
            // True means the tap reaches the game. It becomes false if any UI raycast hit carries
            // the "UI" tag.
            bool res = true;

            PointerEventData eventData = new PointerEventData(null);
            eventData.position = screenPos;
            List<RaycastResult> results = new List<RaycastResult>();
            m_GR.Raycast(eventData, results);

            foreach (RaycastResult r in results) {
                if (r.gameObject.tag == "UI") {
                    res = false;
                    break;
                }
            }

            return res;
        }
        /// <summary>
        /// open main panel.
        /// </summary>
        public void pauseBtn() {
            m_mainPanel.show(m_score);

            // Shows at most one big ad per 40 scaled seconds, checked only when the panel opens.
            if (m_adsTimeDt > 40) {
                Global.getInstance().showABigAd();
                m_adsTimeDt = 0;
            }
        }
        public void cancelPause() {
            CancelInvoke("pauseBtn");
        }
        /// <summary>
        /// play th sch.
        /// </summary>
        public void playSch() {
            m_audioSource.PlayOneShot(m_audioClip_tap);
            // A tap during play only plays the sound. After game over it restarts.
            if (m_isGameOver) {
                reset();
            }
        }
    }
}
