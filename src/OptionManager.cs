/*
 * Scene manager for the option screen. Awake sizes the base tables for one panel and one state and
 * binds the Top state to OptionState_Top. setup enters that state immediately, with no network
 * loading, and attachPanelComponent exposes the Top panel's Menu_Option_Top component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OptionManager : SceneManagerBase<OptionManager>
{
	public enum ePanel
	{
		Top,

		/// <summary>
		/// MAX is 1, so only one panel slot exists. Back has the same value, 0, as Top, so both
		/// names address that one slot.
		/// </summary>
		MAX,
		// Scene_Option loads the option panel under this name.
		Back = Top,
	};

	public enum eState
	{
		Top,

		MAX,
	};

	public Menu_Option_Top Menu_Top { get; private set; }



	private void Awake()
	{
		setupBase((int)ePanel.MAX, (int)eState.MAX);
		setStateType((int)eState.Top, typeof(OptionState_Top));
	}


	/// <summary>
	/// Adds nothing to the base teardown.
	/// </summary>
	public override void end()
	{
		base.end();
	}
	//--------------------------------
	// セットアップ
	//--------------------------------
	public System.Collections.IEnumerator setup()
	{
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
			case (int)ePanel.Top: Menu_Top = Libs.attachComponent<Menu_Option_Top>(panelObj); break;
		}
	}
}
