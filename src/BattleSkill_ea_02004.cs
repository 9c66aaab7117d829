/*
 * Throws away the acting character's whole hand, then draws getDrawNum cards. For the player, each
 * stage waits for the battle menu's delete, draw and auto-move animations before reopening the
 * turn. For the enemy, the cards are drawn without any display.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// 手札全部捨て、指定枚数ドロー
/// </summary>
public class BattleSkill_ea_02004 : BattleSkillBase
{

	override protected IEnumerator action()
	{
		int draw_num = getDrawNum();
		// The list is built before removeCards and then reused by the menu's deleteCards for the
		// player.
		List<BattleCard.Info> delete = new List<BattleCard.Info>();
		foreach( var itr in Chara.Deck.now_hand_card )
		{
			delete.Add(itr);
		}
		Chara.removeCards(delete);
		if (Chara == Singleton<BattleManager>.Instance.Player)
		{
			yield return StartCoroutine(Singleton<BattleManager>.Instance.Menu_BattleMain.deleteCards(delete, true));

			yield return null;
			// The draw and auto-move animations must be idle before buttons are hidden and new
			// draws start.
			while( Singleton<BattleManager>.Instance.Menu_BattleMain.isDrawingCard() )
			{
				yield return null;
			}
			while (Singleton<BattleManager>.Instance.Menu_BattleMain.AutoMovingCount > 0)
			{
				yield return null;
			}

			Singleton<BattleManager>.Instance.Menu_BattleMain.hiddenButtonAll();
			for (int i=0;i<draw_num;++i)
			{
				// A null result (no card drawn) is skipped. Draw animations are started without
				// waiting for them, and the loops below wait for all of them together.
				BattleCard.Info info = Chara.drawCardOne(Chara.Ctrl.getNowDrawType());
				if(info != null)
				{
					StartCoroutine(Singleton<BattleManager>.Instance.Menu_BattleMain.drawCard(info, true, true));
				}
			}
			while( Singleton<BattleManager>.Instance.Menu_BattleMain.isDrawingCard() )
			{
				yield return null;
			}
			while (Singleton<BattleManager>.Instance.Menu_BattleMain.AutoMovingCount > 0)
			{
				yield return null;
			}


			yield return null;

			Singleton<BattleManager>.Instance.Menu_BattleMain.refleshCardParam();

			//ドロー枚数+1をした後のドロー後、全ボタンをリリースできなくして、1枚目が使われてしまうのと一緒に押されてしまうのを防止
			Singleton<BattleManager>.Instance.Menu_BattleMain.checkButtonEnableAll();

			Singleton<BattleManager>.Instance.Menu_BattleMain.turnStart();
		}
		else
		{
			for (int i = 0; i < draw_num; ++i)
			{
				Chara.drawCardOne(Chara.Ctrl.getNowDrawType());
			}
		}
		// This always shows the player's deck count, whichever side acted.
		Singleton<BattleManager>.Instance.Menu_BattleMain.setPlayerDeckNum(Singleton<BattleManager>.Instance.Player.Deck.now_deck.Count);

	}

	private int getDrawNum()
	{
		int num = (int)getArgValue(0);
		// For example, 2 becomes 3, 4 stays 4, and 7 becomes 5.
		num = Mathf.Clamp(num, 3, 5); //3～5の間で固定する
		return num;
	}
	
#region unity

	override protected void setup()
	{
	}

	

	override protected void end()
	{
	}

	/// <summary>
	/// バトル再開時などで発動できるか調べる
	/// </summary>
	/// <returns>発動可能条件を満たしていればtrue</returns>
	override public bool isStackOK()
	{
		// The skill can only fire when the deck holds at least the clamped draw count. An argument
		// of 7 needs 5 cards.
		return Chara.Deck.now_deck.Count >= getDrawNum();
	}

#endregion

}
