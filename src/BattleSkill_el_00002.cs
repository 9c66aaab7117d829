/*
 * On run, adds a buff lasting argument 0 turns, truncated to int, that raises damage_guard by
 * argument 1; setup and end do nothing.
 */
using UnityEngine;
using System.Collections;

public class BattleSkill_el_00002: BattleSkillBase {
    protected override IEnumerator action() {
        BattleSkillParameter.Buff buff = new BattleSkillParameter.Buff();
        buff.rest_turn = (int)getArgValue(0);
        buff.damage_guard += getArgValue(1);
        Chara.SkillParam.addBuff(buff);
        UnityEngine.Debug.Log("boost guard !  of : " + getArgValue(1) + "%");
        yield break;
    }

    protected override void setup() {}
    protected override void end() {}
}
