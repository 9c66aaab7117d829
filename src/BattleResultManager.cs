/*
 * Runs the battle result screen as a panel-and-state scene manager. Awake sizes the base from the
 * panel and state enums and binds the single Main state to BattleResultState_Main, which drives
 * the whole screen once setup enters that state. Whenever a panel object is handed over,
 * attachPanelComponent attaches the matching menu component and stores it in a read-only property,
 * which the state later uses. The Total panel gets a raid-boss result component instead of the
 * normal one when the stored battle result is flagged as a raid-boss area, so
 * GP.Instance.BattleResult must be filled before that panel is attached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Param;

public class BattleResultManager : SceneManagerBase<BattleResultManager>
{
    /// <summary>
    /// Battle outcome shared through GP.Instance.BattleResult; drop_cards starts as an empty list
    /// so the result state can append raid-boss bonus cards without a null check.
    /// </summary>
    public class ResultData
    {
        public string result_title = null;
        public string receve_name = null;
        public int get_upgrade_pt = 0;
        public int get_exp = 0;
        public List<Param.Quest.QuestDropCard> drop_cards = new List<Param.Quest.QuestDropCard>();
        public bool is_drop_leader = false;
        public Param.Common.eBattleResultEvaluation evaluation = 0;
        public bool is_exists_send_present = false;
        public bool is_win = false;
        public bool is_raidboss_area = false;
        public int raidboss_point = 0;
        public int api_result = 0;
    }

    // パネルタイプ
    public enum ePanel {
        Back,					// 背景
        Total,					// 結果内容
        GotoSelect,				// クエスト選択へ戻るメニュー
        LevelUP,				// レベルアップ
        CardDetail,				// カード詳細
        Raidboss_CardDetail,	//	レイドボスで手に入れたカードの詳細（拡大した状態）
        Raidboss_ItemDetail,	//	レイドボスで手に入れたアイテムの詳細（拡大した状態）

        /// <summary>
        /// MAX is the panel count passed to setupBase, so new panels must be added before it.
        /// </summary>
        MAX
    };

    public enum eState {
        Main,

        MAX
    };


	public Menu_BattleResultTotal		Menu_Total							{ get; private set; }		
	public Menu_BattleResultGotoSelect	Menu_GotoSelect						{ get; private set; }		
	public Menu_BattleResultLevelup		Menu_LevelUP						{ get; private set; }	
    public Menu_Summons_ResultDetail    Menu_CardDetail                     { get; private set; }
    public Menu_Raidboss_CardDetail     Menu_RaidBoss_CardDetail            { get; private set; }
    public Menu_Raidboss_ItemDetail     Menu_RaidBoss_ItemDetail            { get; private set; }

    private void Awake() {
        // The Main state must be bound to its class here, before setup calls changeState with it.
        setupBase((int)ePanel.MAX, (int)eState.MAX);
        setStateType((int)eState.Main, typeof(BattleResultState_Main));
    }


    public override void end()
    {
        base.end();
    }

    public IEnumerator setup()
    {
        setActivePanel((int)ePanel.Back, true);

        changeState((int)eState.Main);

        yield break;
    }

    /// <summary>
    /// Panels without a case here, such as Back, get no menu component, and a property stays null
    /// until its panel is attached.
    /// </summary>
    protected override void attachPanelComponent(int panel, bool isActive, GameObject panelObj)
    {
        switch((ePanel)panel) {
        case ePanel.GotoSelect:				Menu_GotoSelect				= Libs.attachComponent<Menu_BattleResultGotoSelect>(panelObj);		break;
        case ePanel.LevelUP:				Menu_LevelUP				= Libs.attachComponent<Menu_BattleResultLevelup>(panelObj);			break;
        case ePanel.CardDetail:             Menu_CardDetail             = Libs.attachComponent<Menu_Summons_ResultDetail>(panelObj);         break;
        case ePanel.Total:
                // Menu_RaidbossBattleResult is stored in a Menu_BattleResultTotal property, so it
                // must derive from that type; GP.Instance.BattleResult must not be null here.
                if (GP.Instance.BattleResult.is_raidboss_area) {
                    Menu_Total = Libs.attachComponent<Menu_RaidbossBattleResult>(panelObj);
                } else {
                    Menu_Total = Libs.attachComponent<Menu_BattleResultTotal>(panelObj);				
                }
                break;
        case ePanel.Raidboss_CardDetail:    Menu_RaidBoss_CardDetail    = Libs.attachComponent<Menu_Raidboss_CardDetail>(panelObj);          break;
        case ePanel.Raidboss_ItemDetail:    Menu_RaidBoss_ItemDetail    = Libs.attachComponent<Menu_Raidboss_ItemDetail>(panelObj);          break;
        }
    }
}
