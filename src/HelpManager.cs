/*
 * Scene manager for help, with two states, Top and Topic, and three panels. It registers the state
 * classes on Awake, shows the Back panel and enters Top in setup, and attaches the menu components
 * when the Top and Topic panels are created. LastHelpData is shared between the two states to pass
 * the selected topic.
 */
using System.Collections;
using UnityEngine;
using Param;

public class HelpManager : SceneManagerBase<HelpManager> {
	public enum ePanel {
		Top = 0,
		Topic,
		Back,

		MAX		// 最大数のため、ステートではないので注意
	};

	public enum eState {
		Top = 0,
		Topic,

		MAX		// 最大数のため、ステートではないので注意
	};

	/// <summary>
	/// Set by HelpState_Top when a topic is chosen and left set while Topic is shown; a non-null
	/// value on entering Top makes the list slide in from the left, after which Top clears it.
	/// </summary>
	public Param.Help.HelpData LastHelpData = null;

	public Menu_Help_Top Menu_Top { get; private set; }
	public Menu_Help_Topic Menu_Topic { get; private set; }
	
	
	private void Awake() {
		// MAX values size the panel and state tables, so new entries must go before MAX.
		setupBase((int)ePanel.MAX, (int)eState.MAX);
		setStateType((int)eState.Top, typeof(HelpState_Top));
		setStateType((int)eState.Topic, typeof(HelpState_Topic));
	}

	public override void end() {
		base.end();
	}

	public IEnumerator setup() {
		setActivePanel((int)ePanel.Back, true);
		changeState((int)eState.Top);
		yield break;
	}

	/// <summary>
	/// Only Top and Topic get menu components; Back and any other id get none.
	/// </summary>
	protected override void attachPanelComponent(int panel, bool isActive, GameObject panelObj) {
		switch ((ePanel)panel) {
		case ePanel.Top:
			Menu_Top = Libs.attachComponent<Menu_Help_Top>(panelObj);
			break;
		case ePanel.Topic:
			Menu_Topic = Libs.attachComponent<Menu_Help_Topic>(panelObj);
			break;
		default:
			break;
		}
	}
}
