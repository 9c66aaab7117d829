/*
 * Gives both characters a buff that lowers the boost_skilltype_facter_sub slot for skill type
 * getArgValue(1). The amount, getArgValue(…, 2), is computed separately for each target. The buff
 * lasts getArgValue(0) turns, and the first-turn character gets one extra turn when the user was
 * the character who went second.
 */
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// スキル補助威力減少
/// </summary>
public class BattleSkill_ea_02015 : BattleSkillBase
{

    override protected IEnumerator action()
    {
        addBuff(Singleton<BattleManager>.Instance.Player);
        addBuff(Singleton<BattleManager>.Instance.Enemy);
        yield break;
    }

    private void addBuff(BattleCharacterBase chara)
    {
        BattleSkillParameter.Buff buff = new BattleSkillParameter.Buff();

        //SkillParameterに保存する都合上、行動キャラクターによってボーナスに違いが出てしまうことはできない
        buff.rest_turn = (int)getArgValue(0);
        // Each target's own computed amount is subtracted from the slot of its new buff.
        buff.boost_skilltype_facter_sub[(int)getArgValue(1)] -= getArgValue(Effic, Skill, chara, 2);
        BattleCharacterBase first_turn_chara = Singleton<BattleManager>.Instance.getFirstTurnChara();
        if (Chara != first_turn_chara)
        {
            if (chara == first_turn_chara)
            {
                buff.rest_turn++;
            }
        }

        chara.SkillParam.addBuff(buff);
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
