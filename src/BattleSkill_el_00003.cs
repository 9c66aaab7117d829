/*
 * Makes the skill owner act first: PlayerOrder becomes First when the owner is the Player and
 * Later otherwise, and the static setup parameters get the same value.
 */
using UnityEngine;
using System.Collections;

public class BattleSkill_el_00003: BattleSkillBase {
    protected override IEnumerator action() {
        if (Chara == Singleton<BattleManager>.Instance.Player) {
            Singleton<BattleManager>.Instance.PlayerOrder = BattleManager.eOrder.First;
        } else {
            Singleton<BattleManager>.Instance.PlayerOrder = BattleManager.eOrder.Later;
        }
        // BattleManager.setup, after the VS presentation, takes the order from the set-up again.
        BattleManager.BattleSetupParam.player_order = Singleton<BattleManager>.Instance.PlayerOrder;
        
        yield break;
    }

    protected override void setup() {}
    protected override void end() {}
}
