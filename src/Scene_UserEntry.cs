/*
 * Runs the user registration scene. Loading creates the registration manager and asks the server
 * for the player's registration state under the Connecting overlay. The reply callback stores the
 * first returned entry on the manager. A stored non-empty user name means the name is already
 * registered, so the flow starts at faction selection; otherwise it starts at name entry. The five
 * panel prefabs are then registered on the manager before its setup coroutine picks and enters the
 * first state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// シーン:ユーザー登録.
/// </summary>
public class Scene_UserEntry : SceneBase
{
	protected override IEnumerator load()
	{
		// The manager is attached to a fresh object. end() later destroys the singleton's object,
		// so this object goes with it.
		GameObject obj = new GameObject("user_entry_mng");
		UserEntryManager mng = Libs.attachComponent<UserEntryManager>(obj);
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
		// The load does not go on until the request coroutine ends, so OnGetUserEntryCB has run by
		// the time the data is read below.
		yield return StartCoroutine(NetworkUtility.sendGetUserEntry(OnGetUserEntryCB));
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);

		Param.User.GetUserEntry data = Singleton<UserEntryManager>.Instance.GetUserEntryData;
		// A null entry (no reply, parse failure or empty list) and an empty name both lead to name
		// entry.
		if (data != null && data.user_name != null && !string.IsNullOrEmpty(data.user_name))
		{
			UserEntryManager.Mode = UserEntryManager.eMode.EntryFaction;
		}
		else
		{
			UserEntryManager.Mode = UserEntryManager.eMode.EntryName;
		}

		// Each prefab is stored under its ePanel index. UserEntryManager.attachPanelComponent then
		// attaches the matching menu component, and EntryBack gets none.
		mng.setPanel((int)UserEntryManager.ePanel.Prologue, Resources.Load(
			"Prefabs/NGUI/Panel/registration/Panel_goddess") as GameObject);
		mng.setPanel((int)UserEntryManager.ePanel.EntryBack, Resources.Load(
			"Prefabs/NGUI/Panel/registration/Panel_registration_back") as GameObject);
		mng.setPanel((int)UserEntryManager.ePanel.EntryName, Resources.Load(
			"Prefabs/NGUI/Panel/registration/Panel_registration_top") as GameObject);
		mng.setPanel((int)UserEntryManager.ePanel.EntryFaction, Resources.Load(
			"Prefabs/NGUI/Panel/registration/Panel_factselect_top") as GameObject);
		mng.setPanel((int)UserEntryManager.ePanel.Transfer, Resources.Load(
			"Prefabs/NGUI/Panel/registration/Panel_transfer_top") as GameObject);
		yield return StartCoroutine(mng.setup());
	}

	protected override IEnumerator end()
	{
		// This is guarded so that ending the scene without a live manager does nothing.
		if (Singleton<UserEntryManager>.Instance != null)
		{
			Singleton<UserEntryManager>.Instance.end();
			GameObject.Destroy(Singleton<UserEntryManager>.Instance.gameObject);
		}
		yield break;
	}

	protected override void start()
	{
	}
	
	protected override IEnumerator execute()
	{
		yield break;
	}

	/// <summary>
	/// The stored data is cleared first so a failed or empty reply never leaves stale data behind.
	/// Only the first element of the parsed array is kept; for example, a two-entry reply keeps
	/// list[0].
	/// </summary>
	private void OnGetUserEntryCB(object responce)
	{
		Singleton<UserEntryManager>.Instance.GetUserEntryData = null;

		if (responce == null)
		{
			return;
		}

		Param.User.GetUserEntry[] list = NetworkUtility.parceGetUserEntryData((string)responce);
		if (list == null)
		{
			return;
		}

		if (list.Length <= 0)
		{
			return;
		}

		Singleton<UserEntryManager>.Instance.GetUserEntryData = list[0];
		return;
	}
}
