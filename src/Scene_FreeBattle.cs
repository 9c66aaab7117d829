/*
 * Loads the free-battle scene by creating a GameObject that holds FreeBattleManager. It registers
 * the matching, result, level-up and back panel prefabs from Resources, then waits for the
 * manager's setup. On end it calls the manager's end and destroys its GameObject. start and
 * execute do nothing.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Freebattleシーン.
/// </summary>
public class Scene_FreeBattle : SceneBase
{
	protected override IEnumerator load()
	{
		Debug.Log("freebattle load!");

		GameObject obj = new GameObject( "free_btl_mng" );
		FreeBattleManager mng = obj.attachComponent<FreeBattleManager>();

		// Panels must be registered before setup runs, because the states turn them on by index.
		mng.setPanel( (int)FreeBattleManager.ePanel.Matching, Resources.Load( "Prefabs/NGUI/Panel/Coliseum/Panel_Matching_Connecting" ) as GameObject );
		mng.setPanel( (int)FreeBattleManager.ePanel.Result, Resources.Load( "Prefabs/NGUI/Panel/Freebattle/Panel_freebattle_result" ) as GameObject );
		mng.setPanel( (int)FreeBattleManager.ePanel.LevelUP, Resources.Load( "Prefabs/NGUI/Panel/result/Panel_result_LevelUP" ) as GameObject );
		mng.setPanel( (int)FreeBattleManager.ePanel.Back, Resources.Load( "Prefabs/NGUI/Panel/Common/Panel_Common_Back" ) as GameObject );

		yield return StartCoroutine( mng.setup() );

		Debug.Log("freebattle setup!");
		yield break;
	}

	protected override IEnumerator end()
	{
		Debug.Log("freebattle end!");

		// Checked for null, so end works even when loading never created the manager.
		if ( Singleton<FreeBattleManager>.Instance != null )
		{
			Singleton<FreeBattleManager>.Instance.end();
			Destroy( Singleton<FreeBattleManager>.Instance.gameObject );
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
}
