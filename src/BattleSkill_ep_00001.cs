/*
 * Draws one card for the skill owner: the player's draw is animated through the battle menu, other
 * characters draw silently, and the player's deck count display is refreshed in either case.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// カードを一枚引く
/// </summary>
public class BattleSkill_ep_00001 : BattleSkillBase
{
	override protected IEnumerator action() {
        if(Chara == BattleManager.Instance.Player)
        {
            BattleCard.Info drawCard = Chara.drawCardOne(Chara.Ctrl.getNowDrawType());
            if (drawCard != null)
            {
                yield return StartCoroutine(Singleton<BattleManager>.Instance.Menu_BattleMain.drawCard(drawCard, true, false));
            }
        }
        else
        {
            Chara.drawCardOne(Chara.Ctrl.getNowDrawType());
        }
        BattleManager.Instance.Menu_BattleMain.setPlayerDeckNum(BattleManager.Instance.Player.Deck.now_deck.Count);
        yield break;
	}

    public override bool isStackOK()
    {
        // Stacks only while the hand holds fewer than five cards and the deck is not empty.
        return Chara.Deck.now_hand_card.Count < 5 && Chara.Deck.now_deck.Count > 0;
    }

    protected override void setup() {}

    protected override void end() {}
}
