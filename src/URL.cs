/// <summary>
/// Builds every server endpoint URL from one base address. API_ADDR chooses the base: a non-empty
/// API_ADDR_BASE wins; otherwise the server selected in URLObject.Instance.server_url_ picks a
/// fixed host and path. Each endpoint property prefixes a scheme and appends its endpoint name to
/// API_ADDR on every read, so changing the selection or API_ADDR_BASE affects all URLs built
/// afterwards, with no cache to reset. Most endpoints use HTTP, a few use HTTPS, and two return
/// fixed addresses that do not depend on API_ADDR.
/// </summary>
public class URL
{
    /// <summary>
    /// This overrides the base address; while it is null or empty, API_ADDR falls back to the
    /// per-server switch. Like the built-in bases it should end with a slash, because endpoint
    /// names are appended directly after it.
    /// </summary>
    public static string API_ADDR_BASE = string.Empty;

    /// <summary>
    /// Returns true for every develop, present and staging selection in both server families. Any
    /// other value, including AWS_Release1, reaches default and returns false.
    /// </summary>
    public static bool IsDevelopServer {
	    get{
			// The case groups are split only by server family, and every group returns true.
			switch (URLObject.Instance.server_url_) {
            case URLObject.ServerURL.Develop1:
            case URLObject.ServerURL.Develop2:
            case URLObject.ServerURL.Develop3:
            case URLObject.ServerURL.Develop4:
            case URLObject.ServerURL.Present1:
            case URLObject.ServerURL.Present2:
            case URLObject.ServerURL.Present3:
				{
					return true;
				}
			case URLObject.ServerURL.AWS_Develop1:
			case URLObject.ServerURL.AWS_Develop2:
			case URLObject.ServerURL.AWS_Develop3:
			case URLObject.ServerURL.AWS_Develop4:
			case URLObject.ServerURL.AWS_Present1:
			case URLObject.ServerURL.AWS_Present2:
			case URLObject.ServerURL.AWS_Present3:
				{
					return true;
				}
			case URLObject.ServerURL.AWS_Staging:
			case URLObject.ServerURL.AWS_Staging2:
			case URLObject.ServerURL.AWS_Staging3:
				{
					return true;
				}
			// AWS_Release1 and any selection not listed above end up here.
			default:
				{
					return false;
				}
			}
	    }
    }
    /// <summary>
    /// Resolves the base host and path, ending in a slash, that every endpoint name is appended to.
    /// </summary>
    public static string API_ADDR{
	    get{
            // Rejecting both null and empty lets the initial string.Empty value fall through to
            // the server switch.
            if (API_ADDR_BASE != null && API_ADDR_BASE != string.Empty) {
                return API_ADDR_BASE;
            }

            // Each selection maps to one fixed base. Within a server family the variants share a
            // host and differ only in their path suffix.
            switch (URLObject.Instance.server_url_)
			{
            case URLObject.ServerURL.Develop1:		
                return"203.0.113.10/break/develop/";
            case URLObject.ServerURL.Develop2:		
                return"203.0.113.10/break/develop2/";
            case URLObject.ServerURL.Develop3:		
                return"203.0.113.10/break/develop3/";
            case URLObject.ServerURL.Develop4:		
                return"203.0.113.10/break/develop4/";
            case URLObject.ServerURL.Present1:		
                return"203.0.113.10/break/present/";
            case URLObject.ServerURL.Present2:		
                return"203.0.113.10/break/present2/";
            case URLObject.ServerURL.Present3:		
                return"203.0.113.10/break/present3/";
			// The AWS develop and present selections follow the same path pattern as the plain
			// ones, on a different host.
			case URLObject.ServerURL.AWS_Develop1:
				return "api-one.example/break/develop/";
			case URLObject.ServerURL.AWS_Develop2:
				return "api-one.example/break/develop2/";
			case URLObject.ServerURL.AWS_Develop3:
				return "api-one.example/break/develop3/";
			case URLObject.ServerURL.AWS_Develop4:
				return "api-one.example/break/develop4/";
			case URLObject.ServerURL.AWS_Present1:
				return "api-one.example/break/present/";
			case URLObject.ServerURL.AWS_Present2:
				return "api-one.example/break/present2/";
			case URLObject.ServerURL.AWS_Present3:
				return "api-one.example/break/present3/";
			// The staging selections reuse the develop path names on their own host, so the path
			// alone does not identify the server.
			case URLObject.ServerURL.AWS_Staging:
				return "api-two.example/break/develop/";
			case URLObject.ServerURL.AWS_Staging2:
				return "api-two.example/break/develop2/";
			case URLObject.ServerURL.AWS_Staging3:
				return "api-two.example/break/develop3/";
			// The single release selection; IsDevelopServer returns false for it.
			case URLObject.ServerURL.AWS_Release1:
				return "api-three.example/break/develop/";
            default:
                break;
			}

            return null;
        }
    }

    public static string HTTP {
        // The bare scheme-plus-base prefix, for callers that append their own endpoint name.
        get { return "http://" + API_ADDR; }
    }
    public static string HTTPS {
        // The same prefix as HTTP but with the https scheme.
        get { return "https://" + API_ADDR; }
    }
    public static string GET_SERVER_URL {
	    // A fixed HTTPS file address that, unlike the endpoints below, depends on neither API_ADDR
	    // nor API_ADDR_BASE.
	    get{ return "https://s3-ap-northeast-1.amazonaws.com/BUCKET_NAME/resources/url/url_list.txt";}
    }

    ///< --------- 認証系 ---------
    public static string ACCESS_TOKEN {
        // The token request goes over HTTPS, one of the few API_ADDR endpoints that do.
        get { return "https://" + API_ADDR + "access_token"; }
    }

	///< --------- ユーティリティ---------
	public static string DEBUG_UPDATE{
		// Built over HTTP like most endpoints; it is grouped as a utility.
		get{return "http://"+API_ADDR+"debug_update";}
	}


    ///< --------- ユーザー情報系 ---------
    public static string USER_INFO_DATA {
        // The user info and comment endpoints both use HTTP.
        get { return "http://" + API_ADDR + "get_user_info"; }
    }
    public static string USER_COMMENT {
        get { return "http://" + API_ADDR + "set_user_comment"; }
    }
    ///< --------- カードリスト系 ---------
    public static string DOWNLOAD_LIST {
        // This uses HTTPS, while the other endpoints in this group use HTTP.
        get { return "https://" + API_ADDR + "download_list"; }
    }
	public static string SET_USER_SAVE {
        get { return "http://" + API_ADDR + "set_user_save"; }
    }
    public static string MP_RECOVERY {
        // MP_RECOVERY appends mp_recover; search by the endpoint string rather than the property
        // name when tracing a call.
        get { return "http://" + API_ADDR + "mp_recover"; }
    }
    public static string SET_COMPLETE_CARD {
        get { return "http://" + API_ADDR + "set_complete_card"; }
    }

    public static string DIRECT_DOWNLOAD_RESOURCE {
        // A fixed HTTPS directory address ending in a slash, so callers append a resource name. It
        // is the same directory GET_SERVER_URL points into, and it ignores API_ADDR.
        get { return "https://s3-ap-northeast-1.amazonaws.com/BUCKET_NAME/resources/url/"; }
    }

    public static string GET_PRESENT_MISSION {
        get { return "http://" + API_ADDR + "get_present_mission"; }
    }

    ///< --------- ゲーム系 ---------
    public static string GAME_START {
        get { return "http://" + API_ADDR + "game_start"; }
    }

    ///< --------- バナー系 ---------
    public static string GET_SIGNED_URL {
        // The signed URL request uses HTTPS, while the banner data endpoint beside it uses HTTP.
        get { return "https://" + API_ADDR + "get_signed_url"; }
    }
    public static string GET_BANNER_DATA {
        // GET_BANNER_DATA appends get_event_banner.
        get { return "http://" + API_ADDR + "get_event_banner"; }
    }

    ///< --------- ユーザーデータ系 ---------
    public static string USER_DATA {
        get { return "http://" + API_ADDR + "user_data"; }
    }
    public static string INIT_USER_DATA {
        get { return "http://" + API_ADDR + "init_user_data"; }
    }
    public static string GET_USER_DECK{
        get { return "http://" + API_ADDR + "get_user_deck"; }
    }
    public static string GET_USER_ENTRY{
        get { return "http://" + API_ADDR + "get_user_entry"; }
    }
	public static string USER_ENTRY {
        get { return "http://" + API_ADDR + "user_entry"; }
    }
	public static string SET_FACTION {
        get { return "http://" + API_ADDR + "set_faction"; }
    }
	public static string MOVE_DEVICE {
        // MOVE_DEVICE appends move_device_user, so the property name and endpoint string differ.
        get { return "http://" + API_ADDR + "move_device_user"; }
    }
    public static string DELETE_USER_DATA {
        get { return "http://" + API_ADDR + "delete_user_data"; }
    }
    public static string USE_ITEM {
        get { return "http://" + API_ADDR + "use_item"; }
    }
    
    /// ---------- 日付効果系処理 ---------
    public static string GET_LOGIN_BONUS_LIST{
        // GET_LOGIN_BONUS_LIST appends check_login_bonus, not a get-style name.
        get{ return "http://" + API_ADDR + "check_login_bonus";}
    }
    public static string GET_DAY_EFFECT{
        get{ return "http://" + API_ADDR + "get_day_effect";}
    }

    ///< --------- バトル系 ---------
	public static string MATCHING {
        get { return "http://" + API_ADDR + "matching"; }
    }

    ///< --------- コロシアム系 ---------
    public static string GET_COLISEUM_LIST {
        // GET_COLISEUM_LIST appends get_coliseum_data; the coliseum matching and result endpoints
        // follow it.
        get { return "http://" + API_ADDR + "get_coliseum_data"; }
    }
    public static string COLISEUM_MATCHING {
        get { return "http://" + API_ADDR + "coliseum_matching"; }
    }
    public static string COLISEUM_RESULT {
        get { return "http://" + API_ADDR + "coliseum_result"; }
    }

    ///< --------- デッキ系 ---------
    public static string SET_USER_DECK {
        // SET_USER_DECK appends set_user_deck_card.
        get { return "http://" + API_ADDR + "set_user_deck_card"; }
    }
	public static string GROW_USER_CARD {
        get { return "http://" + API_ADDR + "grow_user_card"; }
    }
	public static string LEVEL_OVER_LIMIT_USER_CARD {
        get { return "http://" + API_ADDR + "level_over_limit_user_card"; }
    }
	public static string SELL_USER_CARD {
        get { return "http://" + API_ADDR + "sell_user_card"; }
    }
	
	///< --------- クエスト系 ---------
	public static string QUEST_START{
        get { return "http://" + API_ADDR + "quest_start"; }
    }
	public static string QUEST_RESULT{
        get { return "http://" + API_ADDR + "quest_result"; }
    }
    public static string QUEST_CONTINUE{
        get { return "http://" + API_ADDR + "quest_continue"; }
    }
	public static string SET_AREA_STATE {
        get { return "http://" + API_ADDR + "set_area_state"; }
    }
    public static string SET_POINT_STATE {
        get { return "http://" + API_ADDR + "set_point_state"; }
    }
	
	///< --------- ガチャ系 ---------
	public static string GET_GACHA_DATA{
        get { return "http://" + API_ADDR + "get_gacha_data"; }
    }
	public static string BUY_GACHA{
        get { return "http://" + API_ADDR + "buy_gacha"; }
    }
	public static string RESET_BOX_GACHA{
        // RESET_BOX_GACHA and GET_BOX_GACHA_DATA append names carrying a user_ prefix that the
        // property names lack.
        get { return "http://" + API_ADDR + "reset_user_box_gacha"; }
    }
	public static string GET_BOX_GACHA_DATA{
        get { return "http://" + API_ADDR + "get_user_box_gacha"; }
    }

	///< --------- フリーバトル系 ---------
	public static string FREE_MATCHING{
        // The free battle matching and result endpoints are separate from the friend battle ones
        // below.
        get { return "http://" + API_ADDR + "free_matching"; }
    }
	public static string FREE_RESULT{
        get { return "http://" + API_ADDR + "free_result"; }
    }

	///< --------- 知り合いとの対戦系 ---------
	public static string FRIEND_MATCHING{
        get { return "http://" + API_ADDR + "friend_matching"; }
    }
	public static string FRIEND_RESULT{
        get { return "http://" + API_ADDR + "friend_result"; }
    }
	public static string FRIEND_ONE_SIDE_RESULT{
        // FRIEND_ONE_SIDE_RESULT is a third result endpoint, apart from FRIEND_RESULT.
        get { return "http://" + API_ADDR + "friend_one_side_result"; }
    }

	public static string FRIEND_LIST{
        // FRIEND_LIST appends get_friend_list, and FRIEND_FOLLOWER_SEARCH appends follower_search.
        get { return "http://" + API_ADDR + "get_friend_list"; }
    }
	public static string FRIEND_SEARCH{
        get { return "http://" + API_ADDR + "friend_search"; }
    }
	public static string FRIEND_FOLLOWER_SEARCH{
        get { return "http://" + API_ADDR + "follower_search"; }
    }
	public static string FRIEND_ADD{
        get { return "http://" + API_ADDR + "add_friend"; }
    }
	public static string FRIEND_REMOVE{
        get { return "http://" + API_ADDR + "remove_friend"; }
    }

	///< --------- ミッション系 ---------
	public static string USER_MISSION_DATA{
        // USER_MISSION_DATA appends get_user_data_for_mission.
        get { return "http://" + API_ADDR + "get_user_data_for_mission"; }
    }
	public static string MISSION_DATA{
        get { return "http://" + API_ADDR + "get_mission_data"; }
    }
	public static string MISSION_BONUS{
        get { return "http://" + API_ADDR + "receive_mission_bonus"; }
    }

	///< --------- カードリスト系 ---------
	public static string CARD_LIST_DATA{
        // CARD_LIST_DATA appends get_card_list, and CARD_POCKET_DATA appends card_list_pocket.
        get { return "http://" + API_ADDR + "get_card_list"; }
    }
	public static string CARD_POCKET_DATA{
        get { return "http://" + API_ADDR + "card_list_pocket"; }
    }

	///< --------- プレゼント機能系 ---------
	public static string GET_PRESENT_DATA{
        get { return "http://" + API_ADDR + "get_present"; }
    }
	public static string RECEIVE_PRESENT{
        get { return "http://" + API_ADDR + "receive_present"; }
    }
	public static string LEADER_SKILL_INHERITANCE{
        // LEADER_SKILL_INHERITANCE is grouped with the present endpoints but has its own endpoint
        // name.
        get { return "http://" + API_ADDR + "leader_skill_inheritance"; }
    }

	///< --------- チュートリアル系 ---------
	public static string GET_TUTORIAL_INFO{
        get { return "http://" + API_ADDR + "get_tutorial_info"; }
    }
	public static string SET_TUTORIAL_INFO{
        get { return "http://" + API_ADDR + "set_tutorial_info"; }
    }

	///< --------- クリスタルショップ ---------
	public static string CRYSTAL_SHOP{
        get { return "http://" + API_ADDR + "crystal_shop"; }
    }
	public static string BUY_CRYSTAL_SHOP{
        // BUY_CRYSTAL_SHOP appends crystal_shop_buy_item.
        get { return "http://" + API_ADDR + "crystal_shop_buy_item"; }
    }

	public static string BILLING_SHOP{
        get { return "http://" + API_ADDR + "billing_shop"; }
    }
	public static string BILLING_PURCHASE{
        get { return "http://" + API_ADDR + "billing_purchase"; }
    }

	///< --------- レシート登録系 ---------
	public static string SEND_RECEIPT{
        get { return "http://" + API_ADDR + "send_receipt"; }
    }

	public static string GET_INVITE_INFO{
        get { return "http://" + API_ADDR + "get_invite_info"; }
    }
	public static string INPUT_INVITE{
        // INPUT_INVITE appends input_invite_code.
        get { return "http://" + API_ADDR + "input_invite_code"; }
    }

	public static string CHECK_INVITE_GIFT{
        get { return "http://" + API_ADDR + "check_invite_gift"; }
    }

	///< --------- シリアルコード ---------
	public static string INPUT_ITEM_CODE{
        get { return "http://" + API_ADDR + "input_item_code"; }
    }
	public static string GET_ITEM_CODE_LIST{
        // GET_ITEM_CODE_LIST appends get_item_code_list, next to INPUT_ITEM_CODE.
        get { return "http://" + API_ADDR + "get_item_code_list"; }
    }

	///< --------- レイドボスバナー ---------
	public static string RAID_NORMAL_QUEST_START{
        get { return "http://" + API_ADDR + "raid_normal_quest_start"; }
    }
	public static string RAID_NORMAL_QUEST_RESULT{
        get { return "http://" + API_ADDR + "raid_normal_quest_result"; }
    }
	public static string RAID_RESCUE_NUM{
        get { return "http://" + API_ADDR + "raid_rescue_num"; }
    }
	public static string RAID_RESCUE_LIST{
        get { return "http://" + API_ADDR + "raid_rescue_list"; }
    }
	public static string RAID_RESCUE_DETAIL{
        get { return "http://" + API_ADDR + "raid_rescue_detail"; }
    }
	public static string RAID_EVENT_DATA{
        // RAID_EVENT_DATA appends raid_get_data.
        get { return "http://" + API_ADDR + "raid_get_data"; }
    }
	public static string RAID_BOSS_QUEST_START{
        get { return "http://" + API_ADDR + "raid_boss_quest_start"; }
    }
	public static string RAID_BOSS_QUEST_RESULT{
        get { return "http://" + API_ADDR + "raid_boss_quest_result"; }
    }
	public static string RAID_GET_BONUS{
        get { return "http://" + API_ADDR + "raid_get_bonus"; }
    }
}
