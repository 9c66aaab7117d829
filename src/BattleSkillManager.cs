/*
 * Keeps a static stack of pending skills and combos, each skill backed by a BattleSkillBase
 * component on its own GameObject under the BattleManager's transform. stackSkill and stackCombo
 * look up skill and efficacy data through GP.Instance and push entries. updateSkill is a coroutine
 * run once per phase: it walks the stack from newest to oldest, asks calcPlayOKSkillCode whether
 * each entry plays now, shows only its effect, or waits, and then removes entries whose invoker
 * allows it. Per-battle and per-turn records of skill id and user enforce the is_only and
 * is_turn_only limits; clearStack resets stack and records. getNowSaveSkills and loadSaveSkills
 * turn the stack into save data and rebuild it, and progressTurnSkills calls turnEnd on the
 * invokers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// バトルスキル管理者
/// </summary>
public class BattleSkillManager {
    // --------------------
    // 列挙系
    // --------------------
    public enum eSkillKind {
        /// <summary>
        /// Chooses which GP lookup tables stackSkill uses; getSkillData handles only Action and
        /// Leader. The value is also stored as an int in save data and in update logs, so
        /// reordering the members changes the meaning of saved kinds.
        /// </summary>
        Action,
        Leader,
        Player,
        /// <summary>
        /// MAX is matched by no lookup case, so stackSkill returns null for it.
        /// </summary>
        MAX,
    }

    // --------------------
    //公開変数 & プロパティ
    // --------------------
    public static System.Collections.Generic.List<SkillRecode> use_skill_recode_battle = new System.Collections.Generic.List<BattleSkillManager.SkillRecode>(); //!< バトル中発動済みのスキルリコード
    /// <summary>
    /// At EndTurn only the records of the character whose turn it is are removed, so the other
    /// side's records remain.
    /// </summary>
    public static System.Collections.Generic.List<SkillRecode> use_skill_recode_turn = new System.Collections.Generic.List<BattleSkillManager.SkillRecode>(); //!< ターン中発動済みのスキルリコード
    /// <summary>
    /// True while updateSkill walks the stack; it is set false at the end of the walk, and it stays
    /// false when the stack is null.
    /// </summary>
    public static bool IsNowPlayingSkill { get; private set; }

    // --------------------
    // 非公開変数
    // --------------------
    private static List<StackSkillBase> stack_skills = new List<StackSkillBase>();
    /// <summary>
    /// Shared by deleteCheck and updateSkill: deleteCheck sets it to whether the entry it just
    /// checked was removed, and the caller reads it right away to adjust its loop index.
    /// updateSkill resets it at the top of each outer iteration.
    /// </summary>
    private static bool IsLastDestroy = false;

    /// <summary>
    /// Common type of the entries in stack_skills; skill_id is the skill id for a single skill and
    /// the combo id for a combo.
    /// </summary>
    private class StackSkillBase {
        public int skill_id;
        public eSkillKind kind;
    }

    /// <summary>
    /// A single stacked skill. is_already_update becomes true once its effect or action has played,
    /// and while it is set updateSkill skips SP use, skill counting, quest saving and logging for
    /// this entry.
    /// </summary>
    private class StackSkill : StackSkillBase {
        public BattleSkillBase skill_invoker;
        public Param.Skill.SkillEfficacyData skill_effic;
        public bool is_already_update = false;
    }

    /// <summary>
    /// A combo entry whose skills are StackSkill children of kind Action, each with its own
    /// invoker. is_already_play guards the one-time SP use, quest save and skill count for the
    /// whole combo.
    /// </summary>
    private class StackCombo : StackSkillBase {
        public Param.Skill.ActionComboMst combo_mst;
        public List<StackSkillBase> skills;
        public bool is_already_play = false;
    }

    
    // --------------------
    // 公開クラス & 構造体
    // --------------------
    /// <summary>
    /// スキル発動記録
    /// </summary>
    public class SkillRecode {
        /// <summary>
        /// skill_id together with user_type, the eUser value cast to int, is the key isNowUseSkilll
        /// matches on.
        /// </summary>
        public int skill_id;
        public int user_type;
    }

    /// <summary>
    /// このバトル中に該当のスキルが発動されていたかのチェック
    /// </summary>
    /// <param name="skill_id">チェックするスキルの id</param>
    /// <param name="user">スキルの使用じゅじん</param>
    /// <returns>バトル中にすでに発動済みの場合は true</returns>
    public static bool isNowBattleUseSkill(int skill_id, BattleManager.eUser user) {
        return isNowUseSkilll(skill_id, user, use_skill_recode_battle);
    }

    /// <summary>
    /// このターン中に該当のスキルが発動されていたかのチェック
    /// </summary>
    /// <param name="skill_id">チェックするスキルの id</param>
    /// <param name="user">スキルの使用じゅじん</param>
    /// <returns>このターン中にすでに発動済みの場合は true</returns>
    public static bool isNowTurnUseSkill(int skill_id, BattleManager.eUser user) {
        return isNowUseSkilll(skill_id, user, use_skill_recode_turn);
    }

    /// <summary>
    /// Skips the add when the pair is already recorded, keeping one battle record per skill and
    /// user.
    /// </summary>
    private static void addNowBattleUseSkill(int skill_id, BattleManager.eUser user) {
        if (isNowBattleUseSkill(skill_id, user)) { return; }
        addUseSkillRecode(skill_id, user, ref use_skill_recode_battle);
    }

    /// <summary>
    /// Same duplicate check as the battle version, applied to the per-turn list.
    /// </summary>
    private static void addNowTurnUseSkill(int skill_id, BattleManager.eUser user) {
        if (isNowTurnUseSkill(skill_id, user)) { return; }
        addUseSkillRecode(skill_id, user, ref use_skill_recode_turn);
    }

    /// <summary>
    /// Collects the user's records first and removes them afterwards, because removing from a List
    /// while a foreach enumerates it throws InvalidOperationException.
    /// </summary>
    private static void clearNowTurnUseSkillRecode(BattleManager.eUser user) {
         if (use_skill_recode_turn == null) {
            use_skill_recode_turn = new System.Collections.Generic.List<BattleSkillManager.SkillRecode>();;
        }

        System.Collections.Generic.List<BattleSkillManager.SkillRecode> temp = new System.Collections.Generic.List<BattleSkillManager.SkillRecode>();
        foreach (var recode in use_skill_recode_turn) {
            if (recode.user_type == (int)user) {
                temp.Add(recode);
            }
        }
        for (var i=0; i < temp.Count; i++) {
            use_skill_recode_turn.Remove(temp[i]);
        }
    }

    /// <summary>
    /// The ref parameter lets a null list be replaced by a new one and written back into the static
    /// field the caller passed.
    /// </summary>
    private static void addUseSkillRecode(int skill_id, BattleManager.eUser user, ref System.Collections.Generic.List<SkillRecode> recode) {
        SkillRecode temp = new SkillRecode();
        temp.skill_id = skill_id;
        temp.user_type = (int)user;

        if (recode == null) {
            recode = new System.Collections.Generic.List<SkillRecode>();
        }
        recode.Add(temp);
    }

    /// <summary>
    /// Linear scan over the list; a null list counts as having no record.
    /// </summary>
    private static bool isNowUseSkilll(int skill_id, BattleManager.eUser user, List<SkillRecode> recode) {
        if (recode == null) { return false; }

        int user_int = (int)user;
        foreach (var recod in recode) {
            if (recod.skill_id == skill_id && recod.user_type == user_int) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Rebuilds the stack through the private overloads with is_already_update true, so when
    /// restored entries play again their SP use, skill count, quest save and log are skipped. A
    /// null list does nothing.
    /// </summary>
    public static void loadSaveSkills(System.Collections.Generic.List<BattleManager.SaveSkill> skills) {
        if (skills == null) { return; }

        foreach (var save_skill in skills) {
            // user_code is cast to eUser to index Ctrls; getNowSaveSkills writes 0 for the
            // Player's character and 1 for the other one.
            BattleCharacterBase chara = Singleton<BattleManager>.Instance.Ctrls[(BattleManager.eUser)save_skill.user_code].Chara;
                        
            if (save_skill.is_combo) {
                stackCombo(save_skill.id, save_skill.card_info, chara, save_skill.now_turn, true);
            } else {
                stackSkill(save_skill.id, save_skill.card_info, (BattleSkillManager.eSkillKind)save_skill.kind, chara, save_skill.now_turn, true);
            }
        }
    }

    /// <summary>
    /// Builds one SaveSkill per stack entry, in stack order, so loadSaveSkills pushes them back in
    /// the same order. A combo takes its turn, user and card from its first child.
    /// </summary>
    public static System.Collections.Generic.List<BattleManager.SaveSkill> getNowSaveSkills() {
        
        System.Collections.Generic.List<BattleManager.SaveSkill> save_skills = new System.Collections.Generic.List<BattleManager.SaveSkill>();

        foreach (StackSkillBase skill in stack_skills) {
            BattleManager.SaveSkill save_skill = null;
            StackSkill s = skill as StackSkill;
            if (s != null) {
                save_skill = new BattleManager.SaveSkill();
                save_skill.id = s.skill_id;
                save_skill.kind = (int)s.kind;
                save_skill.is_combo = false;
                save_skill.now_turn = s.skill_invoker.ProgressTurn;
                // 0 when the invoker's character is the BattleManager's Player, 1 otherwise.
                save_skill.user_code = s.skill_invoker.Chara == Singleton<BattleManager>.Instance.Player ? 0 : 1;
                save_skill.card_info = s.skill_invoker.Card;
            }
            StackCombo c = skill as StackCombo;
            if (c != null) {
                save_skill = new BattleManager.SaveSkill();
                save_skill.id = c.skill_id;
                // 0 is eSkillKind.Action, the kind every combo child has.
                save_skill.kind = (int)0;
                save_skill.is_combo = true;
                // A combo with no children is still saved, with turn, user and card left unset.
                if (c.skills.Count > 0) {
                    s = c.skills[0] as StackSkill;
                    if (s.skill_invoker != null) {
                        save_skill.now_turn = s.skill_invoker.ProgressTurn;
                        save_skill.user_code = s.skill_invoker.Chara == Singleton<BattleManager>.Instance.Player ? 0 : 1;
                        save_skill.card_info = s.skill_invoker.Card;
                    }
                }
            }

            if (save_skill != null) {
                save_skills.Add(save_skill);
            }
        }

        return save_skills;
    }

    /// <summary>
    /// スキルデータの取得
    /// </summary>
    /// <param name="id">スキルの id</param>
    /// <param name="kind">発動スキルの大まかな種類</param>
    /// <returns>存在しないスキルの場合は null</returns>
    public static Param.Skill.SkillData getSkillData(int id, eSkillKind kind) {
        // Player skills are not looked up here, so the result stays null for Player and MAX.
        Param.Skill.SkillData skill_data = null;
        switch (kind) {
            case eSkillKind.Action: GP.Instance.getActionSkill(id, out skill_data); break;
            case eSkillKind.Leader: GP.Instance.getLeaderSkill(id, out skill_data); break;
        }
        return skill_data;
    }
    
    /// <summary>
    /// スキル効果のスタックを初期化する
    /// </summary>
    public static void clearStack() {
        // Destroys the GameObject of every invoker, whether stacked directly or inside a combo,
        // before the stack and both record lists are cleared.
        foreach (StackSkillBase skills in stack_skills) {
            if (skills != null) {
                StackSkill s = skills as StackSkill;
                if (s != null) {
                    if (s.skill_invoker != null) {
                        UnityEngine.Object.Destroy(s.skill_invoker.gameObject);
                        s.skill_invoker = null;
                    }
                }
                StackCombo c = skills as StackCombo;
                if (c != null) {
                    if (c.skills != null) {
                        for (int i = 0; i < c.skills.Count; i++) {
                            s = c.skills[i] as StackSkill;
                            UnityEngine.Object.Destroy(s.skill_invoker.gameObject);
                            s.skill_invoker = null;
                        }                        
                    }
                }
            }
                
        }
        stack_skills.Clear();
        use_skill_recode_battle.Clear();
        use_skill_recode_turn.Clear();
    }

    /// <summary>
    /// スキル効果をスタックに覚える
    /// </summary>
    public static BattleSkillBase stackSkill(int skill_id, BattleCard.Info card_info, eSkillKind kind, BattleCharacterBase use_player) {
        // A new skill starts at progress turn 0 and is not yet marked as updated.
        return stackSkill(skill_id, card_info, kind, use_player, 0, false);
    }
    /// <summary>
    /// Resolves the skill and its efficacy for the given kind, creates a GameObject parented to the
    /// BattleManager's transform, attaches the invoker with BattleSkillBase.attach and appends a
    /// StackSkill. It returns null and stacks nothing when the id is not positive, the kind is none
    /// of the three, or either lookup yields null.
    /// </summary>
    private static BattleSkillBase stackSkill(int skill_id, BattleCard.Info card_info, eSkillKind kind, BattleCharacterBase use_player, int now_progress_turn, bool is_already_update) {
        if (skill_id <= 0) {
            Debug.LogWarning("error! invalid skill id : " + skill_id);
            return null;
        }
        if (stack_skills == null) {
            stack_skills = new List<StackSkillBase>();
        }

        Param.Skill.SkillData skill = null;
        switch (kind) {
            case eSkillKind.Action: GP.Instance.getActionSkill(skill_id, out skill); break;
            case eSkillKind.Leader: GP.Instance.getLeaderSkill(skill_id, out skill); break;
            case eSkillKind.Player: GP.Instance.getPlayerSkill(skill_id, out skill); break;
            default: return null;
        }
        if (skill == null) {
            Debug.LogWarning("error! not found skill! [ kind: " + kind + " ] [ skill_id : " + skill_id +" ] ");
            return null;
        }

        Param.Skill.SkillEfficacyData effic = null;
        switch (kind) {
            case eSkillKind.Action: GP.Instance.getActionSkillEfficacy(skill.skill_efficacy, out effic); break;
            case eSkillKind.Leader: GP.Instance.getLeaderSkillEfficacy(skill.skill_efficacy, out effic); break;
            case eSkillKind.Player: GP.Instance.getPlayerSkillEfficacy(skill.skill_efficacy, out effic); break;
            default: Debug.LogWarning("error! invalid kind " + kind); return null;
        }
        if (effic == null) {
            Debug.LogWarning("error! not found skill efficacy data! [ kind: " + kind + " ] [ efficacy : " + skill.skill_efficacy + " ] ");
            return null;
        }

        // For example, skill id 42 gives the name skill_00042; in the editor the localized skill
        // name and the user's name are used instead.
        string node_name = "skill_" + skill_id.ToString("00000");
        if (Application.isEditor) {
            node_name = GP.getMsg(skill.name_msg_id) + "  :  " + use_player.name;
        }
        GameObject temp_node = new GameObject(node_name);
        Libs.bindTransform(Singleton<BattleManager>.Instance.transform, temp_node.transform);
        BattleSkillBase skill_invoke = BattleSkillBase.attach(skill, temp_node, use_player, kind, card_info);
        StackSkill skill2 = new StackSkill();
        skill2.skill_invoker = skill_invoke;
        skill2.skill_effic = effic;
        skill2.skill_id = skill_id;
        skill2.kind = kind;
        skill2.is_already_update = is_already_update;
        skill2.skill_invoker.IsCombo = false;
        // Holds the saved turn count when restoring and 0 otherwise; getNowSaveSkills reads it
        // back.
        skill_invoke.ProgressTurn = now_progress_turn;
        // Appended at the end, so updateSkill, which walks from the last index, visits this entry
        // first.
        stack_skills.Add(skill2);

        Debug.Log(
            "stack skill" + " : " 
            + "\n[id] - " + skill_id
            + "\n[name] - " + GP.getMsg(skill2.skill_invoker.Skill.name_msg_id)
            + "\n[kind] - " + kind
            + "\n[phase] - " + (Param.Common.eSkillPhase)skill2.skill_effic.skill_phase
            + "\n[eff] - " + effic.skill_efficacy
            + "\n[turn] - " + now_progress_turn
            + "\n[invoker] - " + (skill2.skill_invoker.Chara == Singleton<BattleManager>.Instance.Player ? "Player" : "Enemy")
            );

        return skill_invoke;
    }
    /// <summary>
    /// コンボスキル効果をスタックに覚える
    /// </summary>
    public static bool stackCombo(int combo_id, BattleCard.Info info, BattleCharacterBase use_player) {
        // A new combo starts at progress turn 0 and not yet played.
        return stackCombo(combo_id, info, use_player, 0, false);
    }
    /// <summary>
    /// Builds a combo from the combo master and its list of action skill ids. Ids whose skill or
    /// efficacy is missing are skipped, and when restoring, efficacies with skill_phase 9 are
    /// skipped as well. It returns false and stacks nothing when the id is not positive, a combo
    /// lookup fails, or no child remains.
    /// </summary>
    private static bool stackCombo(int combo_id, BattleCard.Info info, BattleCharacterBase use_player, int progress_turn, bool is_already_update) {
        if (combo_id <= 0) { return false; }
        if (stack_skills == null) { stack_skills = new List<StackSkillBase>(); }
        Param.Skill.ActionComboMst info_ = null;
        if (!GP.Instance.getActionCombo(combo_id, out info_)) { return false; }
        GP.ActionSkillComboTable combo_ids = null;
        if (!GP.Instance.getActionComboIDList(combo_id, out combo_ids)) { return false; }

        List<Param.Skill.SkillEfficacyData> tmp1 = new List<Param.Skill.SkillEfficacyData>();
        List<Param.Skill.SkillData> tmp2 = new List<Param.Skill.SkillData>();
        Param.Skill.SkillEfficacyData effic = null;
        Param.Skill.SkillData skill = null;
        for (int i = 0; i < combo_ids.action_skill_ids.Count; i++) {
            if (!GP.Instance.getActionSkill(combo_ids.action_skill_ids[i], out skill)) { continue; }
            if (!GP.Instance.getActionSkillEfficacy(skill.skill_efficacy, out effic)) { continue; }
            if (is_already_update && effic.skill_phase == 9) { continue; }
            tmp2.Add(skill);
            tmp1.Add(effic);
        }
        if (tmp2.Count <= 0) { return false; }
        
        StackCombo stacke_skill_combo = new StackCombo();
        stacke_skill_combo.combo_mst = info_;
        stacke_skill_combo.skills = new List<StackSkillBase>();
        for (int i = 0; i < tmp2.Count; i++) {
            skill = tmp2[i];
            // Outside the editor every combo child node gets this same name.
            string node_name = "skill_obj";
            if (Application.isEditor) {
                node_name = GP.getMsg(skill.name_msg_id) + "  :  " + use_player.name;
            }
            GameObject temp_node = new GameObject(node_name);
            Libs.bindTransform(Singleton<BattleManager>.Instance.transform, temp_node.transform);
            StackSkill temp_stack = new StackSkill();
            // Every child is attached as an Action skill that shares the combo's card info.
            temp_stack.skill_invoker = BattleSkillBase.attach(skill, temp_node, use_player, eSkillKind.Action, info);
            temp_stack.skill_effic = tmp1[i];
            temp_stack.kind = eSkillKind.Action;
            temp_stack.skill_id = skill.skill_id;
            temp_stack.skill_invoker.ProgressTurn = progress_turn;
            temp_stack.is_already_update = is_already_update;
            temp_stack.skill_invoker.IsCombo = true;
            stacke_skill_combo.skills.Add(temp_stack);
        }
        
        stacke_skill_combo.skill_id = combo_id;
        stacke_skill_combo.kind = eSkillKind.Action;
        // Copies the restore flag, so a restored combo does not spend SP, save the quest or count
        // the skill again.
        stacke_skill_combo.is_already_play = is_already_update;
        stack_skills.Add(stacke_skill_combo);

        Debug.Log(
            "stack combo" + " : " 
            + "\n[id] - " + combo_id
            + "\n[name] - " + GP.getMsg(stacke_skill_combo.combo_mst.name_msg_id)
            + "\n[turn] - " + progress_turn
            + "\n"
            );

        return true;
    }
      
    /// <summary>
    /// Only Action and Leader skills get a cutin, decided from the invoker's Kind.
    /// </summary>
    private static bool isCutinOKSkill(StackSkill skill, Param.Common.eSkillPhase now_phase) {
        switch (skill.skill_invoker.Kind) {
            case eSkillKind.Action:  return true;
            case eSkillKind.Leader: return true;
            case eSkillKind.Player: return false;
        }
        return false;
    }

    /// <summary>
    /// Every phase except StartBattle allows a cutin.
    /// </summary>
    private static bool isCutinOKPhase(Param.Common.eSkillPhase phase) {
        switch (phase) {
            case Param.Common.eSkillPhase.StartBattle: return false;
        }
        return true;
    }

    //カットインの再生
    private static IEnumerator playCutin(BattleCharacterBase chara, int card_id, int name_id, int cutin_id, Param.Common.eSkillPhase update_phase) {
        Sound.Instance.playSE(Sound.eSERoot.SE023);
        yield return CoroutinePlayer.Instance.StartCoroutine(chara.playProd_skillCutin(card_id, name_id, cutin_id));
    }

    /// <summary>
    /// Marks the entry as updated before the presentation, so after one effect-only play
    /// calcPlayOKSkillCode no longer returns 2 for it. The presentation is skipped when the invoker
    /// has no card.
    /// </summary>
    private static IEnumerator playEffect(StackSkill skill, bool is_stack, bool is_notclear_fade) {
        skill.is_already_update = true;
        BattleSkillBase s = skill.skill_invoker;
        if (s.Card != null) {
            yield return CoroutinePlayer.Instance.StartCoroutine(s.Chara.playProd_skillEffect(s.Card.card_id, s, is_stack, is_notclear_fade));
        }
    }
    
    /// <summary>
    /// 該当のスキルが発動可能なフェーズか
    /// </summary>
    /// <param name="skill">スタック中のスキル</param>
    /// <param name="update_phase">現在のフェーズ</param>
    /// <param name="is_force">発動回数の制限を無視するか</param>
    /// <returns>0: 発動不可 / -1: 発動回数の制限中 / 1: 今回発動 / 2: 未発動分の演出のみ</returns>
    private static int calcPlayOKSkillCode(StackSkill skill, Param.Common.eSkillPhase update_phase, bool is_force) {
        // An entry whose invoker is gone never plays.
        if(skill.skill_invoker == null ) { return 0; }

        // With no turn controller, turn_skill_chara is null and the phase match alone decides
        // is_this_turn_ok.
        var now_turn_ctrl = Singleton<BattleManager>.Instance.NowTurnCtrl;
        var turn_skill_chara = now_turn_ctrl == null ? null : now_turn_ctrl.Chara;
        
        Param.Skill.SkillData skill_data = skill.skill_invoker.Skill;
        BattleCharacterBase skill_chara = skill.skill_invoker.Chara;
      
        Param.Common.eSkillPhase now_skill_phase = (Param.Common.eSkillPhase)skill.skill_effic.skill_phase;

        //現在のフェーズの発動対象スキルなら is_update_already に関係なく発動
        bool is_this_turn_ok = now_skill_phase == update_phase && 
            (turn_skill_chara == null ||  skill_chara == turn_skill_chara);
        //敵の攻撃フェーズは相手ターン中のキャラのスキルのみ発動
        bool is_enemy_turn_ok =
            (now_skill_phase == Param.Common.eSkillPhase.StartEnemyAttack && update_phase == Param.Common.eSkillPhase.StartEnemyAttack) ||
            (now_skill_phase == Param.Common.eSkillPhase.EndEnemyAttack && update_phase == Param.Common.eSkillPhase.EndEnemyAttack);
        // For StartEnemyAttack and EndEnemyAttack the plain phase match is dropped, and the skill
        // passes only when its owner is not the character whose turn it is.
        if (is_enemy_turn_ok) {
            is_this_turn_ok = false;
            is_enemy_turn_ok &= turn_skill_chara != skill_chara;
        }
        // Example: a skill whose efficacy phase equals update_phase, owned by the turn character,
        // returns 1 unless a limit gives -1 or isPlayOK gives 0; checked in another phase while
        // still unplayed, it falls through and returns 2.
        if (is_this_turn_ok || is_enemy_turn_ok) {
            if (skill.skill_invoker == null) { return 0; }
            // is_force lifts only the once-per-battle and once-per-turn checks; isPlayOK is still
            // asked.
            if (!is_force) {
                if (skill_data.is_only && isNowBattleUseSkill(skill_data.skill_id, skill_chara.getUserType())) { return -1; }
                if (skill_data.is_turn_only && isNowTurnUseSkill(skill_data.skill_id, skill_chara.getUserType())) { return -1; }
            }
            if (!skill.skill_invoker.isPlayOK()) { return 0; }
            return 1;
        }
        //未発動で現在のフェーズ以外のスキル
        if (!skill.is_already_update && skill.skill_effic.skill_phase != (int)update_phase) { return 2; }
        //現在どのフェーズでも無い
        return 0;
    }

    /// <summary>
    /// Asks the invoker whether it may leave the stack; if it may, calls its destroy, destroys its
    /// GameObject and removes the entry from the given list. IsLastDestroy ends true only when the
    /// removal succeeded.
    /// </summary>
    private static void deleteCheck(StackSkill skill, ref List<StackSkillBase> list) {
        IsLastDestroy = skill.skill_invoker.isDestroyStackOK();
        if (IsLastDestroy) {
            skill.skill_invoker.destroy();
            UnityEngine.Object.Destroy(skill.skill_invoker.gameObject);
            IsLastDestroy = list.Remove(skill);
        }
    }

    /// <summary>
    /// Appends an entry to the owner controller's NowTurnUseSkillRecode, creating the list on first
    /// use; combos log the combo id, single skills their skill id.
    /// </summary>
    private static void addLog(BattleCharacterBase chara, int skill_id, int card_unique_id, bool is_combo, int kind) {
        if (chara.Ctrl.NowTurnUseSkillRecode == null) {
            chara.Ctrl.NowTurnUseSkillRecode = new List<Param.Matching.BattleUpdateSkillData>();
        }
        Param.Matching.BattleUpdateSkillData data = new Param.Matching.BattleUpdateSkillData();
        data.card_unique_id = card_unique_id;
        data.skill_id = skill_id;
        data.is_combo = is_combo;
        data.kind = kind;
        chara.Ctrl.NowTurnUseSkillRecode.Add(data);
    }

    /// <summary>
    /// Records the skill for the battle and the turn before the presentation, so later checks in
    /// the same update already see the is_only and is_turn_only limits. It then plays the effect,
    /// runs the invoker's action and marks the entry as updated.
    /// </summary>
    private static IEnumerator playSkill(StackSkill skill, Param.Common.eSkillPhase update_phase, bool is_force, bool is_notclear_fade) {
        BattleSkillBase s = skill.skill_invoker;
        int skill_id = s.Skill.skill_id;
        BattleManager.eUser user = s.Chara.getUserType();

        addNowBattleUseSkill(skill_id, user);
        addNowTurnUseSkill(skill_id, user);
        // Stored on the BattleManager before the presentation starts.
        Singleton<BattleManager>.Instance.LastPlaySkillCard = s.Card;

        yield return CoroutinePlayer.Instance.StartCoroutine(playEffect(skill, false, is_notclear_fade));
        yield return CoroutinePlayer.Instance.StartCoroutine(s.runAction());
        skill.is_already_update = true;
    }
    
    /// <summary>
    /// Saves the quest with the Player_Attack_Start timing, only for skills of the Player's
    /// character and only outside StartBattle and EndBattle.
    /// </summary>
    private static void saveQuest(Param.Common.eSkillPhase update_phase, BattleSkillBase s) {
        if (s.Chara == Singleton<BattleManager>.Instance.Player) {
            switch (update_phase) {
                case Param.Common.eSkillPhase.StartBattle:
                case Param.Common.eSkillPhase.EndBattle :
                    break;
                default:
                    Singleton<BattleManager>.Instance.saveQuest(BattleManager.eQuestSaveTiming.Player_Attack_Start, null, true);
                    break;
            }
        }
    }

    // スキルのアップデート処理
    public static IEnumerator updateSkill(Param.Common.eSkillPhase update_phase, bool is_force=false) {
        // is_force passes through to calcPlayOKSkillCode and lifts the per-battle and per-turn
        // limits for this update.
        IsNowPlayingSkill = false;
        if (stack_skills == null) { yield break; }
        
        IsNowPlayingSkill = true;
        // Walks from the newest entry to the oldest; with three entries, indices 2, 1 and 0 are
        // visited.
        int len = stack_skills.Count;
        for (int i = len-1; i >= 0; i--) {
            IsLastDestroy = false;
            // Guards the index, because entries can be removed between iterations.
            if (i >= stack_skills.Count || i < 0) { break; }
            StackSkillBase skill = stack_skills[i];

            StackCombo combo = skill as StackCombo;
            if (combo != null) {
                bool is_use_ok_combo = true;
                // The combo's first child supplies the character and card used for SP, cutin and
                // log.
                StackSkill stack = combo.skills[0] as StackSkill;
                BattleSkillBase s = stack.skill_invoker;
                // The combo plays only when no child returns 0; a child returning -1 does not
                // block it, but that child is neither played nor shown below.
                for (int j = 0; j < combo.skills.Count; j++) {
                    if (combo.skills.Count <= j || j < 0) { break; }
                    int calc_code = calcPlayOKSkillCode(combo.skills[j] as StackSkill, update_phase, is_force);
                    if (calc_code == 0) { is_use_ok_combo = false; break; }
                }
                int combo_skill_len = combo.skills.Count;

                if (is_use_ok_combo) {
                    // Runs once per combo: SP is taken from the combo master, the quest is saved
                    // and the skill count rises.
                    if (!combo.is_already_play) {
                        //使用SP
                        yield return CoroutinePlayer.Instance.StartCoroutine(s.Chara.playProd_useSP(BattleSkillBase.getUseSP(combo.combo_mst, s.Chara)));
                        saveQuest(update_phase, s);
                        //戦績: スキル発動回数
                        s.Chara.Recode.use_skill_num++; Debug.Log("count up! --- " + s.Chara.Param.user_name + "   " + s.Chara.Recode.use_skill_num);
                        combo.is_already_play = true;
                    }

                    if (isCutinOKPhase(update_phase)) {
                        yield return CoroutinePlayer.Instance.StartCoroutine(playCutin(s.Chara, s.Card.card_id, combo.combo_mst.name_msg_id, combo.combo_mst.cutin_msg_id, update_phase));
                    }

                    for (int j = 0; j < combo_skill_len; j++) {
                        if (combo.skills.Count <= j || j < 0) { break; }
                        stack = combo.skills[j] as StackSkill;
                        int calc_code = calcPlayOKSkillCode(stack, update_phase, is_force);
                        if (calc_code == 1) {
                            // Children run with is_notclear_fade true; the fade-in check after the
                            // combo runs once for the whole combo.
                            yield return CoroutinePlayer.Instance.StartCoroutine(playSkill(stack, update_phase, is_force, true));
                        } else if (calc_code == 2) {
                            yield return CoroutinePlayer.Instance.StartCoroutine(playEffect(stack, true, true));
                        }
                    }

                    addLog(s.Chara, combo.combo_mst.combo_id, s.Card.unique_id, true, (int)eSkillKind.Action);
                }
                // Deletion runs whether or not the combo played; after a removal the index steps
                // back one, so the child that moved into that index is not skipped.
                for (int j = 0; j < combo_skill_len; j++) {
                    if (combo.skills.Count <= j || j < 0) { break; }
                    stack = combo.skills[j] as StackSkill;
                    deleteCheck(stack, ref combo.skills);
                    combo_skill_len = combo.skills.Count;
                    if (IsLastDestroy) {
                        j--;
                    }
                }
                // An emptied combo leaves the stack, and IsLastDestroy makes the outer loop
                // restart from the newest entry.
                if (combo.skills.Count <= 0) {
                    stack_skills.Remove(skill);
                    IsLastDestroy = true;
                }

                if (FadeSystem.Instance.getFadeState(FadeSystem.eType.BattleSkill) == Fade.eState.FadeOut) {
                    yield return CoroutinePlayer.Instance.StartCoroutine(FadeSystem.Instance.fadeIn(FadeSystem.eType.BattleSkill));
                }
                
            } else {

                StackSkill stack = skill as StackSkill;
                // Taken before playing, because playSkill and playEffect set is_already_update; it
                // decides whether SP, skill count, quest save and log happen on this pass.
                bool is_now_update_already = stack.is_already_update;
                BattleSkillBase s = stack.skill_invoker;
                int calc_code = calcPlayOKSkillCode(stack, update_phase, is_force);
                if (calc_code == 1) {
                    if (!is_now_update_already) {
                        //使用SP
                        yield return CoroutinePlayer.Instance.StartCoroutine(s.Chara.playProd_useSP(BattleSkillBase.getUseSP(s.Skill, s.Chara)));
                        // Only Action skills raise the skill count.
                        if (s.Kind == eSkillKind.Action) {
                            //戦績: スキル発動回数
                            s.Chara.Recode.use_skill_num += 1; Debug.Log("count up! --- " + s.Chara.Param.user_name + "   " + s.Chara.Recode.use_skill_num);
                        }
                        saveQuest(update_phase, s);
                    }
                    //カットイン演出
                    if (isCutinOKPhase(update_phase) && isCutinOKSkill(stack, update_phase) && s.Card != null) {
                        yield return CoroutinePlayer.Instance.StartCoroutine(playCutin(s.Chara, s.Card.card_id, s.Skill.name_msg_id, s.Skill.cutin_msg_id, update_phase));
                    }
                    //スキルの発動
                    yield return CoroutinePlayer.Instance.StartCoroutine(playSkill(stack, update_phase, is_force, false));
                    // Only first plays are logged, and never for Leader skills or skills without a
                    // card.
                    if (s.Kind != eSkillKind.Leader && s.Card != null && !is_now_update_already) {
                        addLog(s.Chara, s.Skill.skill_id, s.Card.unique_id, false, (int)s.Kind);
                    }
                    
                } else if(calc_code == 2) {
                    // Because playEffect marks the entry, this branch runs at most once per entry,
                    // so SP is shown once; the count also requires an Action skill that was not
                    // updated before.
                    if (!is_now_update_already && s.Kind == eSkillKind.Action) {
                        //戦績: スキル発動回数
                        s.Chara.Recode.use_skill_num += 1; Debug.Log("count up! --- " + s.Chara.Param.user_name + "   " + s.Chara.Recode.use_skill_num);
                    }
                    //使用SP
                    yield return CoroutinePlayer.Instance.StartCoroutine(s.Chara.playProd_useSP(BattleSkillBase.getUseSP(s.Skill, s.Chara)));

                    // Unlike the branch above, the cutin here also requires the skill's own
                    // efficacy phase to allow cutins.
                    if (isCutinOKSkill(stack, update_phase) && isCutinOKPhase((Param.Common.eSkillPhase)stack.skill_invoker.Effic.skill_phase) && isCutinOKPhase(update_phase)) {
                        Debug.Log((Param.Common.eSkillPhase)stack.skill_invoker.Effic.skill_phase);
                        //カットイン演出
                        yield return CoroutinePlayer.Instance.StartCoroutine(playCutin(s.Chara, s.Card.card_id, s.Skill.name_msg_id, s.Skill.cutin_msg_id, update_phase));
                    }
                    yield return CoroutinePlayer.Instance.StartCoroutine(playEffect(stack, true, false));
                    if (s.Kind != eSkillKind.Leader && s.Card != null && !is_now_update_already) {
                        addLog(s.Chara, s.Skill.skill_id, s.Card.unique_id, false, (int)s.Kind);
                    }
                }

                // Single skills are checked for removal whatever their code was.
                deleteCheck(stack, ref stack_skills);
            }

            // Recounts after possible removals; an empty stack ends the walk.
            len = stack_skills.Count;
            if (len <= 0) { break; }
            // Setting i to the new count restarts the walk from the newest entry: with A, B, C, if
            // B at index 1 is removed, i becomes 2, the decrement gives 1, and C is visited again.
            if (IsLastDestroy) {
                i = len;//リストから削除されたら、次に削除するスキルを正しくスタック解放するため
            }
            // Waits one frame between entries.
            yield return null;
        }

        // ターン終了時に使用スキルの記録をクリアする
        if (update_phase == Param.Common.eSkillPhase.EndTurn) {
            BattleCharacterBase now_turn_chara = null;
            if (Singleton<BattleManager>.Instance.NowTurnCtrl != null) {
                now_turn_chara = Singleton<BattleManager>.Instance.NowTurnCtrl.Chara;
            }
            // now_turn_chara stays null when there is no turn controller, and then the records of
            // every user are cleared.
            if (now_turn_chara != null) {
                // Only the turn character's records are removed, so the other side's once-per-turn
                // limits remain until its own EndTurn.
                clearNowTurnUseSkillRecode(now_turn_chara.getUserType());
            } else if (use_skill_recode_turn != null) {
                use_skill_recode_turn.Clear();
            }
        }

        IsNowPlayingSkill = false;
    }

    /// <summary>
    /// スキルのターン経過処理
    /// </summary>
    public static void progressTurnSkills() {
        // Runs the per-character overload once for each controller's character.
        foreach (var ctrl in Singleton<BattleManager>.Instance.Ctrls.Values) {
            progressTurnSkills(ctrl.Chara);
        }
    }

    /// <summary>
    /// Calls turnEnd only on invokers owned by the given character, including combo children; a
    /// null character or an empty stack does nothing.
    /// </summary>
    public static void progressTurnSkills(BattleCharacterBase now_turn_chara) {
        if (now_turn_chara != null && stack_skills.Count > 0) {
            foreach (StackSkillBase s in stack_skills) {
                StackSkill ss = s as StackSkill;
                // ss is null for a combo entry, and progressTurnSkill ignores null.
                progressTurnSkill(ss, now_turn_chara);

                StackCombo sc = s as StackCombo;
                if (sc != null && sc.skills != null) {
                    foreach (StackSkill ss2 in sc.skills) {
                        progressTurnSkill(ss2, now_turn_chara);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A null character ticks any invoker, whoever owns it.
    /// </summary>
    private static void progressTurnSkill(StackSkill skill, BattleCharacterBase now_turn_chara) {
        if (skill != null && skill.skill_invoker != null) {
            if (skill.skill_invoker.Chara == now_turn_chara || now_turn_chara == null) {
                skill.skill_invoker.turnEnd();
            }
        }
    }
}
