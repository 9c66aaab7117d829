/*
 * Removes the played card from the user, draws one replacement and gives a one-turn
 * boost_atk_of_direct_override equal to the removed card's scaled attack. For the player it runs a
 * full presentation: buttons locked, fade-out, waits for card movement, effects, removal from the
 * menu, a rebuilt field card list, the drawn card shown, then fade-in and unlock. For the enemy it
 * only draws. The attack is read before the card is removed, and isStackOK blocks the skill when
 * the deck is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// バトルスキル.
/// 火 火のアセットを使用し他のアセットをすべて捨て再ドロー 攻撃力+手札の残りパネル分%上昇
/// </summary>
public class BattleSkill_ea_00013 : BattleSkillBase
{
	public BattleSkill_ea_00013() : base()
	{

	}

	protected override IEnumerator action()
	{
		// With an empty deck the skill ends with no removal, no draw and no buff; isStackOK
		// applies the same test.
		if (Chara.Deck.now_deck.Count <= 0)
		{
			yield break;
		}

		// 効果設定 ---

		Param.Card.CardData card_data = null;
		GP.Instance.getCardData(Card.card_id, out card_data);
		// The value is floored after scaling, so atk 101 with atk_facter 1.5 gives 151.
		int atk = Mathf.FloorToInt(card_data.atk * Card.atk_facter);

		// ---

		List<BattleCard.Info> delete = new List<BattleCard.Info>();
		delete.Add(this.Card);

		// カードを自分から削除する
		Chara.removeCards(delete);

		if (Chara == Singleton<BattleManager>.Instance.Player)
		{//プレイヤーが使った時だけ演出を行う
			// Both flags stay set for the whole presentation and are cleared together near the
			// end, before checkButtonEnableAll.
			Singleton<BattleManager>.Instance.Menu_BattleMain.IsSummonNG = true;
			Singleton<BattleManager>.Instance.Menu_BattleMain.IsHiddenDrawButton = true;

			yield return StartCoroutine(FadeSystem.Instance.fadeOut(FadeSystem.eType.BattleSkill));
			yield return StartCoroutine(Singleton<BattleManager>.Instance.Menu_BattleMain.playBtnTween(Menu_BattleMain.eBtn.Attack, Menu_BattleMain.eBtnTween.out_screen));

			// カーソルを取り払う
			Singleton<BattleManager>.Instance.Menu_BattleMain.cancelCardAll();

			yield return null;

			// カード移動のチェック
			while (Singleton<BattleManager>.Instance.Menu_BattleMain.isMovingCard())
			{
				yield return null;
			}

			// 目視用
			yield return new WaitForSeconds(0.1f);

			// 「効果2」を削除されたカードに適用
			{
				
				Singleton<BattleManager>.Instance.LastPlaySkillCard = delete[0];
				// 演出スキップチェックに関してBM側に影響を及ぼすので別の場所に移動
				StartCoroutine(Singleton<BattleManager>.Instance.playSkillEffectOneShot(63));
			}
			
			yield return StartCoroutine(Singleton<BattleManager>.Instance.Menu_BattleMain.deleteCards(delete, true));


			// The list is replaced with only the cards still sitting on the menu's card points
			// after the deletion; empty points are skipped.
			Singleton<BattleManager>.Instance.NowFieldCard = new List<BattleCard>();		// フィールドの完了チェック用カードリスト初期化
			foreach (Menu_BattleMain.CardParam itr in Singleton<BattleManager>.Instance.Menu_BattleMain.CardParams.Values)
			{
				if (itr.card_point.card != null)
				{
					Singleton<BattleManager>.Instance.NowFieldCard.Add(itr.card_point.card);		// フィールドの完了チェック用カードリスト更新
				}
			}
			
			
			yield return StartCoroutine(Singleton<BattleManager>.Instance.playSkillEffectOneShot(35));

			// カードを一枚引く
			BattleCard.Info one = Chara.drawCardOne(Chara.Ctrl.getNowDrawType());
			// If the draw returns null, no card is shown, but the fade-in, button reset and buff
			// still run.
			if (one != null)
			{
				// 引いたカードを探す
				yield return StartCoroutine(Singleton<BattleManager>.Instance.Menu_BattleMain.drawCard(one, false, true));

				// カード移動のチェック
				while (Singleton<BattleManager>.Instance.Menu_BattleMain.AutoMovingCount > 0)
				{
					yield return null;
				}
				while (Singleton<BattleManager>.Instance.Menu_BattleMain.isDrawingCard())
				{
					yield return null;
				}

				Singleton<BattleManager>.Instance.Menu_BattleMain.refleshCardParam();
				Singleton<BattleManager>.Instance.Menu_BattleMain.checkUseOKSkillCard();
			}

			yield return StartCoroutine(FadeSystem.Instance.fadeIn(FadeSystem.eType.BattleSkill));

			Singleton<BattleManager>.Instance.Menu_BattleMain.IsHiddenDrawButton = false;
			Singleton<BattleManager>.Instance.Menu_BattleMain.IsSummonNG = false;
			Singleton<BattleManager>.Instance.Menu_BattleMain.checkButtonEnableAll();
			Singleton<BattleManager>.Instance.Menu_BattleMain.setPlayerDeckNum(Singleton<BattleManager>.Instance.Player.Deck.now_deck.Count);
		}
		else
		{//敵が使った場合は演出なし
			// The enemy's draw changes its deck without any presentation or waiting.
			Chara.drawCardOne(Chara.Ctrl.getNowDrawType());
		}

		// スキルの効果を適用
		{
			BattleSkillParameter.Buff buff = new BattleSkillParameter.Buff();
			buff.rest_turn = 1;
			buff.boost_atk_of_direct_override += atk;
			Chara.SkillParam.addBuff(buff);
		}
	}

	public override bool isStackOK()
	{
		return Chara.Deck.now_deck.Count > 0;
	}

	protected override void setup()
	{
	}

	protected override void end() { }
}
