/*
 * Runs the credit screen as a one-state scene manager: Awake sizes the panel and state tables and
 * binds the single Top state to CreditState_Top, and setup enters that state. No panel gets an
 * extra component when it is attached, because the Back case does nothing and Top has no case at
 * all.
 */
using UnityEngine;
using System.Collections;

public class CreditManager : SceneManagerBase<CreditManager>
{
    public enum eState {
		Top,
        MAX,
	};
    public enum ePanel
    {
        Back,
        Top,
        MAX,
    };

	//========================================================
	//========================================================
	// public.
	//========================================================
	//========================================================
	//========================================================
	// Awake.
	//========================================================
	private void Awake() {
        // The MAX members act as counts here, giving two panel slots (Back, Top) and one state
        // slot (Top).
        setupBase((int)ePanel.MAX, (int)eState.MAX);
		setStateType((int)eState.Top, typeof(CreditState_Top));
	}

	//========================================================
	// End.
	//========================================================
	public override void end() {
		base.end();
	}

	//========================================================
	// Setup.
	//========================================================
	public IEnumerator setup() {
        // Entering Top starts CreditState_Top, the type bound to it in Awake; that state then
        // shows both panels.
        changeState((int)eState.Top);
        yield break;
	}

	//========================================================
	// AttachPanelComponent.
	//========================================================
	protected override void attachPanelComponent(int panel, bool isActive, GameObject panelObj) {
        ePanel id = (ePanel)panel;
        switch (id) {
        case ePanel.Back:
            break;
        }
	}
}
