/*
 * Discards the hand during the start effect, then shuffles and draws the strongest cards to refill
 * it. onPlayStartEffect hides the effect objects, removes the old hand (menu animation for the
 * player, field card animation and destruction for the enemy), shows the effects again and sets
 * is_end_effect_. action waits on that flag before drawing. For the enemy, parents records the
 * discarded cards' slots so the new cards can be placed there.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// 強い手札を引いてくる
/// </summary>
public class BattleSkill_ea_02011 : BattleSkillBase
{

	override protected IEnumerator action()
	{
		while (!is_end_effect_)
		{
			yield return null;
		}
		Chara.shuffleCard();
		bool is_player = Singleton<BattleManager>.Instance.Player == Chara;
		// Cards are drawn after shuffleCard, and only after the old hand was removed in
		// onPlayStartEffect.
		List<BattleCard.Info> infos = Chara.drawCardShortness(BattleCharacterBase.eDrawType.Strongest);
		if (is_player)
		{
			Singleton<BattleManager>.Instance.Menu_BattleMain.setPlayerDeckNum(Chara.Deck.now_deck.Count);
			foreach(var itr in infos)
			{
				// All draw animations start together, and the loop below waits until none is
				// running.
				StartCoroutine(Singleton<BattleManager>.Instance.Menu_BattleMain.drawCard(itr, false, true));
			}
			yield return null;
			while ( Singleton<BattleManager>.Instance.Menu_BattleMain.isDrawingCard() )
			{
				yield return null;
			}
			Singleton<BattleManager>.Instance.Menu_BattleMain.turnStart();
		}
		else
		{
			float anim_time = 0.0f;
			Transform t = Singleton<BattleManager>.Instance.transform;
			// Each new card is bound to the slot of the card discarded at the same index. This
			// requires infos.Count to be at most parents.Length.
			for (int i = 0; i < infos.Count; ++i)
			{
				int card_id = infos[i].card_id;
				BattleCard card = global::Card.create<BattleCard>(card_id, t, Singleton<BattleManager>.Instance.CardTextures[card_id], ResourcesPath.eCardTexType.Small);
				card.setInfo(infos[i]);

				Libs.bindTransform(parents[i], card.PartsRoot);
				Singleton<BattleManager>.Instance.NowFieldCard.Add(card);
				anim_time = card.playAnim(true, BattleCard.eAnim.Draw);
			}
			// anim_time holds only the last card's duration, plus a 0.1 s margin.
			yield return new WaitForSeconds(anim_time + 0.1f);
		}
	}

	/// <summary>
	/// Starts false, so action cannot draw before onPlayStartEffect has finished.
	/// </summary>
	private bool is_end_effect_ = false;
	private Transform[] parents;

	override protected IEnumerator onPlayStartEffect()
	{
		is_end_effect_ = false;
		foreach (GameObject itr in NowEffects)
		{
			Libs.SetActive(itr, false);
		}
		bool is_player = Singleton<BattleManager>.Instance.Player == Chara;
		// The hand is copied so it can be both animated away and passed to removeCards. With no
		// hand, only the effect hide/show and the flag run.
		System.Collections.Generic.List<BattleCard.Info> prev_hand_cards = Chara.Deck.now_hand_card != null ? new System.Collections.Generic.List<BattleCard.Info>(Chara.Deck.now_hand_card) : null;
		if (prev_hand_cards != null)
		{
			if (is_player)
			{
				yield return StartCoroutine(Singleton<BattleManager>.Instance.Menu_BattleMain.deleteCards(prev_hand_cards, true));
				Singleton<BattleManager>.Instance.Menu_BattleMain.hiddenButtonAll();
			}
			else
			{
				float anim_time = 0.0f;
				int cnt = 0;
				// parents is only assigned here, in the enemy branch when a hand exists.
				parents = new Transform[Singleton<BattleManager>.Instance.NowFieldCard.Count];
				foreach (BattleCard itr in Singleton<BattleManager>.Instance.NowFieldCard)
				{
					anim_time = itr.playAnim(true, BattleCard.eAnim.AttackStart);
					parents[cnt] = itr.PartsRoot.parent;
					++cnt;
				}
				yield return new WaitForSeconds(anim_time + 0.1f);
				foreach (BattleCard itr in Singleton<BattleManager>.Instance.NowFieldCard)
				{
					Destroy(itr.gameObject);
				}
				Singleton<BattleManager>.Instance.NowFieldCard.Clear();
			}
			Chara.removeCards(prev_hand_cards);
		}
		foreach (GameObject itr in NowEffects)
		{
			Libs.SetActive(itr, true);
		}
		is_end_effect_ = true;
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
