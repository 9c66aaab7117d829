/*
 * Runs a set of StateBase components as a singleton, each state on its own child GameObject.
 * runState creates a state of the given type, or resumes it if paused. stopState and stopStateAll
 * stop and destroy states, and Update removes any state whose action has ended. sendMessage
 * broadcasts to every running state. Instance stays null until createInstance is called.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// ステートシステム
/// </summary>
public class StateSystem	: MonoBehaviour
{
	//==============================================================================
	//	シングルトン定義
	//==============================================================================
	private static StateSystem _instance = null;
	
	/// <summary>
	/// インスタンス取得
	/// </summary>
	public static StateSystem Instance
	{
		get { return _instance; }
	}

	/// <summary>
	/// インスタンスを生成する
	/// </summary>
	public static StateSystem createInstance()
	{
		// Later calls return the existing instance; the new GameObject is named after the class.
		if( _instance == null )
		{
			GameObject go = new GameObject( typeof( StateSystem ).Name );
			
			_instance = Libs.attachComponent<StateSystem>( go );
		}
		return _instance;
	}


	//=========================================
	//メソッド
	//=========================================
	void Update()
	{
		bool restart = true;
		while( restart )
		{
			restart = false;
			// destroyState changes the list, which would break the foreach enumeration. The loop
			// therefore breaks and restarts until a full pass finds no ended state.
			foreach( StateBase state in g_stateList)
			{
				// 終了しているアクションは削除
				if(state.isActionEnd())
				{
					destroyState(state);
					
					// リストが変更されたら最初から調べ直す
					restart = true;
					break;
				}	
			}
		}
	}
	
	//==============
	//消滅
	//==============
	void OnDestroy()
	{
		// Each remaining state is stopped and its object destroyed before the list is dropped.
		stopStateAll();

		if( g_stateList != null )
		{
			g_stateList.Clear();
			g_stateList = null;
		}
	}


//公開関数

	/// <summary>
	/// 指定ステートの動作を開始する
	/// 一時中断中だった場合は、動作を再開する
	/// </summary>
	public void runState( System.Type type )
	{
		StateBase state = getState( type );
		
		// There is at most one state per exact type: a missing one is created and started, a
		// paused one is resumed, and a running one is left alone.
		if( state == null )
		{
			addState( type );
		}
		else 
		{
			if( state.isPause() == true ) 
			{ 
				state.resume();
			}
		}
	}

	/// <summary>
	/// 指定ステートの動作を終了させてしまう
	/// </summary>
	public void stopState( System.Type type )
	{
		StateBase state = getState( type );
		
		if( state != null )
		{
			destroyState( state );
		}
	}

	/// <summary>
	/// 実行中の全てのステートを終了させてしまう。
	/// </summary>	
	public void stopStateAll()
	{
		if( g_stateList == null )
		{
			return;
		}

		// Always takes the first entry, because destroyState shrinks the list each time.
		while( g_stateList.Count > 0 )
		{
			destroyState( g_stateList[ 0 ] );
		}
	}

	/// 指定ステートの動作を一時中断させる
	public void pauseState( System.Type type )
	{
		StateBase state = getState( type );
		if( state == null )
		{
			return;
		}
		state.pause();
	}
	
	

	/// <summary>
	/// 指定ステートの動作が終了しているか
	/// </summary>
	/// <returns>true 動作が終了している。　false 動作中</returns>
	public bool isEndState( System.Type type )
	{
		StateBase state = getState( type );
		
		if( state != null )
		{
			return state.isActionEnd();
		}
		// A type with no state counts as ended.
		return true;
	}
	
	/// <summary>
	/// 指定ステートを探す
	/// </summary>
	/// <returns>
	/// 発見したらそのインスタンス
	/// 見つからなかったら null。
	/// </returns>
	public StateBase getState( System.Type type)
	{
		if( g_stateList != null )
		{		
			foreach( StateBase state in g_stateList)
			{
				// Matches the exact runtime type, so asking for a base class does not find its
				// subclasses.
				if(state.GetType() == type) return state;
			}
		}
		return null;
	}

	/// <summary>
	/// ステート間でメッセージをやり取りする
	/// </summary>
	public void sendMessage( StateMessage msg, StateBase srcState )
	{
		msg.srcState = srcState;
		// The sender, if it is in the list, receives its own message too.
		foreach( StateBase state in g_stateList )
		{
			state.onRecvMessage( msg );
		}
	}




	//プライベート関数

	//ステートを追加
	private void addState(System.Type type)
	{
		GameObject		go		=	new GameObject( "StateObject" );
		StateBase	state	=	go.AddComponent( type ) as StateBase;
		
		// When the added component is not a StateBase, its object is destroyed and nothing is
		// added.
		if( state == null )
		{
			Debug.LogWarning( "[StateSystem] unknown state type  : " + type );
			Destroy( go );
			go = null;
			return;
		}
		go.transform.parent = transform;
		g_stateList.Add( state );
		// The state is listed before startAction runs.
		state.startAction();
	}
	
	//ステートを削除
	private void destroyState(StateBase state)
	{
		// stopAction runs while the state is still listed and alive, before it is removed and
		// destroyed.
		state.stopAction();
		g_stateList.Remove(state);
		Destroy (state.gameObject);
		state = null;
	}
	
	
	
	//State管理用のリスト
	private List<StateBase> g_stateList = new List<StateBase>();
}
