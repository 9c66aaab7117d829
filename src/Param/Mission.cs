/*
 * Mission definitions and the player's mission progress, kept as plain records. MissionData pairs
 * a mission type and a target value with its bonus list and per-faction open flags.
 * UserMissionData holds a clear state per mission id, UserRecord gathers the play counters, and
 * MissionList is a bare id entry.
 */
namespace Param {
	namespace Mission {
        [System.Serializable]
        public class MissionBonusData : JsonParamBase
        {
            public int			present_type;
            public int			present_value;
        }

        // ミッション基本情報
        [System.Serializable]
        public class MissionData : JsonParamBase
        {
            public int				mission_id;
            public int				mission_draw_id;
            public int				mission_type;
            public int				mission_value;
            /// <summary>
            /// Each bonus is a present type and a value, in the same form as the other present
            /// fields.
            /// </summary>
            public Mission.MissionBonusData[]	mission_bonus;
            public bool				mission_open_r;
            public bool				mission_open_g;
            public bool				mission_open_b;	// 勢力
        }
        
        public class UserMissionData : JsonParamBase {
            public int mission_id;
            /// <summary>
            /// The clear state is keyed by the same mission_id that MissionData uses.
            /// </summary>
            public int mission_clear_state;
        }

        public class UserRecord : JsonParamBase {
            public int is_tutorial_clear;
            public int quest_count;
            public int coliseum_count;
            public int coliseum_special_count;
            public int free_battle_count;
            public int friend_battle_count;
            public int friend_battle_count2;
            public int gacha_count;
            public int grow_user_card_max_count;
            public int grow_user_card_max_limit_level_count;
            public int level_over_limit_user_card_max_count;
            public int sell_count;
            public int skill_succession_count;
            public int collect_card_cnt;
        }

        public class MissionList : JsonParamBase {
            public int mission_id;
        }
	}
}
