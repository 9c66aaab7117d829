/*
 * Runs the coliseum scene as a state machine. Awake sizes the panel and state tables, then binds
 * the five state types. setup reads the static NowSetupParam and, when a coliseum exists for it,
 * creates the MatchingSystem singleton and enters the first state for its mode. end destroys that
 * singleton. Panels report their menu components through attachPanelComponent. changeStateFade and
 * startState work as a pair, so that a fade-out before a state change is matched by a fade-in.
 */
using System.Collections;
using UnityEngine;

public class ColiseumManager : SceneManagerBase<ColiseumManager> {
	public class SetupParam
	{
		public Param.Common.eColiseumType	ColiseumType;
		public eMode						Mode;
	}
	
	/// <summary>
	/// List is declared after MAX, so anything bounded by MAX does not cover it.
	/// </summary>
	public enum eMode
	{
		Normal,
		Result,
		MAX,
		// Entered from a list: the coliseum info is fetched again.
		List,
	};
	
	/// <summary>
	/// Static, so it stays set across scene loads until something replaces it.
	/// </summary>
	public static SetupParam	NowSetupParam;
	
	public int	LastSelectDeckID;

	public Menu_Coliseum_Detail				Menu_ColiseumDetail;
	public Menu_Matching_Connecting			Menu_MatchingConnecting;

	public class ResultParam {
		public int NowTurn;
		public BattleCharacterBase.ActionRecode Recode;
		public int NowHP;
		public int MaxHP;
		public bool IsGiantKilling;
		public bool IsWin;
		public BattleCharacterBase.BattleDamage Damage;
	}
	public static ResultParam	NowResultParam;
	public Menu_Coliseum_Result				Menu_Result;
	
	public Menu_Coliseum_RivalInfo			Menu_Rival;
	
	/// <summary>
	/// setup sets this to true when it cannot start, as a signal for callers to leave.
	/// </summary>
	public bool	IsTransitBattleSelect;

	public enum ePanel {
		Back,						// 側偟乮NULL憹偊傞偺偑張棟廔挊偺偨傔乯
		
		Top,
		PrizeDetail,		// 態攧徧昳徧嵎偟乮婳海僨傿僗倃僀忬慜採偺偁偲偵巊偆乯
		
		ColiseumDetail,
		Matching,
		Result,
		RivalInfo,
		MAX,
	}
	private bool		is_fadeout_;

	public enum eState {
		Top,
		ColiseumDetail,
		Matching,
		Result,
		RivalInfo,
		MAX,
	}

	private void	Awake()
	{
		// The tables must be sized before any state type is bound to them.
		setupBase((int)ePanel.MAX, (int)eState.MAX);

		setStateType((int)eState.Top, typeof(ColiseumState_Top));
		setStateType((int)eState.ColiseumDetail, typeof(ColiseumState_ColiseumDetail));
		setStateType((int)eState.Matching, typeof(ColiseumState_Matching));
		setStateType((int)eState.Result, typeof(ColiseumState_Result));
		setStateType((int)eState.RivalInfo, typeof(ColiseumState_RivalInfo));
	}

	public override void end()
	{
		base.end();

		Singleton<MatchingSystem>.destroyInstance();
	}
	
	public IEnumerator	setup()
	{
		// 嵶栠偟攝抲偺徻偐傜奘攞僀儀儞僩偺儗僀儒乕傪僐儞僼傿僌偵攋婞偟偨応崌
		IsTransitBattleSelect = false;
		// Setup stops here when the parameter is missing or no coliseum data exists for its type.
		if(NowSetupParam == null || GP.Instance.getColiseumData(NowSetupParam.ColiseumType) == null)
		{
			IsTransitBattleSelect = true;
			yield break;
		}
		
		is_fadeout_ = false;
		
		setActivePanel((int)ePanel.Back, true);
		Singleton<MatchingSystem>.createInstance();
		
		// Only Normal and Result choose a state here, and any other mode leaves the state
		// unchanged.
		switch(NowSetupParam.Mode)
		{
		case eMode.Normal:
			changeState((int)eState.ColiseumDetail);
			break;
		case eMode.Result:
			changeState((int)eState.Result);
			break;
		}
			
		yield break;
	}

	protected override void	attachPanelComponent(int panel, bool isActive, GameObject panelObj)
	{
		switch((ePanel)panel) {
		case ePanel.ColiseumDetail:
			Menu_ColiseumDetail = Libs.attachComponent<Menu_Coliseum_Detail>(panelObj);
			break;
		case ePanel.Result:
			Menu_Result = Libs.attachComponent<Menu_Coliseum_Result>(panelObj);
			break;
		case ePanel.RivalInfo:
			Menu_Rival = Libs.attachComponent<Menu_Coliseum_RivalInfo>(panelObj);
			break;
		case ePanel.Matching:
			Menu_MatchingConnecting = Libs.attachComponent<Menu_Matching_Connecting>(panelObj);
			break;
		}
	}
	
	/// <summary>
	/// The flag is raised before fading, so the next startState knows to fade back in.
	/// </summary>
	public IEnumerator	changeStateFade(int s)
	{
		is_fadeout_ = true;
		yield return StartCoroutine( FadeSystem.Instance.fadeOut(FadeSystem.eType.Global) );
		changeState(s);
	}
	public IEnumerator	startState()
	{
		if (is_fadeout_)
			yield return StartCoroutine( FadeSystem.Instance.fadeIn(FadeSystem.eType.Global) );
	}
}
