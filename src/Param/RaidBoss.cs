/*
 * Raid boss master tables, per-user and per-boss state, rescue listings and battle result
 * payloads, all kept as plain JsonParamBase records with no logic. Times are carried as strings,
 * and nothing here parses them. Several records repeat raid_boss_unique_id, which ties the boss
 * state, rescue lists, bonus rows and result input to one boss instance.
 */
namespace Param
{
    //レイドボスのulongには最初の4バイトにレイドボス固有のIDを
    //次の4バイトにユーザーが独自に振り分けるインクリメント変数を持たせる
    namespace RaidBoss
    {
        //RaidBossField用マスター情報
        public class RaidBossData : JsonParamBase
        {
            public int raidboss_id;
            public int point_id;
            public int quest_name_id;
            public int caption_id;
            public int rescue_max_num;      //救援最大値
            public int this_use_cost;
            public int other_use_cost;
            public int show_event_id;
            public int stay_time;           //滞在時間
        }

        //レイドボスポイント加算用テーブル
        public class RaidBossBonusRatio : JsonParamBase
        {
            public int judge_id;
            public int arg;
            /// <summary>
            /// Scaling factor for the row identified by judge_id and arg.
            /// </summary>
            public float bonus_facter;
        }

        //レイドボスコンボ加算用テーブル
        public class RaidBossComboTable : JsonParamBase
        {
            public int combo_num;
            public float combo_facter;  //このコンボ以内の数字を乗算する
        }

        //レイドボスのユーザ情報
        public class RaidBossUserInfo : JsonParamBase
        {
            /// <summary>
            /// The user's current point total and rank for the raid.
            /// </summary>
            public int now_point;       
            public int now_rank;        
            public int area_id;
            public int combo_time;
            public string start_time;   //開始時間(次回セッション開始が取れなくて死ぬ)
            public string end_time;     //終了時間(次回セッション開始が取れなくて死ぬ)
            public string raidboss_notifi_url;
        }

        //レイドボスのマルチ情報
        public class RaidBossInfo : JsonParamBase
        {
            public int raid_boss_unique_id;
            public int raid_boss_type;
            public int boss_state;
            public int boss_hp;
            public int combo_cnt;
            public string last_attack_time;
            public int challenge_count; // 出会える効くなった回数
            
            // 救援関係
            public int now_rescue_num;
            /// <summary>
            /// Current and maximum rescue counts for this instance.
            /// </summary>
            public int max_rescue_num;
            public int user_id;
            public string encount_time;
            public string away_time;            // 出会えなくなった時間
            
            // シールド情報
            public int shield_id1;
            /// <summary>
            /// Three fixed shield slots, kept as separate fields rather than an array.
            /// </summary>
            public int shield_id2;
            public int shield_id3;

            // 戦闘盤面情報
            public string battle_log;
        }

        //レイドボス獲得報酬情報
        public class RaidBossBonusData : JsonParamBase
        {
            public int raid_boss_unique_id;
            public int present_type;
            public int present_value;
        }

        public class RaidBossRescueIDList : JsonParamBase
        {
            public int raid_boss_unique_id;
        }

        public class RaidBossRescueList : JsonParamBase
        {
            /// <summary>
            /// Summary row for a rescue list. It combines the boss state with a user's profile,
            /// friend status and join counts.
            /// </summary>
            public int raid_boss_unique_id;
            public int raid_boss_type;
            public int boss_state;
            public string away_time;

            public int combo_cnt;
            public int user_id;
            public string user_name;
            public int user_level;
            public int leader_card_id;

            public int friend_status;

            /// <summary>
            /// join_num measured against max_join_num shows how full the rescue is.
            /// </summary>
            public int join_num;
            public int max_join_num;
        }

        public class RaidBossRescueDetail : JsonParamBase
        {
            /// <summary>
            /// One participant's damage entry: this damage plus the running total_damage.
            /// </summary>
            public int user_id;
            public string user_name;
            public int leader_card_id;
            public string update_time;
            public int damage;
            public int total_damage;

			public int friend_status;
        }

        public class RaidbossResultInData : JsonParamBase
        {
            /// <summary>
            /// Input sent after a battle: the instance and quest, the outcome, this battle's damage
            /// and the final board string.
            /// </summary>
            public int raid_boss_unique_id;
            
            public int quest_id;
            public int result_id;
            public bool is_win;

            public int now_damage;  
            public string now_log;      //戦闘盤面:交換時される最後の盤面情報
            public string sheld_numbers; //使用した
        }

        public class RaidbossResultOutData : JsonParamBase
        {
            /// <summary>
            /// Result figures: raid points, growth points and user experience.
            /// </summary>
            public int raid_point;
            public int growth_point;
            public int user_exp;
        }
    }
}
