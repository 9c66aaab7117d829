/*
 * Scene manager for the mission screen. Awake sizes the base panel and state tables and binds the
 * Top state to MissionState_Top. setup shows the Top panel and loads mission data and the user's
 * mission data behind a connecting overlay. It then enters the Top state, or returns to the Quest
 * scene on a network error.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class MissionManager : SceneManagerBase<MissionManager>
{
	/// <summary>
	/// Panel indices are Back 0 and Top 1, so MAX allocates two slots; Scene_Mission registers a
	/// prefab for each.
	/// </summary>
	public enum ePanel
	{
		Back,
		Top,

		MAX,
	};

	public enum eState
	{
		Top,

		MAX,
	};

	public Menu_Mission_Top Menu_Top { get; private set; }



	private void Awake()
	{
		setupBase((int)ePanel.MAX, (int)eState.MAX);
		setStateType((int)eState.Top, typeof(MissionState_Top));
	}


	/// <summary>
	/// The Top panel is hidden before the base teardown.
	/// </summary>
	public override void end()
	{
		setActivePanel((int)ePanel.Top, false);
		base.end();
	}
	//--------------------------------
	// セットアップ
	//--------------------------------
	public System.Collections.IEnumerator setup()
	{
		setActivePanel((int)ePanel.Top, true);

		// The connecting overlay covers both loads and is hidden before the error check, whatever
		// the outcome.
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
		{
			yield return StartCoroutine(GP.Instance.loadingMissionData());
			yield return StartCoroutine(NetworkUtility.sendGetMisssionUserData());
		}
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
		// Either error flag sends the user back to the Quest scene without entering the Top state.
		if (Main.IsLastNetworkError || Main.IsLastNetworkErrorStay) // 通信エラーならクエストに戻してリロード
		{
			SceneBase.startNextScene(SceneBase.eScene.Quest, SceneBase.eFadeType.All);
			yield break;
		}

		//--------------------------------
		// 準備完了
		changeState((int)eState.Top);
		//--------------------------------

		yield break;
	}


	//=================================================================
	// 継承
	//=================================================================
	protected override void attachPanelComponent(int panel, bool isActive, GameObject panelObj)
	{
		switch (panel)
		{
			case (int)ePanel.Top: Menu_Top = Libs.attachComponent<Menu_Mission_Top>(panelObj); break;
		}
	}
}
