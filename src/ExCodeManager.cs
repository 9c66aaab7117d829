/*
 * Owns the exchange-code scene. It registers four states (selection, invite, item list, item
 * input), keeps the menu components attached to their panels, and holds the server results that
 * the states read after each request. Each send method starts a NetworkUtility request and waits
 * on it; its callback parses the reply into a property, which the calling state checks once the
 * coroutine returns. Moves between screens go through changeStateFade, and the next state calls
 * startState to fade back in, with is_fadeout_ carrying that fact across the change.
 */
using UnityEngine;
using System.Collections;

public class ExCodeManager : SceneManagerBase<ExCodeManager>
{
	public enum eState
	{
		Select,
		InviteTop,
		ItemTop,
		ItemInput,
		MAX,
	};

	public enum ePanel
	{
		Select,
		Back,
		InviteTop,
		ItemTop,
		ItemInput,
		MAX,
	};

    /// <summary>
    /// Set by changeStateFade and read by startState; setup clears it so the first state shown
    /// after load does not fade in.
    /// </summary>
    private bool is_fadeout_;

	public Menu_ExCodeSelect Menu_Select { get; private set; }

	public Menu_ExCodeInviteTop Menu_InviteTop { get; private set; }

	public Menu_ExCodeItemTop Menu_ItemTop { get; private set; }

	public Menu_ExCodeItemInput Menu_ItemInput { get; private set; }

    /// <summary>
    /// Filled by sendInvitedInfoCB, which keeps the previous value when a reply parses to nothing.
    /// </summary>
    public Param.ExCode.InvitedInfo InvitedInfo { get; set; }

    public Param.ExCode.ItemData ItemData { get; set; }

    /// <summary>
    /// Assigned the parse result directly in sendItemInputCB; the item input state treats null as a
    /// failure.
    /// </summary>
    public Param.ExCode.ItemInput ItemInputResult { get; set; }

    public Param.ExCode.Invite InviteResult { get; set; }

    /// <summary>
    /// Set by the item list state when a row is clicked, and read by the item input state for its
    /// setup and its item_code_id.
    /// </summary>
    public Param.ExCode.ItemCode SelectItem { get; set; }

	//========================================================
	//========================================================
	// public.
	//========================================================
	//========================================================
	//========================================================
	// Awake.
	//========================================================
	private void Awake() {
        setupBase((int)ePanel.MAX, (int)eState.MAX);
        setStateType((int)eState.Select, typeof(ExCodeState_Select));
        setStateType((int)eState.InviteTop, typeof(ExCodeState_InviteTop));
        setStateType((int)eState.ItemTop, typeof(ExCodeState_ItemTop));
        setStateType((int)eState.ItemInput, typeof(ExCodeState_ItemInput));
	}

	//========================================================
	// End.
	//========================================================
	public override void end() {
        // The background panel is switched on in setup rather than by any state, so it is switched
        // off here before the base teardown.
        setActivePanel((int)ePanel.Back, false);
		base.end();
	}

	//========================================================
	// Setup.
	//========================================================
	public IEnumerator setup() {
        is_fadeout_ = false;
        setActivePanel((int)ePanel.Back, true);
        // Runs right after the background is shown; with is_fadeout_ false, Select's startState
        // returns without fading.
        changeState((int)eState.Select);
        yield break;
	}

	//========================================================
	// AttachPanelComponent.
	//========================================================
	protected override void attachPanelComponent(int panel, bool isActive, GameObject panelObj) {
        ePanel id = (ePanel)panel;
        switch (id) {
        case ePanel.Select:
            Menu_Select = Libs.attachComponent<Menu_ExCodeSelect>(panelObj);
            break;
        case ePanel.InviteTop:
            Menu_InviteTop = Libs.attachComponent<Menu_ExCodeInviteTop>(panelObj);
            break;
        case ePanel.ItemTop:
            Menu_ItemTop = Libs.attachComponent<Menu_ExCodeItemTop>(panelObj);
            break;
        case ePanel.ItemInput:
            Menu_ItemInput = Libs.attachComponent<Menu_ExCodeItemInput>(panelObj);
            break;
        }
    }

    //========================================================
    // ChangeStateFade.
    //========================================================
    public IEnumerator changeStateFade(int s)
    {
        // Set before the fade so that the next state fades back in. Nothing here clears it
        // afterwards, so after the first change every startState fades in.
        is_fadeout_ = true;
        yield return StartCoroutine(FadeSystem.Instance.fadeOut(FadeSystem.eType.Global));
        // The state is changed only after fadeOut has finished, so the panel swap happens while
        // the screen is covered.
        changeState(s);
        yield break;
    }

    //========================================================
    // StartState.
    //========================================================
    public IEnumerator startState()
    {
        if (is_fadeout_ == false) {
            yield break;
        }
        yield return StartCoroutine(FadeSystem.Instance.fadeIn(FadeSystem.eType.Global));
        yield break;
    }

    //========================================================
    // SendInvitedInfo.
    //========================================================
    public IEnumerator sendInvitedInfo()
    {
        yield return StartCoroutine(NetworkUtility.sendGetInviteInfo(sendInvitedInfoCB));
        yield break;
    }
    private void sendInvitedInfoCB(object response)
    {
        // Only the first entry is used; a null or empty parse returns early and leaves InvitedInfo
        // as it was.
        Param.ExCode.InvitedInfo[] info = NetworkUtility.parceGetInviteInfo((string)response);
        if (info == null || info.Length < 1) {
            return;
        }
        InvitedInfo = info[0];
    }

    //========================================================
    // SendInvite.
    //========================================================
    public IEnumerator sendInvite(string friend_id)
    {
        InviteResult = null;
        yield return StartCoroutine(NetworkUtility.sendInvite(friend_id, sendInviteCB));
        yield break;
    }
    /// <summary>
    /// Only the first entry is kept. A null or empty parse leaves InviteResult null, as sendInvite
    /// cleared it.
    /// </summary>
    private void sendInviteCB(object response)
    {
        Param.ExCode.Invite[] info = NetworkUtility.parceInvite((string)response);
        if (info == null || info.Length < 1) {
            return;
        }
        InviteResult = info[0];
    }

    //========================================================
    // SendItemCodeList.
    //========================================================
    public IEnumerator sendItemCodeList()
    {
        yield return StartCoroutine(NetworkUtility.sendGetItemCode(sendItemCodeListCB));
        yield break;
    }
    private void sendItemCodeListCB(object response)
    {
        // Cleared first, so a failed parse leaves ItemData null rather than holding the previous
        // list.
        ItemData = null;
        Param.ExCode.ItemData data = new Param.ExCode.ItemData();
        // The parser fills the fresh object by ref and reports success; the object is published
        // only when it returns true.
        if (NetworkUtility.parceGetItemData(ref data, (string)response) == false) {
            return;
        }
        ItemData = data;
    }

    //========================================================
    // SendItemInput.
    //========================================================
    public IEnumerator sendItemInput(string item_code, int item_code_id)
    {
        yield return StartCoroutine(NetworkUtility.sendItemInput(item_code, item_code_id, sendItemInputCB));
        yield break;
    }
    private void sendItemInputCB(object response)
    {
        ItemInputResult = NetworkUtility.parceItemInput((string)response);
    }
}
