/*
 * Generic singleton base for scene managers that run state types through StateSystem and create
 * panels from prefabs on demand. A subclass calls setupBase to size the arrays and subscribe to
 * the StaticUI main menu, registers types and prefabs, then uses changeState and setActivePanel.
 * When TopState is set, clicking MainMenuButton returns to it. end, also run from OnDestroy, stops
 * states unless a scene transition is in progress, destroys panels and unsubscribes.
 */
using UnityEngine;
using System;

//　STATE切り替えシステムを管理するベースクラス
public abstract class SceneManagerBase<T> : Singleton<T> where T : MonoBehaviour, new()
{
	/// <summary>
	/// TopState -1 turns off the return to a top state on main-menu clicks.
	/// </summary>
	public int TopState = -1;
	public Menu_Main.eBtn MainMenuButton = Menu_Main.eBtn.MAX;

	protected System.Type[] states_;

	protected int prevState_;

	protected int nowState_;
	
	protected StateBase stateComponent_;

	protected PanelData[] panels_;

	#region PROPERTY
	public int NowState
	{
		get{ return nowState_; }
	}
	#endregion

	#region ABSTRACT
	protected abstract void attachPanelComponent(int panel , bool isActive , GameObject panelObj);
	#endregion


	#region PUBLIC API

	private void onClickMainMenu(int idx)
	{
		// A click while already in TopState does nothing.
		if(TopState == NowState)
		{
			return;
		}

		if(TopState != -1 && idx == (int)MainMenuButton)
		{
			changeState(TopState);
		}
	}

	protected override void OnDestroy()
	{
		end();
		base.OnDestroy();
	}

	public virtual void end()
	{
		// During a scene transition running states are left alone.
		if(StateSystem.Instance != null && !SceneBase.IsTransitScene)
		{
			StateSystem.Instance.stopStateAll();
		}


		// Each live panel is destroyed immediately and panels_ becomes null, which turns setPanel
		// and setActivePanel into no-ops.
		if(panels_ != null)
		{
			foreach(var itr in panels_)
			{
				if(itr == null){ continue; }

				itr.prefab = null;

				if(itr.panel != null)
				{
					GameObject.DestroyImmediate(itr.panel);
				}

				itr.panel = null;
			}


			for(int i = 0;i < panels_.Length;i++)
			{
				panels_[i] = null;
			}
			panels_ = null;
		}

		//StaticUIのイベントデリゲートから切り離し
		if(Singleton<StaticUI>.Instance != null)
		{
			Singleton<StaticUI>.Instance.MainMenu.OnClick -= new Libs.SelectCB(onClickMainMenu);
		}
	}

	/*
	 * 初期化時の処理
	 * パネル数、ステート数を宣言する
	 */
	protected void setupBase(int panel_num, int state_num)
	{
		// Must run before setStateType, setPanel and changeState; setStateType and getPanel do not
		// check for null arrays.
		states_ = new Type[state_num];
		panels_ = new PanelData[panel_num];

		//StaticUIのメニューボタンクリック時のイベントを監視開始
		Singleton<StaticUI>.Instance.MainMenu.OnClick += new Libs.SelectCB(onClickMainMenu);
	}
	
	/*
	 * ステートの型を登録する
	 */
	protected void setStateType(int state_id, Type type)
	{
		states_[state_id] = type;
	}
	
	/*
	 * パネルのプレハブを設定する
	 */
	public void setPanel(int panel_id, GameObject obj)
	{
		if(panels_ == null)
		{
			return;
		}

		// Slots are created on first use, so a panel id never given a prefab stays null.
		if(panels_[panel_id] == null)
		{
			panels_[panel_id] = new PanelData();
		}
		panels_[panel_id].prefab = obj;
	}
	
	/*
	 * パネルを取得する
	 */
	public GameObject getPanel(int panel_id)
	{
		// The slot must already have been filled by setPanel.
		if(panels_.Length <= panel_id || panel_id < 0)
		{
			Debug.LogWarning("Panel Index Over. : " + panel_id);
			return null;
		}

		return panels_[panel_id].panel;
	}
	
	/*
	 * ステートを切り替える
	 */
	public StateBase changeState(int reqState)
	{
		return changeState(reqState , false);
	}

	public StateBase changeState(int reqState, bool isParallelRun)
	{
		prevState_ = nowState_;
		nowState_ = reqState;
		
		StateSystem ss = StateSystem.Instance;
		// Without parallel run every state stops; with it only the previous state pauses while
		// others keep running.
		if(isParallelRun == false)
		{
			ss.stopStateAll();
		}
		else
		{
			ss.pauseState(states_[prevState_]);
		}

		ss.runState(states_[reqState]);
		stateComponent_ = ss.getState(states_[reqState]);
		return stateComponent_;
	}
	
	/*
	 * パネルの表示を設定する
	 */
	public void setActivePanel(int panel, bool isActive)
	{
		setActivePanel(panel, isActive, false);
	}
	
	public void setActivePanel(int panel, bool isActive, bool isImmediate)
	{
		if(panels_ == null)
		{
			return;
		}

		if(panels_[panel] == null)
		{
			return;
		}
		
		// Any existing instance is destroyed immediately first, so calling this twice with true
		// leaves one fresh copy.
		if(isActive)
		{
			setActivePanel(panel, false, true);

			// The pre-hook receives the prefab before instantiation; attachPanelComponent receives
			// the new instance.
			preAttachPanelComponent(panel, isActive, panels_[panel].prefab);
			panels_[panel].panel = Instantiate(panels_[panel].prefab) as GameObject;
			SceneBase.bindMenuRoot(panels_[panel].panel);

			attachPanelComponent(panel, isActive, panels_[panel].panel);

			Libs.SetActive(panels_[panel].panel, true);
			// DontRequireReceiver lets panels without an OnStartActive handler be shown.
			panels_[panel].panel.SendMessage("OnStartActive", SendMessageOptions.DontRequireReceiver);

			//NGUIの１フレーム遅延位置ずれ修正
			NGUILibs.updateAllWidgetNGUI(panels_[panel].panel.transform);
		}
		else if(panels_[panel].panel != null)
		{
			if(isImmediate)
			{
				DestroyImmediate(panels_[panel].panel);
			}
			else
			{
				Destroy(panels_[panel].panel);
			}
			
			panels_[panel].panel = null;
		}
	}

	/// <summary>
	/// Empty hook a subclass may override to work with the prefab before it is instantiated.
	/// </summary>
	protected virtual void preAttachPanelComponent(int panel, bool isActive, GameObject panelObj)
	{

	}
	#endregion
	
	
	// パネルオブジェクトを格納する内部クラス
	protected class PanelData
	{
		public GameObject prefab;
		public GameObject panel;
	}
}
