/*
 * On run, adds a buff with rest_turn 0 that sets the attack boost of the faction index given by
 * argument 0 to argument 1, then logs it; setup and end do nothing.
 */
using System.Collections;

/// <summary>
/// 攻撃時：該当属性攻撃力UP
/// SA：属性と攻撃力を指定
/// </summary>
public class BattleSkill_el_00001: BattleSkillBase {
    protected override IEnumerator action() {
        BattleSkillParameter.Buff buff = new BattleSkillParameter.Buff();
        buff.rest_turn = 0;
        buff.boost_atk_faction[(int)getArgValue(0)] = getArgValue(1);
        Chara.SkillParam.addBuff(buff);
        UnityEngine.Debug.Log("boost atk !  of : " + getArgValue(1) + "%");
        yield break;
    }

    protected override void setup() {}
    protected override void end() {}
}
