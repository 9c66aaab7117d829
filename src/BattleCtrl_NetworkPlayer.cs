/*
 * Controller for a remote opponent that waits for that opponent's turn data over MatchingSystem.
 * execute subscribes to callbacks, starts receiving, and polls each frame until update flag 1 is
 * set, an error callback arrives or a timeout passes. It then unsubscribes, resets the flag, ends
 * the pre-attack phase and loads the received data into BattleManager. Any failure switches a PvP
 * mode to its Ghost counterpart and raises IsRequestChangeNPC; on success the opponent's skill
 * records are appended.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleCtrl_NetworkPlayer : BattleCtrlBase
{
	eAction	action_;
	/// <summary>
	/// Set by either timeout, a network error or an Error callback; any of these ends the wait
	/// loop.
	/// </summary>
	bool	is_error_;

	protected override void end()
	{

	}

	protected override IEnumerator execute()
	{
		Singleton<BattleManager>.Instance.IsCountTime = true;

		Singleton<MatchingSystem>.Instance.OnCallBack += onNetworkCB;
		Singleton<MatchingSystem>.Instance.StartBattleUpdateReceve();

		this.action_ = eAction.Wait;
		this.is_error_ = false;
		int		upd_code = 1;
		while(GP.Instance.IsBattleUpdate[upd_code]==false && this.action_==eAction.Wait && this.is_error_==false)
		{
			// Timeouts are checked only once an update has been counted. Either the time since the
			// rival's last Battling update or LastStateTimeGame can trip them, against separate
			// limits.
			if(Singleton<MatchingSystem>.Instance.NowUpdateCount>0)
			{
				float	time = GP.Instance.getElapsedTimeOfUpdateRival( Param.Matching.eBattleUpdateType.Battling);
				if( time >= GP.Instance.BattleCommon.battle_timeout_max)
				{
Debug.Log("****** timeout! ******");
					this.is_error_ = true;
					break;
				}

				double	last_state_time = Singleton<MatchingSystem>.Instance.LastStateTimeGame;
				if( last_state_time >= GP.Instance.BattleCommon.battle_timeout_max_force)
				{
Debug.Log("****** force timeout! ******");
					this.is_error_ = true;
					break;
				}
			}
			if( Main.IsLastNetworkError)
			{
				this.is_error_ = true;
				break;
			}
			yield return null;
		}


		// Every way out of the loop passes through this cleanup, so the callback is always removed
		// before results are read.
		Singleton<MatchingSystem>.Instance.EndBattleUpdate();
		Singleton<MatchingSystem>.Instance.OnCallBack -= onNetworkCB;
		
		// Cleared so that the next turn waits for a fresh update instead of seeing this one.
		GP.Instance.IsBattleUpdate[upd_code] = false;

		yield return StartCoroutine(Singleton<BattleManager>.Instance.endPreAttack());

		if(this.is_error_==false){
			Singleton<BattleManager>.Instance.receveBattleUpdateData( this);
			// Receiving without producing an ActParam is treated the same as a network failure.
			if( Singleton<BattleManager>.Instance.ActParam==null){
				this.is_error_ = true;
			}
		}


		if( this.is_error_)
		{
			// Modes other than the three PvP ones are left unchanged, but the NPC change is still
			// requested.
			switch( BattleManager.BattleSetupParam.mode)
			{
			case BattleManager.eMode.ColiseumPvP:
				BattleManager.BattleSetupParam.mode = BattleManager.eMode.ColiseumGhost;
				break;
			case BattleManager.eMode.FreeBattlePvP:
				BattleManager.BattleSetupParam.mode = BattleManager.eMode.FreeBattleGhost;
				break;
			case BattleManager.eMode.FriendBattlePvP:
				BattleManager.BattleSetupParam.mode = BattleManager.eMode.FriendBattleGhost;
				break;
			}
			IsRequestChangeNPC = true;
			yield break;
		}

		if( Singleton<BattleManager>.Instance.LastReceveUpdateData!=null)
		{
			foreach(Param.Matching.BattleUpdateSkillData itr in Singleton<BattleManager>.Instance.LastReceveUpdateData.use_skill_recode)
			{
				// Relies on the list created in turnStart.
				NowTurnUseSkillRecode.Add(itr);
			}
		}

		Singleton<BattleManager>.Instance.IsCountTime = false;
		if( BattleManager.isPvP())
		{
			Singleton<MatchingSystem>.Instance.StartBattleUpdateAttack();
		}
	}

	public override IEnumerator removeCards( List<BattleCard.Info> cards )
	{
		yield return StartCoroutine( base.removeCards( cards ));
	}



	/// <summary>
	/// Only Error has an effect, stopping the wait loop at its next check; Success does nothing.
	/// </summary>
	void onNetworkCB( MatchingSystem.ResponseResult result)
	{
		switch (result.returnType)
		{
		case MatchingSystem.eReturnType.Success:
			break;
		case MatchingSystem.eReturnType.Error:
			this.is_error_ = true;
			break;
		}
	}

	enum eAction
	{
		Wait,
		Success,
		Error,
	}
}
