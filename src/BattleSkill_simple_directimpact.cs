/*
 * Abstract base for skills that only deal damage; subclasses provide the amount through
 * calcDamage. onDamage starts damage, which floors the amount, plays the receiver's damage and the
 * menu's skill attack production, then waits 0.5 s before clearing is_playing_damage_. action
 * holds the skill until that flag clears.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ダメージ与えるだけ
/// </summary>
public abstract class BattleSkill_simple_directimpact : BattleSkillBase
{
    override protected IEnumerator action()
    {
        // One frame passes before the flag is checked. The flag starts false, so if onDamage has
        // not run by then, action ends at once.
        yield return null;
        while (is_playing_damage_)
        {
            yield return null;
        }
    }

    private IEnumerator damage()
    {
        is_playing_damage_ = true;
        BattleCtrlBase recever = Singleton<BattleManager>.Instance.getRecever(Chara.Ctrl);
        float damage = 0;
        damage = calcDamage();
        // Not waited on. Only the menu production and the 0.5 s pause below gate the flag. Both
        // calls use the same floored value, so 12.7 becomes 12.
        StartCoroutine(recever.Chara.playProd_damage(Mathf.FloorToInt(damage), Param.Common.eDamage.Skill));

        bool is_enemy = Chara == Singleton<BattleManager>.Instance.Enemy;
        yield return StartCoroutine(Singleton<BattleManager>.Instance.Menu_BattleMain.playProd_SkillAttackStart(Mathf.FloorToInt(damage), is_enemy));
        //ダメージ完了
        yield return new WaitForSeconds(0.5f);
        is_playing_damage_ = false;
    }

    override protected void onDamage()
    {
        StartCoroutine(damage());
    }

    protected abstract float calcDamage();

    override protected void setup()
    {
    }

    private bool is_playing_damage_ = false;
    
    override protected void end()
    {
    }
    
    private const float MAX_TIME = 12.0f;
}
