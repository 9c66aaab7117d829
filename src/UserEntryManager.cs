/*
 * Drives the registration flow as a state machine. Awake sizes the base for every panel and state
 * and binds each state index to its state class. setup picks a random faction and enters either
 * the prologue (new name) or faction selection (name already registered), based on the static Mode
 * the scene sets before calling it. States move on through changeStateFade, which fades out and
 * records that it did. Each state's start calls startState, which fades back in only when that
 * flag is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ユーザー登録.
/// </summary>
public class UserEntryManager : SceneManagerBase<UserEntryManager>
{
	//--------------------------------.
	// パネルタイプ.
	//--------------------------------.
	public enum ePanel
	{
		Prologue,
		EntryBack,
		EntryName,
		EntryFaction,
		Transfer,
		MAX,
		// Older names some callers still use for the values above.
		Multi_UI = Transfer,
	};

	//--------------------------------.
	// ステートタイプ.
	//--------------------------------.
	public enum eState
	{
		Prologue,
		EntryName,
		EntryFaction,
		Transfer,
		MAX,
		// Back from the transfer screen goes to the name entry, where the transfer is offered.
		EntryChoice = EntryName,
	};

	//--------------------------------.
	// プロローグ.
	//--------------------------------.
	public enum ePrologue
	{
		Prologue1,
		Prologue2,
	}
	/// <summary>
	/// Which prologue text set the prologue state shows. Prologue1 leads on to name entry and
	/// Prologue2 leads on to faction selection.
	/// </summary>
	public static ePrologue Prologue;

	//--------------------------------.
	// 動作モード.
	//--------------------------------.
	public enum eMode
	{
		EntryName,
		EntryFaction,
	}
	/// <summary>
	/// Must be set before setup runs; Scene_UserEntry.load sets it from the server's registration
	/// data.
	/// </summary>
	public static eMode Mode = eMode.EntryName;

	public Menu_UserEntryPrologue Menu_Prologue { get; private set; }
	public Menu_UserEntryNameSelect Menu_NameSelect { get; private set; }
	public Menu_UserEntryFactionSelect Menu_FactionSelect { get; private set; }
	public Menu_UserEntryTransfer Menu_Transfer { get; private set; }

	// 勢力選択.
	public Param.Common.eFaction SelectFaction;

	// ユーザー登録状態データ.
	public Param.User.GetUserEntry GetUserEntryData;

	// ユーザー登録データ.
	public Param.User.UserEntry UserEntryData;

	// フェードアウトフラグ.
	private bool is_fadeout_ = false;

	//.
	// Awake.
	//.
	private void Awake()
	{
		// The base is sized from the MAX members, so a new panel or state must be added before MAX
		// to get a slot.
		setupBase((int)ePanel.MAX, (int)eState.MAX);
		setStateType((int)eState.Prologue, typeof(UserEntryState_Prologue));
		setStateType((int)eState.EntryName, typeof(UserEntryState_NameSelect));
		setStateType((int)eState.EntryFaction, typeof(UserEntryState_FactionSelect));
		setStateType((int)eState.Transfer, typeof(UserEntryState_Transfer));
	}

	//---------------------------------------------------
	// 終了.
	//---------------------------------------------------
	public override void end()
	{
		base.end();
	}

	//.
	// セットアップ.
	//.
	public IEnumerator setup()
	{
		is_fadeout_ = false;

		// 勢力はランダムで.
		SelectFaction = (Param.Common.eFaction)Random.Range(1, 4);

		switch (Mode)
		{
		case eMode.EntryName:
			Prologue = ePrologue.Prologue1;
			changeState((int)eState.Prologue);
			break;
		case eMode.EntryFaction:
			Prologue = ePrologue.Prologue2;
			changeState((int)eState.EntryFaction);
			break;
		}

		yield break;
	}

	//---------------------------------------------------
	// パネルのコンポーネントを登録する.
	//---------------------------------------------------
	protected override void attachPanelComponent(int panel, bool isActive, GameObject panelObj)
	{
		// Only the four menu panels get a component; EntryBack and any other index are left as
		// they are.
		switch (panel)
		{
		case (int)ePanel.Prologue:
			Menu_Prologue = Libs.attachComponent<Menu_UserEntryPrologue>(panelObj);
			break;

		case (int)ePanel.EntryName:
			Menu_NameSelect = Libs.attachComponent<Menu_UserEntryNameSelect>(panelObj);
			break;

		case (int)ePanel.EntryFaction:
			Menu_FactionSelect = Libs.attachComponent<Menu_UserEntryFactionSelect>(panelObj);
			break;

		case (int)ePanel.Transfer:
			Menu_Transfer = Libs.attachComponent<Menu_UserEntryTransfer>(panelObj);
			break;
		}
	}

	//---------------------------------------------------
	// フェードアウトを行ったステート変更.
	//---------------------------------------------------
	public IEnumerator changeStateFade(int s)
	{
		is_fadeout_ = true;
		yield return StartCoroutine(FadeSystem.Instance.fadeOut(FadeSystem.eType.Global));
		changeState(s);
		yield break;
	}

	//---------------------------------------------------
	// 状態更新開始.
	//---------------------------------------------------
	public IEnumerator startState()
	{
		if (!is_fadeout_)
		{
			yield break;
		}
		yield return StartCoroutine(FadeSystem.Instance.fadeIn(FadeSystem.eType.Global));
		yield break;
	}
}
