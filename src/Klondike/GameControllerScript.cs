/*
 * Runs a Klondike solitaire table as a Unity component. It deals a numbered game into seven
 * tableaus and a stock, turns touch or mouse taps and drags into moves between stock, waste,
 * tableaus and four foundations, and animates the results with DOTween. Every card is a Card whose
 * integer keeps the suit in its high bits and the rank in its low four bits, and every placement
 * rule reads that value. Each accepted move updates the score and move count and appends a string
 * record to m_moves, which rollBack parses to undo it. State goes from Preparing to Playing,
 * optionally to AutoCom, then to Winning, and the game is written to and restored from "save.adv"
 * in one fixed field order.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Freecell;

namespace Klondike
{
	using cardArr    = List<Card>;
	using vectorArr  = List<Vector2>;


	/// <summary>
	/// Column and row of a card inside m_tableaus; (-1,-1) marks a card not found in any column.
	/// </summary>
	struct IntVector2
	{
		public int x;
		public int y;

		public IntVector2(int xx, int yy)
		{
			x = xx;
			y = yy;
		}
	}

	/// <summary>
	/// Game phase: Preparing while a deal animates, Playing for input, AutoCom while autoComSch
	/// sends cards to the foundations, Winning for the end animation. Preparing is also the default
	/// value of m_state before any deal.
	/// </summary>
	enum eState
	{
		State_Preparing,
		State_Playing,
		State_AutoCom,
		State_Winning
	};

	public class GameControllerScript : MonoBehaviour {

		public RectTransform  [] m_transform_foundations;
		public RectTransform  [] m_transform_tableaus;
		public RectTransform     m_transform_waste;
		public RectTransform     m_transform_stock;
		public RectTransform     m_transform_card;
		public AudioClip         m_audioClip_shuffle;
		public AudioClip         m_audioClip_deal;
		public AudioClip         m_audioClip_dropcard;
		public AudioClip         m_audioClip_error;
		public AudioClip         m_audioClip_harp;
		/// <summary>
		/// Indexed by the combo count in cardMoveFin, which runs from 1 up to
		/// kStepScore_ToFoundation, so this array needs at least ten clips.
		/// </summary>
		public AudioClip   []    m_audioClips_score;
		public AudioClip   []    m_audioClips_flingcard;
		public AudioClip         m_audioClip_undo;
		public AudioClip         m_audioClip_btn;
		public AudioClip         m_audioClip_victory;
		/// <summary>
		/// Indexed by card &gt;&gt; 4, the suit bits, so it needs one entry per suit.
		/// </summary>
		public GameObject  []    m_parSys_foundations;
		public Camera            m_camera;
		public Text              m_labelCode;
		public Text              m_labelScore;
		public Text              m_labelTime;
		public Text              m_labelMoves;
		public StatusPanelScript m_statusPanel;
	    

		const int  FC_Size_Foundations = 4;
		const int  FC_Size_Tableaus    = 7;
		/// <summary>
		/// Vertical gap below a face-up card in a column; a face-down card is followed by the
		/// condensed gap, and waste cards fan sideways by kWasteSpace.
		/// </summary>
		const int  kCardSpace          = 42;
		const int  kCardSpaceCondense  = 18;
		const int  kWasteSpace         = 35;

		/// <summary>
		/// Points passed to addScore, which clamps the total at zero, so the -100 for turning the
		/// waste over never leaves a negative score.
		/// </summary>
		const int  kStepScore_WasteToTableau     = 5;
		const int  kStepScore_ToFoundation       = 10;
		const int  kStepScore_TurnTableauCard    = 5;
		const int  kStepScore_FoundationToTableau= -15;
		const int  kStepScore_WasteRecycle       = -100;

		private eState           m_state;
        private cardArr          m_vecAllCard           = new cardArr ();
        /// <summary>
        /// Cards held by the current touch, from the grabbed card downward in column order;
        /// moveAndFreeSelCards empties it.
        /// </summary>
        private cardArr          m_vecCardSel           = new cardArr ();                               
        /// <summary>
        /// Foundation cards in the order the win jump throws them: top of the last foundation
        /// first, bottom of foundation 0 last.
        /// </summary>
        private cardArr          m_vecReverseFoundation = new cardArr ();
        /// <summary>
        /// Ring of cards that cardsRotationEt turns during the second win phase.
        /// </summary>
        private cardArr          m_vecRotation          = new cardArr ();
        private List<Card>   [] m_foundations          = new List<Card>[FC_Size_Foundations];
        private List<Card>   [] m_tableaus             = new List<Card>[FC_Size_Tableaus];
        private cardArr          m_stock                = new cardArr ();
        private cardArr          m_waste                = new cardArr ();
        /// <summary>
        /// Finger id that owns the current drag, -1 when none; other fingers are ignored until it
        /// ends or is cancelled.
        /// </summary>
        private int              m_touchId              = -1;
        private Vector3          m_lastTouch_mouse      = Vector3.zero;
        private Vector2          m_lastTouch_touch      = Vector2.zero;
		private Vector2          m_touchOriPos          = Vector2.zero;
        /// <summary>
        /// Becomes false once an automatic hintGlow finds nothing; Update then stops auto hinting
        /// until stopAllHintGlows sets it back to true.
        /// </summary>
        private bool             m_lastHasAnyMove       = true;
        /// <summary>
        /// Score change gathered during one touch or undo and applied by a single addScore call.
        /// </summary>
        private int              m_scoreThisMove;
        /// <summary>
        /// Undo records, one string per move; touchEnded and drawCards write the formats and
        /// rollBack parses them.
        /// </summary>
        private List<string>     m_moves                = new List<string>();
        /// <summary>
        /// Counter that cycles through m_audioClips_flingcard on each draw.
        /// </summary>
        private int              m_flingIndex;
        private float            m_rotationInterval;
        /// <summary>
        /// Set for a move from one foundation to another or for a rejected move; such moves add no
        /// move count and trigger no combo sound.
        /// </summary>
        private bool             m_isFromFoundationToFoundation;
        private bool             m_isMouseBegan;
        /// <summary>
        /// Seconds since the last scoring foundation landing; after 8 seconds Update drops the
        /// combo count m_scoreCount back to 0.
        /// </summary>
        private float            m_scoreTimer;
        private int              m_scoreCount;
        /// <summary>
        /// Landings made while the combo is at its cap; drives the harp sound in cardMoveFin.
        /// </summary>
        private int              m_harpCount;
        private float            m_time;
        private cardArr          m_hintingCards = new cardArr ();
        private bool             m_winJumpLeft;
        private float            m_hintTimer;
        /// <summary>
        /// Set by rollBack and cleared at the start of every Update, so at most one undo runs per
        /// frame.
        /// </summary>
        private bool             m_rollBackRestrictor;
        /// <summary>
        /// The game clock runs only while this is true; each touch sets it and a pause or
        /// clearCardAndStatus clears it.
        /// </summary>
        private bool             m_timeCanCount;
        private bool             m_touchMoved;
        private bool             m_isExitPressed;
        /// <summary>
        /// Draws since a card last went to a tableau or foundation; hintGlow compares it with the
        /// cards left to draw to decide whether drawing still helps.
        /// </summary>
        private int              m_drawCardSeq;
        /// <summary>
        /// True once the auto-complete offer has been made; rollBack clears it so the offer can
        /// return.
        /// </summary>
        private bool             m_autoComHasChecked;
        private float            m_winningDt;
        private bool             m_winActFlag;
        private AudioSource      m_audioSource;
        /// <summary>
        /// Score and move count are held as strings, parsed on every change and saved in this form.
        /// </summary>
        private string           m_score                = "0";
        private string           m_movesUsed            = "0";

		/// <summary>
		/// Smallest number of cards per draw used during this game; reported to the winning panel
		/// and to Global.concede.
		/// </summary>
		private int              m_gameLeastDrawCardsOnce;
		/// <summary>
		/// Sequences of the latest win jump round, killed by reset.
		/// </summary>
		private List<Tween>      m_jumpSeqTweens = new List<Tween>();

		/// <summary>
		/// Both raycasters must pass checkRaycast before a touch may grab a card.
		/// </summary>
		public GraphicRaycaster m_GR;             
		public GraphicRaycaster m_GR_top;         

		public Image            m_cardPanel;
		public Sprite[]         mPanelBgs;
		public ToastScript      m_toast;
		public Freecell.BottomMenuScript m_bottomMenu;
		public GameObject       m_btnPlay;         
		public GameObject       m_btnAutoCom;
		public GameObject       m_btnUndo;
		public InputPanelScript m_inputPanel;
		public Freecell.WinningEffectScript m_winningEffect;
		public WinningPanelScript m_winningPanel;
		public StatisticsPanelScript m_statisticsPanel;
		public TextPanelScript       m_textPanel;

		private StockHintGlow   m_stockHintGlow;

		/// <summary>
		/// Stops the clock and saves when the app is paused; the clock resumes only when touchBegan
		/// runs again.
		/// </summary>
		private void OnApplicationPause(bool pauseStatus)
		{
			if (pauseStatus)
			{
				m_timeCanCount = false;
				save ();
			}
		}

		/// <summary>
		/// Creates the empty pile lists; the save loading in Start and the deal in reset both
		/// expect every foundation and tableau list to exist.
		/// </summary>
		void Awake()
		{
			m_audioSource   = GetComponent<AudioSource> ();
			m_stockHintGlow = m_transform_stock.GetComponent<StockHintGlow> ();
			for(int i=0;i<m_foundations.Length;i++)
			{
				m_foundations [i] = new cardArr ();
			}
			for(int i=0;i<m_tableaus.Length;i++)
			{
				m_tableaus [i] = new cardArr ();
			}
		}

		// Use this for initialization
		void Start () {
			// Restores the game from "save.adv" when it holds data, reading fields in the order
			// save writes them. An empty save starts an easy game only when no game code has been
			// played yet; otherwise it raises the status panel without dealing. Any exception
			// while loading falls back to a new easy game, as does a save whose card count differs
			// from the number of card objects under m_transform_card.
			try 
			{
				BufferSonic buff = new BufferSonic ();
				buff.Load ("save.adv");
				if (buff.Empty()) 
				{
					if (Global.getInstance ().m_vecGameCodePlayed.Count == 0) 
					{
						Global.getInstance ().genGameCodeAndSet (Global.eGameCodeType.EGCT_Easy);
						reset ();
					} 
					else 
					{
						moveStatus (true);
						refreshStatusMenu ();
					}
				} 
				else 
				{
					// Foundation cards are placed face up right on the foundation spot, each later
					// card drawn above the one before via SetAsLastSibling.
					for(int i=0;i<FC_Size_Foundations;i++)
					{
						List<int> cards = buff.ReadIntVector ();
						foreach(int card in cards)
						{
							Card c = new Card ();
							c.card = card;
							c.trans = getCardTransform (card);
							c.trans.SetAsLastSibling ();
							c.trans.localPosition = m_transform_foundations[i].localPosition;
							c.tarPos = c.trans.localPosition;
							c.flip(true,false);
							m_foundations[i].Add(c);
							m_vecAllCard.Add (c);
						}
					}
					// The waste is rebuilt first and syncWastes(false) places its fan at once,
					// without tweens.
					List<int> wasteCards = buff.ReadIntVector ();
					foreach(int card in wasteCards)
					{
						Card c = new Card ();
						c.card = card;
						c.trans = getCardTransform (card);
						c.trans.SetAsLastSibling ();
						m_waste.Add (c);
						m_vecAllCard.Add (c);
					}
					syncWastes (false);
					// Stock cards are stacked on the stock spot with only their position set.
					List<int> stockCards = buff.ReadIntVector ();
					foreach(int card in stockCards)
					{
						Card c = new Card ();
						c.card = card;
						c.trans = getCardTransform (card);
						c.trans.SetAsLastSibling ();
						c.trans.localPosition = m_transform_stock.localPosition;
						c.tarPos = c.trans.localPosition;
						m_stock.Add (c);
						m_vecAllCard.Add (c);
					}
					// Each tableau entry is a pair of card value and 1 for face up; positions are
					// computed after the whole column is rebuilt because getTableauPos spaces each
					// card by the face of the one above it.
					for(int i=0;i<FC_Size_Tableaus;i++)
					{
						List<int> tableauCards = buff.ReadIntVector ();
						for(int j=0;j<tableauCards.Count;j+=2)
						{
							int card = tableauCards[j];
							bool isFlip = 1==tableauCards[j+1];
							Card c = new Card ();
							c.card = card;
							c.trans = getCardTransform (card);
							c.flip(isFlip,false);
							c.trans.SetAsLastSibling ();
							m_tableaus[i].Add (c);
							m_vecAllCard.Add (c);
						}
						vectorArr pos = getTableauPos (i);
						for(int j=0;j<m_tableaus[i].Count;j++)
						{
							Card c = m_tableaus [i] [j];
							c.trans.localPosition = pos [j];
							c.tarPos = c.trans.localPosition;
						}
					}
					Global.getInstance ().m_gameCode = buff.ReadInt ();
					m_labelCode.text = Global.getInstance ().m_gameCode.ToString ();
					m_score = buff.ReadString ();
					m_labelScore.text = m_score;
					// Time is saved as whole seconds, so a resumed clock restarts on a whole
					// second.
					m_time = buff.ReadInt ();
					int time = (int)m_time;
					m_labelTime.text = string.Format("{0}:{1:D2}", time / 60, time % 60);
					m_movesUsed = buff.ReadString ();
					m_labelMoves.text = m_movesUsed;
					m_gameLeastDrawCardsOnce = buff.ReadInt ();
					m_moves = buff.ReadStringVector ();
					m_state = eState.State_Playing;
					if(m_vecAllCard.Count!=m_transform_card.childCount)
					{
						Global.getInstance ().genGameCodeAndSet (Global.eGameCodeType.EGCT_Easy);
						reset ();
					}
					else
					{
						refreshStatusMenu ();
					}
				}
				// Layout, background and volume preferences are applied after both a load and a
				// fresh deal.
				bool isLeftHand = 1==PlayerPrefs.GetInt ("LeftHand",0);
				if(isLeftHand)
				{
					changeLayout (true);
				}
				int tableBg = PlayerPrefs.GetInt ("TableBg");
				if(tableBg>0)
				{
					changeBg (tableBg);
				}
				AudioListener.volume = PlayerPrefs.GetFloat ("Sfx",1);
			} 
			catch (Exception) 
			{
				Global.getInstance ().genGameCodeAndSet (Global.eGameCodeType.EGCT_Easy);
				reset ();
			}
		}
		
		// Update is called once per frame
		void Update () {
			// Escape first runs the newest registered back callback; with none, a second Escape
			// within 3 seconds saves and quits, and the first one shows an exit toast lifted by 88
			// when the status panel is up.
			if (Input.GetKeyDown (KeyCode.Escape))   
			{
				List<Utility.EscapeKeyCallback> callbacks = Utility.myEscapeCallbacks;
				if (callbacks.Count > 0) {
					callbacks [callbacks.Count - 1] ();
				}
				else if (m_isExitPressed) {
					save ();
					Application.Quit ();
				} else {
					m_isExitPressed = true;
					Invoke ("exitTimer", 3);
					m_toast.show (Global.getInstance ().getString ("Exit"),m_statusPanel.mIsUp?88:0);
				}
			}
			// Cleared every frame so rollBack can run again next frame.
			m_rollBackRestrictor = false;

			// On phones one finger drives a drag: the first touch that begins where checkRaycast
			// passes claims m_touchId, and only that finger's Moved, Ended or Canceled phases
			// reach touchMoved and touchEnded.
			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
				foreach (Touch touch in Input.touches) {
					if (m_touchId == -1 && touch.phase == TouchPhase.Began&&checkRaycast(touch.position)) {
						m_touchId = touch.fingerId;
						m_lastTouch_touch = touch.position;
						touchBegan (touch.position);
					}
					if (m_touchId == touch.fingerId) {
						if (touch.phase == TouchPhase.Moved) {
							Vector2 deltaPos = touch.position - m_lastTouch_touch;
							if (deltaPos != Vector2.zero) {
								touchMoved (touch.position, deltaPos);	
								m_lastTouch_touch = touch.position;
							}
						} else if (touch.phase == TouchPhase.Ended) {
							m_touchId = -1;
							touchEnded (touch.position);
						} else if (touch.phase == TouchPhase.Canceled) {
							m_touchId = -1;
							touchEnded (touch.position);
						}
					}
				}
			} else {
				// The mouse path mirrors the touch path, with m_isMouseBegan as the claim flag and
				// the last mouse position for deltas.
				if (Input.GetMouseButtonDown (0)) {
					Vector2 pos = new Vector2 (Input.mousePosition.x, Input.mousePosition.y);
					if(!m_isMouseBegan && checkRaycast (pos))
					{
						m_isMouseBegan = true;
						m_lastTouch_mouse = Input.mousePosition;
						touchBegan (pos);
					}
				} 
				else if (Input.GetMouseButton (0)) 
				{
					if(m_isMouseBegan)
					{
						Vector3 mouseDelta = Input.mousePosition - m_lastTouch_mouse;
						Vector2 deltaPos = new Vector2 (mouseDelta.x, mouseDelta.y);
						if (deltaPos != Vector2.zero) {
							touchMoved (new Vector2 (Input.mousePosition.x, Input.mousePosition.y), deltaPos);	
							m_lastTouch_mouse = Input.mousePosition;
						}
					}
				} 
				else if (Input.GetMouseButtonUp (0)) 
				{
					if(m_isMouseBegan)
					{
						touchEnded (new Vector2 (Input.mousePosition.x, Input.mousePosition.y));
						m_isMouseBegan = false;
					}
				}
			}
			if(m_state==eState.State_Playing || m_state == eState.State_AutoCom)
			{
				// Auto hinting needs Playing state, nothing held or already hinted, the stock not
				// glowing, and a hint delay of at most 10 seconds; stopAllHintGlows resets the
				// timer.
				if(m_state==eState.State_Playing && m_lastHasAnyMove && m_vecCardSel.Count==0 && m_hintingCards.Count==0 &&
					!m_stockHintGlow.mHintGlow.gameObject.activeInHierarchy && Global.getInstance ().hintDelay <= 10)
				{
					m_hintTimer += Time.deltaTime;
					if (m_hintTimer > Global.getInstance ().hintDelay) 
					{
						m_lastHasAnyMove=hintGlow (true);
					}
				}
				m_scoreTimer += Time.deltaTime;
				if (m_scoreTimer >= 8) 
				{
					m_scoreTimer = 0f;
					m_scoreCount = 0;
				}
				// The clock and the win check pause while any escape-callback panel is open, and
				// the win check also waits for m_timeCanCount.
				if (m_timeCanCount && Utility.myEscapeCallbacks.Count == 0) 
				{
					m_time += Time.deltaTime;
					int time = (int)m_time;
					m_labelTime.text = string.Format("{0}:{1:D2}", time / 60, time % 60);
					int cardsInFoundations = 0;
					for(int i=0;i<FC_Size_Foundations;i++)
					{
						cardsInFoundations += m_foundations [i].Count;
					}
					// With all 52 cards in foundations the game is saved while the state still
					// allows saving, then the win animation starts.
					if (cardsInFoundations >= 52) 
					{
						save ();
						m_state = eState.State_Winning;
						m_winningDt = 0;
						m_winActFlag = false;
						moveStatus (false);
						m_winningEffect.show ();
						m_vecReverseFoundation.Clear ();
						// Walks foundations from last to first and each from top to bottom,
						// lighting every card.
						for(int i=FC_Size_Foundations-1;i>=0;i--)
						{
							cardArr foundation = m_foundations [i];
							for(int j=foundation.Count-1;j>=0;j--)
							{
								Card c = foundation [j];
								c.hintGlow (true);
								m_vecReverseFoundation.Add (c);
							}
						}
					}
				}
			}
			////////////////////////////////////////
			////                Winning Part
			////////////////////////////////////////
			if(m_state==eState.State_Winning)
			{
				// The win animation has three phases by elapsed time: up to 2 s plays the victory
				// sound once, 2 to 6 s flies the cards into a turning ring, and after 6 s runs the
				// winning effect and then repeated jump rounds. m_winActFlag records whether the
				// current phase's one-time step has run.
				m_winningDt += Time.deltaTime;
				if(m_winningDt<=2f)
				{
					if(!m_winActFlag)
					{
						m_winActFlag = true;
						m_audioSource.PlayOneShot (m_audioClip_victory,0.4f);
					}
				}
				else if(m_winningDt<=6f)
				{
					if(m_winActFlag)
					{
						m_winActFlag = false;
						// The four points form a diamond; foundation i lays its cards along the
						// segment between point i+1 and point i, indices taken mod 4.
						Vector2 leftPos   = new Vector2 (-230,0);
						Vector2 rightPos  = new Vector2 (230,0);
						Vector2 topPos    = new Vector2 (0,330);
						Vector2 bottomPos = new Vector2 (0,-330);
						List<Vector2> foundationsTarPoss = new List<Vector2> ();
						foundationsTarPoss.Add (leftPos);
						foundationsTarPoss.Add (topPos);
						foundationsTarPoss.Add (rightPos);
						foundationsTarPoss.Add (bottomPos);
						float delayTime = 0.01f;
						float duration  = 0.8f;
						m_vecRotation.Clear ();
						m_rotationInterval = 0.8f;
						for(int i=0;i<FC_Size_Foundations;i++)
						{
							cardArr foundation = m_foundations [i];
							Vector2 tarPos  = foundationsTarPoss[i%4];
							Vector2 nextPos = foundationsTarPoss[(i+1)%4];
							for(int j=foundation.Count-1;j>=0;j--)
							{
								Card c = foundation [j];
								// Each card starts 0.02 s after the one before and each foundation
								// adds 0.2 s more, so the bottom card of foundation 3, set up
								// last, has the largest delay and finishes last; its completion
								// starts cardsRotationEt.
								delayTime+=0.02f;
								Sequence seq = DOTween.Sequence ();
								// Vector2.Lerp clamps t to 0..1, so for a 13-card foundation the
								// first leg, with t at least 30/14, ends at tarPos; the second leg
								// then settles card j at (j+1)/(n+1) along the segment, e.g. 13/14
								// for the top card of a full foundation.
								seq.Append (c.trans.DOLocalMove (Vector2.Lerp(nextPos,tarPos,(j+1)/(float)(foundation.Count+1)*30f), duration).SetDelay(delayTime).SetEase(Ease.OutSine));
								seq.Append (c.trans.DOLocalMove (Vector2.Lerp (nextPos, tarPos, (j+1) / (float)(foundation.Count + 1)), duration).SetEase (Ease.OutSine));
								if(i==3&&j==0)
								{
									seq.OnComplete (delegate() {
										cardsRotationEt();
									});
								}
								m_vecRotation.Add (c);
							}
							delayTime+=0.2f;
						}
					}
				}
				else
				{
					// Phase three waits until the player taps while the continue prompt shows;
					// touchBegan then sets isOver and clears m_winActFlag, and each round throws
					// every card again.
					if(!m_winActFlag)
					{
						m_winActFlag = true;
						if(m_winningEffect.isActive() && !m_winningEffect.isConShowing)
						{
							m_winningEffect.showContinue();
						}
						if(m_winningEffect.isOver)
						{
							float delayTime = 0.01f;
							float duration  = 1f;
							m_winJumpLeft = !m_winJumpLeft;
							// Rounds alternate sides: cards start just past the top-left or
							// top-right corner of the screen and bounce diagonally down and
							// inward.
							Vector2 from= new Vector2((m_winJumpLeft ? -Screen.width / 2 - m_transform_card.rect.size.x : Screen.width / 2),Screen.height/2+m_transform_card.rect.size.y);
							m_jumpSeqTweens.Clear ();
							for(int i=0;i<m_vecReverseFoundation.Count;i++)
							{
								Card c = m_vecReverseFoundation [i];
								c.trans_cardF.GetComponent<Image> ().color = new Color(Color.white.r, Color.white.g, Color.white.b, 1f);
								c.trans.localPosition = from;
								c.trans.eulerAngles = Vector3.zero;
								c.trans.DOKill (false);
								delayTime+=0.08f;
								Sequence seq = DOTween.Sequence ();
								// Nine relative jumps of one eighth of the screen each; only the
								// first carries the per-card delay, spaced 0.08 s apart.
								for(int j=0;j<9;j++)
								{
									seq.Append (c.trans.DOLocalJump (new Vector2 (m_winJumpLeft ? Screen.width / 8 : -Screen.width / 8, -Screen.height / 8), 200f, 1, duration).SetRelative (true).SetEase(Ease.Linear));
									if(j==0)
									{
										seq.SetDelay (delayTime);
									}
								}
								// Clearing m_winActFlag when the last card's sequence ends lets
								// the next frame start a new round.
								if(i==m_vecReverseFoundation.Count-1)
								{
									seq.OnComplete (delegate() {
										m_winActFlag = false;
									});
								}
								m_jumpSeqTweens.Add (seq);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Moves every ring card toward the position the next card has when the round starts, so
		/// the ring turns one step per round, and the last card's completion starts the next round.
		/// The step time shrinks by 4% a round down to 0.1 s; from 0.8 s the floor is reached after
		/// 51 rounds.
		/// </summary>
		void cardsRotationEt()
		{
			for(int i=0;i<m_vecRotation.Count;i++)
			{
				Card c = m_vecRotation [i];
				Card next = m_vecRotation [(i+1)%(m_vecRotation.Count)];
				if (i == m_vecRotation.Count - 1) 
				{
					c.trans.DOLocalMove (next.trans.localPosition, m_rotationInterval).SetEase(Ease.Linear).OnComplete(delegate() {
						cardsRotationEt();
					});
				} 
				else 
				{
					c.trans.DOLocalMove (next.trans.localPosition, m_rotationInterval).SetEase(Ease.Linear);
				}
			}
			m_rotationInterval *= 0.96f;
			if(m_rotationInterval<0.1f)
			{
				m_rotationInterval = 0.1f;
			}
		}

		/// <summary>
		/// bgIndex must be a valid index into mPanelBgs; Start applies it only for values above 0.
		/// </summary>
		public void changeBg(int bgIndex)
		{
			m_cardPanel.sprite = mPanelBgs [bgIndex];
		}

		/// <summary>
		/// Saves the preference and, when the current layout differs, mirrors foundations, stock
		/// and waste across x = 0 and snaps their cards there; tableaus stay in place. The current
		/// side is read from foundation 0, a positive x counting as left-handed.
		/// </summary>
		public void changeLayout(bool isLeftHand)
		{
			PlayerPrefs.SetInt ("LeftHand",isLeftHand?1:0);
			bool isCurLeftHand = m_transform_foundations [0].localPosition.x > 0;
			if (isCurLeftHand != isLeftHand) 
			{
				for (int i = 0; i < m_transform_foundations.Length; i++) 
				{
					RectTransform foundation = m_transform_foundations [i];
					foundation.localPosition = new Vector2 (-foundation.localPosition.x, foundation.localPosition.y);
					foreach (Card c in m_foundations[i]) 
					{
						c.trans.localPosition = foundation.localPosition;
						c.tarPos = foundation.localPosition;
					}
				}
				m_transform_stock.localPosition = new Vector2 (-m_transform_stock.localPosition.x, m_transform_stock.localPosition.y);
				foreach(Card c in m_stock)
				{
					c.trans.localPosition = m_transform_stock.localPosition;
				}
				m_transform_waste.localPosition = new Vector2 (-m_transform_waste.localPosition.x, m_transform_waste.localPosition.y);
				syncWastes (true);
			}
		}

		/// <summary>
		/// Ends the 3-second window in which a second Escape quits.
		/// </summary>
		void exitTimer()
		{
			m_isExitPressed = false;
		}

		/// <summary>
		/// Empties every pile and resets score, clock, moves, combo, draw and hint counters; the
		/// card objects stay under m_transform_card for the next deal.
		/// </summary>
		public void clearCardAndStatus()
		{
			m_waste.Clear ();
			m_stock.Clear ();
			for(int i=0;i<FC_Size_Foundations;i++)
			{
				m_foundations [i].Clear ();
			}
			for(int i=0;i<FC_Size_Tableaus;i++)
			{
				m_tableaus [i].Clear ();
			}
			m_vecAllCard.Clear ();
			m_flingIndex = 0;
			m_scoreTimer = 0f;
			m_scoreCount = 0;
			m_harpCount = 0;
			m_drawCardSeq = 0;
			m_moves.Clear ();
			m_hintTimer = 0f;
			m_winningEffect.hide ();

			m_score = "0";
			m_labelScore.text = m_score;
			m_time = 0f;
			m_labelTime.text = "0:00";
			m_movesUsed = "0";
			m_labelMoves.text = m_movesUsed;
			m_timeCanCount = false;
			m_autoComHasChecked = false;
			stopAllHintGlows ();
			refreshStatusMenu ();
		}

		/// <summary>
		/// The play button shows until the auto-complete offer is made, the auto-complete button
		/// only after it while playing, and undo is enabled only while playing with a recorded
		/// move.
		/// </summary>
		void refreshStatusMenu()
		{
			m_btnPlay.SetActive(!m_autoComHasChecked);
			m_btnAutoCom.SetActive(m_state==eState.State_Playing && m_autoComHasChecked);
			m_btnUndo.GetComponent<Button> ().interactable = m_state == eState.State_Playing && m_moves.Count > 0;
		}

		/// <summary>
		/// Returns true only when every UI element hit by both raycasters is tagged "Card", or
		/// nothing is hit, so a press on a button or panel never starts a card touch; m_GR_top is
		/// checked only after m_GR passes.
		/// </summary>
		bool checkRaycast(Vector2 screenPos)
		{
			bool result = true;
			PointerEventData p = new PointerEventData(null);
			p.position = screenPos;
			List<RaycastResult> list = new List<RaycastResult>();
			m_GR.Raycast(p, list);
			foreach (RaycastResult raycastResult in list)
			{
				if(raycastResult.gameObject.tag!="Card")
				{
					result = false;
					break;
				}
			}
			if (result) {
				PointerEventData p_top = new PointerEventData (null);
				p_top.position = screenPos;
				List<RaycastResult> list_top = new List<RaycastResult> ();
				m_GR_top.Raycast (p_top, list_top);
				foreach (RaycastResult raycastResult in list_top)
				{
					if(raycastResult.gameObject.tag!="Card")
					{
						result = false;
						break;
					}
				}
			}
			return result;
		}





		/// <summary>
		/// Adds the single held card to the foundation list and sets its target; the caller removes
		/// it from its source and moveAndFreeSelCards animates it. A card already on top of a
		/// foundation earns nothing and marks the move as foundation-to-foundation. Any move here
		/// resets m_drawCardSeq.
		/// </summary>
		void moveSelCardToFoundation(int foundationIndex)
		{
			if(m_vecCardSel.Count==1)
			{
				Card c = m_vecCardSel [0];
				if(cardInFoundationIndex(c.card)==-1)
				{
					m_scoreThisMove = kStepScore_ToFoundation;
				}
				else
				{
					m_isFromFoundationToFoundation = true;
				}
				m_foundations[foundationIndex].Add(c);
				c.tarPos = m_transform_foundations [foundationIndex].localPosition;
				m_drawCardSeq = 0;
			}
		}

		/// <summary>
		/// Appends all held cards to the column: the first takes the free slot below the last card,
		/// the rest follow 42 apart. Example: a column at y0 with two face-down cards and one
		/// face-up card has slots y0, y0-18, y0-36, y0-78, so the first held card goes to y0-78 and
		/// the next to y0-120. From the waste this scores +5, from a foundation -15.
		/// </summary>
		void moveSelCardsToTableau(int tableauX)
		{
			if (m_vecCardSel.Count > 0) 
			{
				Card firstC = m_vecCardSel [0];
				cardArr tableau = m_tableaus [tableauX];
				vectorArr pos = getTableauPos (tableauX);
				firstC.tarPos = pos [pos.Count - 1];
				if (cardInWasteIndex (firstC.card) != -1) 
				{
					m_scoreThisMove = kStepScore_WasteToTableau;
				} 
				else if(cardInFoundationIndex(firstC.card)!=-1)
				{
					m_scoreThisMove = kStepScore_FoundationToTableau;
				}
				for (int i = 0; i < m_vecCardSel.Count; i++) 
				{
					if (i > 0) 
					{
						m_vecCardSel [i].tarPos = m_vecCardSel [i - 1].tarPos + new Vector2 (0, -kCardSpace);
					}
					tableau.Add (m_vecCardSel [i]);
				}
				m_drawCardSeq = 0;
			}
		}

		bool isTransformTweening(Transform trans)
		{
			return DOTween.IsTweening (trans);
		}

		/// <summary>
		/// Only the top card of each foundation is matched; a card lower in a foundation gives -1.
		/// </summary>
		int cardInFoundationIndex(int card)
		{
			int index = -1;
			for (int i = 0; i < FC_Size_Foundations; i++) 
			{
				int sz = m_foundations [i].Count;
				if (sz > 0 && card == m_foundations [i] [sz - 1].card) 
				{
					index = i;
					break;
				}
			}
			return index;
		}

		/// <summary>
		/// Matches any waste position, not only the top.
		/// </summary>
		int cardInWasteIndex(int card)
		{
			int index = -1;
			for (int i = 0; i < m_waste.Count; i++) 
			{
				if (m_waste [i].card == card) 
				{
					index = i;
					break;
				}
			}
			return index;
		}

		/// <summary>
		/// Scans columns left to right and rows top down; the inner break plus the outer check stop
		/// at the first match.
		/// </summary>
		IntVector2 cardInTableauIndex(int card)
		{
			IntVector2 result = new IntVector2 (-1, -1);
			for (int i = 0; i < FC_Size_Tableaus; i++) 
			{
				for (int j = 0; j < m_tableaus [i].Count; j++) 
				{
					if (card == m_tableaus [i] [j].card) 
					{
						result.x = i;
						result.y = j;
						break;
					}
				}
				if (result.x >= 0 && result.y >= 0) {
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// True when the card and every card below it descend by one rank with alternating colour,
		/// e.g. 9h, 8s, 7d; false for 9h, 8d or for index (-1,-1). A column's last card alone is
		/// true.
		/// </summary>
		bool isCardInTableauInSeq(IntVector2 tableauIndex)
		{
			bool result = true;
			if (tableauIndex.x >= 0 && tableauIndex.y >= 0) 
			{
				cardArr tableau = m_tableaus [tableauIndex.x];
				int card = tableau[tableauIndex.y].card;
				for (int i = tableauIndex.y + 1; i < tableau.Count; i++) 
				{
					int next = tableau [i].card;
					if (getSymbol(next) == getSymbol(card) - 1 && isSuitVary (card, next)) 
					{
						card = next;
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
		/// Picks the face-up, non-animating card under the point with the highest getPriority. A
		/// waste hit always takes the top waste card, a foundation hit counts only for the top
		/// card, and a column hit takes the card with all cards below it if they form a run. Held
		/// cards are raised to draw on top. During Winning, a tap while the continue prompt shows
		/// ends the effect and opens the winning panel.
		/// </summary>
		void touchBegan(Vector2 screenPos)
		{
			Debug.Log ("touchBegan" + screenPos);
			// Any touch starts or resumes the game clock.
			m_timeCanCount = true;
			m_touchMoved = false;
			m_touchOriPos = screenPos;
			if (m_state == eState.State_Playing) {
				Card selCard = null;
				foreach (Card c in m_vecAllCard) 
				{
					if (!isTransformTweening (c.trans) && RectTransformUtility.RectangleContainsScreenPoint (c.trans, screenPos, m_camera)) 
					{
						if (selCard == null || c.getPriority () > selCard.getPriority ()) 
						{
							if (c.isFront) {
								selCard = c;
							}
						}
					}
				}
				if (selCard != null) 
				{
					Debug.Log (Utility.boundingRect (selCard.trans) + " " + selCard.trans.localPosition);
					if (cardInWasteIndex (selCard.card) != -1) 
					{
						m_vecCardSel.Add (m_waste [m_waste.Count - 1]);
					}
					else if(cardInFoundationIndex(selCard.card)!=-1)
					{
						m_vecCardSel.Add(selCard);
					}
					else 
					{
						IntVector2 iT = cardInTableauIndex (selCard.card);
						if (isCardInTableauInSeq (iT)) 
						{
							cardArr tableau = m_tableaus [iT.x];
							for (int i = iT.y; i < tableau.Count; i++) 
							{
								m_vecCardSel.Add (tableau [i]);
							} 
						}
					}
				}
				foreach (Card c in m_vecCardSel) 
				{
					c.trans.SetAsLastSibling ();
				}
				stopAllHintGlows ();
			}
			else if(m_state==eState.State_Winning)
			{
				if(m_winningEffect.isActive() && !m_winningEffect.isOver && m_winningEffect.isConShowing)
				{
					m_winningEffect.isOver = true;
					m_winActFlag = false;
					m_winningPanel.show (int.Parse (m_score), (int)m_time, int.Parse (m_movesUsed),m_gameLeastDrawCardsOnce);
				}
			}
		}

		/// <summary>
		/// Also resets m_hintTimer and m_lastHasAnyMove so auto hinting can run again after the
		/// delay.
		/// </summary>
		void stopAllHintGlows()
		{
			if(m_hintingCards.Count>0)
			{
				foreach (Card c in m_hintingCards) 
				{
					c.hintGlow (false);
				}
				m_hintingCards.Clear ();
			}
			m_stockHintGlow.hintGlow (false);
			m_hintTimer = 0;
			m_lastHasAnyMove = true;
		}

		/// <summary>
		/// The delta is rescaled from screen pixels to a 640 by 1136 reference, e.g. on a 1080-wide
		/// screen a 27-pixel move becomes 16 units. The 9-pixel drag threshold uses raw screen
		/// pixels from where the touch began.
		/// </summary>
		void touchMoved(Vector2 screenPos,Vector2 deltaPos)
		{
			deltaPos.x *= 640f/Screen.width;
			deltaPos.y *= 1136f/Screen.height;
			Debug.Log ("touchMove" + deltaPos);

			if (Vector2.Distance (screenPos, m_touchOriPos) > 9) {
				m_touchMoved = true;
			}

			if (m_vecCardSel.Count > 0) 
			{
				foreach (Card c in m_vecCardSel) 
				{
					Vector3 curPos = c.trans.localPosition;
					curPos = new Vector3 (curPos.x + deltaPos.x, curPos.y + deltaPos.y, curPos.z);
					c.trans.localPosition = curPos;	
				}
			}
		}

		/// <summary>
		/// Decides where the held cards go. A tap tries a foundation first, for a single card not
		/// already in one, then a fitting column. A drag picks, among fitting columns whose target
		/// rect overlaps the card, the one giving the smallest union with it, and only then tries
		/// foundations the same way. Afterwards the source pile is trimmed, the move is recorded
		/// and the cards animate to their targets.
		/// </summary>
		void touchEnded(Vector2 screenPos)
		{
			Debug.Log ("touchEnded" + screenPos);
			if (m_vecCardSel.Count == 0) 
			{
				// A plain tap with nothing held toggles the status panel.
				if(!m_touchMoved && m_state == eState.State_Playing)
				{
					moveStatus (!m_statusPanel.mIsUp);
				}
			}
			else
			{
				m_scoreThisMove = 0;
				cardArr lastCardSel = new cardArr ();
				m_isFromFoundationToFoundation = false;
				bool singleCard = (1 == m_vecCardSel.Count);
				Card     selCard  = m_vecCardSel [0];
				int      iW       = cardInWasteIndex (selCard.card);
				int      iF       = cardInFoundationIndex (selCard.card);
				IntVector2 iT     = cardInTableauIndex (selCard.card);
				int      fitFoundation = -1;
				if (singleCard) 
				{
					fitFoundation = canCardMoveToFoundationIndex (selCard);
				}
				List<int> fitTableaus = canCardMoveToTableauIndex (selCard);
				bool moved = false;
				if (!m_touchMoved) 
				{
					if (fitFoundation >= 0 && iF==-1) 
					{
						moved = true;
						moveSelCardToFoundation (fitFoundation);
					} 
					else if (fitTableaus.Count>0) 
					{
						moved = true;
						// Prefers the first fitting non-empty column, e.g. fitTableaus [2, 5] with
						// column 2 empty and column 5 not picks 5; with both empty it picks 2.
						int firstNonEmpty = 0;
						for (int i = 0; i < fitTableaus.Count; i++) 
						{
							if (m_tableaus [fitTableaus [i]].Count > 0) {
								firstNonEmpty = i;
								break;
							}
						}
						moveSelCardsToTableau(fitTableaus[firstNonEmpty]);
					}
					if (moved) 
					{
						m_audioSource.PlayOneShot (m_audioClips_flingcard[0]);
					}
				} 
				else 
				{
					int maxTableauIdx = -1;
					double maxRatio = 0;
					Rect selCardRect = Utility.boundingRect (selCard.trans);
					for (int i = 0; i < fitTableaus.Count; i++) 
					{
						Rect targetRect = Rect.zero;
						cardArr tableau = m_tableaus [fitTableaus[i]];
						int topCard = -1;
						if (tableau.Count == 0) 
						{
							targetRect = Utility.boundingRect (m_transform_tableaus [fitTableaus[i]]);
						} 
						else 
						{
							Card c = tableau [tableau.Count - 1];
							topCard = c.card;
							targetRect = Utility.boundingRect (c.trans);
						}
						if (selCardRect.Overlaps (targetRect)) 
						{
							bool fits = false;
							if (topCard == -1 || (getSymbol (selCard.card) == getSymbol (topCard) - 1 && isSuitVary (topCard, selCard.card))) 
							{
								fits = true;
							}
							if (fits) 
							{
								Rect unionRect = Utility.unionRect (selCardRect, targetRect);
								// A smaller union area means a closer overlap, so a card dropped
								// squarely on a target gives the largest ratio.
								double ratio = 1 / (unionRect.size.x * unionRect.size.y);
								if(ratio>maxRatio)
								{
									maxRatio = ratio;
									maxTableauIdx = fitTableaus [i];
								}
							}
						}
					}
					if (maxTableauIdx >= 0)
					{
						moved = true;
						moveSelCardsToTableau (maxTableauIdx);
					}
					else if(!moved && singleCard)
					{
						int maxFoundationsIdx = -1;
						maxRatio = 0;
						for(int i=0;i<FC_Size_Foundations;i++)
						{
							List<Card> foundation = m_foundations [i];
							Rect targetRect = Utility.boundingRect (m_transform_foundations [i]);
							if(selCardRect.Overlaps (targetRect))
							{
								bool fits = false;
								if (foundation.Count == 0)
								{
									if(getSymbol(selCard.card)==1)
									{
										fits = true;
									}
								}
								else
								{
									int topCard = foundation [foundation.Count - 1].card;
									if (getSuit (topCard) == getSuit (selCard.card) && getSymbol (selCard.card) == getSymbol (topCard) + 1)
									{
										fits = true;
									}
								}
								if (fits) 
								{
									Rect unionRect = Utility.unionRect (selCardRect, targetRect);
									double ratio = 1 / (unionRect.size.x * unionRect.size.y);
									if(ratio>maxRatio)
									{
										maxRatio = ratio;
										maxFoundationsIdx = i;
									}
								}
							}
						}
						if(maxFoundationsIdx!=-1)
						{
							moved = true;
							moveSelCardToFoundation (maxFoundationsIdx);
						}
					}
					if (moved) 
					{
						m_audioSource.PlayOneShot (m_audioClip_dropcard);
					}
				}
				// Record formats are "card iF f" from a foundation, "card iW w" from the waste and
				// "card (x,y)count wasFront t" from a column, where wasFront prints as True or
				// False for the face of the uncovered card before it is turned. Removal from the
				// source runs after the card was added to its destination and uses indices found
				// before the move.
				if (moved) 
				{
					string move = string.Format ("{0}", selCard.card);
					move += " ";
					if (iF != -1) 
					{  
						m_foundations [iF].RemoveAt (m_foundations [iF].Count - 1);
						// Taking a card off a foundation also resets the combo.
						m_scoreTimer = 0f;
						m_scoreCount = 0;
						move += string.Format ("{0} f", iF);
					}
					else if (iW != -1) 
					{
						m_waste.RemoveAt (m_waste.Count - 1);
						syncWastes (true);  
						move += string.Format ("{0} w", iW);
					}
					else if(iT.x!=-1 && iT.y!=-1)
					{
						cardArr tableau = m_tableaus [iT.x];
						foreach(Card c in m_vecCardSel)
						{
							tableau.Remove (c);
						}
						bool wasFront = false;
						if (tableau.Count > 0) 
						{
							wasFront = tableau [tableau.Count - 1].isFront;
							// The newly uncovered card is always turned face up, scoring +5 only
							// when it was face down.
							tableau [tableau.Count - 1].flip (true, true);
							if (!wasFront) 
							{
								m_scoreThisMove += kStepScore_TurnTableauCard;
							}
						}
						move += string.Format ("({0},{1}){2} {3} t", iT.x, iT.y, m_vecCardSel.Count, wasFront);
					}
					m_moves.Add (move);
				} 
				else 
				{
					// A rejected move is flagged like a foundation-to-foundation move so it adds
					// no move count; the cards return to their unchanged tarPos, and a tapped
					// selection also shakes.
					m_audioSource.PlayOneShot (m_audioClip_error,0.2f);
					m_isFromFoundationToFoundation = true;
					if (!m_touchMoved) 
					{
						lastCardSel.AddRange (m_vecCardSel);
					}
				}
				if (!m_isFromFoundationToFoundation) 
				{
					addOneMove ();
				}
				// The shakes start after the return tweens, and each shake's completion snaps its
				// card to tarPos.
				moveAndFreeSelCards();
				addScore (m_scoreThisMove);
				foreach (Card selC in lastCardSel) 
				{
					selC.trans.DOPunchPosition (new Vector2(20,0), 0.3f, 30).SetEase(Ease.InOutBounce).OnComplete(delegate() {
						selC.trans.localPosition = selC.tarPos;
					});
				}
				checkAutoCom ();
				refreshStatusMenu ();
				stopAllHintGlows();
			}
		}

		void checkAutoCom()
		{
			// The auto-complete offer appears as soon as no tableau card is face down, and again
			// after an undo has turned one back.
			if (!m_autoComHasChecked) 
			{
				bool allFaceUp = true;
				foreach (List<Card> tab in m_tableaus) 
				{
					foreach (Card c in tab) 
					{
						if (!c.isFront) 
						{
							allFaceUp = false;
							break;
						}
					}
					if (!allFaceUp) 
					{
						break;
					}
				}
				if (allFaceUp) 
				{
					m_autoComHasChecked = true;
					List<string> titles = new List<string> ();
					titles.Add (Global.getInstance().getString ("AutoCom"));
					m_bottomMenu.show (titles, autoComBottomMenuCB, Global.getInstance().getString ("AutoComTitle"), false);
				}
			}
		}

		/// <summary>
		/// Only the auto-complete title starts auto-complete; any other button is ignored.
		/// </summary>
		private void autoComBottomMenuCB(string btnName)
		{
			if (btnName == Global.getInstance ().getString ("AutoCom")) 
			{
				autoCom ();
			}
		}

		/// <summary>
		/// Starts from Playing only; autoComSch then reschedules itself every step.
		/// </summary>
		public void autoCom()
		{
			if(m_state==eState.State_Playing)
			{
				m_state = eState.State_AutoCom;
				Invoke ("autoComSch", 0.2f);
			}
		}

		public void btnSfx()
		{
			m_audioSource.PlayOneShot (m_audioClip_btn);
		}

		/// <summary>
		/// Makes one step per call: the first column whose last card fits a foundation, otherwise
		/// the top waste card, otherwise a draw through drawCards(true) retried after 0.1 s. It
		/// stops once all 52 cards are in foundations, and Update detects the win. These steps add
		/// to the move count and score but not to m_moves.
		/// </summary>
		void autoComSch()
		{
			bool moved = false;
			foreach (List<Card> tab in m_tableaus) 
			{
				if (tab.Count > 0) 
				{
					Card c = tab [tab.Count-1];
					int fitFoundation = canCardMoveToFoundationIndex (c);
					if (fitFoundation != -1) 
					{
						c.trans.SetAsLastSibling ();
						m_vecCardSel.Add (c);
						moveSelCardToFoundation (fitFoundation);
						tab.Remove (c);
						moveAndFreeSelCards ();
						addOneMove ();
						addScore (m_scoreThisMove);
						Invoke ("autoComSch", 0.2f);
						moved = true;
						break;
					}
				}
			}
			if(!moved && m_waste.Count>0)
			{
				Card c = m_waste [m_waste.Count - 1];
				int fitFoundation = canCardMoveToFoundationIndex (c);
				if (fitFoundation != -1) 
				{
					c.trans.SetAsLastSibling ();
					m_vecCardSel.Add (c);
					moveSelCardToFoundation (fitFoundation);
					m_waste.Remove (c);
					moveAndFreeSelCards ();
					addOneMove ();
					addScore (m_scoreThisMove);
					Invoke ("autoComSch", 0.2f);
					moved = true;
				}
			}
			if(!moved)
			{
				int cardsInFoundations = 0;
				foreach(List<Card> foundation in m_foundations)
				{
					foreach(Card c in foundation)
					{
						cardsInFoundations++;
					}
				}
				if(cardsInFoundations>=52)
				{
					return;
				}
				drawCards (true);
				Invoke ("autoComSch", 0.1f);
			}
		}

		/// <summary>
		/// The move count is stored as a string, so each increment parses and rewrites it.
		/// </summary>
		void addOneMove()
		{
			int movesUsed = int.Parse (m_movesUsed);
			movesUsed++;
			m_movesUsed = movesUsed.ToString ();
			m_labelMoves.text = m_movesUsed;
		}
        
		/// <summary>
		/// Negative totals clamp to 0, e.g. 60 - 100 stores 0 and the lost 40 is not kept.
		/// </summary>
		void addScore(int sPoints)
		{
			int score = int.Parse (m_score);
			score += sPoints;
			if (score < 0) {
				score = 0;
			}
			m_score = score.ToString ();
			m_labelScore.text = m_score;
		}
        
		/// <summary>
		/// Kills running tweens on each held card, sends it to tarPos over 0.2 s and back to scale
		/// 1, and runs cardMoveFin when it lands. The list is cleared at once, so each callback
		/// holds its own card.
		/// </summary>
		void moveAndFreeSelCards()
		{
			foreach (Card selcard in m_vecCardSel) 
			{
				selcard.trans.DOKill (false);
				selcard.trans.DOLocalMove (selcard.tarPos, 0.2f).SetEase (Ease.InOutSine).OnComplete (delegate() {
					cardMoveFin (selcard);
				});
				selcard.trans.DOScale (1f, 0.08f);
			}
			m_vecCardSel.Clear ();
		}

		/// <summary>
		/// A landing in a foundation, unless the move was foundation-to-foundation, plays a rising
		/// combo sound: m_scoreCount goes 1 to 10 and picks m_audioClips_score[m_scoreCount-1].
		/// Past 10 each landing raises m_harpCount; at 6 the harp plays alone and the count drops
		/// to -6, so with landings within 8 s of each other the 16th plays the harp, then every
		/// 12th. A suit-indexed particle effect spawns at the card.
		/// </summary>
		void cardMoveFin(Card movedCard)
		{
			bool reach = false;
			foreach(cardArr foundation in m_foundations)
			{
				reach = foundation.Contains (movedCard);
				if(reach)
				{
					break;
				}
			}
			if(reach && !m_isFromFoundationToFoundation)
			{
				m_scoreTimer = 0f;
				m_scoreCount++;
				if(m_scoreCount>kStepScore_ToFoundation)
				{
					m_scoreCount = kStepScore_ToFoundation;
					m_harpCount++;
				}
				else
				{
					m_harpCount = 0;
				}
				if(m_harpCount>=6)
				{
					m_audioSource.Stop ();
					m_audioSource.PlayOneShot (m_audioClip_harp);
					m_harpCount = -6;
				}
				else
				{
					m_audioSource.PlayOneShot (m_audioClips_score[m_scoreCount-1]);
				}
				GameObject go = Instantiate (m_parSys_foundations [movedCard.card >> 4], m_transform_card.parent);
				go.transform.localPosition = movedCard.trans.localPosition;
				go.transform.rotation = movedCard.trans.rotation;
				go.transform.localScale = movedCard.trans.localScale;
			}
		}

		public void moveStatus(bool isUp)
		{
			m_statusPanel.moveStatus(isUp);
		}

		/// <summary>
		/// Draws min(drawCardsOnce, stock size) cards from the end of m_stock onto the waste; with
		/// three per draw, stock [.., a, b, c] gives waste [.., c, b, a] with a on top. With the
		/// stock empty the waste is turned over into it for -100, and a toast appears when hintGlow
		/// finds nothing left. Both paths record "dc s", dc 0 meaning a turn-over. isThroughAutoCom
		/// lets autoComSch draw outside Playing.
		/// </summary>
		public void drawCards(bool isThroughAutoCom=false)
		{
			if (m_state == eState.State_Playing || isThroughAutoCom) 
			{
				if (m_waste.Count > 0 || m_stock.Count > 0) 
				{
					stopAllHintGlows ();
					m_audioSource.PlayOneShot (m_audioClips_flingcard [m_flingIndex++ % m_audioClips_flingcard.Length]);
					int dc = Global.getInstance().drawCardsOnce;
					// Keeps the smallest draw count used in this game.
					if (m_gameLeastDrawCardsOnce > dc) 
					{
						m_gameLeastDrawCardsOnce = dc;
					}
					int st = m_stock.Count;
					if (dc > st) 
					{
						dc = st;
					}
					if (dc > 0)
					{
						cardArr drawn = new cardArr ();
						for(int i=0;i<dc;i++)
						{
							Card c = m_stock[m_stock.Count-1-i];
							drawn.Add (c);
						}
						foreach (Card c in drawn) 
						{
							m_waste.Add (c);
							m_stock.Remove (c);
							c.trans.SetAsLastSibling ();
						}
						syncWastes (true);
						addOneMove ();
					} 
					else 
					{
						// The waste is turned over as a pile, so its first card drawn is drawn
						// first again.
						m_waste.Reverse ();
						foreach (Card c in m_waste) 
						{
							m_stock.Add (c);
						}
						m_waste.Clear ();
						addScore (kStepScore_WasteRecycle);
						foreach (Card c in m_stock) 
						{
							c.flip (false, false);
							c.trans.SetAsLastSibling ();
							c.tarPos = m_transform_stock.localPosition;
							c.trans.DOLocalMove (c.tarPos, 0.3f).SetEase (Ease.OutSine);
						}
						// hintGlow(false) checks for moves without lighting anything, and runs
						// before m_drawCardSeq is raised below.
						bool hasMove = hintGlow (false);
						if (!hasMove)
						{
							m_toast.show (Global.getInstance().getString ("NoAvailableMove"),m_statusPanel.mIsUp?88:0);
						}
					}
					string move = dc.ToString () + " s";
					m_moves.Add (move);
					refreshStatusMenu ();
					m_drawCardSeq++;
				}
			}
		}

		/// <summary>
		/// Reverses the newest record. For "s", dc &gt; 0 moves the top dc waste cards back face
		/// down, so waste [.., c, b, a] restores stock [.., a, b, c]; dc 0 moves the stock back
		/// into the waste reversed. Other tags read the card value and its source, find where the
		/// card is now and put it back. An undo also counts as a move unless the undone move was
		/// foundation-to-foundation.
		/// </summary>
		public void rollBack()
		{
			if (m_moves.Count > 0 && m_state == eState.State_Playing && !m_rollBackRestrictor) 
			{
				m_isFromFoundationToFoundation = false;
				m_autoComHasChecked = false;
				m_rollBackRestrictor = true;
				m_audioSource.PlayOneShot (m_audioClip_undo);
				m_scoreTimer = 0f;
				m_scoreCount = 0;
				m_scoreThisMove = 0;
				string move = m_moves [m_moves.Count - 1];
				string[] parts = move.Split (' ');
				if (parts.Length > 0)
				{
					string tag = parts [parts.Length - 1];
					if("s"==tag)
					{
						int dc = int.Parse (parts [0]);
						if (dc > 0) 
						{
							cardArr drawn = new cardArr ();
							for(int i=0;i<dc;i++)
							{
								Card c = m_waste[m_waste.Count-1-i];
								drawn.Add (c);
							}
							foreach (Card c in drawn) 
							{
								m_waste.Remove (c);
								m_stock.Add (c);
								c.flip (false, false);
								c.trans.SetAsLastSibling ();
								c.tarPos = m_transform_stock.localPosition;
								c.trans.DOLocalMove (c.tarPos, 0.3f).SetEase (Ease.OutSine);
							}
							syncWastes (true);
						} 
						else 
						{
							// Reversing the stock and appending it to the waste restores the waste
							// order from before the turn-over.
							m_stock.Reverse ();
							foreach (Card c in m_stock) 
							{
								m_waste.Add (c);
								c.trans.SetAsLastSibling ();
							}
							m_stock.Clear ();
							syncWastes (true);
						}
					}
					else
					{
						int cardVal = int.Parse (parts [0]);
						Card card = findCard (cardVal);
						int  iF       = cardInFoundationIndex (cardVal);
						int  iW       = cardInWasteIndex (cardVal);
						IntVector2 iT = cardInTableauIndex(cardVal);
						string from   = parts [1];
						// Returns the card to foundation fromFoundation. From a column, that
						// column's new last card is turned face up and kStepScore_ToFoundation is
						// added; from the waste the same amount is added; from another foundation
						// nothing is scored and no move is counted.
						if ("f"==tag) 
						{
							int fromFoundation = int.Parse (from);
							Vector2 tarPos = m_transform_foundations [fromFoundation].localPosition;
							if (iT.x >= 0 && iT.y >= 0) 
							{
								cardArr tableau = m_tableaus [iT.x];
								tableau.Remove (card);
								if (tableau.Count > 0) 
								{
									tableau [tableau.Count - 1].flip (true, true);
								}
								m_scoreThisMove += kStepScore_ToFoundation;
							} 
							else if (iW >= 0) 
							{
								m_waste.Remove (card);
								m_scoreThisMove += kStepScore_ToFoundation;
							} 
							else if (iF >= 0)
							{
								cardArr foundation = m_foundations [iF];
								if (foundation.Count > 0) 
								{
									foundation.Remove (card);
								}
								m_isFromFoundationToFoundation = true;
							}
							m_foundations [fromFoundation].Add (card);
							card.trans.SetAsLastSibling ();
							card.tarPos = tarPos;
							card.trans.DOLocalMove (card.tarPos, 0.2f).SetEase (Ease.InOutSine);
						}
						else if("w"==tag)
						{
							// Puts the card back on top of the waste: undoing a waste-to-column
							// move takes back 5 and a waste-to-foundation move takes back 10.
							if (iT.x >= 0 && iT.y >= 0) 
							{
								cardArr tableau = m_tableaus [iT.x];
								tableau.Remove (card);
								if (tableau.Count > 0) 
								{
									tableau [tableau.Count - 1].flip (true, true);
								}
								m_scoreThisMove -= kStepScore_WasteToTableau;
							} 
							else if (iW >= 0) 
							{
								m_waste.Remove (card);
							} 
							else if (iF >= 0)
							{
								cardArr foundation = m_foundations [iF];
								if (foundation.Count > 0) 
								{
									foundation.Remove (card);
								}
								m_scoreThisMove -= kStepScore_ToFoundation;
							}
							m_waste.Add (card);
							card.trans.SetAsLastSibling ();
							syncWastes (true);
						}
						else if("t"==tag)
						{
							// parts[2] is whether the card left uncovered by the move was already
							// face up. Undo restores that face, and removes the turn-card score
							// when the move turned it.
							bool wasFront = bool.Parse (parts [2]);
							// parts[1] has the form "(x,y)count", e.g. "(3,5)2" gives source
							// column 3, row 5, two cards. Cards now in a column are lifted from
							// the card's row downward; from a foundation the single card is lifted
							// and kStepScore_FoundationToTableau is added.
							int left = from.IndexOf ("(");
							if (left != -1) 
							{
								int right = from.IndexOf (")");
								string[] xy = from.Substring (left + 1, right - (left + 1)).Split (',');
								IntVector2 srcXY = new IntVector2 (int.Parse (xy [0]), int.Parse (xy [1]));
								cardArr srcTableau = m_tableaus [srcXY.x];
								int count = int.Parse (from.Substring (right + 1, from.Length - (right + 1)));
								cardArr cardInHand = new cardArr ();
								if (iT.x >= 0 && iT.y >= 0) 
								{
									cardArr tableau = m_tableaus [iT.x];
									for (int i = 0; i < count; i++) 
									{
										int row = iT.y + i;
										cardInHand.Add (tableau [row]);
									}
									foreach (Card c in cardInHand) 
									{
										tableau.Remove (c);
									}
									if (tableau.Count > 0) 
									{
										tableau [tableau.Count - 1].flip (true, true);
									}
								} 
								else if (iW >= 0) 
								{
									cardInHand.Add (card);
									m_waste.Remove (card);
									m_scoreThisMove += kStepScore_WasteToTableau;
								} 
								else if (iF >= 0)
								{
									cardInHand.Add(card);
									cardArr foundation = m_foundations [iF];
									if (foundation.Count > 0) 
									{
										foundation.Remove (card);
									}
									m_scoreThisMove += kStepScore_FoundationToTableau;
								}
								if(srcTableau.Count>0)
								{
									srcTableau [srcTableau.Count - 1].flip (wasFront, true);
									// Undo takes the turn bonus off when the card was face down, as the
									// move turned it; a face-up card earned none. The running total can
									// still be pulled up by the later clamp at zero in addScore.
									m_scoreThisMove -= wasFront ? 0 : kStepScore_TurnTableauCard;
								}
								// The lifted cards go back below the source column's last card, 42
								// apart, in their original order.
								Vector2 pos;
								vectorArr tableauPos = getTableauPos (srcXY.x);
								pos = tableauPos [tableauPos.Count - 1];
								foreach (Card c in cardInHand) 
								{
									srcTableau.Add (c);
									c.trans.SetAsLastSibling ();
									c.tarPos = pos;
									c.trans.DOLocalMove (c.tarPos, 0.2f).SetEase (Ease.InOutSine);
									pos.y -= kCardSpace;
								}
							}
						}
					}
				}
				if (!m_isFromFoundationToFoundation) 
				{
					addOneMove ();
				}
				m_moves.RemoveAt (m_moves.Count - 1);
				addScore (m_scoreThisMove);
				refreshStatusMenu();
				stopAllHintGlows();
			}
		}

		/// <summary>
		/// Linear search over m_vecAllCard; null when no dealt card has the value.
		/// </summary>
		Card findCard(int intCard)
		{
			Card result = null;
			foreach(Card c in m_vecAllCard)
			{
				if(c.card==intCard)
				{
					result = c;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Fans at most three cards: the top sits kWasteSpace right of the waste spot, the one
		/// below it on the spot, all others kWasteSpace left, stacked. E.g. with 5 cards indices 0
		/// to 2 sit at x-35, index 3 at x and index 4 at x+35; a single card sits at x-35. Every
		/// waste card is turned face up.
		/// </summary>
		void syncWastes(bool bAnim=true)
		{
			for (int i = 0; i < m_waste.Count; i++) 
			{
				int slot = 0;
				if (m_waste.Count >= 3)
				{
					if (i == m_waste.Count - 1) {
						slot = 2;
					} else if (i == m_waste.Count - 2) {
						slot = 1;
					}
				} 
				else if(m_waste.Count == 2)
				{
					if (i == m_waste.Count-1) 
					{
						slot = 1;
					}
				}
				Vector2 pos = new Vector2 (m_transform_waste.localPosition.x + (slot - 1) * kWasteSpace, m_transform_waste.localPosition.y);
				Card wc = m_waste [i];
				wc.tarPos = pos;
				wc.flip (true, false);
				if (bAnim) 
				{
					wc.trans.DOLocalMove (wc.tarPos, 0.3f).SetEase (Ease.OutSine);
				} 
				else 
				{
					wc.trans.localPosition = wc.tarPos;
				}
			}
		}

		/// <summary>
		/// Records a concede when a game was in play, clears the table and any running win tweens,
		/// then lays the cards of the current game code face down and hidden into columns and
		/// stock. shuffle and deal follow by Invoke, and Preparing blocks input until
		/// toPlayingState.
		/// </summary>
		public void reset()
		{
			if(m_state == eState.State_Playing)
			{
				Global.getInstance ().concede (m_gameLeastDrawCardsOnce);
			}
			clearCardAndStatus();
			foreach (Tween seq in m_jumpSeqTweens) 
			{
				seq.Kill ();
			}
			m_jumpSeqTweens.Clear ();
			if (m_winningPanel.gameObject.activeInHierarchy && !m_winningPanel.m_isHiding) 
			{
				m_winningPanel.over ();
			}
			m_gameLeastDrawCardsOnce = Global.getInstance ().drawCardsOnce;
			FreeCellDealer dealer = new FreeCellDealer (Global.getInstance ().m_gameCode);
			m_labelCode.text = Global.getInstance ().m_gameCode.ToString ();
			int column = 0;
			int startColumn = 0;
			// Cards are taken from the end of the dealer's array. Each pass deals one card to every
			// column from startColumn on, so the columns end up holding 1..7 cards (28 in all)
			// and the other 24 go to the stock.
			for (int i = 51; i >= 0; i--) 
			{
				int cardVal = dealer.m_cards [i];
				RectTransform trans = getCardTransform(cardVal);
				// A card value with no matching object under m_transform_card is skipped.
				if (trans != null) 
				{
					Card c = new Card ();
					c.card = cardVal;
					c.trans = trans;
					c.tarPos = Vector2.zero;
					c.trans.DOKill (false);
					c.flip(false,true);
					c.trans_cardF.GetComponent<Image> ().color = Color.white;
					m_vecAllCard.Add (c);
					c.trans.gameObject.SetActive (false);
					if (startColumn >= FC_Size_Tableaus) 
					{
						m_stock.Add (c);
					}
					else
					{
						m_tableaus[column].Add(c);
						column++;
						// After each pass the start column moves right by one. Example: pass 0
						// fills columns 0-6, pass 1 fills 1-6, and so on until startColumn reaches 7.
						if (column >= FC_Size_Tableaus) {
							startColumn++;
							column = startColumn;
						}
					} 
				}
			}
			Invoke ("shuffle", 0.3f);
			m_state = eState.State_Preparing;
		}

		/// <summary>
		/// Plays the shuffle sound, then deals after 0.8 s.
		/// </summary>
		void shuffle()
		{
			m_audioSource.PlayOneShot (m_audioClip_shuffle);
			Invoke ("deal", 0.8f);
		}
		
		/// <summary>
		/// Deals row by row across the columns, each card rising from below the screen 0.02 s after
		/// the one before; the last card of each column turns face up on landing. Stock cards
		/// follow 0.01 s apart. Playing starts after the last delay, as the final stock card begins
		/// to move; touchBegan skips cards that are still tweening.
		/// </summary>
		void deal()
		{
			m_audioSource.PlayOneShot (m_audioClip_deal);
			float delayTime = 0;
			for(int j=0;j<FC_Size_Tableaus;j++)
			{
				for(int i=0;i<FC_Size_Tableaus;i++)
				{
					cardArr tableau = m_tableaus[i];
					if (j < tableau.Count) 
					{
						// The cards are still face down here, so getTableauPos spaces them 18
						// apart.
						vectorArr tableauPos = getTableauPos (i);
						Card card = m_tableaus[i][j];
						resetCard (card);
						card.tarPos = tableauPos[j];
						Tween t =card.trans.DOLocalMove (card.tarPos, 0.4f).SetDelay(delayTime).SetEase(Ease.OutSine);
						delayTime+=0.02f;
						if(j==tableau.Count-1)
						{
							t.OnComplete (delegate {
								card.flip (true,true);
							});
						}
					}
				}
			}
			foreach(Card c in m_stock)
			{
				resetCard (c);
				c.tarPos = m_transform_stock.localPosition;
				c.trans.DOLocalMove (c.tarPos, 0.4f).SetDelay(delayTime).SetEase(Ease.OutSine);
				delayTime += 0.01f;
			}
			Invoke ("toPlayingState", delayTime);
		}

		void toPlayingState()
		{
			m_state = eState.State_Playing;
		}

		/// <summary>
		/// Places the card below the screen centre by half the screen height plus half its own
		/// height, upright, visible and drawn on top.
		/// </summary>
		void resetCard(Card card)
		{
			card.trans.localPosition = new Vector2 (0, -Screen.height / 2 - card.trans.rect.height / 2f);
			card.trans.eulerAngles = Vector3.zero;
			card.trans.gameObject.SetActive (true);
			card.trans.SetAsLastSibling ();
		}

		/// <summary>
		/// Returns one slot per card plus one more: slot 0 is the column spot, and each card moves
		/// the next slot down 42 if face up or 18 if face down. Card j sits at slot j and the last
		/// slot is where a new card goes.
		/// </summary>
		vectorArr getTableauPos(int tIdx)
		{
			cardArr tableau = m_tableaus [tIdx];
			vectorArr ret = new vectorArr ();
			Vector2 pos = m_transform_tableaus [tIdx].localPosition;
			ret.Add (pos);
			for (int i = 0; i < tableau.Count; i++) 
			{
				Card c = tableau [i];
				pos.y -= c.isFront?kCardSpace:kCardSpaceCondense;
				ret.Add (pos);
			}
			return ret;
		}

		/// <summary>
		/// One entry per column in column order, the last card or null for an empty column, so the
		/// index matches the column.
		/// </summary>
		cardArr getTableauFirstCards()
		{
			cardArr ret = new cardArr ();
			foreach(cardArr tableau in m_tableaus)
			{
				if (tableau.Count > 0) 
				{
					ret.Add (tableau [tableau.Count - 1]);
				} 
				else 
				{
					ret.Add (null);
				}
			}
			return ret;
		}

		/// <summary>
		/// Finds a move to suggest, lighting it when bGlow is true, and returns whether a move or
		/// useful draw remains. First choice is the first of the waste top and the column last
		/// cards that fits a foundation. Otherwise it takes the waste top if it fits a column, and
		/// for each column the first face-up card that fits some column's last card, or a king not
		/// heading its column when a column is empty, together with every card below it.
		/// </summary>
		public bool hintGlow(bool bGlow=true)
		{
			m_hintingCards.Clear ();
			cardArr topCards = new cardArr ();
			if (m_waste.Count > 0) {
				topCards.Add (m_waste [m_waste.Count - 1]);		
			}
			foreach(cardArr tableau in m_tableaus)
			{
				if (tableau.Count > 0) {
					topCards.Add (tableau [tableau.Count - 1]);
				}
			}
			foreach(Card c in topCards)
			{
				if (canCardMoveToFoundationIndex(c)!=-1) 
				{
					m_hintingCards.Add (c);
					break;
				}
			}
			if (m_hintingCards.Count == 0) 
			{
				Card wcard = null;
				if (m_waste.Count > 0) 
				{
					wcard = m_waste [m_waste.Count - 1];
				}
				if (wcard != null) 
				{
					List<int> fitTableaus = canCardMoveToTableauIndex (wcard);
					if (fitTableaus.Count > 0) 
					{
						m_hintingCards.Add (wcard);
					}
				}
				cardArr firstCards = getTableauFirstCards();
				foreach (cardArr tableau in m_tableaus) 
				{
					bool add = false;
					foreach (Card c in tableau) 
					{
						if (add) 
						{
							m_hintingCards.Add (c);
						}
						else if (c.isFront) 
						{
							foreach (Card fc in firstCards) 
							{
								// row is the card's position in its column. A king at row==0 already
								// heads an empty column, so moving it gains nothing.
								int row = tableau.IndexOf (c);
								if (fc == null) 
								{
									if (getSymbol (c.card) == 13 && row!=0) 
									{
										m_hintingCards.Add (c);
										add = true;
									}
								}
								else if (getSymbol (c.card) == getSymbol (fc.card) - 1 && isSuitVary (c.card, fc.card)) 
								{
									bool useful = true;
									if (row > 0) 
									{
										Card above = tableau [row - 1];
										// A move is not hinted when the card above is face up, has
										// the target's rank and cannot go to a foundation, e.g. 7h
										// above 6s with 7d as the target's last card, since it
										// only exposes an equal-rank card.
										if (above.isFront && getSymbol (above.card) == getSymbol (fc.card) && canCardMoveToFoundationIndex (above) == -1) 
										{
											useful = false;
										}
									}
									if (useful) 
									{
										m_hintingCards.Add (c);
										add = true;
									}
								}
							}
						}
					}
				}
			}
			foreach(Card c in m_hintingCards)
			{
				if (bGlow) 
				{
					c.hintGlow (true);
				}
			}
			bool ret = true;
			// With nothing hinted, drawing still counts as a move while stock or waste holds cards
			// and either the draws since the last card move do not exceed their total or the waste
			// is not empty. With one card per draw and 24 cards, the first turn-over passes at 24
			// draws (24 ≤ 24); the next, at 49, reports no move.
			if (m_hintingCards.Count == 0) 
			{
				int leftDrawCs = m_stock.Count + m_waste.Count;
				if (leftDrawCs > 0)
				{
					if (m_drawCardSeq <= leftDrawCs || m_waste.Count>0) 
					{
						if (bGlow) 
						{
							m_stockHintGlow.hintGlow (true);
						}
					} 
					else 
					{
						ret = false;
					}
				} 
				else 
				{
					ret = false;
				}
			}
			return ret;
		}

		/// <summary>
		/// Columns that can take the card: an empty one takes only a king (rank 13); otherwise the
		/// last card must be one rank higher and of the other colour, e.g. 6s onto 7h or 7d.
		/// </summary>
		List<int> canCardMoveToTableauIndex(Card tarCard)
		{
			List<int> ret = new List<int> ();
			for (int i = 0; i < FC_Size_Tableaus; i++) 
			{
				cardArr tableau = m_tableaus [i];
				if(tableau.Count==0)
				{
					if(getSymbol(tarCard.card)==13)
					{
						ret.Add (i);
					}
				}
				else
				{
					Card c = tableau [tableau.Count - 1];
					if (getSymbol (tarCard.card) == getSymbol (c.card) - 1 && isSuitVary (tarCard.card, c.card))
					{
						ret.Add(i);
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// First foundation that takes the card: a same-suit card one rank lower on top, or an ace
		/// (rank 1) when empty. Foundations are not tied to suits, so an ace goes to the
		/// lowest-numbered empty one.
		/// </summary>
		int canCardMoveToFoundationIndex(Card tarCard)
		{
			int ret = -1;
			for (int i = 0; i < m_foundations.Length; i++) 
			{
				cardArr foundation = m_foundations [i];
				if (foundation.Count > 0) 
				{
					Card c = foundation [foundation.Count - 1];
					if (getSymbol(c.card)+1==getSymbol(tarCard.card) && getSuit(c.card)==getSuit(tarCard.card)) 
					{
						ret = i;
						break;
					}
				}
				else
				{
					if(getSymbol(tarCard.card)==1)
					{
						ret = i;
						break;
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// The bits above the low four pick the suit letter from "cdhs"; e.g. card 0x2C (44) gives
		/// index 2, 'h'.
		/// </summary>
		char getSuit(int card)
		{
			char ret='c';
			ret = "cdhs" [card>>4];
			return ret;
		}

		/// <summary>
		/// Low four bits plus one: 0x2C gives 12 + 1 = 13, so card 44 is the king of hearts.
		/// </summary>
		int getSymbol(int card)
		{
			return  ((card & 0x0F)+1);
		}

		/// <summary>
		/// Card objects are found by name, rank then suit letter, e.g. "13h" for card 44 or "1c"
		/// for card 0.
		/// </summary>
		RectTransform getCardTransform(int card)
		{
			string name = getSymbol (card).ToString () + getSuit (card);
			return m_transform_card.Find (name) as RectTransform;
		}

		/// <summary>
		/// True when the colours differ, d and h counting as red and c and s as black.
		/// </summary>
		bool isSuitVary(int card1,int card2)
		{
			char suit1 = getSuit (card1);
			char suit2 = getSuit (card2);
			bool red1 = (suit1 == 'd') || (suit1 == 'h');
			bool red2 = (suit2 == 'd') || (suit2 == 'h');
			return !(red1 == red2);
		}

		/// <summary>
		/// Writes only in Playing or AutoCom. The field order must match Start: four foundations,
		/// waste, stock, seven columns as value and face-up 1/0 pairs, game code, score, whole
		/// seconds, moves used, least draw count, then the move records.
		/// </summary>
		void save()
		{
			if(m_state == eState.State_Playing || m_state == eState.State_AutoCom)
			{
				BufferSonic buff = new BufferSonic();
				for(int i=0;i<FC_Size_Foundations;i++)
				{
					List<int> cards = new List<int> ();
					foreach(Card c in m_foundations[i])
					{
						cards.Add(c.card);
					}
					buff.WriteIntVector (cards);
				}
				List<int> wasteCards = new List<int> ();
				foreach(Card c in m_waste)
				{
					wasteCards.Add(c.card);
				}
				buff.WriteIntVector (wasteCards);
				List<int> stockCards = new List<int> ();
				foreach(Card c in m_stock)
				{
					stockCards.Add(c.card);
				}
				buff.WriteIntVector (stockCards);
				for(int i=0;i<FC_Size_Tableaus;i++)
				{
					List<int> cards = new List<int> ();
					foreach(Card c in m_tableaus[i])
					{
						cards.Add(c.card);
						cards.Add(c.isFront?1:0);
					}
					buff.WriteIntVector (cards);
				}
				buff.WriteInt (Global.getInstance ().m_gameCode);
				buff.WriteString (m_score);
				buff.WriteInt ((int)m_time);
				buff.WriteString (m_movesUsed);
				buff.WriteInt (m_gameLeastDrawCardsOnce);
				buff.WriteStringVector (m_moves);
				buff.Save ("save.adv");
			}
		}

		public void settingsBtn()
		{
			m_audioSource.PlayOneShot (m_audioClip_btn);
			List<string> titles = new List<string> ();
			titles.Add (Global.getInstance().getString ("HowToPlay"));
			titles.Add (Global.getInstance().getString ("Tips"));
			titles.Add (Global.getInstance().getString ("Scoring"));
			titles.Add (Global.getInstance().getString ("Statistics"));
			m_bottomMenu.show (titles, settingsBtnCallback,Global.getInstance().getString ("SettingsTitle"), true);
		}

		/// <summary>
		/// Buttons are matched by their localized title text.
		/// </summary>
		public void settingsBtnCallback(string btnName)
		{
			if (Global.getInstance().getString ("Statistics") == btnName) 
			{
				m_statisticsPanel.show ();
			} 
			else if (Global.getInstance().getString ("HowToPlay") == btnName) 
			{
				m_textPanel.show (Global.getInstance().getString ("HowToPlay"), Global.getInstance().getString ("HowToPlayContent"));
			} 
			else if (Global.getInstance().getString ("Tips") == btnName) 
			{
				m_textPanel.show (Global.getInstance().getString ("Tips"), Global.getInstance().getString ("TipsContent"));
			} 
			else if (Global.getInstance().getString ("Scoring") == btnName) 
			{
				m_textPanel.show (Global.getInstance().getString ("Scoring"), Global.getInstance().getString ("ScoringContent"));
			}
		}

		public void playBtn()
		{
			m_audioSource.PlayOneShot (m_audioClip_btn);
			List<string> titles = new List<string> ();
			titles.Add (Global.getInstance().getString ("NewReplay"));
			titles.Add (Global.getInstance().getString ("NewSelect"));
			titles.Add (Global.getInstance().getString ("NewRandom"));
			m_bottomMenu.show (titles, playBtnCallback,Global.getInstance().getString ("NewTitle"), false);
		}

		/// <summary>
		/// A random game uses code type 0 once more than six codes have been played, otherwise type
		/// 1; Replay redeals the current code and Select opens the code input panel.
		/// </summary>
		private void playBtnCallback(string btnName)
		{
			int codeType = -1;
			if (Global.getInstance().getString ("NewRandom") == btnName) 
			{
				if (Global.getInstance ().m_vecGameCodePlayed.Count > 6) 
				{
					codeType = 0;
				} 
				else 
				{
					codeType = 1;
				}
			}
			else if (Global.getInstance().getString ("NewReplay") == btnName) 
			{
				reset ();
			}
			else if (Global.getInstance().getString ("NewSelect") == btnName) 
			{
				m_inputPanel.show ();
			}
			if (codeType >= 0) 
			{
				Global.getInstance ().genGameCodeAndSet ((Global.eGameCodeType)codeType);
				reset ();
			}
		}

		/// <summary>
		/// Puts every card onto the foundation given by its suit bits, in m_vecAllCard order,
		/// without placement checks.
		/// </summary>
		public void test_Win()
		{
			foreach(Card c in m_vecAllCard)
			{
				m_vecCardSel.Add (c);
				c.flip (true, false);
				c.trans.SetAsLastSibling ();
				moveSelCardToFoundation (c.card >> 4);
				moveAndFreeSelCards ();
			}
		}

		public void test_unityVideo()
		{
			AdManager.getInstance ().showVideo ("unity");
		}
	}
}
