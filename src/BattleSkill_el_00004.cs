/*
 * Heals the owner by argument 0 percent of max HP, rounded up; for example, max HP 1234 at 10
 * gives 124.
 */
using UnityEngine;
using System.Collections;

public class BattleSkill_el_00004: BattleSkillBase {
    protected override IEnumerator action() {
        int heal_hp = (int)Mathf.CeilToInt((float)Chara.Param.user_hp_max * ((float)getArgValue(0) * 0.01f));
        yield return StartCoroutine(Chara.playProd_healHP(heal_hp));
        yield break;
    }

    /// <summary>
    /// Because this returns false, deleteCheck never removes the skill, and it stays stacked until
    /// clearStack.
    /// </summary>
    public override bool isDestroyStackOK() {
        return false;
    }

    protected override void setup() {}
    protected override void end() {}
}
