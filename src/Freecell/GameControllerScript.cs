/*
 * Runs a FreeCell game on a Unity UI canvas. It keeps four foundation piles, four free cells and
 * eight tableau columns of Card objects, turns touch or mouse input into moves, and animates each
 * placement with DOTween tweens toward the card's tarPos. Input flows from Update through
 * touchBegan, touchMoved and touchEnded, which fill m_vecCardSel, pick a legal target, update the
 * pile lists, append a text record to m_moves and pass the selection to moveAndFreeSelCards.
 * m_state gates most methods, and save writes the board to save.adv in the same field order that
 * Start reads back. rollBack reverses m_moves records one at a time, and Update drives the timer,
 * win detection and the victory animation.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Freecell
{
    public class GameControllerScript : MonoBehaviour
    {
        /// <summary>
        /// Slot transforms whose localPosition is the target for cards in each pile; their indices
        /// match m_foundations, m_freecells and m_tableaus.
        /// </summary>
        public RectTransform[] m_transform_foundations;
        public RectTransform[] m_transform_freecells;
        public RectTransform[] m_transform_tableaus;
        /// <summary>
        /// Parent of the card images. Cards are found among its children by a name such as "12h",
        /// and Start compares its child count with the number of restored cards.
        /// </summary>
        public RectTransform m_transform_card;

        public AudioClip m_audioClip_shuffle;
        public AudioClip m_audioClip_deal;
        public AudioClip m_audioClip_flingcard;
        public AudioClip m_audioClip_dropcard;
        public AudioClip m_audioClip_error;
        public AudioClip m_audioClip_harp;
        /// <summary>
        /// Indexed by m_scoreCount - 1 in cardMoveFin, where the count is capped at kStepScore, so
        /// it needs at least ten clips.
        /// </summary>
        public AudioClip[] m_audioClips_score;
        public AudioClip m_audioClip_undo;
        public AudioClip m_audioClip_btn;
        public AudioClip m_audioClip_victory;
        public AnimationCurve m_animationCurve;

        private AudioSource m_audioSource;

        /// <summary>
        /// Particle prefabs indexed by suit index (card &gt;&gt; 4), spawned when a card lands on a
        /// foundation.
        /// </summary>
        public GameObject[] m_parSys_foundations;

        public Camera m_camera;

        public Text m_labelCode;
        public Text m_labelScore;
        public Text m_labelTime;
        public Text m_labelMoves;

        public StatusPanelScript m_statusPanel;

        /// <summary>
        /// Used by checkRaycast: a press starts card handling only when every UI hit on both
        /// raycasters is tagged Card.
        /// </summary>
        public GraphicRaycaster m_GR;
        public GraphicRaycaster m_GR_top;

        public ToastScript m_toast;

        public BottomMenuScript m_bottomMenu;

        public GameObject m_btnPlay;
        public GameObject m_btnAutoCom;

        public GameObject m_btnUndo;

        public InputPanelScript m_inputPanel;

        public WinningEffectScript m_winningEffect;
        public WinningPanelScript m_winningPanel;
        public StatisticsPanelScript m_statisticsPanel;
        public TextPanelScript m_textPanel;
        public DailyPanelScript m_dailyPanel;
        public PromotePanelScript m_promotePanel;

        /// <summary>
        /// Foundation piles, with the top card last; each list is created in Awake.
        /// </summary>
        private List<Card>[] m_foundations = new List<Card>[4];
        /// <summary>
        /// Tableau columns ordered from the card nearest the slot (index 0) to the exposed card at
        /// the end.
        /// </summary>
        private List<Card>[] m_tableaus = new List<Card>[8];
        /// <summary>
        /// Free cells, null when empty.
        /// </summary>
        private Card[] m_freecells = new Card[4];

        private const int FC_Size_Foundations = 4;
        private const int FC_Size_Tableaus = 8;
        private const int FC_Size_Cells = 4;

        /// <summary>
        /// Vertical gap between tableau rows in the normal layout; kCardSpaceCondense is the gap a
        /// tap applies to the part of a column above its run.
        /// </summary>
        private const int kCardSpace = 44;

        private const int kCardSpaceCondense = 22;

        /// <summary>
        /// Serves as the points per foundation card, as the number of seconds a scoring streak
        /// lasts, and as the cap on m_scoreCount.
        /// </summary>
        private const int kStepScore = 10;

        /// <summary>
        /// Finger id of the tracked touch, -1 when none; only one touch drives the game at a time.
        /// </summary>
        private int m_touchId = -1;

        private Vector3 m_lastTouch_mouse = Vector3.zero;
        private Vector2 m_lastTouch_touch = Vector2.zero;
        private Vector2 m_touchOriPos = Vector2.zero;
        private bool m_isMouseBegan = false;

        private float m_rotationInterval = 0f;

        private eState m_state = eState.State_Preparing;

        /// <summary>
        /// Every card of the current deal in deal or load order; used for hit testing and by
        /// findCard.
        /// </summary>
        private List<Card> m_vecAllCard = new List<Card>();
        /// <summary>
        /// Current selection: a single free-cell card, or a valid run from a tableau that ends at
        /// the column's last card.
        /// </summary>
        private List<Card> m_vecCardSel = new List<Card>();
        /// <summary>
        /// Filled when the win is detected with foundation cards from the last foundation to the
        /// first, top card first, and used for the jump rounds.
        /// </summary>
        private List<Card> m_vecReverseFoundation = new List<Card>();

        /// <summary>
        /// Cards taking part in the circular win animation driven by cardsRotationEt.
        /// </summary>
        private List<Card> m_vecRotation = new List<Card>();

        /// <summary>
        /// Undo log. Each entry is the card value, a space, then either the origin free-cell index
        /// or "(column,row)count" for a tableau origin; rollBack parses this format.
        /// </summary>
        private List<string> m_moves = new List<string>();

        private bool m_touchMoved = false;
        /// <summary>
        /// Marks an action that must not count as a move: a free cell to free cell move, or a
        /// failed drop.
        /// </summary>
        private bool m_isFromCellToCell = false;

        /// <summary>
        /// Seconds since the last foundation placement and how many placements the current streak
        /// holds; Update clears both after kStepScore seconds without scoring.
        /// </summary>
        private float m_scoreTimer = 0f;
        private int m_scoreCount = 0;
        /// <summary>
        /// Counts placements past the kStepScore cap in one streak; when it reaches 6 the harp clip
        /// plays instead of a score clip.
        /// </summary>
        private int m_harpCount = 0;

        /// <summary>
        /// Score and move count are held as strings and parsed with int.Parse each time they change
        /// or are reported.
        /// </summary>
        private string m_score = "0";
        private float m_time = 0f;
        private string m_movesUsed = "0";

        /// <summary>
        /// Alternates the side from which each round of win jumps starts.
        /// </summary>
        private bool m_winJumpLeft = false;

        private List<Tween> m_jumpSeqTweens = new List<Tween>();

        /// <summary>
        /// Cleared at the start of every Update and set by rollBack, so at most one undo is applied
        /// per frame.
        /// </summary>
        private bool m_rollBackRestrictor;

        /// <summary>
        /// The clock runs only after the first press of a game; pausing the app stops it again.
        /// </summary>
        private bool m_timeCanCount;

        /// <summary>
        /// Set by the first Escape press; exitTimer clears it 3 seconds later, so only a second
        /// press within that window quits.
        /// </summary>
        private bool m_isExitPressed;

        /// <summary>
        /// True once auto-complete has been offered; clearCardAndStatus and rollBack reset it so
        /// the offer can appear again.
        /// </summary>
        private bool m_autoComHasChecked = false;

        /// <summary>
        /// Seconds spent in State_Winning, plus a flag that lets each phase of the win animation
        /// start only once.
        /// </summary>
        private float m_winningDt;
        private bool m_winActFlag = false;

        /// <summary>
        /// Side outputs of howManyCardsCanMoveInOnceSuperMove, read afterwards to fill in the
        /// no-empty-slots toast.
        /// </summary>
        private int m_freeCellNum = 0;
        private int m_freeTableauNum = 0;

        private enum eState
        {
            State_Preparing,
            State_Playing,
            State_AutoCom,
            State_Winning
        }
        /// <summary>
        /// Table background image whose sprite changeBg swaps for an entry of mPanelBgs.
        /// </summary>
        public Image m_cardPanel;
        public Sprite[] mPanelBgs;

        /// <summary>
        /// Saving here keeps the game when the app goes to the background; save writes nothing
        /// outside Playing and AutoCom.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                m_timeCanCount = false;
                save();
            }
        }

        /// <summary>
        /// The pile lists are created here, before Start loads a saved game into them.
        /// </summary>
        void Awake()
        {
            m_audioSource = GetComponent<AudioSource>();

            for (int i = 0; i < m_foundations.Length; ++i)
            {
                m_foundations[i] = new List<Card>();
            }
            for (int i = 0; i < m_tableaus.Length; ++i)
            {
                m_tableaus[i] = new List<Card>();
            }
        }

        /// <summary>
        /// Invoked 1.5 s after Start; when the daily challenge needs renewing, a toast appears and
        /// its callback opens the daily panel.
        /// </summary>
        void dailyCheck()
        {
            if (Global.getInstance().isDailyShouldRenew())
            {
                m_toast.show(Global.getInstance().getString("ToastDaily"), m_statusPanel.mIsUp ? 88 : 0, toastDailyCB);
            }
        }

        // Use this for initialization
        void Start()
        {
            // Any exception while loading, such as a malformed save.adv, lands in the catch block,
            // which deals a fresh Easy game.
            try
            {
                Invoke("dailyCheck", 1.5f);

                var sonic = new BufferSonic();
                sonic.Load("save.adv");

                // Without a save, a first run deals an Easy game; otherwise the status panel is
                // raised and no cards are dealt, leaving the player to choose a game.
                if (sonic.Empty())
                {
                    if (Global.getInstance().m_vecGameCodePlayed.Count == 0)
                    {
                        Global.getInstance().genGameCodeAndSet(Global.eGameCodeType.EGCT_Easy);
                        reset();
                    }
                    else
                    {
                        moveStatus(true);
                        refreshStatusMenu();
                    }
                }
                else
                {
                    // The read order must match save exactly: four foundation lists, four
                    // free-cell ints, eight tableau lists, then game code, score, time, move count
                    // and the undo log.
                    for (int i = 0; i < FC_Size_Foundations; ++i)
                    {
                        var vec = sonic.ReadIntVector();
                        foreach (var item in vec)
                        {
                            Card card = new Card();
                            card.card = item;
                            card.trans = getCardTransform(item);
                            // Restored cards snap into place with no tween, and tarPos is set to
                            // the same point so later tweens start from rest.
                            card.trans.localPosition = m_transform_foundations[i].localPosition;
                            card.tarPos = card.trans.localPosition;
                            m_foundations[i].Add(card);
                            m_vecAllCard.Add(card);
                        }
                    }
                    for (int i = 0; i < FC_Size_Cells; ++i)
                    {
                        int cellCard = sonic.ReadInt();
                        // -1 marks an empty cell in the save.
                        if (cellCard >= 0)
                        {
                            Card card = new Card();
                            card.card = cellCard;
                            card.trans = getCardTransform(cellCard);
                            card.trans.localPosition = m_transform_freecells[i].localPosition;
                            card.tarPos = card.trans.localPosition;
                            m_freecells[i] = card;
                            m_vecAllCard.Add(card);
                        }
                    }
                    for (int i = 0; i < FC_Size_Tableaus; ++i)
                    {
                        var vec = sonic.ReadIntVector();
                        for (int j = 0; j < vec.Count; ++j)
                        {
                            int item = vec[j];
                            Card card = new Card();
                            card.card = item;
                            card.trans = getCardTransform(item);
                            // Bringing each card to the front in row order keeps lower rows drawn
                            // over the rows above them.
                            card.trans.SetAsLastSibling();
                            // Rows are restored at the full kCardSpace gap, so a condensed column
                            // comes back expanded; row 3, for example, sits 132 units below the
                            // slot.
                            card.trans.localPosition = new Vector2(m_transform_tableaus[i].localPosition.x, m_transform_tableaus[i].localPosition.y - j * kCardSpace);
                            card.tarPos = card.trans.localPosition;
                            m_tableaus[i].Add(card);
                            m_vecAllCard.Add(card);
                        }
                    }
                    Global.getInstance().m_gameCode = sonic.ReadInt();
                    m_labelCode.text = Global.getInstance().m_gameCode.ToString();

                    m_score = sonic.ReadString();
                    m_labelScore.text = m_score;

                    // Time is saved as whole seconds, so fractions are lost across a reload.
                    m_time = sonic.ReadInt();
                    int seconds = (int)m_time;
                    m_labelTime.text = string.Format("{0}:{1:D2}", seconds / 60, seconds % 60);

                    m_movesUsed = sonic.ReadString();
                    m_labelMoves.text = m_movesUsed;

                    m_moves = sonic.ReadStringVector();

                    m_state = eState.State_Playing;

                    // A card count that differs from the number of card images means the save does
                    // not fit this scene, so a new Easy game replaces it.
                    if (m_vecAllCard.Count != m_transform_card.childCount)
                    {
                        Global.getInstance().genGameCodeAndSet(Global.eGameCodeType.EGCT_Easy);
                        reset();
                    }
                    else
                    {
                        refreshStatusMenu();
                    }
                }

                // Layout, background and volume preferences are applied after the cards are
                // placed, so changeLayout also moves the restored foundation and free-cell cards.
                bool leftHand = PlayerPrefs.GetInt("LeftHand", 0) == 1;
                if (leftHand)
                {
                    changeLayout(true);
                }

                int bgIndex = PlayerPrefs.GetInt("TableBg", 0);
                if (bgIndex > 0)
                {
                    changeBg(bgIndex);
                }

                AudioListener.volume = PlayerPrefs.GetFloat("Sfx", 1f);
            }
            catch (System.Exception)
            {
                Global.getInstance().genGameCodeAndSet(Global.eGameCodeType.EGCT_Easy);
                reset();
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Escape closes the most recently registered overlay through
            // Utility.myEscapeCallbacks; with none open, quitting takes two presses within 3
            // seconds and saves first.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                var escapeCallbacks = Utility.myEscapeCallbacks;
                if (escapeCallbacks.Count > 0)
                {
                    escapeCallbacks[escapeCallbacks.Count - 1]();
                }
                else
                {
                    if (m_isExitPressed)
                    {
                        save();

                        Application.Quit();
                    }
                    else
                    {
                        m_isExitPressed = true;
                        Invoke("exitTimer", 3f);

                        m_toast.show(Global.getInstance().getString("Exit"), m_statusPanel.mIsUp ? 88 : 0, null);
                    }
                }
            }

            // Cleared every frame so rollBack can apply at most one undo per frame.
            m_rollBackRestrictor = false;
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // Only the first touch that begins over cards alone is tracked; other fingers are
                // ignored until it ends or is cancelled.
                foreach (Touch item in Input.touches)
                {
                    if (m_touchId == -1 && item.phase == TouchPhase.Began && checkRaycast(item.position)) // 在这里限制按钮上的滑动
                    {
                        m_touchId = item.fingerId;
                        m_lastTouch_touch = item.position;
                        touchBegan(item.position);
                    }
                    if (m_touchId == item.fingerId)
                    {
                        if (item.phase == TouchPhase.Moved)
                        {
                            var deltaPos = item.position - m_lastTouch_touch;
                            // Zero deltas are skipped so touchMoved only sees real movement.
                            if (deltaPos != Vector2.zero)
                            {
                                touchMoved(item.position, deltaPos);
                                m_lastTouch_touch = item.position;
                            }
                        }
                        else if (item.phase == TouchPhase.Ended)
                        {
                            m_touchId = -1;
                            touchEnded(item.position);
                        }
                        else if (item.phase == TouchPhase.Canceled)
                        {
                            m_touchId = -1;
                            touchEnded(item.position);
                        }
                    }
                }
            }
            else
            {
                // Mouse input mirrors the touch path, using button 0 and m_isMouseBegan in place
                // of a finger id.
                if (Input.GetMouseButtonDown(0))
                {
                    Vector2 mousePos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                    if (!m_isMouseBegan && checkRaycast(mousePos))
                    {
                        m_isMouseBegan = true;
                        m_lastTouch_mouse = Input.mousePosition;
                        touchBegan(mousePos);
                    }
                }
                else if (Input.GetMouseButton(0))
                {
                    if (m_isMouseBegan)
                    {
                        var deltaPos = Input.mousePosition - m_lastTouch_mouse;
                        var delta2Pos = new Vector2(deltaPos.x, deltaPos.y);
                        if (delta2Pos != Vector2.zero)
                        {
                            touchMoved(new Vector2(Input.mousePosition.x, Input.mousePosition.y), delta2Pos);
                            m_lastTouch_mouse = Input.mousePosition;
                        }
                    }
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    if (m_isMouseBegan)
                    {
                        touchEnded(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
                        m_isMouseBegan = false;
                    }
                }
            }

            // While playing or auto-completing, a scoring streak expires after kStepScore (10)
            // seconds without a foundation placement.
            if (m_state == eState.State_Playing || m_state == eState.State_AutoCom)
            {
                m_scoreTimer += Time.deltaTime;
                if (m_scoreTimer >= kStepScore)
                {
                    m_scoreTimer = 0;
                    m_scoreCount = 0;
                }

                // The clock and the win check run only after the first press and while no overlay
                // has registered an escape callback.
                if (m_timeCanCount && Utility.myEscapeCallbacks.Count == 0)
                {
                    m_time += Time.deltaTime;
                    int seconds = (int)m_time;
                    m_labelTime.text = string.Format("{0}:{1:D2}", seconds / 60, seconds % 60);

                    int cardsInFoundations = 0;
                    for (int i = 0; i < FC_Size_Foundations; ++i)
                    {
                        cardsInFoundations += m_foundations[i].Count;
                    }
                    // All 52 cards in foundations is the win. save runs while the state is still
                    // Playing, so the finished board is written; in State_Winning later calls to
                    // save write nothing.
                    if (cardsInFoundations >= 52)
                    {
                        save();

                        m_state = eState.State_Winning;
                        m_winningDt = 0f;
                        m_winActFlag = false;

                        moveStatus(false);

                        m_winningEffect.show();

                        // Gathers foundation cards from the last foundation to the first, top card
                        // first, for the jump phase.
                        m_vecReverseFoundation.Clear();
                        for (int i = FC_Size_Foundations - 1; i >= 0; --i)
                        {
                            var fd = m_foundations[i];
                            for (int j = fd.Count - 1; j >= 0; --j)
                            {
                                m_vecReverseFoundation.Add(fd[j]);
                            }
                        }
                    }
                }
            }
            // The win animation has three timed phases. Up to 2 s the victory clip plays once, up
            // to 6 s the spiral starts, and after that the continue prompt shows and jump rounds
            // run. m_winActFlag flips true, false, true across them so each phase starts once.
            if (m_state == eState.State_Winning)
            {
                m_winningDt += Time.deltaTime;
                if (m_winningDt <= 2.0f)
                {
                    if (!m_winActFlag)
                    {
                        m_winActFlag = true;

                        m_audioSource.PlayOneShot(m_audioClip_victory, 0.4f);
                    }
                }
                else if (m_winningDt <= 6.0f)
                {
                    if (m_winActFlag)
                    {
                        m_winActFlag = false;

                        // Four points left, top, right and bottom of centre; foundation i spirals
                        // toward the line between point i and point i + 1.
                        var foundationL = new Vector2(-(576 / 2 * 4 / 5), 0f);
                        var foundationR = new Vector2(576 / 2 * 4 / 5, 0f);
                        var foundationT = new Vector2(0f, 330f);
                        var foundationB = new Vector2(0f, -330f);

                        var vecDest = new List<Vector2>();
                        vecDest.Add(foundationL);
                        vecDest.Add(foundationT);
                        vecDest.Add(foundationR);
                        vecDest.Add(foundationB);

                        float interval = 0.01f;
                        float time = 0.8f;

                        m_vecRotation.Clear();
                        m_rotationInterval = 0.8f;

                        for (int i = 0; i < FC_Size_Foundations; ++i)
                        {
                            var fd = m_foundations[i];
                            var pos = vecDest[i];
                            var nextPos = vecDest[(i + 1) % 4];
                            for (int j = fd.Count - 1; j >= 0; --j)
                            {
                                Card c = fd[j];
                                // Cards were laid out with a top-left pivot; moving the pivot to
                                // the centre and shifting by half the card size keeps each card
                                // where it was on screen.
                                c.trans.pivot = new Vector2(0.5f, 0.5f);
                                c.trans.localPosition = new Vector2(c.trans.localPosition.x + c.trans.rect.width / 2f, c.trans.localPosition.y - c.trans.rect.height / 2f);

                                // Each card starts 0.02 s after the previous one and each
                                // foundation adds another 0.2 s, so the cards leave in a staggered
                                // stream.
                                interval += 0.02f;

                                var seq = DOTween.Sequence();
                                seq.Append(c.trans.DOLocalMove(Vector2.Lerp(nextPos, pos, ((j + 1) / ((float)fd.Count + 1)) * 30), time, false).SetDelay(interval).SetEase(Ease.OutSine));
                                // The second leg settles each card at (j + 1) / (count + 1) of the
                                // way from nextPos to pos; with 13 cards, card 0 ends 1/14 of the
                                // way.
                                seq.Append(c.trans.DOLocalMove(Vector2.Lerp(nextPos, pos, ((j + 1) / ((float)fd.Count + 1))), time, false).SetEase(Ease.OutSine));

                                // The card started last (foundation 3, bottom card) starts the
                                // endless rotation when its sequence finishes.
                                if (i == 3 && j == 0)
                                {
                                    seq.OnComplete(
                                        () =>
                                        {
                                            cardsRotationEt();
                                        });
                                }

                                m_vecRotation.Add(c);
                            }

                            interval += 0.2f;
                        }
                    }
                }
                else
                {
                    // Reached with the flag false after the spiral phase, or after a finished
                    // round of jumps.
                    if (!m_winActFlag)
                    {
                        m_winActFlag = true;

                        if (m_winningEffect.isActive() && !m_winningEffect.isConShowing)
                        {
                            m_winningEffect.showContinue();
                        }

                        // Jumps start only after the player dismisses the continue prompt;
                        // touchBegan then sets isOver and clears m_winActFlag so this block runs
                        // again on the next frame.
                        if (m_winningEffect.isOver)
                        {
                            float interval = 0.01f;
                            float time = 1f;

                            m_winJumpLeft = !m_winJumpLeft;
                            // Each round starts just off one top corner, alternating sides, and
                            // each of the nine relative jumps moves an eighth of the screen
                            // sideways and an eighth down.
                            var pos = new Vector2(m_winJumpLeft ? -Screen.width / 2 - m_transform_card.rect.size.x : Screen.width / 2, Screen.height / 2 + m_transform_card.rect.size.y);

                            m_jumpSeqTweens.Clear();

                            for (int i = 0; i < m_vecReverseFoundation.Count; ++i)
                            {
                                var card = m_vecReverseFoundation[i];

                                var image = card.trans.GetComponent<Image>();
                                image.color = new Color(Color.white.r, Color.white.g, Color.white.b, 1f);

                                card.trans.localPosition = pos;
                                card.trans.eulerAngles = Vector3.zero;

                                // Killing the card's tweens stops the rotation chain from moving
                                // it during the jumps.
                                DOTween.Kill(card.trans);

                                interval += 0.08f;

                                var seq = DOTween.Sequence();
                                for (int j = 0; j < 9; ++j)
                                {
                                    seq.Append(card.trans.DOLocalJump(new Vector2(m_winJumpLeft ? Screen.width / 8 : -Screen.width / 8, -Screen.height / 8), 200f, 1, time, false).SetRelative(true).SetEase(Ease.Linear));
                                    if (j == 0)
                                    {
                                        // Only the first jump is delayed, staggering the cards by
                                        // 0.08 s each.
                                        seq.SetDelay(interval);
                                    }
                                }
                                // When the last card's sequence ends the flag clears, and the next
                                // frame starts another round from the other side.
                                if (i == m_vecReverseFoundation.Count - 1)
                                {
                                    seq.OnComplete(
                                    () =>
                                    {
                                        m_winActFlag = false;
                                    });
                                }
                                m_jumpSeqTweens.Add(seq);
                            }
                        }
                    }
                }
            }
        }

        public bool isStatePlaying()
        {
            return m_state == eState.State_Playing;
        }

        /// <summary>
        /// Each pass tweens every rotation card to the current position of the next card in the
        /// list, wrapping the last to the first, so the ring shifts one place per pass. The last
        /// card's tween starts the next pass. The step time shrinks by 4% per pass down to 0.04 s:
        /// from 0.8 s that floor is reached after about 74 passes.
        /// </summary>
        void cardsRotationEt()
        {
            for (int i = 0; i < m_vecRotation.Count; ++i)
            {
                Card ca = m_vecRotation[i];
                Card cb = m_vecRotation[(i + 1) % m_vecRotation.Count];
                if (i == m_vecRotation.Count - 1)
                {
                    ca.trans.DOLocalMove(cb.trans.localPosition, m_rotationInterval, false).SetEase(Ease.Linear).OnComplete(
                    () =>
                    {
                        cardsRotationEt();
                    });
                }
                else
                {
                    ca.trans.DOLocalMove(cb.trans.localPosition, m_rotationInterval, false).SetEase(Ease.Linear);
                }
            }

            m_rotationInterval *= 0.96f;
            if (m_rotationInterval < 0.04f)
            {
                m_rotationInterval = 0.04f;
            }
        }

        /// <summary>
        /// Index 0 is the default background; Start applies only indexes above 0.
        /// </summary>
        public void changeBg(int bgIndex)
        {
            m_cardPanel.sprite = mPanelBgs[bgIndex];
        }

        /// <summary>
        /// Swaps the foundation row with the free-cell row when the requested hand differs from the
        /// current layout; foundations at positive x count as the left-hand layout. Cards in those
        /// piles jump to their new slots with no tween and get a matching tarPos. The preference is
        /// stored even when no swap is needed.
        /// </summary>
        public void changeLayout(bool isLeftHand)
        {
            PlayerPrefs.SetInt("LeftHand", isLeftHand ? 1 : 0);

            bool before = m_transform_foundations[0].localPosition.x > 0;
            if (before != isLeftHand)
            {
                var vecDest = new List<Vector2>();
                for (int i = 0; i < m_transform_foundations.Length; ++i)
                {
                    var trans = m_transform_foundations[i];
                    // The old foundation positions are kept so the free cells can take them in the
                    // second loop.
                    vecDest.Add(trans.localPosition);
                    trans.localPosition = m_transform_freecells[i].localPosition;
                    var fd = m_foundations[i];
                    foreach (var item in fd)
                    {
                        item.trans.localPosition = trans.localPosition;
                        item.tarPos = trans.localPosition;
                    }
                }

                for (int i = 0; i < m_transform_freecells.Length; ++i)
                {
                    m_transform_freecells[i].localPosition = vecDest[i];
                    var fc = m_freecells[i];
                    if (fc != null)
                    {
                        fc.trans.localPosition = m_transform_freecells[i].localPosition;
                        fc.tarPos = fc.trans.localPosition;
                    }
                }
            }
        }

        /// <summary>
        /// Sends every card, in m_vecAllCard order, to the foundation of its suit through the
        /// normal selection and move path; moveSelCardToFoundation adds score each time.
        /// </summary>
        public void test_Win()
        {
            foreach (var item in m_vecAllCard)
            {
                m_vecCardSel.Add(item);
                item.trans.SetAsLastSibling();
                moveSelCardToFoundation(item.card >> 4);
                moveAndFreeSelCards();
            }
        }

        void toastDailyCB()
        {
            m_dailyPanel.show();
        }

        public void moveStatus(bool isUp)
        {
            m_statusPanel.moveStatus(isUp);
        }

        void exitTimer()
        {
            m_isExitPressed = false;
        }

        /// <summary>
        /// Writes only during Playing or AutoCom. The field order here is the format that Start
        /// reads back.
        /// </summary>
        void save()
        {
            if (m_state == eState.State_Playing || m_state == eState.State_AutoCom)
            {
                var sonic = new BufferSonic();
                
                for (int i = 0; i < FC_Size_Foundations; ++i)
                {
                    var fd = m_foundations[i];
                    var vec = new List<int>();
                    foreach (var item in fd)
                    {
                        vec.Add(item.card);
                    }
                    sonic.WriteIntVector(vec);
                }
                for (int i = 0; i < FC_Size_Cells; ++i)
                {
                    var fc = m_freecells[i];
                    if (fc != null)
                    {
                        sonic.WriteInt(fc.card);
                    }
                    else
                    {
                        // -1 marks an empty cell.
                        sonic.WriteInt(-1);
                    }
                }
                for (int i = 0; i < FC_Size_Tableaus; ++i)
                {
                    var ta = m_tableaus[i];
                    var vec = new List<int>();
                    foreach (var item in ta)
                    {
                        vec.Add(item.card);
                    }
                    sonic.WriteIntVector(vec);
                }

                sonic.WriteInt(Global.getInstance().m_gameCode);
                sonic.WriteString(m_score);
                // Elapsed time is truncated to whole seconds.
                sonic.WriteInt((int)m_time);
                sonic.WriteString(m_movesUsed);
                sonic.WriteStringVector(m_moves);
                sonic.Save("save.adv");

                Global.getInstance().saveDaily();
            }
        }

        /// <summary>
        /// Returns true when every UI element under the point on the main raycaster, and then on
        /// the top raycaster, is tagged Card, including when nothing is hit; any other element
        /// there stops a card press from starting.
        /// </summary>
        bool checkRaycast(Vector2 screenPos)
        {
            bool result = true; // 在这里限制按钮上的滑动

            var gameEventData = new PointerEventData(null);
            gameEventData.position = screenPos;
            var gameList = new List<RaycastResult>();
            m_GR.Raycast(gameEventData, gameList);
            foreach (var gameItem in gameList)
            {
                if (gameItem.gameObject.tag != "Card")
                {
                    result = false; // 在这里限制按钮上的滑动
                    break;
                }
            }

            if (result)
            {
                var topEventData = new PointerEventData(null);
                topEventData.position = screenPos;
                var topList = new List<RaycastResult>();
                m_GR_top.Raycast(topEventData, topList);
                foreach (var topItem in topList)
                {
                    if (topItem.gameObject.tag != "Card")
                    {
                        result = false; // 在这里限制按钮上的滑动
                        break;
                    }
                }
            }

            return result;
        }

        void touchBegan(Vector2 screenPos)
        {
            Debug.Log("touchBegan" + screenPos);
            // The first press of a game starts the clock.
            m_timeCanCount = true;
            m_touchMoved = false;

            m_touchOriPos = screenPos;
            if (m_state == eState.State_Playing)
            {
                Card selCard = null;
                // Hit test over cards that are not tweening; among overlapping hits the one with
                // the lowest localPosition.y wins, which in a column is the card lying on top. On
                // equal y the earlier card is kept.
                foreach (Card item in m_vecAllCard)
                {
                    if (!isTransformTweening(item.trans) && RectTransformUtility.RectangleContainsScreenPoint(item.trans, screenPos, m_camera))
                    {
                        if (selCard != null && !(item.trans.localPosition.y < selCard.trans.localPosition.y))
                        {
                            continue;
                        }
                        selCard = item;
                    }
                }
                if (selCard != null)
                {
                    Debug.Log(selCard.trans.boundingRect() + " " + selCard.trans.localPosition);
                    // A free-cell card is selected alone. A tableau card is selected with every
                    // card below it, but only if they form a run; foundation cards have no tableau
                    // index, so isCardInTableauInSeq returns false and they cannot be picked up.
                    int idx = cardInCellIndex(selCard.card);
                    if (idx != -1)
                    {
                        m_vecCardSel.Add(selCard);
                    }
                    else
                    {
                        IntVector2 tIdx = cardInTableauIndex(selCard.card);
                        if (isCardInTableauInSeq(tIdx))
                        {
                            var tableau = m_tableaus[tIdx.x];
                            for (int i = tIdx.y; i < tableau.Count; ++i)
                            {
                                m_vecCardSel.Add(tableau[i]);
                            }
                        }
                    }
                }

                foreach (var item in m_vecCardSel)
                {
                    // Selected cards grow and come to the front so they draw above the other cards
                    // while dragged.
                    item.trans.DOScale(1.2f, 0.08f).SetEase(m_animationCurve);
                    item.trans.SetAsLastSibling();
                }
            }
            else if (m_state == eState.State_Winning)
            {
                // During the win, a press while the continue prompt is showing ends the effect and
                // opens the results panel with the final score, time and moves.
                if (m_winningEffect.isActive() && !m_winningEffect.isOver && m_winningEffect.isConShowing)
                {
                    m_winningEffect.isOver = true;
                    m_winActFlag = false;

                    m_winningPanel.show(int.Parse(m_score), (int)m_time, int.Parse(m_movesUsed));
                }
            }
        }

        void touchMoved(Vector2 screenPos, Vector2 deltaPos)
        {
            // Screen-pixel deltas are scaled by 640 / Screen.width and 1136 / Screen.height before
            // moving cards; on a screen 1280 pixels wide, a 10-pixel drag moves cards 5 units.
            deltaPos.x *= 640f / Screen.width;
            deltaPos.y *= 1136f / Screen.height;
            
            Debug.Log("touchMove" + deltaPos);
            // Drifting more than 9 screen pixels from the press makes the gesture a drag, which
            // touchEnded handles as a drop rather than a tap.
            if (Vector2.Distance(screenPos, m_touchOriPos) > 9f)
            {
                m_touchMoved = true;
            }

            if (m_vecCardSel.Count > 0)
            {
                foreach (var item in m_vecCardSel)
                {
                    Vector3 localPos = item.trans.localPosition;
                    localPos = new Vector3(localPos.x + deltaPos.x, localPos.y + deltaPos.y, localPos.z);
                    item.trans.localPosition = localPos;
                }
            }
        }

        void touchEnded(Vector2 screenPos) // 这时一定建立在UI上
        {
            Debug.Log("touchEnded" + screenPos);
            // With no selection, a still tap either re-spaces a tableau column or toggles the
            // status panel.
            if (m_vecCardSel.Count == 0)
            {
                if (!m_touchMoved)
                {
                    Card selCard = null;
                    foreach (var item in m_vecAllCard)
                    {
                        // Any card still tweening cancels the tap, so a column is not re-spaced
                        // mid-animation.
                        if (isTransformTweening(item.trans))
                        {
                            selCard = null;
                            break;
                        }
                        if (RectTransformUtility.RectangleContainsScreenPoint(item.trans, screenPos, m_camera))
                        {
                            if (selCard != null && !(item.trans.localPosition.y < selCard.trans.localPosition.y))
                            {
                                continue;
                            }
                            selCard = item;
                        }
                    }
                    if (selCard != null)
                    {
                        IntVector2 tableauX = cardInTableauIndex(selCard.card);
                        // Only a card that is not the head of a run re-spaces its column; such a
                        // card always has a card below it, so tableau[1] exists.
                        if (tableauX.x >= 0 && tableauX.y >= 0 && !isCardInTableauInSeq(tableauX))
                        {
                            var tableau = m_tableaus[tableauX.x];

                            // subIdx ends at the first row from which the rest of the column is a
                            // run; at the latest that is the last row, since a single card counts
                            // as a run.
                            int subIdx = tableauX.y + 1;
                            for (; subIdx < tableau.Count; ++subIdx)
                            {
                                if (isCardInTableauInSeq(new IntVector2(tableauX.x, subIdx)))
                                {
                                    break;
                                }
                            }

                            var card1 = tableau[0];
                            var card2 = tableau[1];
                            // A gap under 36 units between the first two cards means the column is
                            // already condensed, and the tap spreads every row back to kCardSpace.
                            bool isCondensed = (card1.trans.localPosition.y - card2.trans.localPosition.y) < 36f;

                            float posY = tableau[0].trans.localPosition.y;
                            // Otherwise rows up to and including subIdx sit 22 units below their
                            // predecessor and the run after them keeps 44. With subIdx 3 in a
                            // six-card column, rows 1 to 5 land at -22, -44, -66, -110 and -154
                            // from the first card.
                            for (int i = 1; i < tableau.Count; ++i) // 补重叠
                            {
                                var card = tableau[i];

                                if (isCondensed)
                                {
                                    posY -= kCardSpace;
                                }
                                else
                                {
                                    posY -= i > subIdx ? kCardSpace : kCardSpaceCondense;
                                }

                                // tarPos follows the new spacing, so cards later moved onto this
                                // column stack below the new layout.
                                card.tarPos = new Vector2(card.trans.localPosition.x, posY);

                                card.trans.DOKill();
                                card.trans.DOLocalMove(card.tarPos, 0.2f, false).SetEase(Ease.InOutSine);
                            }
                        }
                    }
                    else if (m_state == eState.State_Playing)
                    {
                        // A tap on empty table toggles the status panel, only while playing.
                        moveStatus(!m_statusPanel.mIsUp);
                    }
                }
            }
            else
            {
                // Resets the no-count flag; moveSelCardToCell or a failed drop may set it again
                // below.
                m_isFromCellToCell = false;

                bool singleCard = m_vecCardSel.Count == 1;
                Card selCard = m_vecCardSel[0];

                // Origins are looked up before any move, because the move helpers add cards to
                // their target without removing them from where they were.
                int cellIndex = cardInCellIndex(selCard.card);
                IntVector2 tableauX = cardInTableauIndex(selCard.card);

                // Foundations and free cells accept only a single card; every empty column, and
                // every column whose last card is one rank higher and of the other colour, becomes
                // a tableau candidate.
                int foundableAble = -1;
                if (singleCard)
                {
                    for (int i = 0; i < FC_Size_Foundations; ++i)
                    {
                        var foundation = m_foundations[i];
                        if (foundation.Count == 0)
                        {
                            // An empty foundation accepts only an ace, symbol 1.
                            if (getSymbol(selCard.card) == 1) // suit empty
                            {
                                foundableAble = i;
                                break;
                            }
                        }
                        else
                        {
                            Card c = foundation[foundation.Count - 1];
                            if (getSymbol(c.card) + 1 == getSymbol(selCard.card) && getSuit(c.card) == getSuit(selCard.card))
                            {
                                foundableAble = i;
                                break;
                            }
                        }
                    }
                }

                List<int> tableableAbles = new List<int>();
                for (int i = 0; i < FC_Size_Tableaus; ++i)
                {
                    var tableau = m_tableaus[i];
                    if (tableau.Count == 0)
                    {
                        tableableAbles.Add(i);
                    }
                    else
                    {
                        Card c = tableau[tableau.Count - 1];
                        if (getSymbol(selCard.card) == getSymbol(c.card) - 1 && isSuitVary(selCard.card, c.card))
                        {
                            tableableAbles.Add(i);
                        }
                    }
                }

                int cellableAble = -1;
                if (singleCard)
                {
                    for (int i = 0; i < FC_Size_Cells; ++i)
                    {
                        var freecell = m_freecells[i];
                        if (freecell == null)
                        {
                            cellableAble = i;
                            break;
                        }
                    }
                }

                bool succeed = false;
                // A tap tries a foundation first, then a tableau, then a free cell.
                if (!m_touchMoved)
                {
                    if (foundableAble >= 0)
                    {
                        succeed = true;
                        moveSelCardToFoundation(foundableAble);
                    }
                    else if (tableableAbles.Count > 0)
                    {
                        List<int> toRemove = new List<int>();
                        bool anyFits = false;
                        int maxLimit = -1;
                        int maxLimitTableau = -1;
                        int toastLimit = 0;
                        int toastFreeCells = 0;
                        int toastFreeTableaus = 0;
                        for (int i = 0; i < tableableAbles.Count; ++i)
                        {
                            int tarTableauX = tableableAbles[i];
                            // Each candidate's capacity is computed with that column left out of
                            // the empty-column count, so moving onto an empty column allows fewer
                            // cards.
                            int limit = howManyCardsCanMoveInOnceSuperMove(tarTableauX);
                            if (limit > maxLimit)
                            {
                                maxLimit = limit;
                                maxLimitTableau = tarTableauX;

                                toastLimit = limit;
                                toastFreeCells = m_freeCellNum;
                                toastFreeTableaus = m_freeTableauNum;
                            }
                            if (m_vecCardSel.Count > limit)
                            {
                                toRemove.Add(tarTableauX);
                            }
                            else
                            {
                                anyFits = true;
                            }
                        }

                        // The toast uses figures from the tableau with the largest capacity, kept
                        // in toastLimit, toastFreeCells and toastFreeTableaus.
                        if (!anyFits)
                        {
                            string content = string.Empty;

                            // The toast text depends on whether any empty columns or free cells
                            // exist; the localized strings take the limit, the free cells and the
                            // empty columns as format arguments.
                            if (toastFreeTableaus == 0)
                            {
                                if (toastFreeCells == 0)
                                {
                                    content = string.Format(Global.getInstance().getString("NoEmptySlotsSingle"), toastLimit, toastFreeCells);
                                }
                                else
                                {
                                    content = string.Format(Global.getInstance().getString("NoEmptySlotsLite"), toastLimit, toastFreeCells);
                                }
                            }
                            else
                            {
                                content = string.Format(Global.getInstance().getString("NoEmptySlots"), toastLimit, toastFreeCells, toastFreeTableaus);
                            }

                            m_toast.show(content, m_statusPanel.mIsUp ? 88 : 0, null);
                        }

                        // Candidates too small for the selection are removed; of those left, the
                        // first non-empty column is chosen, and an empty column is used only when
                        // no occupied one fits.
                        foreach (var item in toRemove)
                        {
                            tableableAbles.Remove(item);
                        }
                        if (tableableAbles.Count > 0)
                        {
                            succeed = true;
                            int idx = 0;
                            for (int i = 0; i < tableableAbles.Count; ++i)
                            {
                                if (m_tableaus[tableableAbles[i]].Count > 0)
                                {
                                    idx = i;
                                    break;
                                }
                            }
                            moveSelCardsToTableau(tableableAbles[idx]);
                        }
                    }
                    else if (cellableAble != -1)
                    {
                        // A single card with no foundation or tableau target goes to the first
                        // empty free cell; a free-cell card can move to another cell this way.
                        succeed = true;
                        moveSelCardToCell(cellableAble);
                    }

                    if (succeed)
                    {
                        m_audioSource.PlayOneShot(m_audioClip_flingcard);
                    }
                }
                else // 两张挤在一起并不能说明发生滑动
                {
                    // Among legal columns whose rectangle overlaps the dragged card, the one with
                    // the smallest bounding union of the two rectangles wins, compared through its
                    // reciprocal, so the tightest overlap is chosen.
                    int maxTableableAble = -1;
                    double maxRatio = 0;
                    Rect selCardRect = selCard.trans.boundingRect();
                    for (int ta = 0; ta < tableableAbles.Count; ++ta)
                    {
                        Rect targetRect = Rect.zero;
                        var tableau = m_tableaus[tableableAbles[ta]];

                        int tableauCard = -1;
                        if (tableau.Count == 0)
                        {
                            targetRect = m_transform_tableaus[tableableAbles[ta]].boundingRect();
                        }
                        else
                        {
                            var lastCard = tableau[tableau.Count - 1];
                            tableauCard = lastCard.card;
                            targetRect = lastCard.trans.boundingRect();
                        }

                        if (selCardRect.Overlaps(targetRect))
                        {
                            // An empty column (tableauCard -1) takes any run; otherwise the
                            // dragged card must be one rank lower and of the other colour.
                            bool tableauable = tableauCard == -1 || (getSymbol(selCard.card) == getSymbol(tableauCard) - 1 && isSuitVary(tableauCard, selCard.card));
                            if (tableauable)
                            {
                                var unionRect = Utility.unionRect(selCardRect, targetRect);
                                var ratio = 1.0 / (unionRect.size.x * unionRect.size.y);
                                if (ratio > maxRatio)
                                {
                                    maxRatio = ratio;
                                    maxTableableAble = tableableAbles[ta];
                                }
                            }
                        }
                    }
                    if (maxTableableAble >= 0) // 跳出范围不behavior
                    {      
                        // A column too small for the run shows a toast and leaves succeed false;
                        // as the limit is never below 1 and foundations and cells take single
                        // cards, a multi-card drop then tries nothing else.
                        int limit = howManyCardsCanMoveInOnceSuperMove(maxTableableAble);
                        if (m_vecCardSel.Count > limit)
                        {
                            string content = string.Empty;

                            if (m_freeTableauNum == 0)
                            {
                                if (m_freeCellNum == 0)
                                {
                                    content = string.Format(Global.getInstance().getString("NoEmptySlotsSingle"), limit, m_freeCellNum);
                                }
                                else
                                {
                                    content = string.Format(Global.getInstance().getString("NoEmptySlotsLite"), limit, m_freeCellNum);
                                }
                            }
                            else
                            {
                                content = string.Format(Global.getInstance().getString("NoEmptySlots"), limit, m_freeCellNum, m_freeTableauNum);
                            }

                            m_toast.show(content, m_statusPanel.mIsUp ? 88 : 0, null);
                        }
                        else
                        {
                            succeed = true;
                            moveSelCardsToTableau(maxTableableAble);
                        }
                    }

                    if (!succeed)
                    {
                        if (singleCard)
                        {
                            // A single card with no column target is tried on foundations, then on
                            // empty free cells, each chosen by the same overlap measure.
                            int maxFoundableAble = -1;
                            maxRatio = 0;
                            for (int fo = 0; fo < FC_Size_Foundations; ++fo) // 多张牌叠加时不能上foundation
                            {
                                var foundation = m_foundations[fo];
                                bool foundationable = false;
                                var targetRect = m_transform_foundations[fo].boundingRect();
                                if (foundation.Count == 0)
                                {
                                    if (getSymbol(selCard.card) == 1 && selCardRect.Overlaps(targetRect))
                                    {
                                        foundationable = true;
                                    }
                                }
                                else
                                {
                                    int fCard = foundation[foundation.Count - 1].card;
                                    if (getSuit(fCard) == getSuit(selCard.card) && getSymbol(selCard.card) == getSymbol(fCard) + 1 && selCardRect.Overlaps(targetRect))
                                    {
                                        foundationable = true;
                                    }
                                }
                                if (foundationable)
                                {
                                    var unionRect = Utility.unionRect(selCardRect, targetRect);
                                    var ratio = 1.0 / (unionRect.size.x * unionRect.size.y);
                                    if (ratio > maxRatio)
                                    {
                                        maxRatio = ratio;
                                        maxFoundableAble = fo;
                                    }
                                }
                            }
                            if (maxFoundableAble != -1)
                            {
                                succeed = true;
                                moveSelCardToFoundation(maxFoundableAble);
                            }

                            if (!succeed)
                            {
                                int maxCellableAble = -1;
                                maxRatio = 0;
                                for (int i = 0; i < FC_Size_Cells; ++i)
                                {
                                    bool cellable = false;
                                    var freecell = m_freecells[i];
                                    if (freecell == null)
                                    {
                                        var targetRect = m_transform_freecells[i].boundingRect();
                                        if (selCardRect.Overlaps(targetRect))
                                        {
                                            cellable = true;
                                        }
                                        if (cellable)
                                        {
                                            var unionRect = Utility.unionRect(selCardRect, targetRect);
                                            var ratio = 1.0 / (unionRect.size.x * unionRect.size.y);
                                            if (ratio > maxRatio)
                                            {
                                                maxRatio = ratio;
                                                maxCellableAble = i;
                                            }
                                        }
                                    }
                                }
                                if (maxCellableAble != -1)
                                {
                                    succeed = true;
                                    moveSelCardToCell(maxCellableAble);
                                }
                            }
                        }
                    }

                    if (succeed)
                    {
                        m_audioSource.PlayOneShot(m_audioClip_dropcard);
                    }
                }

                if (succeed)
                {
                    // The undo record holds the card and its origin: card 43 moved with one more
                    // card from column 2, row 5 gives "43 (2,5)2", and a card leaving free cell 1
                    // gives "43 1". The destination is not stored; rollBack finds the card by
                    // searching.
                    string moveElem = string.Format("{0}", selCard.card);
                    moveElem += " ";
                    // The source must be read before the move clears it. cellIndex and tableauX
                    // were captured before the move, so they still point at the origin.
                    if (cellIndex != -1)
                    {
                        m_freecells[cellIndex] = null;
                        moveElem += string.Format("{0}", cellIndex);
                    }
                    else if (tableauX.x != -1 && tableauX.y != -1)
                    {
                        moveElem += string.Format("({0},{1}){2}", tableauX.x, tableauX.y, m_vecCardSel.Count);

                        var tableau = m_tableaus[tableauX.x];
                        // The moved cards were already appended to their target, so removing them
                        // here leaves them only in the new column or pile.
                        foreach (var item in m_vecCardSel)
                        {
                            tableau.Remove(item);
                        }
                    }
                    m_moves.Add(moveElem);
                }
                else
                {
                    // A failed attempt plays the error clip and, through m_isFromCellToCell, is
                    // not counted as a move.
                    m_audioSource.PlayOneShot(m_audioClip_error, 0.2f);

                    m_isFromCellToCell = true;
                }

                if (!m_isFromCellToCell)
                {
                    // Counts the move; free cell to free cell moves and failed attempts skip this.
                    int movesUsed = int.Parse(m_movesUsed);
                    movesUsed += 1;
                    m_movesUsed = movesUsed.ToString();
                    m_labelMoves.text = m_movesUsed;
                }

                // Every path ends here, sending the selection to its tarPos: the new slot after a
                // success, or back to where it was after a failure.
                moveAndFreeSelCards();

                // Auto-complete is offered when every column with two or more cards is a single
                // valid run, and again after an undo has broken that order.
                checkAutoCom();

                refreshStatusMenu();
            }
        }

        /// <summary>
        /// Free cells are not examined; only tableau order decides the offer. Setting
        /// m_autoComHasChecked also makes refreshStatusMenu swap the play button for the
        /// auto-complete button.
        /// </summary>
        void checkAutoCom()
        {
            if (!m_autoComHasChecked)
            {
                bool show = true;
                for (int i = 0; i < FC_Size_Tableaus; ++i)
                {
                    var tableau = m_tableaus[i];
                    if (tableau.Count >= 2 && !isCardInTableauInSeq(new IntVector2(i, 0)))
                    {
                        show = false;
                    }
                }
                if (show)
                {
                    m_autoComHasChecked = true; // 撤销后会再次出现

                    var titles = new List<string>();
                    titles.Add(Global.getInstance().getString("AutoCom"));
                    m_bottomMenu.show(titles, autoComBottomMenuCB, Global.getInstance().getString("AutoComTitle"), false);
                }
            }
        }

        void autoComBottomMenuCB(string btnName)
        {
            if (btnName == Global.getInstance().getString("AutoCom"))
            {
                autoCom();
            }
        }

        /// <summary>
        /// Starts only from Playing; the state then stays AutoCom, which stops card selection and
        /// undo while autoComSch runs every 0.2 s.
        /// </summary>
        public void autoCom()
        {
            if (m_state == eState.State_Playing)
            {
                m_state = eState.State_AutoCom;

                Invoke("autoComSch", 0.2f);
            }
        }

        public void btnSfx()
        {
            m_audioSource.PlayOneShot(m_audioClip_btn);
        }

        /// <summary>
        /// Each call moves at most one card to a foundation and schedules itself again, stopping
        /// when no free-cell card or exposed tableau card can be placed. The inner break only
        /// leaves the foundation loop, so the last eligible card in the candidate list is the one
        /// moved.
        /// </summary>
        void autoComSch()
        {
            List<Card> vecCard = new List<Card>();
            for (int i = 0; i < FC_Size_Cells; ++i)
            {
                var freecell = m_freecells[i];
                if (freecell != null)
                {
                    vecCard.Add(freecell);
                }
            }

            for (int i = 0; i < FC_Size_Tableaus; ++i)
            {
                var tableau = m_tableaus[i];
                if (tableau.Count > 0)
                {
                    vecCard.Add(tableau[tableau.Count - 1]);
                }
            }

            Card canFoundCard = null;
            int canFoundIdx = -1;

            foreach (var item in vecCard)
            {
                for (int i = 0; i < FC_Size_Foundations; ++i)
                {
                    var foundation = m_foundations[i];
                    if (foundation.Count == 0)
                    {
                        if (getSymbol(item.card) == 1) // suit empty
                        {
                            canFoundCard = item;
                            canFoundIdx = i;
                            break;
                        }
                    }
                    else
                    {
                        Card c = foundation[foundation.Count - 1];
                        if (getSymbol(c.card) + 1 == getSymbol(item.card) && getSuit(c.card) == getSuit(item.card))
                        {
                            canFoundCard = item;
                            canFoundIdx = i;
                            break;
                        }
                    }
                }
            }

            if (canFoundCard != null && canFoundIdx >= 0)
            {
                canFoundCard.trans.SetAsLastSibling();
                m_vecCardSel.Add(canFoundCard);
                moveSelCardToFoundation(canFoundIdx);

                // The source is looked up after moveSelCardToFoundation because that method only
                // adds the card to the foundation; the card is still found in its cell or column
                // and is removed here.
                int cellIndex = cardInCellIndex(canFoundCard.card);
                IntVector2 tableauX = cardInTableauIndex(canFoundCard.card);
                if (cellIndex >= 0)
                {
                    m_freecells[cellIndex] = null;
                }
                else if (tableauX.x >= 0 && tableauX.y >= 0)
                {
                    var tableau = m_tableaus[tableauX.x];
                    foreach (var item in m_vecCardSel)
                    {
                        tableau.Remove(item);
                    }
                }

                moveAndFreeSelCards();

                // Auto-complete moves count toward the move total but are not added to m_moves, so
                // they cannot be undone.
                int movesUsed = int.Parse(m_movesUsed);
                movesUsed += 1;
                m_movesUsed = movesUsed.ToString();
                m_labelMoves.text = m_movesUsed;

                Invoke("autoComSch", 0.2f);
            }
        }

        /// <summary>
        /// The play button and the auto-complete button swap on m_autoComHasChecked; undo is
        /// enabled only while playing with at least one recorded move.
        /// </summary>
        void refreshStatusMenu()
        {
            m_btnPlay.SetActive(!m_autoComHasChecked);
            m_btnAutoCom.SetActive(m_state == eState.State_Playing && m_autoComHasChecked);

            m_btnUndo.GetComponent<Button>().interactable = m_state == eState.State_Playing && m_moves.Count > 0;
        }

        /// <summary>
        /// Records the largest selection moved this level in Global, tweens each card to its tarPos
        /// over 0.2 s with cardMoveFin on arrival, shrinks it back to normal size and empties the
        /// selection. Callers set tarPos and the pile lists first.
        /// </summary>
        void moveAndFreeSelCards()
        {
            int cnt = m_vecCardSel.Count;
            if (cnt > Global.getInstance().m_cardsAtATimePerLevel)
            {
                Global.getInstance().m_cardsAtATimePerLevel = cnt;
            }
            foreach (Card selcard in m_vecCardSel)
            {
                selcard.trans.DOKill();
                selcard.trans.DOLocalMove(selcard.tarPos, 0.2f, false).SetEase(Ease.InOutSine).OnComplete(
                () =>
                {
                    cardMoveFin(selcard);
                });
                selcard.trans.DOScale(1.0f, 0.08f);
            }

            m_vecCardSel.Clear();
        }

        /// <summary>
        /// Runs when a card's move tween ends; only cards now in a foundation get sound and
        /// particles. In one streak, placements 1 to 10 play score clips 0 to 9, the 11th to 15th
        /// repeat clip 9 with m_harpCount 1 to 5, and the 16th stops other audio, plays the harp
        /// and resets the harp count.
        /// </summary>
        void cardMoveFin(Card movedCard)
        {
            bool gotScored = false;
            foreach (var item in m_foundations)
            {
                gotScored = item.Contains(movedCard);
                if (gotScored)
                {
                    break;
                }
            }

            if (gotScored)
            {
                m_scoreTimer = 0f;
                m_scoreCount += 1;
                if (m_scoreCount > kStepScore)
                {
                    m_scoreCount = kStepScore;
                    ++m_harpCount;
                }
                else
                {
                    m_harpCount = 0;
                }
                if (m_harpCount >= 6)
                {
                    m_audioSource.Stop();

                    m_audioSource.PlayOneShot(m_audioClip_harp);

                    m_harpCount = 0;
                }
                else
                {
                    m_audioSource.PlayOneShot(m_audioClips_score[m_scoreCount - 1]);
                }

                // Spawns the suit's particle prefab at the card's centre, half its size right and
                // down from the top-left pivot, with the card's rotation and scale.
                GameObject go = Instantiate(m_parSys_foundations[movedCard.card >> 4], m_transform_card.parent);
                go.transform.localPosition = movedCard.trans.localPosition + new Vector3(movedCard.trans.rect.size.x / 2f, -movedCard.trans.rect.size.y / 2f, 0f);
                go.transform.rotation = movedCard.trans.rotation;
                go.transform.localScale = movedCard.trans.localScale;
            }
        }

        /// <summary>
        /// Handles a single card only: it puts the card in the cell and sets tarPos, while the
        /// caller clears the origin. A card coming from another cell marks the move as not counted.
        /// </summary>
        void moveSelCardToCell(int cellIndex)
        {
            if (m_vecCardSel.Count == 1)
            {
                Card selcard = m_vecCardSel[0];
                if (cardInCellIndex(selcard.card) != -1)
                {
                    m_isFromCellToCell = true;
                }
                m_freecells[cellIndex] = selcard;
                selcard.tarPos = m_transform_freecells[cellIndex].localPosition;
            }
        }

        /// <summary>
        /// Stacks the selection under the target column's last card, using that card's tarPos so a
        /// card still tweening does not skew the layout; each next card sits kCardSpace lower.
        /// Cards are appended to the target but left in their origin, which the caller clears.
        /// </summary>
        void moveSelCardsToTableau(int tableauX)
        {
            if (m_vecCardSel.Count > 0)
            {
                Card selcard = m_vecCardSel[0];

                var tableau = m_tableaus[tableauX];
                if (tableau.Count == 0)
                {
                    selcard.tarPos = m_transform_tableaus[tableauX].localPosition;
                }
                else
                {
                    Card c = tableau[tableau.Count - 1];
                    selcard.tarPos = c.tarPos + new Vector2(0, -kCardSpace);
                }

                for (int i = 0; i < m_vecCardSel.Count; ++i)
                {
                    if (i > 0)
                    {
                        m_vecCardSel[i].tarPos = m_vecCardSel[i - 1].tarPos + new Vector2(0, -kCardSpace);
                    }
                    tableau.Add(m_vecCardSel[i]);
                }
            }
        }

        /// <summary>
        /// Returns how many cards can move at once: free cells plus one, doubled for each empty
        /// column other than the target. Two empty cells and one other empty column give 3 × 2 = 6;
        /// none of either gives 1. The counts stay in m_freeCellNum and m_freeTableauNum for the
        /// toast.
        /// </summary>
        int howManyCardsCanMoveInOnceSuperMove(int tarTableauX)
        {
            m_freeCellNum = 0;
            for (int i = 0; i < FC_Size_Cells; ++i)
            {
                if (m_freecells[i] == null)
                {
                    ++m_freeCellNum;
                }
            }

            m_freeTableauNum = 0;
            for (int i = 0; i < FC_Size_Tableaus; ++i)
            {
                if (i != tarTableauX && m_tableaus[i].Count == 0)
                {
                    ++m_freeTableauNum;
                }
            }

            return (m_freeCellNum + 1) * (int)System.Math.Pow(2, m_freeTableauNum);
        }

        /// <summary>
        /// Single cards only: adds the card to the foundation, sets the slot as tarPos, adds
        /// kStepScore (10) points and reports the placement to Global. Removing the card from its
        /// origin is the caller's job.
        /// </summary>
        void moveSelCardToFoundation(int foundationIndex)
        {
            if (m_vecCardSel.Count == 1)
            {
                Card selcard = m_vecCardSel[0];
                m_foundations[foundationIndex].Add(selcard);
                selcard.tarPos = m_transform_foundations[foundationIndex].localPosition;

                int score = int.Parse(m_score);
                score += kStepScore;
                m_score = score.ToString();
                m_labelScore.text = m_score;

                Global.getInstance().mtfRefresh(getSymbol(selcard.card), selcard.card >> 4, true, (int)m_time, int.Parse(m_movesUsed));
            }
        }

        bool isTransformTweening(Transform trans)
        {
            return DOTween.IsTweening(trans, false);
        }

        /// <summary>
        /// Matches only the top card of each foundation, so a buried card gives -1.
        /// </summary>
        int cardInFoundationIndex(int card)
        {
            int index = -1;
            for (int i = 0; i < FC_Size_Foundations; ++i)
            {
                var foundation = m_foundations[i];
                if (foundation.Count > 0 && card == foundation[foundation.Count - 1].card)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        int cardInCellIndex(int card)
        {
            int index = -1;
            for (int i = 0; i < FC_Size_Cells; ++i)
            {
                if (m_freecells[i] != null && card == m_freecells[i].card)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Returns (column, row), or (-1, -1) when the card is in no column.
        /// </summary>
        IntVector2 cardInTableauIndex(int card)
        {
            IntVector2 index = new IntVector2(-1, -1);
            for (int i = 0; i < FC_Size_Tableaus; ++i)
            {
                for (int j = 0; j < m_tableaus[i].Count; ++j)
                {
                    if (card == m_tableaus[i][j].card)
                    {
                        index.x = i;
                        index.y = j;
                        break;
                    }
                }
                if (index.x >= 0 && index.y >= 0)
                {
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// True when each card from the given row down is one rank lower and of the other colour
        /// than the card above; the last row alone is always a run, and a -1 index gives false. For
        /// example 9h, 8s, 7d is a run and 9h, 8d is not.
        /// </summary>
        bool isCardInTableauInSeq(IntVector2 tableauIndex)
        {
            bool result = true;
            if (tableauIndex.x >= 0 && tableauIndex.y >= 0)
            {
                var tableau = m_tableaus[tableauIndex.x];
                int card = tableau[tableauIndex.y].card;
                for (int i = tableauIndex.y + 1; i < tableau.Count; ++i)
                {
                    int c = tableau[i].card;
                    if (getSymbol(c) == getSymbol(card) - 1 && isSuitVary(card, c))
                    {
                        card = c;
                    }
                    else
                    {
                        result = false;
                        break;
                    }
                }
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Empties the piles and resets score, time, move count, undo log and the auto-complete
        /// flag; card images stay where they are and m_state is left unchanged.
        /// </summary>
        public void clearCardAndStatus()
        {
            for (int i = 0; i < FC_Size_Cells; ++i)
            {
                m_freecells[i] = null;
            }
            for (int i = 0; i < FC_Size_Foundations; ++i)
            {
                m_foundations[i].Clear();
            }
            for (int i = 0; i < FC_Size_Tableaus; ++i)
            {
                m_tableaus[i].Clear();
            }

            m_vecAllCard.Clear();

            m_scoreTimer = 0f;
            m_scoreCount = 0;
            m_harpCount = 0;

            m_moves.Clear();
            m_winningEffect.hide();

            m_score = "0";
            m_labelScore.text = m_score;

            m_time = 0f;
            m_labelTime.text = "0:00";

            m_movesUsed = "0";
            m_labelMoves.text = m_movesUsed;

            m_timeCanCount = false;

            m_autoComHasChecked = false;

            refreshStatusMenu();

            Global.getInstance().clearUndoUsedAndCAAT();
        }

        public void reset()
        {
            // Starting a new deal while a game is in play counts as a concession in Global.
            if (m_state == eState.State_Playing)
            {
                Global.getInstance().concede();
            }

            clearCardAndStatus();

            foreach (Tween tween in m_jumpSeqTweens)
            {
                tween.Kill(false);
            }
            m_jumpSeqTweens.Clear();

            if (m_winningPanel.gameObject.activeInHierarchy && !m_winningPanel.m_isHiding)
            {
                m_winningPanel.over();
            }

            // The deck order comes from FreeCellDealer built from the current game code.
            FreeCellDealer fcd = new FreeCellDealer(Global.getInstance().m_gameCode);
            m_labelCode.text = Global.getInstance().m_gameCode.ToString();

            int j = 0;
            // Cards are taken from index 51 down and dealt round robin, so columns 0 to 3 get
            // seven cards and columns 4 to 7 get six.
            for (int i = 51; i >= 0; --i)
            {
                int c = fcd.m_cards[i];

                RectTransform trans = getCardTransform(c);
                if (trans != null)
                {
                    Card card = new Card();
                    card.card = c;
                    card.trans = trans;
                    card.tarPos = Vector2.zero;

                    card.trans.DOKill();
                    card.trans.GetComponent<Image>().color = Color.white;

                    m_tableaus[j].Add(card);

                    m_vecAllCard.Add(card);

                    // Cards stay hidden until deal shows them.
                    card.trans.gameObject.SetActive(false);
                }

                ++j;
                j = j % FC_Size_Tableaus;
            }

            // The deal runs as shuffle after 0.3 s, then deal 0.8 s later.
            Invoke("shuffle", 0.3f);

            m_state = eState.State_Playing;
        }

        void shuffle()
        {
            m_audioSource.PlayOneShot(m_audioClip_shuffle);

            Invoke("deal", 0.8f);
        }

        /// <summary>
        /// Each card starts below the screen centre with a top-left pivot and no rotation, then
        /// tweens to its row, kCardSpace per row below the slot. The delay (i × 8 + j) × 0.02 s
        /// staggers them, so column 1, row 2 starts after 0.2 s.
        /// </summary>
        void deal()
        {
            m_audioSource.PlayOneShot(m_audioClip_deal);

            for (int i = 0; i < FC_Size_Tableaus; ++i)
            {
                for (int j = 0; j < m_tableaus[i].Count; ++j)
                {
                    Card c = m_tableaus[i][j];
                    c.tarPos = new Vector2(m_transform_tableaus[i].localPosition.x, m_transform_tableaus[i].localPosition.y - j * kCardSpace);

                    c.trans.pivot = new Vector2(0f, 1f);
                    c.trans.eulerAngles = Vector3.zero;
                    c.trans.localPosition = new Vector2(-c.trans.rect.size.x / 2f, -Screen.height / 2);
                    c.trans.gameObject.SetActive(true);
                    c.trans.SetAsLastSibling();
                    c.trans.DOLocalMove(c.tarPos, 0.4f, false).SetEase(m_animationCurve).SetDelay((i * 8 + j) * 0.02f);
                }
            }
        }

        /// <summary>
        /// Card values keep the suit index from bit 4 up, mapping 0 to 3 onto c, d, h, s; 0x2B is
        /// hearts.
        /// </summary>
        char getSuit(int card)
        {
            return "cdhs"[card >> 4];
        }

        /// <summary>
        /// The low four bits hold 0 to 12, giving rank 1 (ace) to 13; 0x2B gives 12.
        /// </summary>
        int getSymbol(int card)
        {
            return (card & 0xf) + 1;
        }

        RectTransform getCardTransform(int card)
        {
            // Card images are named rank then suit letter, such as "12h".
            string name = getSymbol(card).ToString() + getSuit(card);
            return m_transform_card.Find(name) as RectTransform;
        }

        /// <summary>
        /// True when one card is red (d or h) and the other black.
        /// </summary>
        bool isSuitVary(int card1, int card2)
        {
            char suit1 = getSuit(card1);
            char suit2 = getSuit(card2);

            bool isRed1 = (suit1 == 'd' || suit1 == 'h');
            bool isRed2 = (suit2 == 'd' || suit2 == 'h');

            return (isRed1 != isRed2);
        }

        /// <summary>
        /// Undoes the last m_moves record, only while playing, with at least one record, and once
        /// per frame.
        /// </summary>
        public void rollBack()
        {
            if (m_moves.Count > 0 && m_state == eState.State_Playing && !m_rollBackRestrictor)
            {
                m_isFromCellToCell = false;
                // Clearing this lets checkAutoCom offer auto-complete again after the next move.
                m_autoComHasChecked = false;
                bool isScoreMinus = false;
                m_rollBackRestrictor = true;
                m_audioSource.PlayOneShot(m_audioClip_undo);

                m_scoreTimer = 0f;
                m_scoreCount = 0;
                string lastMove = m_moves[m_moves.Count - 1];
                string[] moveSeg = lastMove.Split(' ');
                if (moveSeg.Length >= 2)
                {
                    int intCard = int.Parse(moveSeg[0]);
                    Card selCard = findCard(intCard);
                    // The card's current place is found by searching, since records store only
                    // where it came from.
                    int foundationIndex = cardInFoundationIndex(intCard);
                    int cellIndex = cardInCellIndex(intCard);
                    IntVector2 tableauX = cardInTableauIndex(intCard);

                    string moveDeclare = moveSeg[1];
                    int leftP = moveDeclare.IndexOf("(");
                    // A "(" means the card came from a tableau, and it returns to the end of that
                    // column together with the cards moved with it.
                    if (leftP != -1)
                    {
                        int rightP = moveDeclare.IndexOf(")");

                        string coordText = moveDeclare.Substring(leftP + 1, rightP - (leftP + 1));
                        string[] indexs = coordText.Split(',');
                        IntVector2 toTableauIndex = new IntVector2(int.Parse(indexs[0]), int.Parse(indexs[1]));

                        var toTableau = m_tableaus[toTableauIndex.x];
                        // For "43 (2,5)3", toTableauIndex is (2,5) and cardsMoved is 3; the row is
                        // not used for placement, and the cards are appended below the column's
                        // last card at kCardSpace spacing.
                        string countText = moveDeclare.Substring(rightP + 1, moveDeclare.Length - (rightP + 1));
                        int cardsMoved = int.Parse(countText);

                        Vector2 toTableauPos;
                        if (toTableau.Count == 0)
                        {
                            toTableauPos = m_transform_tableaus[toTableauIndex.x].localPosition;
                        }
                        else
                        {
                            Card c = toTableau[toTableau.Count - 1];
                            toTableauPos = c.tarPos + new Vector2(0, -kCardSpace);
                        }

                        List<Card> vecFromCard = new List<Card>();
                        // The current place is checked in the order column, cell, foundation; from
                        // a column it takes cardsMoved cards starting at the card's row.
                        if (tableauX.x >= 0 && tableauX.y >= 0)
                        {
                            var fromTableau = m_tableaus[tableauX.x];
                            for (int i = 0; i < cardsMoved; ++i)
                            {
                                int sub = tableauX.y + i;
                                vecFromCard.Add(fromTableau[sub]);
                            }
                            foreach (var item in vecFromCard)
                            {
                                fromTableau.Remove(item);
                            }
                        }
                        else if (cellIndex >= 0)
                        {
                            vecFromCard.Add(m_freecells[cellIndex]);
                            m_freecells[cellIndex] = null;
                        }
                        else if (foundationIndex >= 0)
                        {
                            var foundation = m_foundations[foundationIndex];
                            if (foundation.Count > 0)
                            {
                                vecFromCard.Add(foundation[foundation.Count - 1]);
                                foundation.RemoveAt(foundation.Count - 1);
                            }

                            // Undoing a foundation placement costs the 10 points it earned below
                            // and is reported to Global as a removal.
                            isScoreMinus = true;

                            Global.getInstance().mtfRefresh(getSymbol(intCard), intCard >> 4, false, (int)m_time, int.Parse(m_movesUsed));
                        }
                        foreach (var item in vecFromCard)
                        {
                            toTableau.Add(item);

                            item.trans.SetAsLastSibling();
                            item.tarPos = toTableauPos;
                            item.trans.DOLocalMove(item.tarPos, 0.2f, false).SetEase(Ease.InOutSine);
                            toTableauPos.y -= kCardSpace;
                        }
                    }
                    else
                    {
                        // Without "(" the record names the free cell the card left, and the card
                        // returns there.
                        int toCellX = int.Parse(moveDeclare);
                        Vector2 toCellPos = m_transform_freecells[toCellX].localPosition;
                        if (tableauX.x >= 0 && tableauX.y >= 0)
                        {
                            var fromTableau = m_tableaus[tableauX.x];
                            fromTableau.Remove(selCard);
                        }
                        else if (cellIndex >= 0)
                        {
                            m_freecells[cellIndex] = null;
                            // Returning a card from one cell to another is neither counted nor
                            // penalized.
                            m_isFromCellToCell = true;
                        }
                        else if (foundationIndex >= 0)
                        {
                            var foundation = m_foundations[foundationIndex];
                            if (foundation.Count > 0)
                            {
                                foundation.RemoveAt(foundation.Count - 1);
                            }
                            isScoreMinus = true;
                            Global.getInstance().mtfRefresh(getSymbol(intCard), intCard >> 4, false, (int)m_time, int.Parse(m_movesUsed));
                        }
                        m_freecells[toCellX] = selCard;

                        selCard.trans.SetAsLastSibling();
                        selCard.tarPos = toCellPos;
                        selCard.trans.DOLocalMove(selCard.tarPos, 0.2f, false).SetEase(Ease.InOutSine);
                    }
                }
                m_moves.RemoveAt(m_moves.Count - 1);

                // A counted undo adds a move and costs 5 points, plus 10 more if it took a card
                // off a foundation, never going below 0; 30 points becomes 15 in that case.
                if (!m_isFromCellToCell)
                {
                    int movesUsed = int.Parse(m_movesUsed);
                    movesUsed += 1;
                    m_movesUsed = movesUsed.ToString();
                    m_labelMoves.text = m_movesUsed;

                    int score = int.Parse(m_score);
                    score -= 5;
                    if (isScoreMinus)
                    {
                        score -= kStepScore;
                    }
                    if (score < 0)
                    {
                        score = 0;
                    }
                    m_score = score.ToString();
                    m_labelScore.text = m_score;
                }

                refreshStatusMenu();

                // Every undo that gets this far adds to Global's per-level total, including
                // uncounted cell moves.
                ++Global.getInstance().m_undoUsedPerLevel;
            }
        }

        /// <summary>
        /// Returns null when no card of the current deal has that value.
        /// </summary>
        Card findCard(int intCard)
        {
            Card selCard = null;
            foreach (var item in m_vecAllCard)
            {
                if (item.card == intCard)
                {
                    selCard = item;
                    break;
                }
            }
            return selCard;
        }

        public void settingsBtn()
        {
            m_audioSource.PlayOneShot(m_audioClip_btn);

            var titles = new List<string>();
            titles.Add(Global.getInstance().getString("Promote_Klondike"));
            titles.Add(Global.getInstance().getString("HowToPlay"));
            titles.Add(Global.getInstance().getString("Tips"));
            titles.Add(Global.getInstance().getString("Scoring"));
            titles.Add(Global.getInstance().getString("Statistics"));
            m_bottomMenu.show(titles, settingsBtnCallback, Global.getInstance().getString("SettingsTitle"), true);
        }

        /// <summary>
        /// Buttons are identified by their localized label text, so the labels must match the
        /// strings settingsBtn passed to the menu.
        /// </summary>
        public void settingsBtnCallback(string btnName)
        {
            if (Global.getInstance().getString("Statistics") == btnName)
            {
                m_statisticsPanel.show();
            }
            else if (Global.getInstance().getString("HowToPlay") == btnName)
            {
                m_textPanel.show(Global.getInstance().getString("HowToPlay"), Global.getInstance().getString("HowToPlayContent"));
            }
            else if (Global.getInstance().getString("Tips") == btnName)
            {
                m_textPanel.show(Global.getInstance().getString("Tips"), Global.getInstance().getString("TipsContent"));
            }
            else if (Global.getInstance().getString("Scoring") == btnName)
            {
                m_textPanel.show(Global.getInstance().getString("Scoring"), Global.getInstance().getString("ScoringContent"));
            }
            else if (Global.getInstance().getString("Promote_Klondike") == btnName)
            {
                m_promotePanel.show();
            }
        }

        public void playBtn()
        {
            m_audioSource.PlayOneShot(m_audioClip_btn);

            var titles = new List<string>();
            titles.Add(Global.getInstance().getString("NewReplay"));
            titles.Add(Global.getInstance().getString("NewHard"));
            titles.Add(Global.getInstance().getString("NewEasy"));
            titles.Add(Global.getInstance().getString("NewSelect"));
            titles.Add(Global.getInstance().getString("NewRandom"));
            var vecDaily = Global.getInstance().mDailyItems;
            int comCnt = 0;
            foreach (var item in vecDaily)
            {
                if (item.mCom)
                {
                    ++comCnt;
                }
            }
            string dailyCom = string.Empty;
            // The daily label carries a suffix: either the new-available text or the completed
            // count, such as " (3/7)".
            if (Global.getInstance().isDailyShouldRenew())
            {
                dailyCom = Global.getInstance().getString("NewDailyNewAvail");
            }
            else
            {
                dailyCom = string.Format(" ({0}/{1})", comCnt, vecDaily.Count);
            }
            titles.Add(Global.getInstance().getString("NewDaily") + dailyCom);

            m_bottomMenu.show(titles, playBtnCallback, Global.getInstance().getString("NewTitle"), false);
        }

        public void playBtnCallback(string btnName)
        {
            int instIndex = -1;

            // The daily label is matched with Contains because of its suffix. Random, Easy and
            // Hard map to 0, 1 and 2, which are cast straight to Global.eGameCodeType before a new
            // code is generated; Replay redeals the current code.
            if (btnName.Contains(Global.getInstance().getString("NewDaily")))
            {
                m_dailyPanel.show();
            }
            else if (Global.getInstance().getString("NewRandom") == btnName)
            {
                instIndex = 0;
            }
            else if (Global.getInstance().getString("NewEasy") == btnName)
            {
                instIndex = 1;
            }
            else if (Global.getInstance().getString("NewHard") == btnName)
            {
                instIndex = 2;
            }
            else if (Global.getInstance().getString("NewReplay") == btnName)
            {
                reset();
            }
            else if (Global.getInstance().getString("NewSelect") == btnName)
            {
                m_inputPanel.show();
            }

            if (instIndex >= 0)
            {
                Global.getInstance().genGameCodeAndSet((Global.eGameCodeType)instIndex);

                reset();
            }
        }
    }
}
