/*
 * Holds game-wide limits and settings as static members of one class. Members declared const are
 * fixed at compile time. The getter properties read GP.Instance.BattleCommon, GP.Instance.Common
 * or GP.Instance.ColiseumCommon on every access, so their values follow whatever those parameter
 * objects hold at that moment, and GP.Instance must be ready before they are read. A few plain
 * static fields, such as FRIEND_NUM_MAX, BATTLE_FIELD_POINT_NUM and GAUGE_SE_INTERVAL, are neither
 * const nor readonly, so any code can reassign them. USER_DECK_MEMBER_CARD_MAX is
 * USER_DECK_CARD_MAX minus 1, so 10 - 1 = 9 member slots beside the 1 leader slot.
 */
using UnityEngine;

/// <summary>
/// 定数
/// </summary>
public class AppliConstants {
#pragma warning disable 0162
    
    /// <summary>最大MP</summary>
    public const int MP_MAX = 100;

    /// <summary>友達数</summary>
    public static int FRIEND_NUM_MAX;

    /// <summary>名前最大長</summary>
    public const int MAX_USER_NAME_LENGTH = 256;

    /// <summary>宝石最大数 9999個</summary>
    public const int JEWEL_NUM_MAX = 9999;

    /// <summary>hit field表示数</summary>
    public const int BATTLE_SETTING_HIT_FIELD_POINT_MAX = 3;

    /// <summary>Digits of a hit-and-blow number: three hits open all of them</summary>
    public const int BATTLE_NUMBER_DIGIT_NUM = 3;

    /// <summary>ログの最大表示数</summary>
    public const int BATTLE_LOG_NUM_MAX = 10;

    /// <summary>手札の枚数</summary>
    public static int HAND_CARD_NUM { get { return GP.Instance.BattleCommon.battle_handcard_num; } }

    /// <summary>最大の表示枚数 サーバから取りたい項目だが、一旦5枚に</summary>
    public const int HAND_CARD_NUM_MAX = 5;

    /// <summary>ガード壁最大のhp</summary>
    public const int BATTLE_GUARD_WALL_MAX_HP = 99999;

    /// <summary>カードのコスト</summary>
    public static int BATTLE_LETER_HANDCARD_NUM { get { return GP.Instance.BattleCommon.battle_handcard_num_leter; } }

    /// <summary>コンテニュー時のカードコスト</summary>
    public const int BATTLE_CONTINUE_COST = 1;

    /// <summary>バトル開始時の炎の溜まっている量</summary>
    public static int BATTLE_SP_MAX_BASE { get { return GP.Instance.BattleCommon.battle_start_sp_base; } }

    /// <summary>マッチングタイムアウト</summary>
    public static int MATCHING_TIMEOUT_COUNT { get { return GP.Instance.BattleCommon.matching_timeout_count; } }
    /// <summary>
    /// This value is read again from friend_battle_matching_timeout_max on each access. It is typed
    /// float, unlike the int MATCHING_TIMEOUT_COUNT above. A caller that stores the result keeps
    /// the old value if the battle parameters are later replaced.
    /// </summary>
    public static float FRIEND_MATCHING_TIMEOUT_TIME { get { return GP.Instance.BattleCommon.friend_battle_matching_timeout_max; } }

    /// <summary>
    /// This is a getter with a fixed body, not a const. It always yields 10, but it is not a
    /// compile-time constant, so it cannot appear in const initializers, case labels or attribute
    /// arguments.
    /// </summary>
    public static int GET_FRIEND_NUM_ONE { get { return 10; } }

    /// <summary>ユーザーデッキの数</summary>
    public static int USER_DECK_NUM_MAX { get { return 5; } }

    /// <summary>レアリティの最大</summary>
    public const int RARITY_MAX = 14;

    /// <summary>ユーザーデッキに登録できるカードの最大</summary>
    public const int USER_DECK_CARD_MAX = 10;

    /// <summary>メンバーカードとしてユーザーデッキに登録できるカードの最大</summary>
    public const int USER_DECK_MEMBER_CARD_MAX = USER_DECK_CARD_MAX - 1;

    /// <summary>リーダーカードとしてユーザーデッキに登録できるカードの最大</summary>
    public const int USER_DECK_LEADER_CARD_MAX = 1;

    /// <summary>日数最大</summary>
    public const int DAY_MAX = 999;

    /// <summary>カードレベル最大</summary>
    public const int CARD_LV_MAX = 100;

    /// <summary>持てる最大のカード数</summary>
    public const int HAVE_CARD_MAX = 100;

    /// <summary>デバッグ用カードのID</summary>
    public const int DEBUG_CARD_ID = 90000;

    /// <summary>ログインボーナスリストの最大数</summary>
    public const int LOGIN_BONUS_LIST_MAX = 7;

    /// <summary>合成 - レベルアップに必要な経験値が増える </summary>
    public const int COMBINE_UP_LV_BREAK = 5;

    /// <summary>合成 - トラストUP1レベルの時</summary>
    public const int COMBINE_UP_LV_UNDER = 1;

    /// <summary>合成 - トラストUP2レベルの時</summary>
    public const int COMBINE_UP_LV_OVER = 2;

    /// <summary>合成 - トラストUP レベル同じの時</summary>
    public const int COMBINE_UP_LV_SAME = 5;

    /// <summary>合成 - カードレベルと経験値にかかるファクター A</summary>
    public const float COMBINE_FACTER_A = 0.5f;

    /// <summary>合成 - カードレベルと経験値にかかるファクター B</summary>
    public const float COMBINE_FACTER_B = 3.0f;

    /// <summary>デッキカードがいくつあるか</summary>
    public static int DECK_CARD_NUM { get { return GP.Instance.Common.deck_card_num; } }

    /// <summary>回復開始時間</summary>
    public static int RECOVERY_TIME { get { return GP.Instance.Common.recovery_timing; } } 

    /// <summary>MP回復時のコイン使用枚数</summary>
    public const int RECOVERY_MP_COST = 1;
    
    /// <summary> フレンドバトル 相互フレンド報酬 </summary>
    public const int FRIEND_BATTLE_MUTUAL_MP = 10;

    /// <summary> フレンドバトル 非相互フレンド報酬 </summary>
    public const int FRIEND_BATTLE_NONMUTUAL_MP = 5;

    /// <summary>
    /// レイドボス討伐で、オンボード以外のコンボを何回以上行えば、コンボ表示を行うか。<br />
    /// 設定 - コンボ時の浮遊テキストOFF 設定がオンでも、表示回数を判定するための定数。
    /// </summary>
    public const int RAID_SHOW_COMBO_NUM = 2;

    #region バトル内文字表示
    
    /// <summary>フォントの最大の文字数</summary>
    public const int BATTLE_POPUP_NUM_MAX = 99999;

    #endregion

    #region バトル関係の定数

    /// <summary>フィールドポイントの数</summary>
    public static int BATTLE_FIELD_POINT_NUM = 10;

    /// <summary>バトル設定のタイムアウト値</summary>
    public static float BATTLE_TIMEOUT_COUNT { get { return GP.Instance.BattleCommon.battle_timeout_max; } }

    /// <summary>ゲージSE再生のインターバル</summary>
    public static float GAUGE_SE_INTERVAL = 0.2f;

    /// <summary>VS背景番号の最小</summary>
    public static int VS_BS_NUMBER_MIN { get { return GP.Instance.BattleCommon.vs_bg_number_min; } }

    /// <summary>VS背景番号の最大</summary>
    public static int VS_BS_NUMBER_MAX { get { return GP.Instance.BattleCommon.vs_bg_number_max; } }

    #endregion

    /// <summary>コロシアムのバトルが始まるまでの残り時間</summary>
    public static int COLISEUM_BATTLE_START_TIME { get { return GP.Instance.ColiseumCommon.coliseum_battle_start_time; } }

    /// <summary>ゲームバージョン(アプリケーションバージョン)</summary>
    public static string VERSION { get { return AppliVersion.getVersion(); } }
    
    /// <summary>最大所持コロシアムチケット数</summary>
    public const int COLISEUM_TICKET_MAX = 10;
    
    /// <summary>最大所持イベントのコロシアム</summary>
    public const int COLISEUM_EVENT_TICKET_MAX = 10;

    /// <summary>ダイレクトダウンロード時のUserAgent</summary> 
    public const string DIRECT_DOWNLOAD_USER_AGENT = "<DIRECT_DOWNLOAD_USER_AGENT>";

    /// <summary>クエストバトルでのバトルテーブルId</summary>
    public const int HB_TABLE_ID_QUEST_BATTLE = 800000;

    /// <summary>フリーバトルでのバトルテーブルId</summary>
    public const int HB_TABLE_ID_FREE_BATTLE = 900000;

    /// <summary>フレンドバトルでのバトルテーブルId</summary>
    public const int HB_TABLE_ID_FRIEND_BATTLE = 900001;
}
