/*
 * The explore HUD: Awake wires buttons and subscribes to ExploreMgr events and MsgMgr messages.
 * OnStartExplore runs Init, which reads star thresholds and picks the score and stamina texts.
 * OnDinosaurDataReady then uses those texts: it shows boost bubbles, syncs stamina and score,
 * fills collection counts and talent icons, and spawns the floating board, compass and tip on the
 * canvas root. Update then polls stamina, score, boost and power-up each frame, easing the shown
 * numbers toward their targets. OnExitExplore destroys the spawned objects and closes this UI.
 */
using System ;
using System . IO ;
using System . Reflection ;
using System . Collections ;
using System . Collections . Generic ;
using UnityEngine ;
using UnityEngine . UI ;
using DinosaurControl ;
using UnityEngine . SceneManagement ;

public class ExploreMainUI : BaseUI
{
	/// <summary>
	/// Stars already lit; _UpdateScore lights star i only while this is at most i, so stars light
	/// in order and are never relit.
	/// </summary>
	private int m_starCount ;
	private int m_curIntScore ;
	/// <summary>
	/// Float companion of m_curIntScore that keeps fractional progress between frames while the
	/// shown score eases toward the real one.
	/// </summary>
	private float m_curRealScore ;
	private int m_curIntStamina ;
	/// <summary>
	/// Float companion of m_curIntStamina, used the same way for easing stamina.
	/// </summary>
	private float m_curRealStamina ;

	public RectTransform m_scoreProgressBar ;
	public Sprite m_emptyStar ;
	public Sprite m_fullStar ;
	/// <summary>
	/// Colour for boost bubbles that are only partly filled, or full while boost is locked.
	/// </summary>
	public Color m_boostUnusableColor ;
	
	private RectTransform m_starRoot ;
	private Text m_staminaText ;
	private Text m_scoreText ;
	private Button m_boostButton ;
	private Animator m_lowStamina ;
	
	private GameObject m_tip ;
	private GameObject m_compass ;
	private GameObject m_floatingBoard ;
	private GameObject m_dreamLandGuide ;

	/// <summary>
	/// Load panel showing gathered items against the dinosaur's carrying capacity.
	/// </summary>
	private Transform dinoLoadTran;

	private Image m_powerupProgress ;
	/// <summary>
	/// Scaled power-up length in seconds; m_powerupTimer counts down from it in _UpdatePowerUp.
	/// </summary>
	private float m_powerupTotalDuration ;
	private float m_powerupTimer ;
	/// <summary>
	/// Real-time deadline for the special dash prompt, set two seconds ahead and zeroed when the
	/// prompt is withdrawn.
	/// </summary>
	private float m_specialDashTimer ;
	/// <summary>
	/// True from OnSpecialDashReady until the dash is used or its prompt times out.
	/// </summary>
	private bool m_specialDashAvailable ;

	private Button m_btnChangeDino;
	private Image m_imgChangeDino;

	/// <summary>
	/// Boost energy per bubble: bubble i is full once CurBoost reaches (i + 1) * 10.
	/// </summary>
	private int m_energyPerBoost = 10 ;

	/// <summary>
	/// Static stamina-band events; each band handler re-subscribes the other two, so a band fires
	/// once until a different band is entered.
	/// </summary>
	public static event Action OnStaminaBelow10 ;
	public static event Action OnStaminaBelow20 ;
	public static event Action OnStaminaHealthy ;

	private void Awake()
	{
		_Register () ;
		// Children are found by path, so these names must match the prefab hierarchy.
		var pauseButton = transform . Find ( "bottom/pause" ) . GetComponent < Button > () ;
		pauseButton.onClick.AddListener ( Pause );
		m_boostButton = transform . Find ( "bottom/boost_button" ) . GetComponent < Button > () ;
		m_boostButton . onClick . AddListener ( TryBoost ) ;

		var ultraBoostButton = transform . Find ( "bottom/boost_button (1)/boost_button (2)" ) . GetComponent < Button > () ;
		ultraBoostButton . onClick . AddListener ( _SpecialDash );

		m_lowStamina = transform . Find ( "low_stamina" ) . GetComponent < Animator > ();

		dinoLoadTran = base.transform.Find("DinoLoad");
		// Hidden until OnGatheringChange decides to show it.
		dinoLoadTran.gameObject.SetActive(false);
		dinoLoadTran.GetComponent<Button>().onClick.AddListener(OnDinoLoadClick);
		m_btnChangeDino = transform . Find ( "topRight/ChangeDino/Btn" ) . GetComponent < Button > ();
		m_imgChangeDino = m_btnChangeDino . GetComponent < Image > ();
		// Clearing first leaves exactly one click handler on the button.
		m_btnChangeDino.onClick.RemoveAllListeners();
		m_btnChangeDino.onClick.AddListener(OnBtnChangeDino);

		// Switching dinosaurs needs at least two in the team; CheckChangeDinoEnable returns early
		// for the same case.
		if (Singleton<ExploreTeamMgr>.Instance.DinoCount() <= 1)
		{
			m_btnChangeDino.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			m_btnChangeDino.transform.parent.gameObject.SetActive(true);
		}

		// Each child of Talent is one icon slot; its own first child is the info panel that
		// ShowTalentInfo toggles.
		Transform talent = this.transform.Find("Talent");
		for (int i = 0; i < talent.childCount; ++i)
		{
			m_imgTalents.Add(talent.GetChild(i).GetComponent<Image>());
			Button btnTal = (talent.GetChild(i).GetComponent<Button>());
			btnTal.onClick.RemoveAllListeners();
			// btnTal is declared inside the loop, so each lambda captures its own button.
			btnTal.onClick.AddListener(
				() =>
				{
					ShowTalentInfo(btnTal.gameObject);
				}
			);
		}
	}

	private void OnBtnChangeDino()
	{
		Singleton<UIMgr>.Instance.OpenUI(UIResource.DinoListUI, SelectDinoCallBack, null, DinoListType.TeamExploreChangeDino);
	}

	private void SelectDinoCallBack()
	{
		// Hands the currently shown stamina to the team manager, then UpdateUI resyncs the shown
		// value from the new controller without easing.
		Singleton<ExploreTeamMgr>.Instance.ChangeDino(Singleton<DinoListDataMgr>.Instance.CurrentDinoData.m_rtData.m_id, m_curIntStamina);
		UpdateUI();
		Singleton<UIMgr>.Instance.Exit();
	}

	private void ShowTalentInfo(GameObject go)
	{
		var talent = go.transform.GetChild(0).gameObject;
		talent.SetActive(!talent.activeInHierarchy);
	}

	private void OnDestroy()
	{
		// The stamina events are static, so handlers must be removed here or the events keep
		// calling this destroyed object.
		_UnRegister () ;
		_UnRegisterStaminaCallback () ;
	}

	private void _Register ()
	{
		ExploreMgr . OnStartExplore += OnStartExplore ;
		ExploreMgr . OnExitExplore += OnExitExplore ;
		ExploreMgr . OnResumeExplore += Resume ;
		ExploreMgr . OnBubbleChange += OnBubbleChange ;
		ExploreMgr . OnCoinChange += OnCoinChange ;
		ExploreMgr . OnGatheringChange += OnGatheringChange ;
		ExploreMgr . OnDreamLandTutorialTriggered += OnDreamLandActivateTutorial ;
		Singleton<MsgMgr> . Instance . Attach ( MsgType . OnExploreDinosaurDataReady , OnDinosaurDataReady ) ;
		Singleton<MsgMgr> . Instance . Attach ( MsgType . OnQteAttackBegin , OnQteBeginHideUI ) ;
		Singleton<MsgMgr> . Instance . Attach ( MsgType . OnQteAttackFinish , OnQteEndRestoreUI ) ;
		Singleton<MsgMgr> . Instance . Attach ( MsgType . OnPowerUpBegin , OnPowerUpBegin ) ;
		Singleton<MsgMgr> . Instance . Attach ( MsgType . OnPowerUpFinish , OnPowerUpFinish ) ;
		Singleton<MsgMgr> . Instance . Attach ( MsgType . OnSpecialDashReady , OnSpecialDashReady ) ;
	}

	private void _UnRegister ()
	{
		ExploreMgr . OnStartExplore -= OnStartExplore ;
		ExploreMgr . OnExitExplore -= OnExitExplore ;
		ExploreMgr . OnResumeExplore -= Resume ;
		ExploreMgr . OnBubbleChange -= OnBubbleChange ;
		ExploreMgr . OnCoinChange -= OnCoinChange ;
		ExploreMgr . OnGatheringChange -= OnGatheringChange ;
		ExploreMgr . OnDreamLandTutorialTriggered -= OnDreamLandActivateTutorial ;
		Singleton<MsgMgr> . Instance . Detach ( MsgType . OnExploreDinosaurDataReady , OnDinosaurDataReady ) ;
		Singleton<MsgMgr> . Instance . Detach ( MsgType . OnQteAttackBegin , OnQteBeginHideUI ) ;
		Singleton<MsgMgr> . Instance . Detach ( MsgType . OnQteAttackFinish , OnQteEndRestoreUI ) ;
		Singleton<MsgMgr> . Instance . Detach ( MsgType . OnPowerUpBegin , OnPowerUpBegin ) ;
		Singleton<MsgMgr> . Instance . Detach ( MsgType . OnPowerUpFinish , OnPowerUpFinish ) ;
		Singleton<MsgMgr> . Instance . Detach ( MsgType . OnSpecialDashReady , OnSpecialDashReady ) ;
	}

	private void OnStartExplore ()
	{
		Init () ; 
	}

	private List<int> m_starScoreList = new List<int> ();
	/// <summary>
	/// Copies the first three entries of scores as star thresholds and resets all three stars to
	/// empty.
	/// </summary>
	private void Init ()
	{
		MapGroup data = ExploreMgr.Instance.CurLevelGroup;
		m_starScoreList.Clear ();
		m_starScoreList.Add ( data.scores[0] );
		m_starScoreList.Add ( data.scores[1] );
		m_starScoreList.Add ( data.scores[2] );

		m_starCount = 0 ;
		int maxCount = 3 ;
		m_starRoot = transform . Find ( "top/score/star" ) as RectTransform ;
		for ( int i = 0 ; i < maxCount ; ++ i )
		{
			var image = m_starRoot . Find ( i . ToString () ) . GetComponent < Image > () ;
			image . sprite = m_emptyStar ;
		}

		m_scoreText = transform . Find ( "top/score/text" ) . GetComponent < Text > () ;
		m_staminaText = transform . Find ( "top/stamina/text" ) . GetComponent < Text > () ;

		// Modes other than Common show the survival score box instead of the star panel, and score
		// text goes there.
		if ( ExploreMgr . Instance . CurChart != Chart . Common )
		{
			m_scoreText = transform . Find ( "top/SurvivalScore/text" ) . GetComponent < Text > () ;
			transform . Find ( "top/score" ) . gameObject . SetActive ( false ) ;
			transform . Find ( "top/SurvivalScore" ) . gameObject . SetActive ( true ) ;
		}
	}

	private List<Image> m_imgTalents = new List<Image> ();
	/// <summary>
	/// Board and compass are created once and reused across starts, but each receives Init every
	/// time data is ready.
	/// </summary>
	private void _LoadComponent ()
	{
		if ( m_floatingBoard == null )
		{
			m_floatingBoard = Utility.CreateGameObject ( "UI/ExploreFloatingBoard" , Core.Instance.m_canvasRoot ) ;
			( m_floatingBoard . transform as RectTransform ) . SetAsLastSibling () ;
		}
		m_floatingBoard . SendMessage ( "Init" ) ;

		if ( m_compass == null )
		{
			m_compass = Utility . CreateGameObject ( "UI/ExploreCompass" , Core.Instance.m_canvasRoot ) ;
		}
		m_compass . SendMessage ( "Init" ) ;

		// No tip is created while the dinosaur is dreaming, and _ShowStartTip then does nothing.
		if ( m_tip == null && ! ExploreMgr.Instance.CurrentDinosaurData.m_isDreaming )
		{
			m_tip = Utility.CreateGameObject ( "UI/ExploreTip" , Core.Instance.m_canvasRoot ) ;
		}
	}

	private List<Transform> m_boostBubbleList = new List<Transform> () ;
	private void OnDinosaurDataReady ( params object[] param )
	{
		// Shows min(MaxBoost, 7) bubbles; for example MaxBoost 5 activates children 0 to 4.
		int bubbleCount = 7 ;
		int maxBoost = ( int ) ExploreMgr . Instance . DinoCtrller . MaxBoost ;
		for ( int i = 0 ; i < maxBoost && i < bubbleCount ; ++ i )
		{
			var btn = transform . Find ( "bottom/boost/" + i . ToString () ) ;
			btn . gameObject . SetActive ( true ) ;
			m_boostBubbleList . Add ( btn ) ;
		}

		// update value at first
		m_curIntStamina = ExploreMgr . Instance . DinoCtrller . CurStamina ;
		m_curRealStamina = m_curIntStamina ;
		m_staminaText . text = m_curIntStamina . ToString () ;
		// Removing before adding keeps a single subscription per handler however often data-ready
		// arrives; _UpdateStamina then fires the current band.
		_UnRegisterStaminaCallback () ;
		_RegisterStaminaCallback () ;
		_UpdateStamina () ;

		_UpdateScore () ;
		m_scoreText . text = m_curIntScore . ToString () ;
		_UpdateBubble () ;
		_UpdateCoin () ;
		_UpdateGathering () ;
		ShowTalentIcon();

		_LoadComponent () ;

		_ShowStartTip () ;
	}

	/// <summary>
	/// Packs slots that hold a stone into icons from index 0 and hides the rest: slots [stone,
	/// empty, stone] with four icons show icons 0 and 1 and hide 2 and 3.
	/// </summary>
	private void ShowTalentIcon()
	{
		List<TalentSlotData> list = ExploreMgr.Instance.CurrentDinosaurData.m_rtData.m_talentSlot;
		int j = 0;
		if (list == null)
		{
			for (; j < m_imgTalents.Count; ++j)
			{
				m_imgTalents[j].gameObject.SetActive(false);
			}
			return;
		}

		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i].stoneData != null)
			{
				m_imgTalents[j].sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(list[i].stoneData.m_cfgData.icon);
				m_imgTalents[j].gameObject.SetActive(true);
				m_imgTalents[j].transform.Find("Image/Text").GetComponent<Text>().text = list[i].stoneData.m_cfgData.name + "\n" + list[i].stoneData.m_cfgData.description;
				// An adventureShow of 0 shows the icon in grey.
				if ( list[i].stoneData.m_cfgData.adventureShow == 0)
				{
					Utility.SetGray(m_imgTalents[j], true);
				}
				++j;
			}
		}
		for (; j < m_imgTalents.Count; ++j)
		{
			m_imgTalents[j].gameObject.SetActive(false);
		}
	}

	private void _ShowStartTip()
	{
		if ( m_tip != null )
		{
			m_tip . SendMessage ( "Enter" , SendMessageOptions . RequireReceiver ) ;
			m_tip . SendMessage ( "ShowTip" , SendMessageOptions . RequireReceiver ) ;
			// Invoke counts scaled game time.
			Invoke ( "HideTip" , 3.0f ) ;
		}
	}

	private void OnQteBeginHideUI ( params object[] param )
	{
		gameObject . SetActive ( false ) ;
	}

	private void OnQteEndRestoreUI ( params object[] param )
	{
		gameObject . SetActive ( true ) ;
	}

	private void HideTip ()
	{
		m_tip . SendMessage ( "Quit" , SendMessageOptions . RequireReceiver ) ;
	}

	private void OnTipQuitEnd ()
	{
	}

	/// <summary>
	/// Opens a two-second prompt for the special dash; the coroutine withdraws it if the player has
	/// not used it.
	/// </summary>
	private void OnSpecialDashReady ( params object[] param )
	{
		m_specialDashAvailable = true ;
		_SetSpecialDashState ( "enter" ) ;
		StartCoroutine ( _WaitSpecialDashFinish() ) ;
	}

	private void _SpecialDash ()
	{
		if ( ! m_specialDashAvailable )
		{
			return ;
		}
		// The dash request is sent before the prompt is withdrawn.
		ExploreMgr . Instance . DinoCtrller . TrySpecialDashAttack () ;
		_DisableSpecialDash () ;
	}

	private void _DisableSpecialDash ()
	{
		m_specialDashAvailable = false ;
		m_specialDashTimer = 0.0f ;
		_SetSpecialDashState ( "quit" ) ;
	}

	private IEnumerator _WaitSpecialDashFinish ()
	{
		// realtimeSinceStartup ignores the time scale, so the two seconds also pass while the game
		// is slowed.
		m_specialDashTimer = Time . realtimeSinceStartup + 2.0f ;
		yield return new WaitUntil (
			()=>
			{
				return m_specialDashAvailable == false || Time . realtimeSinceStartup > m_specialDashTimer ;
			}
		) ;

		// Still true only if the window ran out; a used dash was already withdrawn in
		// _SpecialDash.
		if ( m_specialDashAvailable )
		{
			_DisableSpecialDash () ;
		}

		yield return null ;
	}

	private void _SetSpecialDashState ( string trigger )
	{
		var ultraBoostAnimator = transform . Find ( "bottom" ) . GetComponent < Animator > () ;
		ultraBoostAnimator . SetTrigger ( trigger ) ;
	}

	private void OnPowerUpBegin ( params object[] param )
	{
		// Unboxing needs an exact int and float in the first two parameters.
		int itemId = ( int ) param [ 0 ] ;
		float skillProp = ( float ) param [ 1 ] ;
		var powerup = Singleton<PowerUpMgr>.Instance.GetPowerUp ( itemId ) ;
		var icon = transform . Find ( "topRight/powerup/icon" ) . GetComponent < Image > () ;
		icon . sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite ( powerup . icon ) ;
		m_powerupProgress = transform . Find ( "topRight/powerup/root/progress" ) . GetComponent < Image > () ;
		m_powerupProgress . fillAmount = 1.0f ;
		// Skill proportion lengthens the power-up: duration 10 and skillProp 0.5 give 15 seconds.
		m_powerupTotalDuration = powerup . duration * ( 1 + skillProp ) ;
		m_powerupTimer = m_powerupTotalDuration ;
		transform . Find ( "topRight/powerup" ) . gameObject . SetActive ( true ) ;
	}

	private void OnPowerUpFinish ( params object[] param )
	{
		transform . Find ( "topRight/powerup" ) . gameObject . SetActive ( false ) ;
	}

	/// <summary>
	/// The "end" trigger fires once, on the frame the timer crosses below 3 s: 3.01 minus 0.02
	/// gives 2.99 and fires it. At zero or below the panel hides; otherwise the fill shows the
	/// remaining share, such as 7.5 / 15 = 0.5.
	/// </summary>
	private void _UpdatePowerUp ()
	{
		if ( m_powerupTimer > 0.0f )
		{
			if ( m_powerupTimer >= 3 )
			{
				m_powerupTimer -= Time.deltaTime ;
				if ( m_powerupTimer < 3 )
				{
					transform . Find ( "topRight/powerup" ) . GetComponent < Animator > () . SetTrigger ( "end" ) ;
				}
			}
			else
			{
				m_powerupTimer -= Time.deltaTime ;
			}

			if ( m_powerupTimer <= 0.0f )
			{
				OnPowerUpFinish () ;
			}
			else
			{
				m_powerupProgress . fillAmount = m_powerupTimer / m_powerupTotalDuration ;
			}
		}
	}

	private void _RegisterStaminaCallback ()
	{
		OnStaminaBelow10 += _StaminaBelow10 ;
		OnStaminaBelow20 += _StaminaBelow20 ;
		OnStaminaHealthy += _StaminaHealthy ;
	}

	private void _UnRegisterStaminaCallback ()
	{
		OnStaminaBelow10 -= _StaminaBelow10 ;
		OnStaminaBelow20 -= _StaminaBelow20 ;
		OnStaminaHealthy -= _StaminaHealthy ;
	}

	/// <summary>
	/// Drops its own handler so it does not refire every frame while stamina stays under 10, and
	/// re-arms the other two bands.
	/// </summary>
	private void _StaminaBelow10 ()
	{
		_UnRegisterStaminaCallback () ;
		OnStaminaBelow20 += _StaminaBelow20 ;
		OnStaminaHealthy += _StaminaHealthy ;
		if ( ! m_lowStamina . gameObject . activeSelf )
		{
			m_lowStamina . gameObject . SetActive ( true ) ;
		}
		m_lowStamina . SetTrigger ( "to2" ) ;
	}

	private void _StaminaBelow20 ()
	{
		_UnRegisterStaminaCallback () ;
		OnStaminaBelow10 += _StaminaBelow10 ;
		OnStaminaHealthy += _StaminaHealthy ;
		if ( ! m_lowStamina . gameObject . activeSelf )
		{
			m_lowStamina . gameObject . SetActive ( true ) ;
		}
		m_lowStamina . SetTrigger ( "to1" ) ;
	}

	/// <summary>
	/// Back at 20 or more, the overlay is hidden.
	/// </summary>
	private void _StaminaHealthy ()
	{
		_UnRegisterStaminaCallback () ;
		OnStaminaBelow10 += _StaminaBelow10 ;
		OnStaminaBelow20 += _StaminaBelow20 ;
		if ( m_lowStamina . gameObject . activeSelf )
		{
			m_lowStamina . gameObject . SetActive ( false ) ;
		}
	}

	/// <summary>
	/// Snaps shown stamina to the controller value with no easing.
	/// </summary>
	private void UpdateUI()
	{
		if (!ExploreMgr.Instance.Quit )
		{
			m_curIntStamina = ExploreMgr.Instance.DinoCtrller.CurStamina;
			m_curRealStamina = m_curIntStamina;
			m_staminaText.text = m_curIntStamina.ToString();
		}
	}

	/// <summary>
	/// Bands are below 10, 10 to 19, and 20 or more. While a teleport is being prepared the overlay
	/// image is hidden and the text is not updated.
	/// </summary>
	private void _UpdateStamina ()
	{
		if (ExploreMgr.Instance.Quit)
		{
			return;
		}
		
		int curIntStamina = ExploreMgr . Instance . DinoCtrller . CurStamina ;

		if ( curIntStamina < 10 )
		{
			if ( OnStaminaBelow10 != null )
			{
				OnStaminaBelow10 () ;
			}
		}
		else if ( curIntStamina < 20 )
		{
			if ( OnStaminaBelow20 != null )
			{
				OnStaminaBelow20 () ;
			}
		}
		else
		{
			if ( OnStaminaHealthy != null )
			{
				OnStaminaHealthy () ;
			}
		}

		if ( ExploreMgr . Instance . IsPreparingTeleport )
		{
			if ( m_lowStamina . GetComponent < Image > () . enabled )
			{
				m_lowStamina . GetComponent < Image > () . enabled = false ;
			}
			return ;
		}
		else
		{
			if ( ! m_lowStamina . GetComponent < Image > () . enabled )
			{
				m_lowStamina . GetComponent < Image > () . enabled = true ;
			}
		}

		if ( m_curIntStamina != curIntStamina )
		{
			int deltaValue = curIntStamina - m_curIntStamina ;
			// A gap of one or less snaps. Larger gaps move 50 per second: shown 80, target 40 and
			// a frame of 0.02 s step to 79. A step larger than the gap lands on the target, and
			// the cast truncates toward zero.
			if ( Mathf.Abs ( deltaValue ) <= 1 )
			{
				m_curIntStamina = curIntStamina ;
				m_curRealStamina = m_curIntStamina ;
			}
			else
			{
				float valuePerSecond = 50.0f ;
				float roughDeltaValue = valuePerSecond * Time . deltaTime ;
				if ( roughDeltaValue > Mathf.Abs ( deltaValue ) )
				{
					m_curRealStamina = curIntStamina ;
				}
				else
				{
					m_curRealStamina += roughDeltaValue * Mathf.Sign ( deltaValue ) ;
				}
				m_curIntStamina = ( int ) m_curRealStamina;
			}
			m_staminaText . text = m_curIntStamina . ToString () ;
		}
	}

	/// <summary>
	/// Example: thresholds [100, 200, 300], score 250 and no stars lit light stars 0 and 1 in one
	/// pass, then stop at 2.
	/// </summary>
	private void _UpdateScore ()
	{
		int maxNum = 3 ;
		int curIntScore = ExploreMgr . Instance . Score ;
		for ( int i = 0 ; i < maxNum && m_starCount < maxNum ; ++ i )
		{
			if ( curIntScore >= m_starScoreList [ i ] && m_starCount <= i )
			{
				var image = m_starRoot . Find ( i . ToString () ) . GetComponent < Image > () ;
				image . sprite = m_fullStar ;
				m_starCount ++ ;
			}
			else
			{
				continue ;
			}
		}

		// Eases the shown score with the same snap-or-50-per-second rule as stamina.
		if ( m_curIntScore != ExploreMgr.Instance.Score )
		{
			int deltaValue = ExploreMgr . Instance . Score - m_curIntScore ;
			if ( Mathf.Abs ( deltaValue ) <= 1 )
			{
				m_curIntScore = ExploreMgr . Instance . Score ;
				m_curRealScore = m_curIntScore ;
			}
			else
			{
				float valuePerSecond = 50.0f ;
				float roughDeltaValue = valuePerSecond * Time . deltaTime ;
				if ( roughDeltaValue > Mathf.Abs ( deltaValue ) )
				{
					m_curRealScore = ExploreMgr . Instance . Score ;
				}
				else
				{
					m_curRealScore += roughDeltaValue * Mathf.Sign ( deltaValue ) ;
				}
				m_curIntScore = ( int ) m_curRealScore ;
			}
			m_scoreText . text = m_curIntScore . ToString () ;
		}
	}

	private void _UpdateBoost ()
	{
		int maxBoost = ( int ) ExploreMgr . Instance . DinoCtrller . MaxBoost ;
		bool isLockBoost = ExploreMgr . Instance . DinoCtrller . IsLockBoost () ;
		// Boosting is blocked while boost is locked, while dashing, or when energy is short.
		if ( isLockBoost || ExploreMgr.Instance.DinoCtrller.IsDash() || ! ExploreMgr.Instance.DinoCtrller.IsEnoughBoostEnergy() )
		{
			m_boostButton . interactable = false ;
		}
		else
		{
			m_boostButton . interactable = true ;
		}
		// With CurBoost 25, bubbles 0 and 1 are full, bubble 2 fills to InverseLerp(20, 30, 25) =
		// 0.5 in the unusable colour, and bubble 3 is empty.
		for ( int i = 0 ; i < maxBoost && i < m_boostBubbleList . Count ; ++ i )
		{
			var fillImage = m_boostBubbleList [ i ] . Find ( "fill" ) . GetComponent < Image > () ;
			if ( ExploreMgr . Instance . DinoCtrller . CurBoost >= ( i + 1 ) * m_energyPerBoost )
			{
				if ( isLockBoost )
				{
					// The alpha tests tell which colour is currently set, so the colour is
					// assigned only when it changes.
					if ( fillImage . color . a > 0.5f )
					{
						fillImage . color = m_boostUnusableColor ;
					}
				}
				else
				{
					if ( fillImage . color . a < 1.0f )
					{
						fillImage . color = Color . white ;
					}
				}
				fillImage . fillAmount = 1.0f ;
			}
			else
			{
				if ( fillImage . color . a > 0.5f )
				{
					fillImage . color = m_boostUnusableColor ;
				}
				fillImage . fillAmount = Mathf . InverseLerp ( 
					i * m_energyPerBoost , 
					( i + 1 ) * m_energyPerBoost , 
					ExploreMgr.Instance.DinoCtrller.CurBoost 
				) ;
			}
		}
	}

	private void _UpdateBubble ()
	{
		var text = transform . Find ( "bottom/collection/bubble/num" ) . GetComponent < Text > () ;
		text . text = ExploreMgr . Instance . TotalBubble . ToString () ;
	}

	private void _UpdateCoin ()
	{
		var text = transform . Find ( "bottom/collection/coin/num" ) . GetComponent < Text > () ;
		text . text = ExploreMgr . Instance . TotalCoin . ToString () ;
	}

	private void _UpdateGathering ()
	{
		var gatheringDict = ExploreMgr . Instance . GetGatheringRecord () ;
		int num = 0 ;
		// Shows the sum of all gathered counts, not the number of kinds.
		foreach ( var val in gatheringDict . Values )
		{
			num += val ;
		}
		var text = transform . Find ( "bottom/collection/gathering/num" ) . GetComponent < Text > () ;
		text . text = num . ToString () ;
	}

	private void TryBoost ()
	{
		ExploreMgr . Instance . DinoCtrller . RequestDash () ;
	}

	private void Pause ()
	{
		// Ignored while input is blocked; otherwise opens the bag and pauses.
		if (ExploreMgr.Instance.BlockInput)
		{
			return;
		}
		Singleton<UIMgr>.Instance.OpenUI(UIResource.ExploreBagUI);
		ExploreMgr.Instance.PauseExplore();
	}

	/// <summary>
	/// Closes the tip when exploring resumes.
	/// </summary>
	private void Resume ()
	{
		if ( m_tip != null )
		{
			m_tip . SendMessage ( "Quit" ) ;
		}
	}

	private void OnScoreChange ()
	{
		_UpdateScore () ;
	}

	private void OnBubbleChange ()
	{
		_UpdateBubble () ;
	}

	private void OnCoinChange ()
	{
		_UpdateCoin () ;
	}

	private void OnGatheringChange ()
	{
		_UpdateGathering () ;
		// Within capacity, the panel shows for three seconds, and the timer restarts on each
		// change. After the first hide, isAppear stays false, so later changes within capacity
		// keep it hidden. Over capacity, the panel stays shown.
		if(ShowGatheringAdd())
		{
			if(isAppear)
			{
				dinoLoadTran.gameObject.SetActive(true);
				if (hideload != null)
					StopCoroutine(hideload);
				hideload = StartCoroutine(HideDinoLoad());
			}
			else
				dinoLoadTran.gameObject.SetActive(false);
		}
		else
			dinoLoadTran.gameObject.SetActive(true);
	}

	/// <summary>
	/// Writes "count/capacity", for example "12/10". Returns false and marks the text red with
	/// outlines plus the Overload badge when the count exceeds capacity, and true otherwise.
	/// </summary>
	private bool ShowGatheringAdd()
	{
		int num = 0;
		var gatheringDict = ExploreMgr.Instance.GetGatheringRecord();
		foreach (var val in gatheringDict.Values)
		{
			num += val;
		}
		GameObject overLoadGO = dinoLoadTran.Find("Overload").gameObject;
		Text loadValText = dinoLoadTran.Find("Value").GetComponent<Text>();
		Text loadText = dinoLoadTran.Find("txt").GetComponent<Text>();
		int maxLoad = ExploreMgr.Instance.CurrentDinosaurData.load;
		loadValText.text = string.Format("{0}/{1}",num,maxLoad);
		
		if(num > maxLoad)
		{
			loadText.color = Color.red;
			loadText.GetComponent<Outline>().enabled = true;
			loadValText.color = Color.red;
			loadValText.GetComponent<Outline>().enabled = true;
			overLoadGO.SetActive(true);
		}
		else
		{
			loadText.color = Color.white;
			loadText.GetComponent<Outline>().enabled = false;
			loadValText.color = Color.white;
			loadValText.GetComponent<Outline>().enabled = false;
			overLoadGO.SetActive(false);
			return true;
		}
		return false;
	}
	Coroutine hideload;
	bool isAppear = true;
	IEnumerator HideDinoLoad()
	{
		// Scaled game time.
		yield return new WaitForSeconds(3);
		dinoLoadTran.gameObject.SetActive(false);
		hideload = null;
		isAppear = false;
	}

	private void OnDinoLoadClick()
	{
		ExploreMgr.Instance.PauseExplore();
		Singleton<UIMgr>.Instance.OpenUI(UIResource.ExploreBagUI);
	}

	/// <summary>
	/// These objects are parented to the canvas root, not to this UI, so they are destroyed here
	/// before this UI closes.
	/// </summary>
	private void OnExitExplore ()
	{
		if ( m_floatingBoard != null )
		{
			Destroy ( m_floatingBoard ) ;
		}
		if ( m_compass != null )
		{
			Destroy ( m_compass ) ;
		}
		if ( m_tip != null )
		{
			Destroy ( m_tip ) ;
		}
		if ( m_dreamLandGuide != null )
		{
			Destroy ( m_dreamLandGuide ) ;
		}
		Singleton<UIMgr>.Instance.Exit(UIResource.ExploreMainUI);
	}

	/// <summary>
	/// Creates the guide once and forwards the page index to it each time.
	/// </summary>
	private void OnDreamLandActivateTutorial ( int param )
	{
		if ( m_dreamLandGuide == null )
		{
			m_dreamLandGuide = Utility . CreateGameObject ( "UI/DreamLand" , Core . Instance . m_canvasRoot ) ;
		}
		m_dreamLandGuide . SendMessage ( "OnShowPage" , param ) ;
	}

	/// <summary>
	/// Refreshes the HUD every frame by polling, not through change events.
	/// </summary>
	private void Update ()
	{
		CheckChangeDinoEnable();
		_UpdateStamina () ;
		_UpdateScore () ;
		_UpdateBoost () ;
		_UpdatePowerUp () ;
	}

	private void CheckChangeDinoEnable()
	{
		if (Singleton<ExploreTeamMgr>.Instance.DinoCount() < 2)
		{
			return;
		}

		// The button's component is enabled only while the dinosaur is idle or running, and greyed
		// otherwise.
		if (ExploreMgr.Instance.DinoCtrller.IsInIdleOrRun())
		{
			m_btnChangeDino.enabled = true;
			Utility.SetGray(m_imgChangeDino, false);
		}
		else
		{
			m_btnChangeDino.enabled = false;
			Utility.SetGray(m_imgChangeDino, true);
		}
	}
}
