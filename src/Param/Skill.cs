/*
 * Skill, action combo and efficacy master records. SkillData adds two accessors for the chant
 * system: one picks a condition by index from array_chant_cond, and the other picks one of two
 * parameter arrays. ActionComboMst repeats SkillData's message, flag and type fields for combos,
 * and SkillEfficacyData rows link to skills through the skill_efficacy key.
 */
namespace Param
{
    namespace Skill
    {
        public class SkillData : JsonParamBase
        {
            public int skill_id;         // スキルの参照するID
            public int skill_type;       // スキルタイプ
            public int skill_type_sub;   // スキルタイプサブ
            public int name_msg_id;      // スキル名
            public int cutin_msg_id;     // カットイン文章
            public int info_msg_id;      // Info文章
            /// <summary>
            /// Key into the SkillEfficacyData rows that carry the same skill_efficacy value.
            /// </summary>
            public int skill_efficacy;
            public float[] array_e;         // スキル効果参照プロパティ

            public bool is_skip_start_product;      // バトル開始時演出を必ず飛ばすかどうか
            public bool is_only;                    // スキル被り効果を確認しない
            public bool is_turn_only;               // ターンスキップ時などには再生しない
            public int[] array_chant_cond;      // 詠唱ガイドフラグの立て方
            /// <summary>
            /// The two parameter arrays that getChantCondParams returns.
            /// </summary>
            public float[] array_chant_c_1;
            public float[] array_chant_c_2;

            public int stack_se_id;          // 防御スキルSE
            public int run_se_id;            // 攻撃スキルSE
            public int enemy_stack_se_id;    // 防御スキルSE
            public int enemy_run_se_id;      // 攻撃スキルSE
            public int stack_effect_id;      // 防御スキル参照エフェクトID
            public int run_effect_id;        // 攻撃スキル参照エフェクトID
            public int enemy_stack_effect_id;// 防御スキル参照エフェクトID
            public int enemy_run_effect_id;  // 攻撃スキル参照エフェクトID
            public int use_sp;          // スプリット時に強制的にコストを大きくする

            // 詠唱システム用フラグ
            public int getChantCond(int id)
            { return array_chant_cond[id]; }
            /// <summary>
            /// getChantCond indexes array_chant_cond directly, so an id out of range throws.
            /// getChantCondParams returns array_chant_c_1 for id 0 and array_chant_c_2 for any
            /// other id, so 1 and 5 both give the second array.
            /// </summary>
            public float[] getChantCondParams(int id) { return (id == 0 ? array_chant_c_1 : array_chant_c_2); }
        }

        // アクションコンボでIDリストのみのもの //12/24担当者から「生成しないで」と言われていたので、生成はしないでおく
        public class ActionComboIDList : JsonParamBase
        {
            public int     combo_id;         //　アクションコンボのID
            /// <summary>
            /// Maps a combo to the skill id it uses.
            /// </summary>
            public int     action_skill_id;  //　アクションコンボのスキルID
        }

        // アクションコンボのMST情報
        public class ActionComboMst : JsonParamBase
        {
            /// <summary>
            /// ActionComboIDList refers to this row through combo_id.
            /// </summary>
            public int combo_id; // コンボID

            public int cutin_msg_id;    // 使用するスキルのカットイン表示文章　
            public int info_msg_id;     // スキル説明文用文章ID
            public int name_msg_id;     // アクションコンボ名用文章ID

            public bool is_skip_start_product;  // 必ずスキップするかどうか	
            public bool is_only;                // 同じスキルではカウントされない
            public bool is_turn_only;           // ターンスキップ時には発動しない

            public int use_sp;                  // アクション発動時に強制的に確保するコストサイズ
            public int skill_type;              // スキルタイプ (1:バフスキル 2:ビートスキル 3:特殊スキル )
            public int skill_type_sub;          // サブスキルタイプ (1:攻撃系 2:特殊系 3:補助系 4:妨害系 5:回復系 6:防御系 7:防御回復系 8:防御妨害系 )
        }

        public class SkillEfficacyData : JsonParamBase
        {
            public int skill_efficacy;   // 効果参照キー
            public int skill_phase;      // いつ乗るかのキー
            public int skill_type;       // どんなスキルに乗るか
            public int skill_type_sub;   // さらにスキルタイプで種類分けをするキー。最適化用
            public int[] array_skill_eff_boost_arg; // 効果比率
        }
    }
}
