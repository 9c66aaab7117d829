/*
 * Makes the opponent spend SP equal to getArgValue(0), truncated to int, and waits for its SP
 * production to finish.
 */
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// SP消し
/// </summary>
public class BattleSkill_ea_02007 : BattleSkillBase
{
	
	override protected IEnumerator action()
	{
		BattleCtrlBase rival = Singleton<BattleManager>.Instance.getReceverChara( Chara ).Ctrl;
		yield return StartCoroutine( rival.Chara.playProd_useSP((int)getArgValue(0)) );
		yield break;
	}



	#region unity

	override protected void setup()
	{
	}

	override protected void end()
	{
	}

	#endregion
}
