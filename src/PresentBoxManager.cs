/*
 * Owns the present box scene's panels and its single state. Awake sizes the panel and state tables
 * and registers PresentBoxState_Top, and setup shows the Top panel and enters that state.
 * attachPanelComponent gives the Top and FilterList panels their menu components, which the state
 * then reads through Menu_Top and Menu_FilterList. NowSetupParam is static, so its mode outlives
 * the scene and decides where the state's Return leads.
 */
using UnityEngine;
using System.Collections;

public class PresentBoxManager : SceneManagerBase<PresentBoxManager> {

	public enum ePanel {
		Back = 0,
		Top,
		FilterList,
		MAX
	}

	public enum eState {
		Top = 0,
		MAX
	}


	public class SetupParam {
		public eMode mode;
	}
	public static SetupParam NowSetupParam;

	public enum eMode {
		Quest = 0,
		Summons,
		BattleSelect,
	}




	//UI部品
	public Menu_Present_Top	Menu_Top { get; private set; }
	public Menu_Present_FilterList	Menu_FilterList { get; private set; }

	void Awake() {

		setupBase((int)ePanel.MAX, (int)eState.MAX);

		//ステートクラスを登録
		setStateType((int)eState.Top, typeof(PresentBoxState_Top));
	}

	public override void end() {
		base.end();
	}


	public IEnumerator setup() {
		setActivePanel((int)ePanel.Top, true);

		//ステート開始
		changeState ((int)eState.Top);

		yield break;
	}



	/// <summary>
	/// Back, like any other panel value, gets no component, so only Menu_Top and Menu_FilterList
	/// are ever filled.
	/// </summary>
	protected override void attachPanelComponent(int panel, bool isActive, GameObject panelObj) {
		ePanel type = (ePanel)panel;
		switch(type) {
		case ePanel.Top: Menu_Top = Libs.attachComponent<Menu_Present_Top>(panelObj); break;
		case ePanel.FilterList: Menu_FilterList = Libs.attachComponent<Menu_Present_FilterList>(panelObj); break;
		default: break;
		}
	}
}
