/*
 * Passive battle skills, each a BattleSkillBase subclass (el_00016 goes through
 * BattleSkill_simple_directimpact) that pairs a trigger test with an effect. isPlayOK decides
 * whether the skill fires, reading the owner's last hit log, current HP, last used cards or a
 * random roll. action then applies the effect, usually by filling a BattleSkillParameter.Buff and
 * passing it to SkillParam.addBuff, or by running a heal presentation coroutine. Parameters come
 * from getArgValue by index, and each class gives those indexes its own meaning. el_00016 and
 * el_00017 cache the hit count in isPlayOK for use later in the effect.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// バトルスキル　ボスステータスを上昇　(500%-100%か0)
/// </summary>
public class BattleSkill_el_00005 : BattleSkillBase {

    /** アクション開始　*/
    override protected IEnumerator action() {

        // Grants a one-turn attack boost of argument 2; arguments 0 and 1 only bound the hit range
        // that isPlayOK accepts.
        BattleSkillParameter.Buff keeper = new BattleSkillParameter.Buff();

        keeper.rest_turn = 1;
        keeper.boost_atk = getArgValue(2);
        Chara.SkillParam.addBuff(keeper);

        yield break;
    }

    /// <summary>
    /// スキルの消滅が可能かどうか
    /// </summary>
    /// <returns></returns>
    override public bool isDestroyStackOK()
    {
        return false;
    }

    override public bool isPlayOK()
    {
        if (!base.isPlayOK())
        {
            return false;
        }

        if(Chara == null)
        {
            return false;
        }

        // Index 0 asks for the most recent hit log; with no log yet the skill cannot fire.
        BattleManager.BattleHitLog hitLog = Chara.getLastLog(0);

        if (hitLog == null)
        {
            return false;
        }

        // Fires only when the hit count lies in the inclusive range from argument 0 to argument 1:
        // with 3 and 5, four or five hits fire, while two or six do not.
        if (hitLog.hit < (int)getArgValue(0) || hitLog.hit > (int)getArgValue(1))
        {
            return false;
        }

        return true;
    }

    /** 発動セットアップ */
    override protected void setup() { }

    /** 発動終了 */
    override protected void end() { }
}
/// <summary>
/// 指定したキャラにかかるダメージを軽減する
/// </summary>
public class BattleSkill_el_00006 : BattleSkillBase {

    /// <summary>
    /// アクションを行う
    /// </summary>
    protected override IEnumerator action()
    {
        BattleSkillParameter.Buff keeper = new BattleSkillParameter.Buff();

        // Argument 0 is the duration in turns, argument 1 a slot in damage_guard_facter and
        // argument 2 the factor stored there; the slot must be a valid index for that collection.
        keeper.rest_turn = (int)getArgValue(0);
        keeper.damage_guard_facter[(int)getArgValue(1)] = getArgValue(2);

        Chara.SkillParam.addBuff(keeper);

        yield break;
    }

    /// <summary>
    /// 効果発動のセットアップ
    /// </summary>
    protected override void setup()
    {
    }

    /// <summary>
    /// 効果発動の終了
    /// </summary>
    protected override void end()
    {
    }
}
/// <summary>
/// n回の攻撃した後に、一定ＨＰを回復する
/// </summary>
public class BattleSkill_el_00007 : BattleSkillBase {

    /** アクション開始　*/
    override protected IEnumerator action() {

        // Heals argument 2 percent of max HP, rounded up: max 1000 at 15 gives 150, and max 333 at
        // 10 gives 33.3, which becomes 34.
        int heal_hp = Mathf.CeilToInt(Chara.Param.user_hp_max * (getArgValue(2) * 0.01f));

        // Waits for the heal presentation to finish before the action ends.
        yield return StartCoroutine(Chara.playProd_healHP(heal_hp));

        yield break;
    }

    /// <summary>
    /// スキルの消滅が可能かどうか
    /// </summary>
    /// <returns></returns>
    override public bool isDestroyStackOK()
    {
        // Argument 0 is the lifetime in turns: 0 means the skill is never removed, and any other
        // value allows removal once ProgressTurn reaches it.
        int destroy_turn = (int)getArgValue(0);

        if(destroy_turn == 0)
        {
            return false;
        }

        return ProgressTurn >= getArgValue(0);
    }

    /// <summary>
    /// 行動の終了後、発動可能かどうかを判定する
    /// </summary>
    /// <returns></returns>
    override public bool isPlayOK()
    {
        if (!base.isPlayOK())
        {
            return false;
        }

        if (Chara == null)
        {
            return false;
        }

        BattleManager.BattleHitLog hitLog = Chara.getLastLog(0);

        if (hitLog == null)
        {
            return false;
        }

        // Needs an exact hit count equal to argument 1, so with 3, a two- or four-hit action does
        // nothing.
        if (hitLog.hit != (int)getArgValue(1))
        {
            return false;
        }

        return true;
    }

    /** 発動セットアップ */
    override protected void setup() { }

    /** 発動終了 */
    override protected void end() { }
}
/// <summary>
/// 戦闘開始時にＳＰを最大値・初期値に加算する
/// </summary>
public class BattleSkill_el_00008 : BattleSkillBase {

    /** アクション開始　*/
    override protected IEnumerator action() {

        // Raises the maximum first and then current SP by the same amount, so the added SP is
        // usable from the start.
        Chara.MaxSP += (int)getArgValue(0);
        Chara.SP += (int)getArgValue(0);

        yield break;
    }

    /** 発動セットアップ */
    override protected void setup() { }

    /** 発動終了 */
    override protected void end() { }
}

/// <summary>
/// バトルスキルのステータス補正を攻撃カードを見て変動させる　スキルキャラクター　(500%-100%か0)
/// 
/// </summary>
public class BattleSkill_el_00009 : BattleSkillBase {

    /** アクション開始　*/
    override protected IEnumerator action() {

        BattleSkillParameter.Buff keeper = new BattleSkillParameter.Buff();
        keeper.rest_turn = 1;
        // Argument 1 is the attack boost; argument 0 is only the HP threshold used by isPlayOK.
        keeper.boost_atk = getArgValue(1);
        Chara.SkillParam.addBuff(keeper);

        yield break;
    }

    override public bool isDestroyStackOK()
    {
        return false;
    }

    override public bool isPlayOK()
    {
        if (!base.isPlayOK())
        {
            return false;
        }

        if (Chara == null)
        {
            return false;
        }

        // The threshold is argument 0 percent of max HP, rounded up: max 1000 at 30 gives 300, so
        // NowHP 300 fires and 301 does not.
        float f = Mathf.CeilToInt(Chara.Param.user_hp_max * getArgValue(0) * 0.01f);
        if (Chara.NowHP > f) //指定したパーセント以下なら発動
        {
            return false;
        }

        return true;
    }

    /** 発動セットアップ */
    override protected void setup() { }

    /** 発動終了 */
    override protected void end() { }
}
/// <summary>
/// バトルスキルのステータス補正を攻撃カードを見て変動させる　スキルキャラクター　(500%-100%か0)
/// </summary>
public class BattleSkill_el_00010 : BattleSkillBase {

    /** アクション開始　*/
    override protected IEnumerator action() {

        BattleSkillParameter.Buff keeper = new BattleSkillParameter.Buff();
        keeper.rest_turn = 1;
        // Same buff as el_00009; only the HP comparison in isPlayOK differs.
        keeper.boost_atk = getArgValue(1);
        Chara.SkillParam.addBuff(keeper);

        yield break;
    }

    override public bool isDestroyStackOK()
    {
        return false;
    }

    override public bool isPlayOK()
    {
        if (!base.isPlayOK())
        {
            return false;
        }

        if (Chara == null)
        {
            return false;
        }

        // Same rounded-up threshold with the opposite test: at a threshold of 300, NowHP of 300 or
        // more fires and 299 does not.
        float f = Mathf.CeilToInt(Chara.Param.user_hp_max * getArgValue(0) * 0.01f);
        if (Chara.NowHP < f) //指定したパーセント以上なら発動
        {
            return false;
        }

        return true;
    }

    /** 発動セットアップ */
    override protected void setup() { }

    /** 発動終了 */
    override protected void end() { }
}
/// <summary>
/// バトルスキルのステータス補正を攻撃カードを見て変動させる　スキルキャラクター　(500%-100%か0)
/// 
/// </summary>
public class BattleSkill_el_00011 : BattleSkillBase {

    /** アクション開始　*/
    override protected IEnumerator action() {

        BattleSkillParameter.Buff keeper = new BattleSkillParameter.Buff();
        keeper.rest_turn = 1;
        keeper.boost_atk = getArgValue(1);
        Chara.SkillParam.addBuff(keeper);

        yield break;
    }

    override public bool isDestroyStackOK()
    {
        return false;
    }

    override public bool isPlayOK()
    {
        if (!base.isPlayOK())
        {
            return false;
        }

        // Without Recode or its last_use_card list there are no used cards to inspect.
        if (Chara == null || Chara.Recode == null)
        {
            return false;
        }

        if (Chara.Recode.last_use_card == null)
        {
            return false;
        }
        
        //手札陣営
        System.Collections.Generic.List<int> faction = new System.Collections.Generic.List<int>();
        // Argument 0 is the exact number of distinct factions required, neither more nor fewer.
        int keep_num = (int)getArgValue(0);

        // Collects the distinct factions of the last used cards; ids that getCardData cannot
        // resolve are skipped and do not count. Cards with factions 1, 1 and 2 give a count of 2.
        foreach (int k in Chara.Recode.last_use_card)
        {
            Param.Card.CardData Data = null;
            if (GP.Instance.getCardData(k, out Data))
            {
                if (!faction.Contains(Data.faction))
                {
                    faction.Add(Data.faction);
                }
            }
        }

        if (keep_num != faction.Count) //使用カードの陣営数が指定数と一致すれば発動
        {
            return false;
        }

        return true;
    }

    /** 発動セットアップ */
    override protected void setup() { }

    /** 発動終了 */
    override protected void end() { }
}
/// <summary>
/// バトルスキルのステータス補正を各ランクで段階ステータス補正を変動させる　スキルキャラクター　(500%-100%か0)
/// 
/// </summary>
public class BattleSkill_el_00012 : BattleSkillBase {

    /** アクション開始　*/
    override protected IEnumerator action() {

        BattleSkillParameter.Buff keeper = new BattleSkillParameter.Buff();
        // rest_turn 0 is the value that later skills in this file mark as lasting until the battle
        // ends.
        keeper.rest_turn = 0;

        int start_rarity = (int)getArgValue(0);
        int end_rarity = (int)getArgValue(1);

        // Sets the same boost for every rarity from argument 0 to argument 1 inclusive; if the
        // start exceeds the end, no rarity is set, yet the buff is still added.
        for (int i = start_rarity; i <= end_rarity; i++)
        {
            keeper.boost_atk_rarity[i] = getArgValue(2);
        }
        Chara.SkillParam.addBuff(keeper);

        yield break;
    }

    /** 発動セットアップ */
    override protected void setup() { }

    /** 発動終了 */
    override protected void end() { }
}
/// <summary>
/// HPを1回だけ1にする
/// 一ターン一回しか発動しない
/// </summary>
public class BattleSkill_el_00013 : BattleSkillBase
{
    private const float CHECK_FACTER = 20f;

    override protected IEnumerator action() {
        
        // Heals by 1 through the normal heal presentation, then returns the manager's DebugEndCode
        // to Idle; isPlayOK lets this run only while NowHP is 0 or below.
        yield return StartCoroutine(Chara.playProd_healHP(1));

        Singleton<BattleManager>.Instance.DebugEndCode = BattleManager.eEndCode.Idle;

        yield break;
    }

    override public bool isDestroyStackOK()
    {
        return false;
    }

    override public bool isPlayOK()
    {
        if(Chara == null)
        {
            return false;
        }

        // setNowCharacterSeed receives the owner before the roll below, and each call of isPlayOK
        // makes a fresh roll.
        Singleton<BattleManager>.Instance.setNowCharacterSeed(Chara);
        Debug.Log("HP1 判定開始 : 残ＨＰ" + Chara.NowHP);

        //死んでいる時
        if(Chara.NowHP <= 0)
        {
            // Random.Range with floats includes both ends, so argument 0 works as a percentage:
            // 100 always fires, and 0 fires only on an exact 0 roll.
            float rand = Random.Range(0f, 100f);
            Debug.Log("HP1 判定 : " + rand + " <= " + getArgValue(0));
            return rand <= getArgValue(0);
        }

        // A living character never triggers this skill.
        return false;
    }

    /** 発動セットアップ */
    override protected void setup() { }

    /** 発動終了 */
    override protected void end() { }

}
/// <summary>
/// 倒れた時、確率でHPを一定割合に回復する
/// </summary>
public class BattleSkill_el_00014 : BattleSkillBase
{
    /** アクション開始　*/
    override protected IEnumerator action() {
        
        // Argument 1 is the percent of max HP restored, rounded up: max 1000 at 25 heals 250.
        float heal_hp = getArgValue(1);
        yield return StartCoroutine(Chara.playProd_healHP(
            Mathf.CeilToInt(Chara.Param.user_hp_max * heal_hp * 0.01f))
            );
        Singleton<BattleManager>.Instance.DebugEndCode = BattleManager.eEndCode.Idle;

        yield break;
    }

    override public bool isDestroyStackOK()
    {
        return false;
    }

    override public bool isPlayOK()
    {
        if(Chara == null)
        {
            return false;
        }

        //死んでいる時
        if (Chara.NowHP <= 0)
        {
            Singleton<BattleManager>.Instance.setNowCharacterSeed(Chara);
            // Argument 0 is the revival chance; f >= rand means 100 always fires, while 0 still
            // fires on an exact 0 roll.
            float f = getArgValue(0);
            float rand = Random.Range(0f, 100f);
            Debug.Log("復活判定 : " + Chara.Param.user_name + "\n確率 : " + f + ">=" + rand);

            if (f >= rand)
            {
                return true;
            }
        }

        return false;
    }

    /** 発動セットアップ */
    override protected void setup() { }

    /** 発動終了 */
    override protected void end() { }

}
/// <summary>
/// 一定ダメージ以上HPに与えると、HPを一定割合に回復する｜最後のダメージ量がＨＰ以上だとダメージは減らされる
/// </summary>
public class BattleSkill_el_00015 : BattleSkillBase {

    /** アクション開始　*/
    override protected IEnumerator action() {

        // Adds a one-turn damage_guard of argument 2; arguments 0 and 1 are the HP threshold and
        // the chance used by isPlayOK.
        BattleSkillParameter.Buff keeper = new BattleSkillParameter.Buff();
        keeper.rest_turn = 1;
        keeper.damage_guard = getArgValue(2);
        Chara.SkillParam.addBuff(keeper);

        yield break;
    }

    override public bool isDestroyStackOK()
    {
        return false;
    }

    override public bool isPlayOK()
    {
        if(Chara == null)
        {
            return false;
        }

        // The threshold is argument 0 percent of max HP, rounded up.
        float t_hp = Mathf.CeilToInt(Chara.Param.user_hp_max * getArgValue(0) * 0.01f);
        Debug.Log("is play ok check");
        Debug.Log("chara : " + Chara.Param.user_name + "\nnow : " + Chara.NowHP +"\nprev : "+ Chara.PrevHP+ "\ntarget : "+  t_hp + "\nlast : " + BattleManager.Instance.LastDamage + "\nbunish : " + getArgValue(2));

        //ダメージ受けたと思われる場合
        if (Chara.NowHP >= t_hp && Chara.NowHP - BattleManager.Instance.LastDamage <= 0)
        {
            // Reached when current HP is at least the threshold, yet LastDamage would bring it to
            // zero or below. At a threshold of 500, NowHP 600 with LastDamage 700 gives -100 and
            // qualifies, while LastDamage 500 leaves 100 and does not.
            Singleton<BattleManager>.Instance.setNowCharacterSeed(Chara);
            // Argument 1 is the chance percent, tested against a fresh roll in the same way as in
            // el_00014.
            float f = getArgValue(1);
            float rand = Random.Range(0f, 100f);
            Debug.Log("確率計算開始 : " + Chara.Param.user_name + "\n" + f + ">=" + rand);
            if (f >= rand)
            {
                return true;
            }
        }

        return false;
    }

    /** 発動セットアップ */
    override protected void setup() { }

    /** 発動終了 */
    override protected void end() { }

}
/// <summary>
/// n回以上のヒットで耐久を回復する(ミスは攻撃回数に入らない)
/// </summary>
public class BattleSkill_el_00016 : BattleSkill_simple_directimpact
{
    /// <summary>
    /// Hit count of the last logged action, written by isPlayOK and read by calcDamage, so isPlayOK
    /// must run first for the value to be current.
    /// </summary>
    private int last_hit_num_;

    /**
     * 基本はダメージ計算
     * 演出[値リセット]
     *  HPを回復
     *  演出待ち
     */
    public override bool isDestroyStackOK()
    {
        return false;
    }

    override public bool isPlayOK()
    {
        if (!base.isPlayOK())
        {
            return false;
        }

        if (Chara == null)
        {
            return false;
        }

        // 行動ログ取得
        BattleManager.BattleHitLog hitLog = Chara.getLastLog(0);

        if (hitLog == null)
        {
            return false;
        }

        // Stored before the zero check, so a rejected zero-hit log still overwrites the cached
        // count.
        last_hit_num_ = hitLog.hit;

        if(hitLog.hit <= 0)
        {
            return false;
        }


        return true;
    }

    protected override float calcDamage()
    {
        // Hits times argument 0: 4 hits at 25 give 100.
        return last_hit_num_ * getArgValue(0);
    }
}
/// <summary>
/// ヒット数を参照して自分のHPを回復する
/// </summary>
public class BattleSkill_el_00017 : BattleSkillBase
{
    /// <summary>
    /// Hit count cached by isPlayOK for heal() to use.
    /// </summary>
    private int last_hit_num_;

    /// <summary>
    /// True while heal() runs; action keeps waiting until it turns false.
    /// </summary>
    private bool is_playing_damage_;
    /** アクション開始　*/
    override protected IEnumerator action() {

        // Yields once before testing the flag, then keeps the action alive until heal() clears it.
        yield return null;

        while (is_playing_damage_)
        {
            yield return null;
        }

        yield break;
    }

    /**
     * 基本はダメージ計算
     * 演出[値リセット]
     *  HPを回復
     *  演出待ち
     */
    public override bool isDestroyStackOK()
    {
        return false;
    }


    override public bool isPlayOK()
    {
        if (!base.isPlayOK())
        {
            return false;
        }

        if (Chara == null)
        {
            return false;
        }

        // 行動ログ取得
        BattleManager.BattleHitLog hitLog = Chara.getLastLog(0);

        if (hitLog == null)
        {
            return false;
        }

        last_hit_num_ = hitLog.hit;

        if(hitLog.hit <= 0)
        {
            return false;
        }

        return true;
    }

    protected override void setup()
    {

    }

    protected override void end()
    {
    }

    /// <summary>
    /// Started by onHeal. It raises the flag for the whole presentation and heals the character
    /// whose turn is running (NowTurnCtrl.Chara), which need not be Chara.
    /// </summary>
    private IEnumerator heal()
    {
        is_playing_damage_ = true;

        // Hits times argument 0, rounded down: 3 hits at 12.5 give 37.5, which heals 37.
        float hp = last_hit_num_ * getArgValue(0);

        yield return StartCoroutine(Singleton<BattleManager>.Instance.NowTurnCtrl.Chara.playProd_healHP(Mathf.FloorToInt(hp)));

        is_playing_damage_ = false;
    }

    override protected void onHeal()
    {
        StartCoroutine(heal());
    }
}
/// <summary>
/// 自分が（相手の）とくぎをうけた時、攻撃力を n ％上げる	5.70
/// </summary>
public class BattleSkill_el_00018 : BattleSkillBase
{

    /** アクション開始　*/
    override protected IEnumerator action()
    {
        BattleSkillParameter.Buff keeper = new BattleSkillParameter.Buff();
        keeper.rest_turn = 1;
        keeper.hit_boost_atk = getArgValue(0);
        Chara.SkillParam.addBuff(keeper);
        yield break;
    }

    override public bool isDestroyStackOK()
    {
        return false;
    }

    /// <summary>
    /// Checks only Chara and the hit log; base.isPlayOK is not consulted here.
    /// </summary>
    override public bool isPlayOK()
    {
        if (Chara == null)
        {
            return false;
        }

        // 行動ログ取得
        BattleManager.BattleHitLog hitLog = Chara.getLastLog(0);

        if (hitLog == null)
        {
            return false;
        }



        // Fires once the last log records at least one hit.
        if (hitLog.hit < 1)
        {
            return false;
        }

        return true;
    }

    /** 発動セットアップ */
    override protected void setup() { }

    /** 発動終了 */
    override protected void end() { }
}
/// <summary>
/// 自分が（相手の）とくぎを受けた時、攻撃力をｎ％上げる	5.70
/// </summary>
public class BattleSkill_el_00019 : BattleSkillBase
{
    /** アクション開始　*/
    override protected IEnumerator action()
    {
        BattleSkillParameter.Buff keeper = new BattleSkillParameter.Buff();
        keeper.rest_turn = 1;
        keeper.hit_boost_atk = getArgValue(0);
        Chara.SkillParam.addBuff(keeper);
        yield break;
    }

    override public bool isDestroyStackOK()
    {
        return false;
    }

    override public bool isPlayOK()
    {
        if (Chara == null)
        {
            return false;
        }

        // 行動ログ取得
        BattleManager.BattleHitLog hitLog = Chara.getLastLog(0);

        if (hitLog == null)
        {
            return false;
        }


        // Same as el_00018, except that it tests the blow count instead of hit.
        if (hitLog.blow < 1)
        {
            return false;
        }

        return true;
    }

    /** 発動セットアップ */
    override protected void setup() { }

    /** 発動終了 */
    override protected void end() { }
}
/// <summary>
/// スキルキャラに対して、とくぎで与えるダメージ加算_％(特定のとくぎのみ)	5.60
/// </summary>
public class BattleSkill_el_00020 : BattleSkillBase
{
    /** アクション開始　*/
    override protected IEnumerator action()
    {
        BattleSkillParameter.Buff buff = new BattleSkillParameter.Buff();
        buff.rest_turn = 0; //戦闘終了まで
        // Argument 0 picks the slot in boost_skilltype_facter, and argument 1 is the bonus stored
        // there, on the owner.
        buff.boost_skilltype_facter[(int)getArgValue(0)] = getArgValue(1);
        Chara.SkillParam.addBuff(buff);

        yield break;
    }


    /** 発動セットアップ */
    override protected void setup() { }

    /** 発動終了 */
    override protected void end() { }
}
/// <summary>
/// スキルキャラに対して、とくぎで与えるダメージ軽減_％(特定のとくぎのみ)	5.60
/// </summary>
public class BattleSkill_el_00021 : BattleSkillBase
{

    /** アクション開始　*/
    override protected IEnumerator action()
    {
        BattleSkillParameter.Buff buff = new BattleSkillParameter.Buff();
        buff.rest_turn = 0; //戦闘終了まで
        // Stores the negated value on the character returned by getReceverChara, so an argument of
        // 20 becomes -20 on that character.
        buff.boost_skilltype_facter[(int)getArgValue(0)] = -getArgValue(1);
        Singleton<BattleManager>.Instance.getReceverChara(Chara).SkillParam.addBuff(buff);

        yield break;
    }


    /** 発動セットアップ */
    override protected void setup() { }

    /** 発動終了 */
    override protected void end() { }
}

public class BattleSkill_el_00022 : BattleSkillBase
{

    /** アクション開始　*/
    override protected IEnumerator action()
    {
        // Compares exact runtime types, so a subclass of either controller does not match and the
        // numbers are left unchanged.
        System.Type now_turn_ctrl_type = Chara.Ctrl.GetType();

        bool is_player = Chara == Singleton<BattleManager>.Instance.Player;
        if (now_turn_ctrl_type == typeof(BattleCtrl_Player)
            || now_turn_ctrl_type == typeof(BattleCtrl_AI)
            )
        {
            if (is_player)
            {
                // The fresh random numbers go to the setup slot of whichever side owns the skill.
                BattleManager.BattleSetupParam.player_numbers = Chara.calcRandomNumbers();
            }
            else
            {
                BattleManager.BattleSetupParam.enemy_numbers = Chara.calcRandomNumbers();
            }
        }

        if(!is_player)
        {
            // When the owner is not the player, every enemy number reveal flag is cleared.
            for(int i = 0; i < Singleton<BattleManager>.Instance.IsOpenEnemyNumbers.Length; ++i) //一応
            {
                Singleton<BattleManager>.Instance.IsOpenEnemyNumbers[i] = false;
            }
        }
        // After the numbers change, the turn player's number state is updated, and then both sides
        // rebuild their hit fields.
        Singleton<BattleManager>.Instance.updateNumberChangeTrunPlayer(is_player);
        Singleton<BattleManager>.Instance.Player.fixHitField();
        Singleton<BattleManager>.Instance.Enemy.fixHitField();
        yield break;
    }


    public override bool isPlayOK()
    {
        if(!base.isPlayOK())
        {
            return false;
        }

        if(Chara == null)
        {
            return false;
        }

        // 行動ログ取得
        BattleManager.BattleHitLog hitLog = Chara.getLastLog(0);

        if (hitLog == null)
        {
            return false;
        }


        // Fires only when the last hit count equals argument 0.
        if (hitLog.hit != (int)getArgValue(0))
        {
            return false;
        }

        return true;
    }

    /** 発動セットアップ */
    override protected void setup() { }

    /** 発動終了 */
    override protected void end() { }
}
/// <summary>
/// スキルキャラに対して、とくぎで与えるダメージ加算_％(特定のとくぎのみ)	5.60
/// </summary>
public class BattleSkill_el_00023 : BattleSkillBase
{
    /** アクション開始　*/
    override protected IEnumerator action()
    {
        BattleSkillParameter.Buff buff = new BattleSkillParameter.Buff();
        buff.rest_turn = 0; //戦闘終了まで
        // Same as el_00020, but writes to boost_skilltype_facter_sub.
        buff.boost_skilltype_facter_sub[(int)getArgValue(0)] = getArgValue(1);
        Chara.SkillParam.addBuff(buff);

        yield break;
    }


    /** 発動セットアップ */
    override protected void setup() { }

    /** 発動終了 */
    override protected void end() { }
}
/// <summary>
/// スキルキャラに対して、とくぎで与えるダメージ軽減_％(特定のとくぎのみ)	5.60
/// </summary>
public class BattleSkill_el_00024 : BattleSkillBase
{

    /** アクション開始　*/
    override protected IEnumerator action()
    {
        BattleSkillParameter.Buff buff = new BattleSkillParameter.Buff();
        buff.rest_turn = 0; //戦闘終了まで
        // Same as el_00021, but the negated value goes into boost_skilltype_facter_sub of the
        // receiving character.
        buff.boost_skilltype_facter_sub[(int)getArgValue(0)] = -getArgValue(1);
        Singleton<BattleManager>.Instance.getReceverChara(Chara).SkillParam.addBuff(buff);

        yield break;
    }


    /** 発動セットアップ */
    override protected void setup() { }

    /** 発動終了 */
    override protected void end() { }
}
