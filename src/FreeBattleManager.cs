/*
 * Manages the free battle scene in one of two modes, read from the static NowSetupParam. Normal
 * creates the MatchingSystem singleton and enters the matching state, while Result enters the
 * result state directly. NowSetupParam and NowResultParam are static, so they belong to the class
 * rather than to any one manager instance. end runs the base teardown first and then destroys the
 * MatchingSystem instance.
 */
using System.Collections;
using UnityEngine;

public class FreeBattleManager : SceneManagerBase<FreeBattleManager>
{
    //========================================================
    // Param.
    //========================================================

    public class SetupParam
    {
        public eMode Mode;
    }

    public class ResultParam
    {
        public bool is_win = false;
        public int get_upgrade_pt;
        public int get_exp;
        public int evaluation;
    }

    /// <summary>
    /// Static, so a value assigned before this manager exists is still the one it sees.
    /// </summary>
    public static ResultParam NowResultParam;

    public static SetupParam NowSetupParam;

    public int LastSelectDeckID;

    //========================================================
    // Members.
    //========================================================

    public enum eMode
    {
        Normal,
        Result,
        MAX,
    }

	public enum eState
	{
		Matching,
		Result,
        MAX
	}

	public enum ePanel
	{
		Matching,
		Back,
		LevelUp,
        Result,
        MAX,
        // Older names some callers still use for the values above.
        LevelUP = LevelUp,
	}

    public Menu_Matching_Connecting Menu_Matching { get; private set; }

    public Menu_FreeBattleResult Menu_Result { get; private set; }

	public Menu_BattleResultLevelup Menu_LevelUP { get; private set; }

    //========================================================
    // Awake.
    //========================================================
    private void Awake()
    {
        // The MAX members act as counts, giving four panel slots and two state slots. The LevelUP
        // alias adds no slot because it shares LevelUp's value.
        setupBase((int)ePanel.MAX, (int)eState.MAX);
        setStateType((int)eState.Matching, typeof(FreeBattleState_Matching));
        setStateType((int)eState.Result, typeof(FreeBattleState_Result));
    }

    //========================================================
    // End.
    //========================================================
    public override void end()
    {
        base.end();
        // Destroyed after base.end; setup creates it only in Normal mode.
        Singleton<MatchingSystem>.destroyInstance();
    }

    public IEnumerator setup()
    {
        // NowSetupParam must be assigned before setup runs, or this read throws a
        // NullReferenceException. eMode.MAX matches no case, so no state is entered.
        switch (NowSetupParam.Mode)
        {
            case eMode.Normal:
                {
                    // Created before the matching state is entered.
                    Singleton<MatchingSystem>.createInstance();

                    changeState((int)eState.Matching);
                }
                break;
            case eMode.Result:
                {
                    changeState((int)eState.Result);
                }
                break;
        }
        yield break;
    }
    //========================================================
    // AttachPanelComponent.
    //========================================================
    protected override void attachPanelComponent(int panel, bool isActive, GameObject panelObj)
    {
        ePanel id = (ePanel)panel;
        switch (id)
        {
            // Back gets no component, so only the matching, result and level-up panels are
            // reachable through properties.
            case ePanel.Matching:
                {
                    Menu_Matching = Libs.attachComponent<Menu_Matching_Connecting>(panelObj);
				}
                break;
            case ePanel.Result:
                {
                    Menu_Result = Libs.attachComponent<Menu_FreeBattleResult>(panelObj);
                }
                break;
            case ePanel.LevelUp:
                {
                    Menu_LevelUP = Libs.attachComponent<Menu_BattleResultLevelup>(panelObj);
                }
                break;
        }
    }
}
