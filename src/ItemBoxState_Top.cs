/*
 * Item box state whose action finishes at once and whose end and message handlers do nothing.
 */
using System.Collections;
using UnityEngine;

public class ItemBoxState_Top : StateBase {
	private enum eAction {
		Idle,
		OK,
	}

	private eAction action_;

	protected override IEnumerator stateAction() {
		yield break;
	}

	protected override void endAction() {
	}

	public override void onRecvMessage(StateMessage msg) {
	}
}
