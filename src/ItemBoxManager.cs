/*
 * Scene manager for the item box with a single Top state; setup enters it, and no panel gets a
 * menu component.
 */
using System.Collections;
using UnityEngine;

public class ItemBoxManager : SceneManagerBase<ItemBoxManager> {
	public enum ePanel {
		Back = 0,
		Top,

		MAX		// 最大数のため、ステートではないので注意
	}

	public enum eState {
		Top = 0,

		MAX		// 最大数のため、ステートではないので注意
	};

	private void Awake() {
		// MAX values size the panel and state tables.
		setupBase((int)ePanel.MAX, (int)eState.MAX);
		setStateType((int)eState.Top, typeof(ItemBoxState_Top));
	}
	
	public override void end() {
		base.end();
	}

	public IEnumerator setup() {
		changeState((int)eState.Top);
		yield break;
	}

	protected override void attachPanelComponent(int panel, bool isActive, GameObject panelObj) {
		switch ((ePanel)panel) {
		default:
			break;
		}
	}
}
