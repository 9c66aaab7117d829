/*
 * Drives the game's server requests as static Unity coroutines on the one shared WWWManager. Each
 * request follows the same path: initRequest, a few addPostParameter calls, sendRequest to a URL
 * constant, then a frame-by-frame wait until Main.IsDoneNetwork turns true. Most calls then check
 * Main.IsLastNetworkError and hand the response body to GP.Instance setters or to a GetCB
 * callback. Several coroutines chain others through CoroutinePlayer and afterwards read the body
 * the inner call left on that same manager, so requests are meant to run one after another.
 * Start-up runs getURL to fill URL.API_ADDR_BASE and then getAccessToken. Arguments are flat
 * strings joined by commas and pipes, and battle objects and changed save blocks are serialized,
 * GZip-compressed and base64url-encoded first.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Libs;

/// <summary>
/// Everything except ignore_Raidboss is static, so callers use the methods without an instance.
/// They share the static tempSendData queue and the two access-token properties.
/// </summary>
public class NetworkUtility
{
    //　レイドボス受注テスト用
    public bool ignore_Raidboss = false;
    /// <summary>
    /// Picks the endpoint and the post-key prefix in sendMatching: Coliseum uses "coliseum_",
    /// FreeBattle "free_" and FriendBattle "friend_".
    /// </summary>
    public enum eMatchingType
    {
        Coliseum,
        FreeBattle,
        FriendBattle,
    }

    /// <summary>
    /// Member names are sent as text, because sendMatching builds each post key as prefix plus
    /// type.ToString(). For example, matching_redy under Coliseum becomes the key
    /// "coliseum_matching_redy", so renaming a member changes the key the server receives.
    /// </summary>
    public enum eMatching
    {
        matching_enter,
        matching_update,
        matching_redy,
        matching_user_data,
        matching_battle_start,
        battle_update,
		get_ghost,
    }
    
    public enum eUpdate
    {
        update_save_data,
    }
    
    /// <summary>
    /// Pairs an eUpdate kind with a string argument, with the same shape and joining rule as
    /// MatchingPacket.
    /// </summary>
    public class UpdatePacket
    {
        public eUpdate type;
        public string arg;
        
        public UpdatePacket()
        {
            this.arg = string.Empty;
        }
        public UpdatePacket(eUpdate _type, string _arg)
        {
            this.type = _type;
            this.arg  = _arg;
        }
        /// <summary>
        /// Returns a new packet with a's type and the two arguments joined by a pipe, and leaves
        /// both inputs unchanged. If a.arg is "1" and b.arg is "2", the result's arg is "1|2"; b's
        /// type is dropped.
        /// </summary>
        public static UpdatePacket cmbine(UpdatePacket a, UpdatePacket b)
        {
            UpdatePacket ret = new UpdatePacket(a.type, a.arg);
            ret.arg = ret.arg + "|" + b.arg;
            return ret;
        }
    };

    // マッチングに必要なパケットの情報(Typeと引数)
    public class MatchingPacket
    {
        public eMatching type;
        public string    arg;
        
        public MatchingPacket()
        {
            this.arg = string.Empty;
        }
        public MatchingPacket(eMatching _type, string _arg)
        {
            this.type = _type;
            this.arg  = _arg;
        }
        /// <summary>
        /// Same joining rule as UpdatePacket.cmbine: the new packet takes a's type and the argument
        /// "a|b", and neither input is modified.
        /// </summary>
        public static MatchingPacket cmbine(MatchingPacket a, MatchingPacket b)
        {
            MatchingPacket ret = new MatchingPacket(a.type, a.arg);
            ret.arg = ret.arg + "|" + b.arg;
            return ret;
        }
    };

    /// <summary>
    /// Flat snapshot of one deck plus the favorite flags of every card the user owns. load fills
    /// it, and sendSetDeckData(DeckData[]) turns it into the set_deck_data string.
    /// </summary>
    private class DeckData
    {
        public int deck_id;
        public int[] order_idx;
        public int[] card_ids;
        public int[] favorite_card_ids;
        public int[] favorite_flags;
    
        public DeckData(){}
        /// <summary>
        /// Fills order_idx and card_ids from the chosen deck, with the leader in slot 0. It also
        /// fills the favorite arrays from all of user.user_cards, all through getDeckPacketData.
        /// </summary>
        public void load(Param.User.User user, int deck_id)
        {
            NetworkUtility.getDeckPacketData(deck_id, user, out this.order_idx, out this.card_ids, out this.favorite_flags, out this.favorite_card_ids);
            // deck_id is assigned after the arrays are filled. This lets sendCopyDeckData
            // overwrite it afterwards and send a source deck's cards under a different deck id.
            this.deck_id = deck_id;
        }
    };

    /// <summary>
    /// Returns null for a null or zero-length response, and also when JsonParamBase.parce_basic
    /// reports failure for the named field. Otherwise it returns the parsed array.
    /// </summary>
    public static Type[] parceResponce<Type>(string response, string name) where Type : JsonParamBase
    {
        if(response == null){ return null; }
        if(response.Length <= 0){ return null; }
            Type[] ret;
            if(JsonParamBase.parce_basic<Type>(out ret, response, name, false))
            {
                return ret;
            }
            return null;
    }


    /// <summary>
    /// Looks up the API base address by downloading a text list from URL.GET_SERVER_URL. It stores
    /// the part after the first comma of the first line that contains AppliConstants.VERSION in
    /// URL.API_ADDR_BASE. Main is kept informed through startGetURL, forceErrorGetURL or endGetURL.
    /// On both failure paths the coroutine waits for Main.IsDoneNetwork before ending.
    /// </summary>
    public static IEnumerator getURL()
    {
        Singleton<Main>.Instance.startGetURL();

        yield return new WaitForSeconds(0.2f);

        WWW2 www = WWW2.create(URL.GET_SERVER_URL,"fs548gh298f");
        Debug.Log("[get server url] start");
        yield return null;
        
        while(www.isDone == false)
        {
            yield return null;
        }
        
        // Data and error are captured first, and only these copies are used once Abort has been
        // called.
        byte[] data = www.data;
        string error = www.error;

        www.Abort();

        Debug.Log("[get server url] done");
        yield return null;


        // A transport error ends here without touching URL.API_ADDR_BASE. forceErrorGetURL passes
        // the failure to Main, and the loop waits until Main reports the network step as done.
        if (error != null)
        {
            Debug.LogWarning(string.Format("[get server url] error  : {0}", error));
            Singleton<Main>.Instance.forceErrorGetURL();

            while (Main.IsDoneNetwork == false)
            {
                yield return null;
            }
            yield return null;

            yield break;
        }

        // Cleared before parsing, so a reply without a usable line leaves it empty. Both the check
        // below and getAccessToken's retry loop treat an empty value as failure.
        URL.API_ADDR_BASE = string.Empty;

        if (data != null)
        {
            Debug.LogWarning(string.Format("[get server url] data "));

            string tmp_str = Encoding.UTF8.GetString(data);
            // Splitting on '\n' leaves any '\r' at line ends, which is why '\r' is stripped from
            // the address below. For example, a line "X,Y\r" that contains the version string
            // yields "Y".
            string[] lines = tmp_str.Split('\n');

            foreach (string line in lines)
            {
                if (line.Contains(AppliConstants.VERSION))
                {
                    // Only the first comma splits the line, so everything after it, including
                    // later commas, becomes the address. A matching line with no comma is skipped
                    // and the search goes on to the next line.
                    int idx = line.IndexOf(",");

                    if (idx >= 0)
                    {
                        string url = line.Substring(idx + 1);
                        url = url.Replace("\n", string.Empty);
                        url = url.Replace("\r", string.Empty);

                        URL.API_ADDR_BASE = url;

                        break;
                    }
                }
            }
        }

        Debug.LogWarning(string.Format("[get server url] end "));

        // No line matched or the body was null. The failure is reported through forceErrorGetURL
        // and the code waits as on the transport-error path, so endGetURL is reached only with a
        // non-empty address.
        if (URL.API_ADDR_BASE == string.Empty)
        {
            Debug.LogWarning(string.Format("[get server url] not url "));
            Singleton<Main>.Instance.forceErrorGetURL();

            yield return null;

            while (Main.IsDoneNetwork == false)
            {
                yield return null;
            }
            yield return null;

            yield break;
        }


        yield return null;
        Singleton<Main>.Instance.endGetURL();
        Debug.Log(string.Format("[get server url] done : {0}", URL.API_ADDR_BASE));
    }

    /// <summary>
    /// Reset to false at the start of each getAccessToken. It is set to true only when the
    /// access-token request comes back without Main.IsLastNetworkError.
    /// </summary>
    public static bool IsSuccessAccessToken
    {
        get;
        private set;
    }

    /// <summary>
    /// Set only by a successful getAccessToken, to the id that call was given; a failed attempt
    /// keeps the earlier value.
    /// </summary>
    public static string UserID
    {
        get;
        private set;
    }

    /// <summary>
    /// Logs in. On the three release build types it first makes sure URL.API_ADDR_BASE is set. It
    /// then posts the password, device id and device model under the given user id to
    /// URL.ACCESS_TOKEN, and records the outcome in IsSuccessAccessToken and UserID.
    /// </summary>
    public static IEnumerator getAccessToken(string userID, string userPassword)
    {
        IsSuccessAccessToken = false;

        switch (URLObject.Instance.build_type_)
        {
            case URLObject.eBuildType.RELEASE1:
            case URLObject.eBuildType.RELEASE2:
            case URLObject.eBuildType.RELEASE3:
                {
                    // Runs getURL again, with one frame between attempts, until an address is
                    // found; the loop has no attempt limit. Other build types skip this lookup and
                    // use whatever URL.API_ADDR_BASE already holds.
                    while (URL.API_ADDR_BASE == string.Empty) 
                    {
                        yield return Singleton<CoroutinePlayer>.Instance.StartCoroutine(NetworkUtility.getURL());

                        if (URL.API_ADDR_BASE != string.Empty)
                        {
                            break;
                        }

                        Debug.Log("retry!!");
                        yield return null;
                    }
                }
                break;
        }

        Debug.Log(" get url end ");

        // Measures how long Main.getDeviceID takes and writes the elapsed seconds to
        // DebugLogDrower; the timing is used only for that log.
        System.DateTime t = System.DateTime.Now;
        string device_unique_identifier = Main.getDeviceID();
        DebugLogDrower.Log("deviceUniqueIdentifier : " + (System.DateTime.Now - t).TotalSeconds);

        // The user id is attached with setUserId, while the password and the device details go in
        // as ordinary post fields.
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        mng.setUserId(userID);
        mng.addPostParameter("user_password", userPassword);
        mng.addPostParameter("device_id", device_unique_identifier);

        // In the editor the fixed model name "UnityEditor" is posted instead of
        // SystemInfo.deviceModel.
        if (Application.isEditor)
        {
            mng.addPostParameter("device_model", "UnityEditor");
        }
        else
        {
            mng.addPostParameter("device_model", SystemInfo.deviceModel);
        }

        mng.sendRequest(URL.ACCESS_TOKEN);

        // The wait used throughout this class: the request runs elsewhere, and this coroutine
        // yields one frame at a time until Main.IsDoneNetwork turns true.
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        // On error IsSuccessAccessToken stays false and UserID keeps its previous value.
        if (Main.IsLastNetworkError)
        {
            Debug.Log(string.Format("[AccessToken] error! : {0}", mng.getError()));
            yield break;
        }

        IsSuccessAccessToken = true;

        Debug.Log(string.Format("[AccessToken] success! : {0}", mng.getError()));
        UserID = userID;

        yield break;
    }

    /// <summary>
    /// Fetches URL.USER_DATA and applies the body through updateMasterUserData; after an error the
    /// local data stays as it was. Most debug coroutines below call it to refresh after a
    /// server-side change.
    /// </summary>
    public static IEnumerator getUserData()
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        mng.sendRequest(URL.USER_DATA);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[UserData] error! : {0}", mng.getError()));
            yield break;
        }

        GP.Instance.updateMasterUserData(mng.getResponseBody());
    }

    /// <summary>
    /// Same flow as getUserData, but against URL.GET_USER_DECK; the body also goes to
    /// updateMasterUserData. sendGetDeckData and the debug card additions rely on it to refresh.
    /// </summary>
    public static IEnumerator getUserDeck()
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        mng.sendRequest(URL.GET_USER_DECK);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[UserData] error! : {0}", mng.getError()));
            yield break;
        }

        GP.Instance.updateMasterUserData(mng.getResponseBody());
    }

    /// <summary>
    /// Asks the server to delete the current player's data by user_id. Only after success does it
    /// clear the local save, write that cleared state with localSave and call debugResetACSaveData.
    /// </summary>
    public static IEnumerator sendDeleteUserData()
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        
        mng.addPostParameter("user_id", GP.Instance.PlayerData.user_id.ToString());
        
        mng.sendRequest(URL.DELETE_USER_DATA);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[UserData] error! : {0}", mng.getError()));
            yield break;
        }
        GP.Instance.clearLocalSaveData();
        GP.Instance.localSave();

        GP.Instance.debugResetACSaveData();
    }
    /// <summary>
    /// Sends a delete request for every user id from 0 to 999, strictly one after another. The
    /// first error stops the loop and skips the local reset at the end.
    /// </summary>
    public static IEnumerator sendDeleteUserAll()
    {
        WWWManager mng = WWWManager.Instance;
        for (int i=0; i<1000; ++i)
        {
            mng.initRequest();
            
            mng.addPostParameter("user_id", i.ToString());
            
            mng.sendRequest(URL.DELETE_USER_DATA);
            
            while (Main.IsDoneNetwork == false)
            {
                yield return null;
            }
            
            if (Main.IsLastNetworkError)
            {
                Debug.LogWarning(string.Format("[UserData] error! : {0}", mng.getError()));
                yield break;
            }
        }
        
        GP.Instance.clearLocalSaveData();
        GP.Instance.localSave();
        
        GP.Instance.debugResetACSaveData();
    }
    
    /// <summary>
    /// Registers the player's name with URL.INIT_USER_DATA. After success it pulls fresh data
    /// through getUserData before clearing and saving the local save; on error neither step runs.
    /// </summary>
    public static IEnumerator sendInitUserData()
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

        mng.addPostParameter("user_name", GP.Instance.PlayerData.user_name);

        mng.sendRequest(URL.INIT_USER_DATA);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[UserData] error! : {0}", mng.getError()));
            yield break;
        }

        yield return Singleton<CoroutinePlayer>.Instance.StartCoroutine(NetworkUtility.getUserData());

        GP.Instance.clearLocalSaveData();
        GP.Instance.localSave();
    }

    /// <summary>
    /// Posts a user id under "user_info" and passes the raw body to cb, which must not be null. On
    /// a network error cb is not called at all, so a caller waiting only on the callback receives
    /// nothing.
    /// </summary>
    public static IEnumerator getUserInfoData(string user_id, GetCB cb)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

        mng.addPostParameter("user_info", user_id);

        mng.sendRequest(URL.USER_INFO_DATA);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[UserData] error! : {0}", mng.getError()));
            yield break;
        }

        cb.Invoke(mng.getResponseBody());
    }
    
    /// <summary>
    /// Replaces infos with the parsed user_info_data array, which is null when that field is
    /// absent. The separately parsed card_id_list is attached to the first entry only, and nothing
    /// is attached when the array is null or empty or its first entry is null.
    /// </summary>
    public static void parceUserInfoData(string response, ref Param.User.UserInfo[] infos)
    {
        Param.User.UserInfo[]    user_infos    = parceResponce<Param.User.UserInfo>(response,    "user_info_data");
        infos = user_infos;

        Param.User.UserGetCard[] user_get_card = parceResponce<Param.User.UserGetCard>(response, "card_id_list");

        if (infos != null && infos.Length > 0 && infos[0] != null)
        {
            infos[0].card_id_list = user_get_card;
        }
    }

    /// <summary>
    /// Posts the comment text. The response body is not read here, so no local data changes.
    /// </summary>
    public static IEnumerator setUserComment(string comment)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

        mng.addPostParameter("user_comment", comment);

        mng.sendRequest(URL.USER_COMMENT);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[UserData] error! : {0}", mng.getError()));
            yield break;
        }
    }

    /// <summary>
    /// Requests MP recovery. The body is applied through updateMasterUserData only when no network
    /// error was flagged; a failure ends without a log.
    /// </summary>
    public static IEnumerator sendMPRecover()
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        mng.sendRequest(URL.MP_RECOVERY);
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }
        if (Main.IsLastNetworkError == false)
        {
            string response = mng.getResponseBody();
            GP.Instance.updateMasterUserData(response);
        }
    }

    /// <summary>
    /// Forwards the user's red, blue and green completion counts to the int overload.
    /// </summary>
    public static IEnumerator sendCardCompleteRate(Param.User.User param)
    {
        yield return Singleton<CoroutinePlayer>.Instance.StartCoroutine(NetworkUtility.sendCardCompleteRate(param.complete_card_red, param.complete_card_blue, param.complete_card_green));
    }

    /// <summary>
    /// Posts the three values as "red|blue|green", so 3, 5 and 0 give "3|5|0". It waits for the
    /// request to finish but neither checks the error flag nor reads the response.
    /// </summary>
    public static IEnumerator sendCardCompleteRate(int red, int blue, int green)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        string param = red.ToString() + "|" + blue.ToString() + "|" + green.ToString();
        mng.addPostParameter("complete_card", param);

        mng.sendRequest(URL.SET_COMPLETE_CARD);
        while (Main.IsDoneNetwork == false) { yield return null; }
    }


    /// <summary>
    /// Steps of 9 and above count as tutorial clear: step 8 sends is_tutorial_clear "0" and step 9
    /// sends "1". Every method in this class that posts tutorial_step uses the same rule, except
    /// sendSetDeckData, which sends fixed values.
    /// </summary>
    public static IEnumerator sendSetTutorialInfo(int tutorial_step)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        
        int is_tutorial_step = 0;
        if (tutorial_step >= 9) { is_tutorial_step = 1; }
        mng.addPostParameter("is_tutorial_clear", is_tutorial_step.ToString());
        mng.addPostParameter("tutorial_step", tutorial_step.ToString());
        
        mng.sendRequest(URL.SET_TUTORIAL_INFO);
        
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        // The body is applied to both user data and mission data without checking
        // Main.IsLastNetworkError.
        string response = mng.getResponseBody();
        GP.Instance.updateMasterUserData(response);
        GP.Instance.setMissionDataResponce(response);
    }

    public static IEnumerator sendGetTutorialInfo()
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        
        mng.sendRequest(URL.GET_TUTORIAL_INFO);
        
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }
        
        GP.Instance.updateMasterUserData(mng.getResponseBody());
    }

    /// <summary>
    /// Sends the faction as the integer value of its enum, together with the tutorial progress
    /// under the step-9 rule. The body is applied without an error check.
    /// </summary>
    public static IEnumerator sendSetFaction(Param.Common.eFaction faction, int tutorial_step)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

        mng.addPostParameter("faction", ((int)faction).ToString());

        int is_tutorial_step = 0;
        if (tutorial_step >= 9) { is_tutorial_step = 1; }
        mng.addPostParameter("is_tutorial_clear", is_tutorial_step.ToString());
        mng.addPostParameter("tutorial_step", tutorial_step.ToString());

        mng.sendRequest(URL.SET_FACTION);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        GP.Instance.updateMasterUserData(mng.getResponseBody());
    }
    
    /// <summary>
    /// Registers a new user name, with the device id from Main.getDeviceID posted under
    /// "mac_address".
    /// </summary>
    public static IEnumerator sendUserEntry(string user_name, GetCB cb)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        mng.addPostParameter("user_name", user_name);
        mng.addPostParameter("mac_address", Main.getDeviceID());
        mng.sendRequest(URL.USER_ENTRY);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        // Both the callback and updateMasterUserData run only when cb is not null; with a null cb
        // the response is not used at all.
        if (cb != null)
        {
            string response = mng.getResponseBody();
            cb(response);
            
            GP.Instance.updateMasterUserData(mng.getResponseBody());
        }
    }

    /// <summary>
    /// Reads the "user_entry" array from a sendUserEntry body; returns null when the field is
    /// missing or cannot be parsed.
    /// </summary>
    public static Param.User.UserEntry[] parceUserEntryData(string response)
    {
        return parceResponce<Param.User.UserEntry>(response, "user_entry");
    }

    /// <summary>
    /// Passes the URL.GET_USER_ENTRY body to cb, when one is given, without an error check;
    /// parceGetUserEntryData decodes that body.
    /// </summary>
    public static IEnumerator sendGetUserEntry(GetCB cb)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        mng.sendRequest(URL.GET_USER_ENTRY);
        
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }
        if (cb != null)
        {
            //  user_entry
            cb(mng.getResponseBody());
        }
    }
    public static Param.User.GetUserEntry[] parceGetUserEntryData(string response)
    {
        return parceResponce<Param.User.GetUserEntry>(response, "get_user_entry");
    }

    /// <summary>
    /// Moves an account to this device by posting the user name and the transfer code as
    /// "move_pass". The body is then applied to user data and banner data with no error check.
    /// </summary>
    public static IEnumerator sendTransfer(string code, string user_name)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        mng.addPostParameter("user_name", user_name);
        mng.addPostParameter("move_pass", code);

        mng.sendRequest(URL.MOVE_DEVICE);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        string response = mng.getResponseBody();
        GP.Instance.updateMasterUserData(response);
        GP.Instance.updateBannerData(response);
    }

    /// <summary>
    /// Sends one combined request only when GP.Instance marks present or mission data as needing an
    /// update. Both flags are then cleared, whether or not a request ran or succeeded.
    /// </summary>
    public static IEnumerator checkSendPresentMission()
    {
        if(GP.Instance.IsUpdateMission || GP.Instance.IsUpdatePresent)
        {
            yield return Singleton<CoroutinePlayer>.Instance.StartCoroutine(NetworkUtility.sendGetPresentMission(GP.Instance.IsUpdatePresent, GP.Instance.IsUpdateMission));
        }

        GP.Instance.IsUpdateMission = false;
        GP.Instance.IsUpdatePresent = false;
    }

    /// <summary>
    /// The flags are posted as "1" or "0", and the same flags decide which parts of the reply are
    /// applied: presents through updateMasterUserData, missions through setMissionDataResponce.
    /// </summary>
    public static IEnumerator sendGetPresentMission(bool is_get_present, bool is_get_mission)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        mng.addPostParameter("is_get_present",      is_get_present ? "1" : "0");
        mng.addPostParameter("is_get_user_mission", is_get_mission ? "1" : "0");
        mng.sendRequest(URL.GET_PRESENT_MISSION);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        string response = mng.getResponseBody();

        if(is_get_present)
        {
            GP.Instance.updateMasterUserData(response);
        }

        if(is_get_mission)
        {
            GP.Instance.setMissionDataResponce(response);
        }
    }

    /// <summary>
    /// Session-start call. It posts the rogue_device value as "is_root". The reply then fills user
    /// data, the card list, both shops, missions, coliseum info, the gacha list, extend data,
    /// banners, day effect, the HB table and raid boss info.
    /// </summary>
    public static IEnumerator sendGameStart(int rogue_device)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

        mng.addPostParameter("is_root", rogue_device.ToString());

        // When GP.Debug_ForceLoginBonusDay is above zero, it adds "ignore" set to "1" and the
        // forced day count; sendGetLoginBonusList repeats the same override.
        if(GP.Debug_ForceLoginBonusDay > 0)
        {
            mng.addPostParameter("ignore", "1");
            mng.addPostParameter("days", GP.Debug_ForceLoginBonusDay.ToString());
        }

        mng.sendRequest(URL.GAME_START);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        string response = mng.getResponseBody();
        GP.Instance.updateMasterUserData(response);
        GP.Instance.setCardListDataResponse(response);
        GP.Instance.setCrystalShopData(response);
        GP.Instance.setJewelShopData(response);
        GP.Instance.setMissionDataResponce(response);
        GP.Instance.setColiseumInfo(Param.Coliseum.ColiseumInfo.parce(response));
        GP.Instance.setGachaListResponce(response);
        GP.Instance.setExtendData(response);
        GP.Instance.updateBannerData(response);
        GP.Instance.updateDayEffect(response);
        GP.Instance.updateHBTable(response);
        GP.Instance.setRaidbossUserInfo(response);

        // The error flag is checked only after every update above has run on the body. It decides
        // solely whether the login-bonus list is fetched next.
        if (Main.IsLastNetworkError)
        {
            yield break;
        }
        yield return Singleton<CoroutinePlayer>.Instance.StartCoroutine(NetworkUtility.sendGetLoginBonusList());
    }

    public static IEnumerator sendGetBannerList()
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        mng.sendRequest(URL.GET_BANNER_DATA);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }
        GP.Instance.updateBannerData(mng.getResponseBody());
    }


    /// <summary>
    /// Uses an item by opening one of its present-box entries. A missing item ends the coroutine
    /// after one frame.
    /// </summary>
    public static IEnumerator sendUseItem(Param.Common.eItemType type)
    {
        yield return null;
        
        Param.User.UserItem item = GP.Instance.PlayerData.getItem((int)type);
        if (item == null)
        {
            yield break;
        }

        List<int> temp_present_id_list = new List<int>();
        // Only the first id in item.user_present_ids is sent, so an item that is found must hold
        // at least one present id.
        temp_present_id_list.Add(item.user_present_ids[0]);

        yield return CoroutinePlayer.Instance.StartCoroutine(sendOpenPresentBox(temp_present_id_list));
    }


    /// <summary>
    /// Fetches the login-bonus list with the same debug day override as sendGameStart. On success
    /// the body updates the bonus list and runs the present/mission update check.
    /// </summary>
    public static IEnumerator sendGetLoginBonusList()
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

        if(GP.Debug_ForceLoginBonusDay > 0)
        {
            mng.addPostParameter("ignore", "1");
            mng.addPostParameter("days", GP.Debug_ForceLoginBonusDay.ToString());
        }

        mng.sendRequest(URL.GET_LOGIN_BONUS_LIST);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[UserData] error! : {0}", mng.getError()));
            yield break;
        }

        string response = WWWManager.Instance.getResponseBody();
        GP.Instance.updateLoginBonusList(response);
        GP.Instance.checkUpdatePresentMission(response);
    }

    /// <summary>
    /// Fetches the day effect and applies it through updateDayEffect; a network error logs a
    /// warning and leaves the local value unchanged.
    /// </summary>
    public static IEnumerator sendGetDayEffect()
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

        mng.sendRequest(URL.GET_DAY_EFFECT);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("sendGetDayBonus error! : {0}", mng.getError()));
            yield break;
        }

        string response = WWWManager.Instance.getResponseBody();
        GP.Instance.updateDayEffect(response);
    }

    /// <summary>
    /// Fetches the gacha catalogue and applies it through setGachaListResponce only after success.
    /// </summary>
    public static IEnumerator sendGetGachaList()
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        mng.sendRequest(URL.GET_GACHA_DATA);
        
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }
        
        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[UserData] error! : {0}", mng.getError()));
            yield break;
        }

        GP.Instance.setGachaListResponce(mng.getResponseBody());
    }

    /// <summary>
    /// Buys num draws of a gacha, posted as "gacha_id,num", so 12 and 10 give "12,10".
    /// is_get_box_data also requests the box data, and a negative next_tutorial_step leaves the
    /// tutorial fields out. On success the body updates the gacha result, user data and missions.
    /// </summary>
    public static IEnumerator sendGetGacha(int gacha_id, int num, bool is_get_box_data, int next_tutorial_step)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

        mng.addPostParameter("buy_gacha_data", gacha_id + "," + num.ToString());

        if(is_get_box_data)
        {
            mng.addPostParameter("gacha_id", gacha_id.ToString());
        }

        if(next_tutorial_step >= 0)
        {
            int is_tutorial_step = 0;
            if (next_tutorial_step >= 9) { is_tutorial_step = 1; }
            mng.addPostParameter("is_tutorial_clear", is_tutorial_step.ToString());
            mng.addPostParameter("tutorial_step", next_tutorial_step.ToString());
        }

        mng.sendRequest(URL.BUY_GACHA);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[UserData] error! : {0}", mng.getError()));
            yield break;
        }

        string response = mng.getResponseBody();
        GP.Instance.setGachaResponce(response);
        GP.Instance.updateMasterUserData(response);
        GP.Instance.setMissionDataResponce(response);
    }

    /// <summary>
    /// Same purchase post as sendGetGacha, but without box or tutorial fields. On success only
    /// setGachaResponce receives the body.
    /// </summary>
    public static IEnumerator sendGetGacha_NotApply(int gacha_id, int num)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

        mng.addPostParameter("buy_gacha_data", gacha_id + "," + num.ToString());

        mng.sendRequest(URL.BUY_GACHA);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[UserData] error! : {0}", mng.getError()));
            yield break;
        }

        string response = mng.getResponseBody();
        GP.Instance.setGachaResponce(response);
    }

    /// <summary>
    /// Buys through sendGetGacha with box data requested and the next tutorial phase as the step.
    /// It then reads the body left on the shared WWWManager to update the box state for gacha_id.
    /// </summary>
    public static IEnumerator sendGetBoxGacha(int gacha_id, int num)
    {
        yield return Singleton<CoroutinePlayer>.Instance.StartCoroutine(NetworkUtility.sendGetGacha(gacha_id, num, true, (int)Tutorial.TutorialManager.getNextMainPhase()));

        GP.Instance.updateUserBoxGachaData(gacha_id, WWWManager.Instance.getResponseBody());
    }

    /// <summary>
    /// Resets the box on the server and, only after success, resets the local copy through
    /// resetUserBoxGachaDataLocal; nothing is refetched.
    /// </summary>
    public static IEnumerator sendResetBoxGacha(int gacha_id)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

        mng.addPostParameter("gacha_id", gacha_id.ToString());

        mng.sendRequest(URL.RESET_BOX_GACHA);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[UserData] error! : {0}", mng.getError()));
            yield break;
        }

        GP.Instance.resetUserBoxGachaDataLocal(gacha_id);
    }

    /// <summary>
    /// Fetches the box state for one gacha and, on success, stores it under gacha_id through
    /// updateUserBoxGachaData.
    /// </summary>
    public static IEnumerator sendGetBoxGachaData(int gacha_id)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

        mng.addPostParameter("gacha_id", gacha_id.ToString());

        mng.sendRequest(URL.GET_BOX_GACHA_DATA);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[UserData] error! : {0}", mng.getError()));
            yield break;
        }

        GP.Instance.updateUserBoxGachaData(gacha_id, mng.getResponseBody());
    }

    /// <summary>
    /// Sends one growth entry per card, plus the full favorite list, the tutorial progress, a day
    /// argument and the total growth points used, all in one request to URL.GROW_USER_CARD.
    /// </summary>
    public static IEnumerator sendGrowUserCard(List<int> user_card_ids, List<int> grow_points, Param.User.User favorite_card_user,
                                               List<bool> is_overwrite_skills, int next_tutorial_step, string day_arg, int total_use_point)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        string arg = string.Empty;
        int len = user_card_ids.Count;
        // grow_points and is_overwrite_skills are read at the same index as user_card_ids, so both
        // lists need at least as many entries. For example, ids 10 and 11 with points 5 and 3 and
        // overwrite flags true and false give "10,5,1|11,3,0".
        for (int i = 0; i < len; ++i)
        {
            arg += user_card_ids[i] + "," + grow_points[i] + "," + (is_overwrite_skills[i] ? "1" : "0") + "|";
        }
        // Cuts the trailing pipe. With no cards the string stays empty and grow_user_card is not
        // posted at all.
        if (arg.Length > 0)
        {
            arg = arg.Substring(0, arg.Length - 1);
            mng.addPostParameter("grow_user_card", arg);
        }

        // Favorite flags for every owned card are sent with each card-changing request, built from
        // favorite_card_user by getUserCardFavoritePacket.
        mng.addPostParameter("set_user_card_favorite", getUserCardFavoritePacket(favorite_card_user));

        if(next_tutorial_step >= 0)
        {
            int is_tutorial_step = 0;
            if (next_tutorial_step >= 9) { is_tutorial_step = 1; }
            mng.addPostParameter("is_tutorial_clear", is_tutorial_step.ToString());
            mng.addPostParameter("tutorial_step", next_tutorial_step.ToString());
        }

        mng.addPostParameter("day", day_arg);

        mng.addPostParameter("total_growth_point", total_use_point.ToString());

        mng.sendRequest(URL.GROW_USER_CARD);
        
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }
        
        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[UserData] error! : {0}", mng.getError()));
            yield break;
        }
        
        GP.Instance.updateMasterUserData(mng.getResponseBody());
    }



    /// <summary>
    /// Reuses the growth endpoint with zero points and the overwrite flag set for each id, so ids 7
    /// and 8 give "7,0,1|8,0,1". The list must not be empty, since trimming the last character of
    /// an empty string makes Substring throw.
    /// </summary>
    public static IEnumerator sendOverWriteSkillCard(List<int> user_card_id)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        string arg = string.Empty;

        IEnumerator e = user_card_id.GetEnumerator();
        while (e.MoveNext()) { int id = (int)e.Current;
            arg += id.ToString() + ",0,1" + "|";
        }
        arg = arg.Substring(0, arg.Length - 1);
        mng.addPostParameter("grow_user_card", arg);
        
        mng.sendRequest(URL.GROW_USER_CARD);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[UserData] error! : {0}", mng.getError()));
            yield break;
        }

        GP.Instance.updateMasterUserData(mng.getResponseBody());
    }

    /// <summary>
    /// Posts the card ids joined by pipes, so 3 and 4 give "3|4", together with the favorite list.
    /// As with the other pipe joins trimmed by Substring, an empty list throws.
    /// </summary>
    public static IEnumerator sendSellUserCard(List<int> user_card_ids, Param.User.User favorite_card_user)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        string arg = string.Empty;
        
        IEnumerator itr = user_card_ids.GetEnumerator();
        while (itr.MoveNext()) { int id = (int)itr.Current;
            arg += id + "|";
        }
        arg = arg.Substring(0, arg.Length - 1);
        mng.addPostParameter("sell_user_card", arg);

        mng.addPostParameter("set_user_card_favorite", getUserCardFavoritePacket(favorite_card_user));


        mng.sendRequest(URL.SELL_USER_CARD);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[UserData] error! : {0}", mng.getError()));
            yield break;
        }

        GP.Instance.updateMasterUserData(mng.getResponseBody());
    }

    /// <summary>
    /// Posts the base card followed by the material cards, all separated by commas: base 5 with
    /// materials 6 and 7 gives "5,6,7", and an empty material list leaves just "5". The request
    /// goes to URL.LEVEL_OVER_LIMIT_USER_CARD with the favorites and the day argument.
    /// </summary>
    public static IEnumerator sendCombineUserCard(int base_user_card_id, List<int> combine_user_card_ids, Param.User.User favorite_card_user, string day_arg)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        string arg = base_user_card_id.ToString() + ",";

        IEnumerator itr = combine_user_card_ids.GetEnumerator();
        while (itr.MoveNext())
        {
            int id = (int)itr.Current;
            arg += id + ",";
        }
        arg = arg.Substring(0, arg.Length - 1);
        mng.addPostParameter("combined_user_card", arg);

        int[] user_favorites = null;
        int[] user_card_ids  = null;
        getFavoriteData(favorite_card_user, out user_favorites, out user_card_ids);

        mng.addPostParameter("set_user_card_favorite", getUserCardFavoritePacket(favorite_card_user));

        mng.addPostParameter("day", day_arg);

        mng.sendRequest(URL.LEVEL_OVER_LIMIT_USER_CARD);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[UserData] error! : {0}", mng.getError()));
            yield break;
        }

        GP.Instance.updateMasterUserData(mng.getResponseBody());
    }

    /// <summary>
    /// The deck ids are not sent; this always refetches every deck through getUserDeck.
    /// </summary>
    public static IEnumerator sendGetDeckData(int[] deck_id)
    {
        yield return Singleton<CoroutinePlayer>.Instance.StartCoroutine(NetworkUtility.getUserDeck());
    }

    /// <summary>
    /// Builds two arrays of AppliConstants.DECK_CARD_NUM + 1 slots. Slot 0 holds the leader with
    /// order 0, and slots 1 onward hold the deck cards in order with orders 1, 2 and so on. For
    /// leader 9 and cards 40 and 41, order_idxs starts 0,1,2 and card_ids starts 9,40,41, and
    /// unused slots stay 0. A deck with more than DECK_CARD_NUM cards makes the loop throw
    /// IndexOutOfRangeException, and user.getDeck must return a deck.
    /// </summary>
    private static void getDeckPacketData(int deck_id, Param.User.User user, out int[] order_idxs, out int[] card_ids, out int[] user_favorites, out int[] user_card_ids)
    {
        order_idxs = new int[(int)AppliConstants.DECK_CARD_NUM + 1];
        card_ids   = new int[(int)AppliConstants.DECK_CARD_NUM + 1];

        Param.User.UserDeck this_deck = user.getDeck(deck_id);

        for (int i = 0; i < this_deck.user_deck_card.Length; ++i)
        {
            order_idxs[i + 1] = i + 1;
            card_ids[i + 1] = this_deck.user_deck_card[i].user_card_id;
        }
        order_idxs[0] = 0;
        card_ids[0] = this_deck.user_deck_leader_card_id;

        getFavoriteData(user, out user_favorites, out user_card_ids);
    }

    /// <summary>
    /// Flattens all of the user's owned cards into "user_card_id,is_favorite" pairs; the array
    /// overload below defines the format and the empty case.
    /// </summary>
    public static string getUserCardFavoritePacket(Param.User.User user)
    {
        int[] user_favorites = null;
        int[] user_card_ids  = null;
        getFavoriteData(user, out user_favorites, out user_card_ids);

        return getUserCardFavoritePacket(user_favorites, user_card_ids);
    }

    /// <summary>
    /// Pairs ids and flags by index into "id,flag" entries joined by pipes, so ids 100 and 101 with
    /// flags 1 and 0 give "100,1|101,0". Either array being empty gives an empty string, which
    /// sendSetDeckData uses to skip the parameter. favorite_flags must be at least as long as
    /// user_card_ids.
    /// </summary>
    public static string getUserCardFavoritePacket(int[] favorite_flags, int[] user_card_ids)
    {
        if(user_card_ids.Length <= 0){ return string.Empty; }
        if(favorite_flags.Length <= 0){ return string.Empty; }

        string arg = string.Empty;
        for(int i=0; i<user_card_ids.Length;++i)
        {
            arg += user_card_ids[i].ToString() + "," + favorite_flags[i] + "|";
        }
        return arg.Substring(0, arg.Length - 1);
    }


    /// <summary>
    /// Copies is_favorite and user_card_id from each entry of user.user_cards into two parallel
    /// arrays of the same length and order.
    /// </summary>
    private static void getFavoriteData(Param.User.User user, out int[] user_favorites, out int[] user_card_ids)
    {
        int num = user.user_cards.Length;

        user_favorites = new int[num];
        user_card_ids  = new int[num];

        for (int i = 0; i < num; ++i)
        {
            user_favorites[i] = user.user_cards[i].is_favorite;
            user_card_ids[i] = user.user_cards[i].user_card_id;
        }
    }

    /// <summary>
    /// Loads the source deck's cards and then changes only deck_id to the destination, so the
    /// server writes the source layout under dest_deck_id.
    /// </summary>
    public static IEnumerator sendCopyDeckData(int dest_deck_id, int src_deck_id, Param.User.User user)
    {
        DeckData[] d = new DeckData[1];
        d[0] = new DeckData();
        d[0].load(user, src_deck_id); 
        d[0].deck_id = dest_deck_id;
        yield return Singleton<CoroutinePlayer>.Instance.StartCoroutine(NetworkUtility.sendSetDeckData(d));
    }

    /// <summary>
    /// Wraps one freshly loaded deck in an array for the shared sender below.
    /// </summary>
    public static IEnumerator sendSetDeckData(int deck_id, Param.User.User user)
    {
        DeckData[] d = new DeckData[1];
        d[0] = new DeckData();
        d[0].load(user, deck_id);
        yield return Singleton<CoroutinePlayer>.Instance.StartCoroutine(NetworkUtility.sendSetDeckData(d));
    }

    /// <summary>
    /// Loads each listed deck and sends them all in a single request.
    /// </summary>
    public static IEnumerator sendSetDeckDatas(int[] deck_id, Param.User.User user)
    {
        DeckData[] d = new DeckData[deck_id.Length];
        for (int i = 0; i < deck_id.Length; ++i)
        {
            d[i] = new DeckData();
            d[i].load(user, deck_id[i]);
        }
        yield return Singleton<CoroutinePlayer>.Instance.StartCoroutine(NetworkUtility.sendSetDeckData(d));
    }

    /// <summary>
    /// Sends a prepared favorite packet to the deck endpoint. A null or empty packet ends the
    /// coroutine before any request starts, and the body is applied without an error check.
    /// </summary>
    public static IEnumerator sendCardFavos(string packets)
    {
        if(packets == null || packets.Length <= 0){ yield break; }

        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

        mng.addPostParameter("set_user_card_favorite", packets);

        mng.sendRequest(URL.SET_USER_DECK);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }
        GP.Instance.updateMasterUserData(mng.getResponseBody());
    }

    /// <summary>
    /// Builds set_deck_data as one comma list per deck, "deck_id,order,card,order,card,...", with
    /// decks joined by pipes. A deck 2 with orders 0 and 1 and cards 9 and 40 gives "2,0,9,1,40".
    /// decks must hold at least one entry, because decks[0] supplies the favorite flags and the
    /// final trim needs a non-empty string.
    /// </summary>
    private static IEnumerator sendSetDeckData(DeckData[] decks)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

        string request = string.Empty;
        IEnumerator e = decks.GetEnumerator();
        while(e.MoveNext()) { DeckData deck = (DeckData)e.Current;
            request += deck.deck_id.ToString() + ",";
            for (int i=0; i<deck.order_idx.Length; ++i)
            {
                request += deck.order_idx[i] + ",";
                request += deck.card_ids[i] + ",";
            }
            request = request.Substring(0, request.Length - 1);
            request += "|";
        }
        request = request.Substring(0, request.Length - 1);
        mng.addPostParameter("set_deck_data", request);

        request = string.Empty;
        // Only the first deck's favorite arrays are sent. Every DeckData in one call is loaded
        // from the same user, so these arrays are the same for all of its decks.
        request = getUserCardFavoritePacket(decks[0].favorite_flags, decks[0].favorite_card_ids);
        if (request != string.Empty)
        {
            mng.addPostParameter("set_user_card_favorite", request);
        }
        
        // When the next tutorial phase is Phase7, saving a deck reports tutorial step 8 with the
        // clear flag set to 1, instead of applying the step-9 rule used elsewhere.
        if (Tutorial.TutorialManager.getNextMainPhase() == Tutorial.eMainPhase.Phase7)
        {
            int is_tutorial_step = 1;
            int step = 8;
            mng.addPostParameter("is_tutorial_clear", is_tutorial_step.ToString());
            mng.addPostParameter("tutorial_step", step.ToString());
        }

        mng.sendRequest(URL.SET_USER_DECK);
        
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            // 失敗
            yield break;
        }

        // Besides a hard error, Main.IsLastNetworkErrorStay also keeps the body from being
        // applied.
        if (Main.IsLastNetworkErrorStay)
        {
            yield break;
        }

        GP.Instance.updateMasterUserData(mng.getResponseBody());
    }

    /// <summary>
    /// Posts only delete_deck_id to the deck endpoint, then refetches all decks through
    /// sendGetDeckData without looking at the error flag.
    /// </summary>
    public static IEnumerator sendDeleteDeckData(int deck_id)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        
        mng.addPostParameter("delete_deck_id", deck_id.ToString());
        
        mng.sendRequest(URL.SET_USER_DECK);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        int[] get_deck_id = new int[1];
        get_deck_id[0] = deck_id;

        yield return Singleton<CoroutinePlayer>.Instance.StartCoroutine(NetworkUtility.sendGetDeckData(get_deck_id));
    }

    /// <summary>
    /// Uploads only changed save blocks. checkSendAllBynarySaveBlock(false) adds update_save_data
    /// to the open request without saving the header first, so it has to run between initRequest
    /// and sendRequest.
    /// </summary>
    public static IEnumerator sendSaveDataOnly()
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        
        checkSendAllBynarySaveBlock(false);
        
        mng.sendRequest(URL.SET_USER_SAVE);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }
    }

    /// <summary>
    /// When the instructor card's leader_skill is 0, it first runs sendOverWriteSkillCard for that
    /// card. It then posts the pair "instructer_id,student_id". getCard must find instructer_id,
    /// because its result is dereferenced directly.
    /// </summary>
    public static IEnumerator sendLeaderSkillInheritance(int instructer_id, int student_id)
    {
        List<int> reset_leader_skills = new List<int>();

        if(GP.Instance.PlayerData.getCard(instructer_id).leader_skill == 0)
        {
            reset_leader_skills.Add(instructer_id);
        }

        if(reset_leader_skills.Count > 0)
        {
            yield return CoroutinePlayer.Instance.StartCoroutine(sendOverWriteSkillCard(reset_leader_skills));
        }

        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        mng.addPostParameter("inheritance_user_card_id", instructer_id + "," + student_id);
        mng.sendRequest(URL.LEADER_SKILL_INHERITANCE);
        
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }
        
        GP.Instance.updateMasterUserData(mng.getResponseBody());
    }

	//マッチング
	public static IEnumerator sendMatching(eMatchingType mathingType, List<MatchingPacket> matchingPacketStack, bool isRetryRequest = false)
	{
	    // Sends a batch of matching packets in one request to the endpoint chosen by mathingType.
	    // Each non-null packet becomes a post parameter named prefix plus type name, with its arg
	    // as the value, and a null or empty list sends nothing. isRetryRequest is passed on to
	    // sendRequest, and the reply is left on the shared WWWManager for the caller to read.
	    if (matchingPacketStack == null || matchingPacketStack.Count <= 0)
	    {
	        yield break;
	    }
        
	    WWWManager mng = WWWManager.Instance;
	    mng.initRequest();
        
        string packetKey = string.Empty;
        string url       = string.Empty;
        // The mode sets both the endpoint URL and the default key prefix.
        switch (mathingType)
        {
            case eMatchingType.Coliseum:
            {
                url       = URL.COLISEUM_MATCHING;
                packetKey = "coliseum_";
            }
            break;
            
            case eMatchingType.FreeBattle:
            {
                url       = URL.FREE_MATCHING;
                packetKey = "free_";
            }
            break;
            
            case eMatchingType.FriendBattle:
            {
                url       = URL.FRIEND_MATCHING;
                packetKey = "friend_";
            }
            break;
        }

        IEnumerator itr = matchingPacketStack.GetEnumerator();
	    while (itr.MoveNext()) { MatchingPacket packet = (MatchingPacket)itr.Current;
	        // A FreeBattle ghost request switches the prefix to "free_battle_", which gives the
	        // key "free_battle_get_ghost". The variable keeps that value for any later packet in
	        // the same list and for the log below.
	        if (packet != null)
	        {
		        //  フリーの場合のgethost
		        if (packet.type == eMatching.get_ghost && mathingType == eMatchingType.FreeBattle)
		        {
			        packetKey = "free_battle_";
		        }
		        mng.addPostParameter(packetKey + packet.type.ToString(), packet.arg);
	        }
	    }
	    
	    // The retry flag is passed on unchanged; the methods in this class that call sendMatching
	    // rely on its default of false.
	    mng.sendRequest(url, isRetryRequest);
	    
	    while (Main.IsDoneNetwork == false)
	    {
	        yield return null;
	    }
	    
	    Debug.Log("send matching");
	    // Each sent key and argument is logged only after the response has arrived.
	    itr = matchingPacketStack.GetEnumerator();
	    while (itr.MoveNext()) { MatchingPacket packet = (MatchingPacket)itr.Current;
	        if (packet != null)
	        {
	            Debug.Log(packetKey + packet.type + ":" + packet.arg);
	        }
	    }
	}

    /// <summary>
    /// Builds the coliseum entry packet as "coliseum_id,coliseum_type,&lt;entry data&gt;". The last
    /// part is data.user_data encoded by serializeBattleData with the comment "entry". After
    /// sendMatching finishes, the body left on the shared WWWManager is parsed by
    /// parceMatchingData.
    /// </summary>
    public static IEnumerator sendMatchingEnter(Param.Matching.MatchingEnterPacket data)
    {
        List<MatchingPacket> packets = new List<MatchingPacket>();
        string arg = string.Empty;
        
        List<object> arg_objects = new List<object>();
        arg_objects.Add(data.coliseum_id);
        arg_objects.Add(data.coliseum_type);
        arg_objects.Add(NetworkUtility.serializeBattleData(data.user_data, Param.Matching.eBattleUpdateType.Matching, "entry"));
        
        // Each argument is converted with ToString and joined by commas, and the trailing comma is
        // then cut.
        IEnumerator i = arg_objects.GetEnumerator();
        while (i.MoveNext()) { object j = (object)i.Current;
            arg += j.ToString() + ",";
        }
        arg = arg.Substring(0, arg.Length - 1);
        packets.Add(new MatchingPacket(eMatching.matching_enter, arg));

        yield return CoroutinePlayer.Instance.StartCoroutine(sendMatching(NetworkUtility.eMatchingType.Coliseum, packets));

        WWWManager mng = WWWManager.Instance;
        string response = mng.getResponseBody();
        NetworkUtility.parceMatchingData(response);
    }

    /// <summary>
    /// Free-battle entry carries only the encoded user data, and its reply is handled the same way
    /// as the coliseum entry.
    /// </summary>
    public static IEnumerator sendFreeBattleMatchingEnter(Param.Matching.MatchingUserData data)
    {
        List<MatchingPacket> packets = new List<MatchingPacket>();
        string arg = string.Empty;
        
        List<object> arg_objects = new List<object>();
        arg_objects.Add(NetworkUtility.serializeBattleData(data, Param.Matching.eBattleUpdateType.Matching, "entry"));
        
        IEnumerator i = arg_objects.GetEnumerator();
        while (i.MoveNext())
        {
            object j = (object)i.Current;
            arg += j.ToString() + ",";
        }
        arg = arg.Substring(0, arg.Length - 1);
        packets.Add(new MatchingPacket(eMatching.matching_enter, arg));
        
        yield return CoroutinePlayer.Instance.StartCoroutine(sendMatching(NetworkUtility.eMatchingType.FreeBattle, packets));

        WWWManager mng = WWWManager.Instance;
        string response = mng.getResponseBody();
        NetworkUtility.parceMatchingData(response);
    }

    /// <summary>
    /// Friend entry sends "friend_user_id,&lt;encoded data&gt;" under the friend prefix.
    /// </summary>
    public static IEnumerator sendFriendBattleMatchingEnter(int friend_user_id, Param.Matching.MatchingUserData data)
    {
        List<MatchingPacket> packets = new List<MatchingPacket>();
        string arg = string.Empty;
        
        List<object> arg_objects = new List<object>();
        arg_objects.Add(friend_user_id.ToString());
        arg_objects.Add(NetworkUtility.serializeBattleData(data, Param.Matching.eBattleUpdateType.Matching, "entry"));
        
        IEnumerator i = arg_objects.GetEnumerator();
        while (i.MoveNext()) { object j = (object)i.Current;
            arg += j.ToString() + ",";
        }
        arg = arg.Substring(0, arg.Length - 1);
        packets.Add(new MatchingPacket(eMatching.matching_enter, arg));

        yield return CoroutinePlayer.Instance.StartCoroutine(sendMatching(NetworkUtility.eMatchingType.FriendBattle, packets));

        WWWManager mng = WWWManager.Instance;
        string response = mng.getResponseBody();
        NetworkUtility.parceMatchingData(response);
    }

    /// <summary>
    /// Sends the fixed argument "1" as matching_redy under the chosen mode's prefix, then applies
    /// the reply with parceMatchingData.
    /// </summary>
    public static IEnumerator sendMatchingRedy(NetworkUtility.eMatchingType matchingType)
    {
        List<MatchingPacket> packets = new List<MatchingPacket>();
        packets.Add(new MatchingPacket(eMatching.matching_redy, "1"));
        
        yield return CoroutinePlayer.Instance.StartCoroutine(sendMatching(matchingType, packets));

        WWWManager mng = WWWManager.Instance;
        string response = mng.getResponseBody();
        NetworkUtility.parceMatchingData(response);
    }
    
    /// <summary>
    /// Polling step of matching, with the same shape as sendMatchingRedy but using matching_update.
    /// </summary>
    public static IEnumerator sendMatchingUpdate(NetworkUtility.eMatchingType matchingType)
    {
        List<MatchingPacket> packets = new List<MatchingPacket>();
        packets.Add(new MatchingPacket(eMatching.matching_update, "1"));

        yield return CoroutinePlayer.Instance.StartCoroutine(sendMatching(matchingType, packets));

        WWWManager mng = WWWManager.Instance;
        string response = mng.getResponseBody();
        NetworkUtility.parceMatchingData(response);
    }

    /// <summary>
    /// Sends "1,&lt;encoded dat&gt;", labelled "send user", as matching_user_data.
    /// </summary>
    public static IEnumerator sendMatchingUserData(NetworkUtility.eMatchingType matchingType, object dat)
    {
        List<MatchingPacket> packets = new List<MatchingPacket>();
        packets.Add(new MatchingPacket(eMatching.matching_user_data, "1" + "," + NetworkUtility.serializeBattleData(dat, Param.Matching.eBattleUpdateType.Matching, "send user")));

        yield return CoroutinePlayer.Instance.StartCoroutine(sendMatching(matchingType, packets));

        WWWManager mng = WWWManager.Instance;
        string response = mng.getResponseBody();
        NetworkUtility.parceMatchingData(response);
    }


    /// <summary>
    /// Puts save_count in front of the encoded battle-start data, so a count of 4 sends
    /// "4,&lt;data&gt;".
    /// </summary>
    public static IEnumerator sendMatchingBattleStart(NetworkUtility.eMatchingType matchingType, object dat, int save_count)
    {
        List<MatchingPacket> packets = new List<MatchingPacket>();
        packets.Add(new MatchingPacket(eMatching.matching_battle_start, save_count.ToString() + "," + NetworkUtility.serializeBattleData(dat, Param.Matching.eBattleUpdateType.Matching, "battle start")));

        yield return CoroutinePlayer.Instance.StartCoroutine(sendMatching(matchingType, packets));

        WWWManager mng = WWWManager.Instance;
        string response = mng.getResponseBody();

        NetworkUtility.parceMatchingData(response);
    }

	/// <summary>
	/// Requests ghost data with the argument "1"; under FreeBattle, sendMatching renames the key to
	/// free_battle_get_ghost. The reply goes to parceGhostData and then to updateMasterUserData.
	/// </summary>
	public static IEnumerator sendGetColiseumGhost(NetworkUtility.eMatchingType matchingType)
	{
        List<MatchingPacket> packets = new List<MatchingPacket>();
        packets.Add(new MatchingPacket(eMatching.get_ghost, "1"));

        yield return CoroutinePlayer.Instance.StartCoroutine(sendMatching(matchingType, packets));

        WWWManager mng = WWWManager.Instance;
        string response = mng.getResponseBody();
		NetworkUtility.parceGhostData(response);
		
		GP.Instance.updateMasterUserData(response);
	}

    /// <summary>
    /// Applies a matching reply. The matching_data entries go to updateMatchingData, and the first
    /// battle_data entry goes to updateMatchingBattleData as a Matching update. The present/mission
    /// check and the HB table update run whether or not either field parsed.
    /// </summary>
    private static void parceMatchingData(string response)
    {
        Param.Matching.MatchingUpdateData[] outdats;
        
        if (JsonParamBase.parce_basic<Param.Matching.MatchingUpdateData>(out outdats, response, "matching_data", false))
        {
            GP.Instance.updateMatchingData(outdats);
        }
        
        Param.Matching.BattleData[] battle_data;
        if (JsonParamBase.parce_basic<Param.Matching.BattleData>(out battle_data, response, "battle_data", false))
        {
            GP.Instance.updateMatchingBattleData(battle_data[0], Param.Matching.eBattleUpdateType.Matching);
        }
        
        //  プレゼント
        GP.Instance.checkUpdatePresentMission(response);
        GP.Instance.updateHBTable(response);
    }
    
    /// <summary>
    /// Applies only the first parsed ghost_data entry; the HB table update runs in either case.
    /// </summary>
    private static void parceGhostData(string response)
    {
        Param.Matching.GhostData[] outdats;
        
        if (JsonParamBase.parce_basic<Param.Matching.GhostData>(out outdats, response, "ghost_data", true))
        {
            GP.Instance.updateGhostData(outdats[0]);
        }
        
        GP.Instance.updateHBTable(response);
    }

    /// <summary>
    /// Starts a quest. Tutorial fields are sent only when next_tutorial_step is exactly 3, which
    /// under the step-9 rule always posts is_tutorial_clear as "0". On success the body sets the
    /// battle quest start data and the day effect.
    /// </summary>
    public static IEnumerator sendQuestStart(int quest_id, int next_tutorial_step)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        mng.addPostParameter("quest_id", quest_id.ToString());

        if(next_tutorial_step == 3)
        {
            if (next_tutorial_step >= 0)
            {
                int is_tutorial_step = 0;
                if (next_tutorial_step >= 9) { is_tutorial_step = 1; }
                mng.addPostParameter("is_tutorial_clear", is_tutorial_step.ToString());
                mng.addPostParameter("tutorial_step", next_tutorial_step.ToString());
            }
        }

        mng.sendRequest(URL.QUEST_START);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[UserData] error! : {0}", mng.getError()));
            yield break;
        }
        string response = mng.getResponseBody();
        GP.Instance.setBattleQuestStartResponce(response);
        GP.Instance.updateDayEffect(response);
    }

    /// <summary>
    /// Runs a quest start for quest 10 with the next tutorial phase, then posts a result for quest
    /// 10 with result_id 1 that carries explicit area and point states. Each state list is made of
    /// "id,state" pairs joined by pipes, so areas 1 and 2 with states 2 and 0 give "1,2|2,0". Both
    /// id arrays must be non-empty and no longer than their state arrays, and the reply is not
    /// read.
    /// </summary>
    public static IEnumerator sendAreaState(int[] area_ids, int[] area_states, int[] point_ids, int[] poitn_states)
    {
        yield return CoroutinePlayer.Instance.StartCoroutine(sendQuestStart(10, (int)Tutorial.TutorialManager.getNextMainPhase()));

        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        string area_packet = string.Empty;

        // エリアステートの更新送信
        for (int i = 0; i < area_ids.Length; ++i)
        {
            area_packet += area_ids[i] + "," + area_states[i] + "|";
        }
        area_packet = area_packet.Substring(0, area_packet.Length - 1);
        mng.addPostParameter("area_state", area_packet);

        area_packet = string.Empty;

        // ポイントステートの更新送信
        for (int i = 0; i < point_ids.Length; ++i)
        {
            area_packet += point_ids[i] + "," + poitn_states[i] + "|";
        }
        area_packet = area_packet.Substring(0, area_packet.Length - 1);
        mng.addPostParameter("point_state", area_packet);
        mng.addPostParameter("quest_id", "10");
        mng.addPostParameter("result_id", "1");

        mng.sendRequest(URL.QUEST_RESULT);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }
     
    }


    
    /// <summary>
    /// Adds quest result parameters to a request that the caller has already opened with
    /// initRequest and has not yet sent. It returns false, with some parameters already added, when
    /// GP.Instance has no quest data for dat.quest_id, and both callers then skip sending. It also
    /// adds changed save blocks through checkSendAllBynarySaveBlock.
    /// </summary>
    private static bool SetQuestResultData(Param.Battle.InQuestResultData dat)
    {
        WWWManager mng = WWWManager.Instance;


        mng.addPostParameter("quest_id", dat.quest_id.ToString());
        mng.addPostParameter("result_id", dat.result_id.ToString());

        mng.addPostParameter("drop_leader_card_rate", dat.drop_leadercard_rate.ToString());

        // bounus_idxs becomes a pipe list, so 2 and 5 give "2|5"; the parameter is left out when
        // the array is null or empty.
        if (dat.bounus_idxs != null && dat.bounus_idxs.Length > 0)
        {
            string tmp_str = string.Empty;
            foreach (int i in dat.bounus_idxs)
            {
                tmp_str += i.ToString() + "|";
            }
            tmp_str = tmp_str.Substring(0, tmp_str.Length - 1);
            mng.addPostParameter("bonus_index_list", tmp_str);
        }

        mng.addPostParameter("area_state", dat.area_state.ToString());
        mng.addPostParameter("point_state", dat.point_state.ToString());

        //  レイドボスのサーバーへの返答はいらない
        if(GP.IsRaidbossPop)
        {
            mng.addPostParameter("ignore", GP.IsRaidbossKind.ToString());
        }



        //  エリアの情報をサーバー側に送信する		
        Param.Quest.QuestData quest_data;
        if(GP.Instance.getQuestData(dat.quest_id, out quest_data) == false)
        {
            return false;
        }
        
        // The point comes from quest_data.point_id within the save data of dat.area_id, and
        // getArea must return an area. If the save data has no such point yet, it is first created
        // as Hidden so that point.state can be read below.
        ACSaveData.Area area = ACSaveDataUtil.getArea(dat.area_id);
        ACSaveData.Area.Point point = area.getPoint(quest_data.point_id);
        if(point == null)
        {
            ACSaveDataUtil.setPointState(dat.area_id, quest_data.point_id, ACSaveData.Area.ePointState.Hidden);
            point = area.getPoint(quest_data.point_id);
        }
        // Save-data area states map to server codes: Hidden and New give 0, Show gives 1, Clear
        // gives 2, and any other value also gives 0.
        int tmp_u = 0;
        switch (area.area_state)
        {
            case (int)ACSaveData.Area.eAreaState.Hidden:
            case (int)ACSaveData.Area.eAreaState.New:
                tmp_u = 0;
                break;
            case (int)ACSaveData.Area.eAreaState.Show:
                tmp_u = 1;
                break;
            case (int)ACSaveData.Area.eAreaState.Clear:
                tmp_u = 2;
                break;
            default:
                break;
        }
        // Posted as "area_id,code" and "point_id,state", so area 3 in the Show state gives "3,1".
        WWWManager.Instance.addPostParameter("area_state", quest_data.area_id.ToString() + "," + tmp_u.ToString());
        WWWManager.Instance.addPostParameter("point_state", quest_data.point_id + "," + point.state);

        // Adds changed save blocks to the same request and saves the header first.
        checkSendAllBynarySaveBlock();

        if (dat.bounus_idxs != null && dat.bounus_idxs.Length > 0)
        {
            string tmp_str = string.Empty;
            foreach (int i in dat.bounus_idxs)
            {
                tmp_str += i.ToString() + "|";
            }
            tmp_str = tmp_str.Substring(0, tmp_str.Length - 1);
            mng.addPostParameter("bonus_index_list", tmp_str);
        }

        return true;
    }

    /// <summary>
    /// Opens the request, lets SetQuestResultData fill it, adds tutorial fields when
    /// next_tutorial_step is not negative, and then sends. On success the body updates the quest
    /// result and the user data.
    /// </summary>
    public static IEnumerator sendQuestResult(Param.Battle.InQuestResultData dat)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

  
        if (SetQuestResultData(dat) == false)
        {
            yield break;
        }
        if (dat.next_tutorial_step >= 0)
        {
            int is_tutorial_step = 0;
            if (dat.next_tutorial_step >= 9) { is_tutorial_step = 1; }
            mng.addPostParameter("is_tutorial_clear", is_tutorial_step.ToString());
            mng.addPostParameter("tutorial_step", dat.next_tutorial_step.ToString());
        }

        mng.sendRequest(URL.QUEST_RESULT);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[UserData] error! : {0}", mng.getError()));
            yield break;
        }
        string response = mng.getResponseBody();
        GP.Instance.setBattleQuestResultResponce(response);
        GP.Instance.updateMasterUserData(response);
    }

    /// <summary>
    /// Waits on mng.isDone() and treats a negative getError() as failure, instead of the Main flags
    /// the other calls use. On success the body is applied as user data.
    /// </summary>
    public static IEnumerator sendQuestContinue(bool is_continue)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

        int dat = is_continue ? 1 : 0;
        mng.addPostParameter("is_continue", dat.ToString());

        mng.sendRequest(URL.QUEST_CONTINUE);

        while (mng.isDone() == false)
        {
            yield return null;
        }

        if (mng.getError() < 0)
        {
            Debug.LogWarning(string.Format("[UserData] error! : {0}", mng.getError()));
            yield break;
        }

        GP.Instance.updateMasterUserData(mng.getResponseBody());
    }

    /// <summary>
    /// In-battle sync. It sends "save_count,&lt;data&gt;", with the data encoded as a Battling
    /// update labelled "update battle", then applies the reply with parceBattleData.
    /// </summary>
    public static IEnumerator sendBattleUpdate(NetworkUtility.eMatchingType matchingType, int save_count, object data)
    {
        List<MatchingPacket> packets = new List<MatchingPacket>();

        string sendData = NetworkUtility.serializeBattleData(data, Param.Matching.eBattleUpdateType.Battling, "update battle");

        packets.Add(new MatchingPacket(eMatching.battle_update, save_count.ToString() + "," + sendData));
        
        yield return CoroutinePlayer.Instance.StartCoroutine(sendMatching(matchingType, packets));
        
        WWWManager mng = WWWManager.Instance;
        string response = mng.getResponseBody();
        parceBattleData(response);
    }

    /// <summary>
    /// Unlike parceMatchingData, a missing or unparsable battle_data still calls
    /// updateMatchingBattleData, passing null as the data.
    /// </summary>
    private static void parceBattleData(string response)
    {
        Param.Matching.BattleData[] battle_data;
        
        if (JsonParamBase.parce_basic<Param.Matching.BattleData>(out battle_data, response, "battle_data", false))
        {
            GP.Instance.updateMatchingBattleData(battle_data[0], Param.Matching.eBattleUpdateType.Battling);
        }
        else
        {
            GP.Instance.updateMatchingBattleData(null, Param.Matching.eBattleUpdateType.Battling);
        }

        GP.Instance.updateHBTable(response);
    }


    /// <summary>
    /// The true argument is the same flag that sendMatching passes as isRetryRequest. The body is
    /// parsed into coliseum info and also applied as user data, without an error check.
    /// </summary>
    public static IEnumerator sendGetColiseumInfo()
    {
        WWWManager.Instance.initRequest();
        
        WWWManager.Instance.sendRequest(URL.GET_COLISEUM_LIST, true);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        string response = WWWManager.Instance.getResponseBody();
        GP.Instance.setColiseumInfo(Param.Coliseum.ColiseumInfo.parce(response));
        GP.Instance.updateMasterUserData(response);
    }
    
    /// <summary>
    /// The argument order is win flag, points, max damage, then damage, which differs from the
    /// parameter order. A win with 30 points, damage 500 and max damage 800 sends "1,30,800,500".
    /// The user_coliseum_record array from the reply is stored only when it parses.
    /// </summary>
    public static IEnumerator sendColiseumResult(bool is_win, int get_point, int damage, int max_damage)
    {
        WWWManager.Instance.initRequest();
        
        string arg = is_win ? "1" : "0";
        arg += "," + get_point.ToString();
        arg += "," + max_damage.ToString();
        arg += "," + damage.ToString();

        WWWManager.Instance.addPostParameter("coliseum_battle_result", arg);
        
        WWWManager.Instance.sendRequest(URL.COLISEUM_RESULT, true);
        
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }
        
        string response = WWWManager.Instance.getResponseBody();
        Param.Coliseum.ColiseumUserData[] dats = null;
        if (JsonParamBase.parce_basic(out dats, response, "user_coliseum_record", true))
        {
            GP.Instance.setColiseumUserData(dats);
        }
        GP.Instance.updateMasterUserData(response);
    }
    
    /// <summary>
    /// Posts "1" or "0" as the free-battle outcome and passes the reply to both the free-battle
    /// result handler and the user data.
    /// </summary>
    public static IEnumerator sendFreeBattleResult(bool is_win)
    {
        WWWManager.Instance.initRequest();
        
        string arg = is_win ? "1" : "0";

        WWWManager.Instance.addPostParameter("free_battle_result", arg);
        
        WWWManager.Instance.sendRequest(URL.FREE_RESULT, true);
        
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }
        
        GP.Instance.setFreeBattleResultResponce(WWWManager.Instance.getResponseBody());
        GP.Instance.updateMasterUserData(WWWManager.Instance.getResponseBody());
    }
    
    /// <summary>
    /// Posts "user_id,1" for a win or "user_id,0" for a loss, and applies the reply as user data.
    /// </summary>
    public static IEnumerator sendFriendBattleResult(int user_id, bool is_win)
    {
        WWWManager.Instance.initRequest();

        string arg = string.Empty;
        arg += user_id.ToString();
        arg += ",";
        arg += is_win ? "1" : "0";        
        
        WWWManager.Instance.addPostParameter("friend_battle_result", arg);
        
        WWWManager.Instance.sendRequest(URL.FRIEND_RESULT, true);
        
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }
        
        string response = WWWManager.Instance.getResponseBody();
        GP.Instance.updateMasterUserData(response);
    }

    /// <summary>
    /// Posts "friend_user_id,1" or "friend_user_id,0" under result_friend_id, and applies the reply
    /// as user data.
    /// </summary>
    public static IEnumerator sendFriendBattleOneSideResult(int friend_user_id, bool is_win)
    {
        WWWManager.Instance.initRequest();
        
        string arg = friend_user_id.ToString() + "," + (is_win ? "1" : "0");
        
        WWWManager.Instance.addPostParameter("result_friend_id", arg);
        
        WWWManager.Instance.sendRequest(URL.FRIEND_ONE_SIDE_RESULT, true);
        
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        GP.Instance.updateMasterUserData(WWWManager.Instance.getResponseBody());
    }


    /// <summary>
    /// Fetches one page of the friend list, count entries starting at start_idx, and replaces the
    /// local list through updateFriendList.
    /// </summary>
    public static IEnumerator sendGetFriendList(int start_idx, int count)
    {
        WWWManager.Instance.initRequest();
        WWWManager.Instance.addPostParameter("start_pos", start_idx.ToString());
        WWWManager.Instance.addPostParameter("count", count.ToString());
        
        WWWManager.Instance.sendRequest(URL.FRIEND_LIST, true);
        
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }
        
        GP.Instance.updateFriendList(WWWManager.Instance.getResponseBody());
    }

    /// <summary>
    /// Follow and unfollow send only friend_id with the retry flag set; neither reads the reply.
    /// </summary>
    public static IEnumerator sendAddFriend(int friend_user_id)
    {
        WWWManager.Instance.initRequest();
        WWWManager.Instance.addPostParameter("friend_id", friend_user_id.ToString());
        
        WWWManager.Instance.sendRequest(URL.FRIEND_ADD, true);
        
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }
    }

    public static IEnumerator sendRemoveFriend(int friend_user_id)
    {
        WWWManager.Instance.initRequest();
        WWWManager.Instance.addPostParameter("friend_id", friend_user_id.ToString());
        
        WWWManager.Instance.sendRequest(URL.FRIEND_REMOVE, true);
        
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }
    }


    /// <summary>
    /// Search type 0 passes the player's own level as its parameter.
    /// </summary>
    public static IEnumerator sendSearchFriendAuto(int this_lv, bool is_follower)
    {
        yield return CoroutinePlayer.Instance.StartCoroutine(sendSearchFirnedsBase(0, this_lv.ToString(), is_follower));
    }
        
    /// <summary>
    /// Search type 1 sends the level range as "min|max", so 10 and 20 give "10|20".
    /// </summary>
    public static IEnumerator sendSearchFriendLv(int min_lv, int max_lv, bool is_follower)
    {
        yield return CoroutinePlayer.Instance.StartCoroutine(sendSearchFirnedsBase(1, min_lv + "|" + max_lv, is_follower));
    }
        
    /// <summary>
    /// Search type 2 sends the name unchanged.
    /// </summary>
    public static IEnumerator sendSearchFriendName(string user_name, bool is_follower)
    {
        yield return CoroutinePlayer.Instance.StartCoroutine(sendSearchFirnedsBase(2, user_name, is_follower));
    }

    /// <summary>
    /// Shared search request that posts type and param as given. It goes to the follower search
    /// endpoint when is_follower is set and to the normal search otherwise. The result replaces the
    /// friend list, and the coroutine ends only after an extra half-second wait.
    /// </summary>
    private static IEnumerator sendSearchFirnedsBase(int type, string param, bool is_follower)
    {
        WWWManager.Instance.initRequest();

        WWWManager.Instance.addPostParameter("type", type.ToString());
        WWWManager.Instance.addPostParameter("param", param);
        
        if (is_follower)
        {
            WWWManager.Instance.sendRequest(URL.FRIEND_FOLLOWER_SEARCH, true);
        }
        else
        {
            WWWManager.Instance.sendRequest(URL.FRIEND_SEARCH, true);
        }
        
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }
        
        GP.Instance.updateFriendList(WWWManager.Instance.getResponseBody());
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Requests the card list with the range "0,0" and get_pocket_card set to "0", and passes the
    /// result only to setCardListDataResponse.
    /// </summary>
    public static IEnumerator getCardListDataSimple()
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

        mng.addPostParameter("get_card_list", "0,0");
        mng.addPostParameter("get_pocket_card", "0");

        mng.sendRequest(URL.CARD_LIST_DATA);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[CardList] error! : {0}", mng.getError()));
            yield break;
        }

        GP.Instance.setCardListDataResponse(WWWManager.Instance.getResponseBody());
    }

    /// <summary>
    /// Requests card_num cards from start_card_id as "start,count", with pocket cards included. The
    /// pocket part reaches CardListManager only when its singleton exists.
    /// </summary>
    public static IEnumerator getCardListData(int start_card_id, int card_num)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

        mng.addPostParameter("get_card_list", start_card_id.ToString() + "," + card_num.ToString());
        mng.addPostParameter("get_pocket_card", "1");

        mng.sendRequest(URL.CARD_LIST_DATA);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[CardList] error! : {0}", mng.getError()));
            yield break;
        }

        GP.Instance.setCardListDataResponse(WWWManager.Instance.getResponseBody());
        if (Singleton<CardListManager>.Instance != null)
        {
            Singleton<CardListManager>.Instance.setCardPocketListDataResponse(WWWManager.Instance.getResponseBody());
        }
    }


    /// <summary>
    /// Each part is optional: set_pocket_card is added only for a positive id, and favorites only
    /// for a non-null user. With neither, the request goes out with no parameters.
    /// </summary>
    public static IEnumerator sendCardPocketData(int user_card_id, Param.User.User favorite_card_user)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

        if (user_card_id > 0)
        {
            mng.addPostParameter("set_pocket_card", user_card_id.ToString());
        }
        if(favorite_card_user != null)
        {
            mng.addPostParameter("set_user_card_favorite", getUserCardFavoritePacket(favorite_card_user));
        }
        
        mng.sendRequest(URL.CARD_POCKET_DATA);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[CardList] error! : {0}", mng.getError()));
            yield break;
        }

        string response = WWWManager.Instance.getResponseBody();

        if (Singleton<CardListManager>.Instance != null)
        {
            Singleton<CardListManager>.Instance.setCardPocketDataResponse(response);
        }
        GP.Instance.updateMasterUserData(response);
    }
    
    /// <summary>
    /// Re-summon uses the pocket endpoint with the "re_summon" field. After success the reply goes
    /// to CardListManager, when it exists, and to user data.
    /// </summary>
    public static IEnumerator sendReSummonData(int user_card_id, int card_id)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        
        mng.addPostParameter("re_summon", user_card_id.ToString());
        
        mng.sendRequest(URL.CARD_POCKET_DATA);
        
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }
        
        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[CardList] error! : {0}", mng.getError()));
            yield break;
        }
        
        string response = WWWManager.Instance.getResponseBody();
        
        if (Singleton<CardListManager>.Instance != null)
        {
            Singleton<CardListManager>.Instance.setReSummonDataResponse(response);
        }
        GP.Instance.updateMasterUserData(response);
    }

    /// <summary>
    /// Both mission fetches apply their reply through setMissionDataResponce, one from
    /// URL.USER_MISSION_DATA and the other from URL.MISSION_DATA.
    /// </summary>
    public static IEnumerator sendGetMisssionUserData()
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

        mng.sendRequest(URL.USER_MISSION_DATA);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[MissionData] error! : {0}", mng.getError()));
            yield break;
        }

        GP.Instance.setMissionDataResponce(WWWManager.Instance.getResponseBody());
    }

    public static IEnumerator getMissionData()
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        mng.sendRequest(URL.MISSION_DATA);
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[MissionData] error! : {0}", mng.getError()));
            yield break;
        }

        GP.Instance.setMissionDataResponce(WWWManager.Instance.getResponseBody());
    }

    /// <summary>
    /// Joins the ids with pipes and no trailing pipe, so 4, 7 and 9 give "4|7|9". An empty array
    /// posts an empty string, because no Substring trim is used here. On success the body goes to
    /// setMisisonStateResponce.
    /// </summary>
    public static IEnumerator updateMissionState(int[] mission_id)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

        string id_list = string.Empty;
        for (int i=0; i<mission_id.Length; ++i)
        {
            if (i == (mission_id.Length-1))
            {
                id_list += mission_id[i].ToString();
            }
            else
            {
                id_list += mission_id[i] + "|";
            }
        }

        mng.addPostParameter("mission_id", id_list);
        mng.sendRequest(URL.MISSION_BONUS);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[MissionData] error! : {0}", mng.getError()));
            yield break;
        }
        GP.Instance.setMisisonStateResponce(mng.getResponseBody());
    }



    /// <summary>
    /// Reloads the present box; on success the body is applied as user data.
    /// </summary>
    public static IEnumerator sendGetPresentBoxList()
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

        mng.sendRequest(URL.GET_PRESENT_DATA);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[MissionData] error! : {0}", mng.getError()));
            yield break;
        }

        GP.Instance.updateMasterUserData(WWWManager.Instance.getResponseBody());
    }

    /// <summary>
    /// Receives the listed presents, posted as "id|id"; the list must not be empty. After success
    /// it applies user data and the receive_present_list entries. If the owned-card count grew, it
    /// then sends the completion rates through sendCardCompleteRate.
    /// </summary>
    public static IEnumerator sendOpenPresentBox(List<int> present_box_ids)
    {
        string arg = string.Empty;

        IEnumerator e = present_box_ids.GetEnumerator();
        while (e.MoveNext()) { int id = (int)e.Current;
            arg += id + "|";
        }
        arg = arg.Substring(0, arg.Length - 1);

        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        mng.addPostParameter("present_id", arg);
        mng.sendRequest(URL.RECEIVE_PRESENT);
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[MissionData] error! : {0}", mng.getError()));
            yield break;
        }

        string resp = WWWManager.Instance.getResponseBody();

        // The count is read before updateMasterUserData runs, so the comparison uses the count
        // from before this response.
        int prevCardNum = GP.Instance.PlayerData.user_cards.Length;
        GP.Instance.updateMasterUserData(resp);
        GP.Instance.updatePesentList(parceResponce<Param.User.UserPresent>(resp, "receive_present_list"));
        int newCardNum = GP.Instance.PlayerData.user_cards.Length;
        if(newCardNum > prevCardNum)
        {
            yield return CoroutinePlayer.Instance.StartCoroutine(sendCardCompleteRate(GP.Instance.PlayerData));
        }
    }

    /// <summary>
    /// Fetches the crystal shop catalogue and, on success, stores it through setCrystalShopData.
    /// </summary>
    public static IEnumerator getCrystalShopData()
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

        mng.sendRequest(URL.CRYSTAL_SHOP);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[UserData] error! : {0}", mng.getError()));
            yield break;
        }

        GP.Instance.setCrystalShopData(mng.getResponseBody());
    }

    /// <summary>
    /// Buys one crystal-shop entry by its shop_list_id and, on success, applies the reply as user
    /// data.
    /// </summary>
    public static IEnumerator buyCrystalShop(int shop_id)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

        mng.addPostParameter("shop_list_id", shop_id.ToString());

        mng.sendRequest(URL.BUY_CRYSTAL_SHOP);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[UserData] error! : {0}", mng.getError()));
            yield break;
        }

        GP.Instance.updateMasterUserData(mng.getResponseBody());
    }

    /// <summary>
    /// Fetches the jewel shop catalogue from URL.BILLING_SHOP and, on success, stores it through
    /// setJewelShopData.
    /// </summary>
    public static IEnumerator getJewelShopData()
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

        mng.sendRequest(URL.BILLING_SHOP);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[UserData] error! : {0}", mng.getError()));
            yield break;
        }

        GP.Instance.setJewelShopData(mng.getResponseBody());
    }

    /// <summary>
    /// Tells the server that a purchase of product_id is starting. The reply is not applied
    /// locally.
    /// </summary>
    public static IEnumerator sendStartBilling(string product_id)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

        mng.addPostParameter("product_id", product_id);
        mng.sendRequest(URL.BILLING_PURCHASE);
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[Billing] error! : {0}", mng.getError()));
            yield break;
        }
    }
    
    /// <summary>
    /// Sends a receipt. NativePlugin.resetReceiptData runs only after a successful reply, so a
    /// failed send does not reset the receipt.
    /// </summary>
    public static IEnumerator sendPurchaseData(string receipt)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

        mng.addPostParameter("receipt", receipt);

        mng.sendRequest(URL.SEND_RECEIPT);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[Billing] error! : {0}", mng.getError()));
            yield break;
        }
        NativePlugin.resetReceiptData();

        GP.Instance.updateMasterUserData(mng.getResponseBody());
    }

    /// <summary>
    /// Variant that sends the receipt with its signature. Here Main.IsLastNetworkErrorStay also
    /// counts as failure and keeps the receipt from being reset.
    /// </summary>
    public static IEnumerator sendPurchaseData(string receipt, string signature)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        
        mng.addPostParameter("receipt", receipt);
        mng.addPostParameter("signature", signature);

        mng.sendRequest(URL.SEND_RECEIPT);
        
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }
        
        if (Main.IsLastNetworkError || Main.IsLastNetworkErrorStay)
        {
            Debug.LogWarning(string.Format("[Billing] error! : {0}", mng.getError()));
            yield break;
        }
        NativePlugin.resetReceiptData();
        
        GP.Instance.updateMasterUserData(mng.getResponseBody());
    }

    
    /// <summary>
    /// Posts an invite code. When cb is given it receives the raw body before that body is applied
    /// as user data, with no error check; parceInvite reads the input_invite_code array from it.
    /// </summary>
    public static IEnumerator sendInvite(string firend_id, GetCB cb)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        
        mng.addPostParameter("friend_code", firend_id);
        mng.sendRequest(URL.INPUT_INVITE);
        
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        string response = mng.getResponseBody();
        if (cb != null)
        {
            cb(response);
        }

        GP.Instance.updateMasterUserData(response);
    }
    
    public static Param.ExCode.Invite[] parceInvite(string response)
    {
        return parceResponce<Param.ExCode.Invite>(response, "input_invite_code");
    }
    

    /// <summary>
    /// Passes the invite-info body to cb, when given; parceGetInviteInfo reads its get_invite_info
    /// array.
    /// </summary>
    public static IEnumerator sendGetInviteInfo(GetCB cb)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        
        mng.sendRequest(URL.GET_INVITE_INFO);
        
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        string response = mng.getResponseBody();
        if (cb != null)
        {
            cb(response);
        }
    }

    public static Param.ExCode.InvitedInfo[] parceGetInviteInfo(string response)
    {
        return parceResponce<Param.ExCode.InvitedInfo>(response, "get_invite_info");
    }

    
    /// <summary>
    /// Only triggers the server-side check; the reply is not read.
    /// </summary>
    public static IEnumerator sendCheckInviteGift()
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        
        mng.sendRequest(URL.CHECK_INVITE_GIFT);
        
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }
    }
        

    /// <summary>
    /// Posts an item code and its id. cb, when given, receives the raw body, which is then applied
    /// as user data without an error check.
    /// </summary>
    public static IEnumerator sendItemInput(string item_code, int item_code_id, GetCB cb)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        
        mng.addPostParameter("item_code", item_code);
        mng.addPostParameter("item_code_id", item_code_id.ToString());
        
        mng.sendRequest(URL.INPUT_ITEM_CODE);
        
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }
        
        string response = mng.getResponseBody();
        if (cb != null)
        {
            cb(response);
        }

        GP.Instance.updateMasterUserData(response);
    }
    
    /// <summary>
    /// Returns null when the result list is missing or empty, or when the item list was parsed but
    /// came out empty. The item code result is taken from the first entry.
    /// </summary>
    public static Param.ExCode.ItemInput parceItemInput(string response)
    {
        Param.ExCode.Result[] result = parceResponce<Param.ExCode.Result>(response, "input_item_code");
        if(result == null || result.Length <= 0)
        {
            return null;
        }

        // A null item list does not stop the result; ret.item_list is then simply null.
        Param.ExCode.Item[] item = parceResponce<Param.ExCode.Item>(response, "item_list");
        if(item != null && item.Length <= 0)
        {
            return null;
        }

        Param.ExCode.ItemInput ret = new Param.ExCode.ItemInput();
        ret.result     = result[0];
        ret.item_list  = item;

        return ret;
    }
    
    /// <summary>
    /// Passes the item-code list body to cb, when given, without an error check; parceGetItemData
    /// reads it.
    /// </summary>
    public static IEnumerator sendGetItemCode(GetCB cb)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

        mng.sendRequest(URL.GET_ITEM_CODE_LIST);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (cb != null)
        {
            cb(mng.getResponseBody());
        }
    }

    /// <summary>
    /// Fills data in place and returns false only when data is null. Each field becomes null when
    /// its array is missing, so a return of true does not mean that anything was parsed.
    /// </summary>
    public static bool parceGetItemData(ref Param.ExCode.ItemData data, string response)
    {
        if(data == null)
        {
            return false;
        }
        Param.ExCode.ItemCode[] codes = parceResponce<Param.ExCode.ItemCode>(response, "item_code_list");
        Param.ExCode.UserItem[] items = parceResponce<Param.ExCode.UserItem>(response, "user_item_code");

        data.items_codes = codes;
        data.user_items  = items;

        return true;
    }

    

    /// <summary>
    /// Queues every save block whose current hash differs from the hash recorded at its last
    /// upload, plus an empty entry for each key in GP.AC.ClearBuffers. It then writes the queue
    /// into the open request as update_save_data, so it must run after initRequest and before
    /// sendRequest.
    /// </summary>
    private static void checkSendAllBynarySaveBlock(bool isUpdateHeader = true)
    {
        if(isUpdateHeader)
        {
            ACSaveDataUtil.saveHeader();
        }

        ICollection collection = GP.AC.Datas.Values;
        IEnumerator e = collection.GetEnumerator();

        while (e.MoveNext())
        {
            ACSaveData.DataBlockBase data = (ACSaveData.DataBlockBase)e.Current;



            string ac_0 = ACSaveDataUtil.calcNowHash(data.key);
            string ac_1 = GP.AC.getPrevHash(data.key);

            // A block is skipped when it is unchanged or its current hash is empty. The new hash
            // is recorded as soon as the block is queued, before the request is sent, so a later
            // call sends the block again only after it changes once more.
            if (ac_0 != ac_1 && !ac_0.Equals(string.Empty))
            {
                if (addSaveBynaryBlock(data.key))
                {
                    Debug.Log("Save Bynary Data:" + data.key + ",  prev hash: " + ac_1 + " ,  now hash: " + ac_0);
                    GP.AC.saveHash(data.key, ac_0);
                }
            }
        }


        // Cleared keys are queued with an empty payload; ClearBuffers itself is not emptied here.
        foreach (long key in GP.AC.ClearBuffers)
        {
            addClearBynaryBlock(key);
        }


        setupSaveBynary();
    }
    
    /// <summary>
    /// One queued save block: its key narrowed to int, and a payload that is either empty or the
    /// block's compressed, base64url-encoded bytes.
    /// </summary>
    private struct SendBlockData
    {
        public string base64Bytes;
        public int index;
    }
    
    /// <summary>
    /// Static queue shared by the two add methods and setupSaveBynary. It is created on first use
    /// and emptied each time setupSaveBynary writes it out.
    /// </summary>
    private static List<SendBlockData> tempSendData;
    
    /// <summary>
    /// An empty block queues an empty payload; otherwise the bytes from ACSaveDataUtil.toByte are
    /// compressed and encoded. It returns false and queues nothing when toByte gives null, so the
    /// caller does not record the new hash.
    /// </summary>
    private static bool addSaveBynaryBlock(long key)
    {
        if (tempSendData == null)
        {
            tempSendData = new List<SendBlockData>();
        }
        SendBlockData dat;
        dat = new SendBlockData();

        if (ACSaveDataUtil.isEmpty(key))
        {
            dat.base64Bytes = string.Empty;
        }
        else
        {
            byte[] serdata = ACSaveDataUtil.toByte(key);
            if (serdata == null)
            {
                return false;
            }
            byte[] serdata_zip = GZip.compress(serdata);
            dat.base64Bytes = WWWManager.base64url_encode(serdata_zip);
        }

        // The long key is cast to int, so a key outside the int range would wrap.
        dat.index = (int)key;
        tempSendData.Add(dat);
        return true;
    }
    
    /// <summary>
    /// Queues an empty payload for the key without checking the block's contents.
    /// </summary>
    private static void addClearBynaryBlock(long key)
    {
        if (tempSendData == null)
        {
            tempSendData = new List<SendBlockData>();
        }
        SendBlockData dat;
        dat = new SendBlockData();
        dat.base64Bytes = string.Empty;
        dat.index = (int)key;
        tempSendData.Add(dat);
    }

    /// <summary>
    /// Writes the queue as "index,payload" pairs joined by pipes, so block 3 with payload "AAA" and
    /// cleared block 5 give "3,AAA|5,". Nothing is posted when the queue is empty, and after
    /// posting the queue is cleared.
    /// </summary>
    private static void setupSaveBynary()
    {
        if (tempSendData != null && tempSendData.Count > 0)
        {
            int num = tempSendData.Count;
            string arg = string.Empty;
            for (int i = 0; i < num; ++i)
            {
                arg += tempSendData[i].index + "," + tempSendData[i].base64Bytes;
                if (i != (num - 1))
                {
                    arg += "|";
                }
            }
            WWWManager.Instance.addPostParameter("update_save_data", arg);
            tempSendData.Clear();
        }
    }

    /// <summary>
    /// Uses a two-layer encoding. data is serialized, compressed and base64url-encoded into
    /// BattleDataEx.binary, which is tagged with the update type and the comment and then encoded
    /// the same way again. A null data gives an empty binary field but still a non-empty outer
    /// string.
    /// </summary>
    public static string serializeBattleData(object data, Param.Matching.eBattleUpdateType type, string comment)
    {
        Param.Matching.BattleDataEx battle_data = new Param.Matching.BattleDataEx();
        battle_data.binary  = serializeBinary(data);
        battle_data.type    = (int)type;
        battle_data.comment = comment;
        
        return NetworkUtility.serializeBinary(battle_data);
    }

    /// <summary>
    /// Undoes only the outer layer. The returned object's binary field still holds the inner
    /// encoded string, which needs deserializeBinary with the inner type.
    /// </summary>
    public static Param.Matching.BattleDataEx deserializeBattleData(string data)
    {
        return (Param.Matching.BattleDataEx)NetworkUtility.deserializeBinary<Param.Matching.BattleDataEx>(data);
    }
    
    /// <summary>
    /// Serializes with MemoryUtil.ToByte, compresses with GZip and encodes as base64url; a null
    /// input gives an empty string rather than null.
    /// </summary>
    public static string serializeBinary(object data)
    {
        string ret = string.Empty;
        
        if (data != null)
        {
            byte[] ser_data      = MemoryUtil.ToByte(data);
            byte[] ser_data_zip  = GZip.compress(ser_data);
            ret                  = WWWManager.base64url_encode(ser_data_zip);
        }
        
        return ret;
    }

    /// <summary>
    /// Reverse of serializeBinary for type T; a null input gives null. The result is typed as
    /// object, so callers cast it, as deserializeBattleData does.
    /// </summary>
    public static object deserializeBinary<T>(string data)
    {
        object ret = null;
        
        if (data != null)
        {
            byte[] ser_data_zip = WWWManager.base64url_decode(data);
            byte[] ser_data     = GZip.decompress(ser_data_zip);
            ret                 = MemoryUtil.ToData<T>(ser_data);
        }
        
        return ret;
    }


    /// <summary>
    /// Debug server edits post one named field to URL.DEBUG_UPDATE and then refresh without
    /// checking the error flag. Most refresh through getUserData; card additions use getUserDeck,
    /// presents use sendGetPresentBoxList and coliseum prizes use sendGetColiseumInfo.
    /// </summary>
    public static IEnumerator sendDebugAddCrystal(int crystal)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        
        mng.addPostParameter("add_crystal", crystal.ToString());
        
        mng.sendRequest(URL.DEBUG_UPDATE);
        
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        yield return Singleton<CoroutinePlayer>.Instance.StartCoroutine(NetworkUtility.getUserData());
    }

    public static IEnumerator sendDebugChangeFaction(int faction)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        
        mng.addPostParameter("faction", faction.ToString());
        
        mng.sendRequest(URL.DEBUG_UPDATE);
        
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }
        
        yield return Singleton<CoroutinePlayer>.Instance.StartCoroutine(NetworkUtility.getUserData());
    }

    /// <summary>
    /// Refreshes through getUserDeck rather than getUserData; sendDebugGetCardAndSetLV relies on
    /// this refresh to find the new card.
    /// </summary>
    public static IEnumerator sendDebugAddCard(int card_id)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

        mng.addPostParameter("add_user_card", card_id.ToString());

        mng.sendRequest(URL.DEBUG_UPDATE);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }
        
        yield return Singleton<CoroutinePlayer>.Instance.StartCoroutine(NetworkUtility.getUserDeck());
    }

    public static IEnumerator sendDebugAddGrowPoint(int growth_point)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        
        mng.addPostParameter("add_growth_point", growth_point.ToString());
        
        mng.sendRequest(URL.DEBUG_UPDATE);
        
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        yield return Singleton<CoroutinePlayer>.Instance.StartCoroutine(NetworkUtility.getUserData());
    }

    public static IEnumerator sendDebugAddJewel(int jewel)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

        mng.addPostParameter("add_jewel", jewel.ToString());

        mng.sendRequest(URL.DEBUG_UPDATE);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        yield return Singleton<CoroutinePlayer>.Instance.StartCoroutine(NetworkUtility.getUserData());
    }
    /// <summary>
    /// Same request as sendDebugAddJewel but without the refresh, so local data keeps its old
    /// values; sendDebugHealMP_NotApply follows the same pattern.
    /// </summary>
    public static IEnumerator sendDebugAddJewel_NotApply(int jewel)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        
        mng.addPostParameter("add_jewel", jewel.ToString());
        
        mng.sendRequest(URL.DEBUG_UPDATE);
        
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Posts the literal text "null" as the recovery_mp value.
    /// </summary>
    public static IEnumerator sendDebugHealMP()
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        
        mng.addPostParameter("recovery_mp", "null");

        mng.sendRequest(URL.DEBUG_UPDATE);
        
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        yield return Singleton<CoroutinePlayer>.Instance.StartCoroutine(NetworkUtility.getUserData());
    }

    public static IEnumerator sendDebugHealMP_NotApply()
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        
        mng.addPostParameter("recovery_mp", "null");
        
        mng.sendRequest(URL.DEBUG_UPDATE);
        
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }
    }

    /// <summary>
    /// The ticket argument is "type,num", so type 2 and 5 tickets give "2,5".
    /// </summary>
    public static IEnumerator sendDebugAddTicket(int type, int num)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        
        mng.addPostParameter("add_ticket", type + "," + num);
        
        mng.sendRequest(URL.DEBUG_UPDATE);
        
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }
        
        yield return Singleton<CoroutinePlayer>.Instance.StartCoroutine(NetworkUtility.getUserData());
    }

    /// <summary>
    /// Posts the four present fields separated by commas, then reloads the present box.
    /// </summary>
    public static IEnumerator sendDebugAddPresent(int present_type, int present_value, int present_text_type, int present_text_value)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

        mng.addPostParameter("add_present",
                             present_type       + "," + 
                             present_value      + "," + 
                             present_text_type  + "," + 
                             present_text_value);
        
        mng.sendRequest(URL.DEBUG_UPDATE);
        
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }
        
        yield return Singleton<CoroutinePlayer>.Instance.StartCoroutine(NetworkUtility.sendGetPresentBoxList());
    }

    /// <summary>
    /// Posts "coliseum_id,coliseum_type,state" under is_middle_bonus, then reloads the coliseum
    /// info.
    /// </summary>
    public static IEnumerator sendDebugAddColliseumMiddlePrize(int coliseum_id, int coliseum_type, int middle_prize_state)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

        mng.addPostParameter("is_middle_bonus", 
                             coliseum_id       + "," +
                             coliseum_type     + "," + 
                             middle_prize_state);
        mng.sendRequest(URL.DEBUG_UPDATE);
        while (Main.IsDoneNetwork == false) { yield return null; }

        yield return Singleton<CoroutinePlayer>.Instance.StartCoroutine(NetworkUtility.sendGetColiseumInfo());
    }

    /// <summary>
    /// Posts the card ids joined by pipes; the array must not be empty because of the Substring
    /// trim.
    /// </summary>
    public static IEnumerator sendDebugAddCards(int[] card_id)
    {
        string arg_str = string.Empty;
        foreach (int id in card_id)
        {
            arg_str += id.ToString() + "|";
        }
        arg_str = arg_str.Substring(0, arg_str.Length - 1);

        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        mng.addPostParameter("add_user_card", arg_str);
        mng.sendRequest(URL.DEBUG_UPDATE);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        yield return CoroutinePlayer.Instance.StartCoroutine(getUserDeck());
    }

    /// <summary>
    /// Adds a card, takes it as the last entry of user_cards, and computes the experience needed
    /// for level lv from its card data's exp table. It posts both the level limit and the
    /// experience as "user_card_id,value", then refetches user data and calls PlayerData.setup.
    /// </summary>
    public static IEnumerator sendDebugGetCardAndSetLV(int card_id, int lv)
    {
        yield return CoroutinePlayer.Instance.StartCoroutine(NetworkUtility.sendDebugAddCard(card_id));

        // Relies on the refresh after sendDebugAddCard putting the new card at the end of
        // user_cards, and on getCardData finding its card data, since card_data is used without a
        // null check.
        Param.User.UserCard card = GP.Instance.PlayerData.user_cards[GP.Instance.PlayerData.user_cards.Length - 1];
        Param.Card.CardData card_data = null;
        GP.Instance.getCardData(card.card_id, out card_data);
        int user_card_id = card.user_card_id;
        int target_exp = GP.Instance.calcLvToEXP(lv, card_data.card_exp_data_id);

        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

        mng.addPostParameter("set_limit_level", user_card_id + "," + lv);
        mng.addPostParameter("set_card_exp", user_card_id + 
                             "," + target_exp);
        mng.sendRequest(URL.DEBUG_UPDATE);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        yield return Singleton<CoroutinePlayer>.Instance.StartCoroutine(NetworkUtility.getUserData());

        GP.Instance.PlayerData.setup();
    }


    public static IEnumerator sendDebugSetMP(int mp)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

        mng.addPostParameter("set_debug_user_mp", mp.ToString());

        mng.sendRequest(URL.DEBUG_UPDATE);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        yield return Singleton<CoroutinePlayer>.Instance.StartCoroutine(NetworkUtility.getUserData());
    }

    public static IEnumerator sendDebugAddUserExp(int exp)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

        mng.addPostParameter("add_debug_user_exp", exp.ToString());

        mng.sendRequest(URL.DEBUG_UPDATE);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        yield return Singleton<CoroutinePlayer>.Instance.StartCoroutine(NetworkUtility.getUserData());
    }

    public static IEnumerator sendDebugSetLevel(int lv)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        
        mng.addPostParameter("set_debug_user_level", lv.ToString());
        
        mng.sendRequest(URL.DEBUG_UPDATE);
        
        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }
        
        yield return Singleton<CoroutinePlayer>.Instance.StartCoroutine(NetworkUtility.getUserData());
    }

    //  -----------------------------------------
    //  レイドボス
    //  -----------------------------------------
    //  レイドボスイベント情報取得
    public static IEnumerator sendGetRaidbossEventData()
    {
        // Stores the reply through setRaidbossUserInfo, the same setter used by
        // sendGetRaidbossUserInfo and sendGameStart.
        WWWManager.Instance.initRequest();
        WWWManager.Instance.sendRequest(URL.RAID_EVENT_DATA);
        while (Main.IsDoneNetwork == false) { yield return null; }

        if (Main.IsLastNetworkError) { Debug.LogWarning("[error] sendGetRaidbossUserInfo"); yield break; }

        GP.Instance.setRaidbossUserInfo(WWWManager.Instance.getResponseBody());
    }
    //  救助要請数取得
    public static IEnumerator sendGetRaidbossUserInfo()
    {
        WWWManager.Instance.initRequest();
        WWWManager.Instance.sendRequest(URL.RAID_RESCUE_NUM);
        while (Main.IsDoneNetwork == false) { yield return null; }

        if (Main.IsLastNetworkError) { Debug.LogWarning("[error] sendGetRaidbossUserInfo"); yield break; }

        GP.Instance.setRaidbossUserInfo(WWWManager.Instance.getResponseBody());
    }
    //  救助要請一覧取得
    public static IEnumerator sendGetRaidbossRescueList()
    {
        // On success the body goes to setRaidbossRescueList.
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        mng.sendRequest(URL.RAID_RESCUE_LIST);

        while (Main.IsDoneNetwork == false) { yield return null; }

        if (Main.IsLastNetworkError) { Debug.LogWarning(string.Format("[UserData] error! : {0}", mng.getError())); yield break; }

        string response = mng.getResponseBody();
        GP.Instance.setRaidbossRescueList(response);
    }
    //  救助要請の詳細情報
    public static IEnumerator sendGetRaidbossRecode(int raidboss_id)
    {
        // Looks up one raid boss by its unique id; the reply updates both the raid boss infos and
        // the rescue detail.
        WWWManager.Instance.initRequest();
        WWWManager.Instance.addPostParameter("raid_boss_unique_id", raidboss_id.ToString());
        WWWManager.Instance.sendRequest(URL.RAID_RESCUE_DETAIL);

        while (Main.IsDoneNetwork == false) { yield return null; }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning("[error!] get raidboss recode");
            yield break;
        }
        string response = WWWManager.Instance.getResponseBody();
        GP.Instance.setRaidbossInfos(response);
        GP.Instance.setRaidbossRescueDetail(response);
    }

    //  レイドエリアのクエスト結果を送信
    public static IEnumerator sendResultRaidbossQuest(Param.RaidBoss.RaidbossResultInData indat)
    {
        // Posts the raid quest outcome, with is_win as "1" or "0" and the damage, log and shield
        // numbers as text. It then applies the reply to raid boss infos, rescue detail, quest
        // result, reward, user data and API result, in that order.
        WWWManager.Instance.initRequest();

        WWWManager.Instance.addPostParameter("quest_id",                indat.quest_id.ToString());
        WWWManager.Instance.addPostParameter("result_id",               indat.result_id.ToString());
        WWWManager.Instance.addPostParameter("raid_boss_unique_id",     indat.raid_boss_unique_id.ToString());
        WWWManager.Instance.addPostParameter("is_win",                  indat.is_win == true ? "1" : "0");
        WWWManager.Instance.addPostParameter("now_damage",              indat.now_damage.ToString());
        WWWManager.Instance.addPostParameter("now_log",                 indat.now_log.ToString());
        WWWManager.Instance.addPostParameter("sheld_numbers",           indat.sheld_numbers.ToString());

        WWWManager.Instance.sendRequest(URL.RAID_BOSS_QUEST_RESULT);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning("[error!] get raidboss recode");
            yield break;
        }
        string response = WWWManager.Instance.getResponseBody();
        GP.Instance.setRaidbossInfos(response);
        GP.Instance.setRaidbossRescueDetail(response);
        GP.Instance.updateRaidbossQuestResult(response);
        GP.Instance.setRaidbossReward(response);
        GP.Instance.updateMasterUserData(response);
        GP.Instance.updateAPIResult(response);
    }
    /// <summary>
    /// The raid_boss_type argument is posted as quest_id next to the boss's unique id, and the
    /// reply goes only to updateRaidbossQuestStart.
    /// </summary>
    public static IEnumerator sendRaidbossQuestStart(int raid_boss_unique_id, int raid_boss_type)
    {
        WWWManager.Instance.initRequest();

        WWWManager.Instance.addPostParameter("raid_boss_unique_id", raid_boss_unique_id.ToString());
        WWWManager.Instance.addPostParameter("quest_id", raid_boss_type.ToString());

        WWWManager.Instance.sendRequest(URL.RAID_BOSS_QUEST_START);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning("[error!] get raidboss recode");
            yield break;
        }
        string response = WWWManager.Instance.getResponseBody();
        GP.Instance.updateRaidbossQuestStart(response);
    }

    /// <summary>
    /// レイドボス撃破報酬
    /// </summary>
    public static IEnumerator sendRaidBossAddPresentsRequest(int raidBossUniqueId)
    {
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        mng.addPostParameter("raid_boss_unique_id", raidBossUniqueId.ToString());

        mng.sendRequest(URL.RAID_GET_BONUS);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[UserData] error! : {0}", mng.getError()));
            yield break;
        }
        string response = mng.getResponseBody();
    }



    //ノーマルエリアのクエストスタート
    public static IEnumerator sendRaidbossNormalQuestStart(int quest_id)
    {
        // Same start handling as sendQuestStart, but without tutorial fields and against the raid
        // normal-quest endpoint.
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();
        mng.addPostParameter("quest_id", quest_id.ToString());

        mng.sendRequest(URL.RAID_NORMAL_QUEST_START);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[UserData] error! : {0}", mng.getError()));
            yield break;
        }
        string response = mng.getResponseBody();
        GP.Instance.setBattleQuestStartResponce(response);
        GP.Instance.updateDayEffect(response);
    }

    //  ノーマルエリアのクエスト結果を送信
    public static IEnumerator sendRaidbossAreaNormalResultQuest(Param.Battle.InQuestResultData indat)
    {
        // Fills the parameters through SetQuestResultData as sendQuestResult does, but without
        // tutorial fields. The reply also goes to updateRaidbossNormalResult.
        WWWManager mng = WWWManager.Instance;
        mng.initRequest();

        //  クエストの結果を送信
        if (SetQuestResultData(indat) == false)
        {
            yield break;
        }

        mng.sendRequest(URL.RAID_NORMAL_QUEST_RESULT);

        while (Main.IsDoneNetwork == false)
        {
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            Debug.LogWarning(string.Format("[UserData] error! : {0}", mng.getError()));
            yield break;
        }
        string responce = mng.getResponseBody();
        GP.Instance.setBattleQuestResultResponce(responce);
        GP.Instance.updateMasterUserData(responce);

        GP.Instance.updateRaidbossNormalResult(responce);
    }

    /// <summary>
    /// Fetches the raid rescue count only while GP.Instance.IsExistsRaidBossArea is true; otherwise
    /// it ends at once.
    /// </summary>
    public static IEnumerator checkGetRaidbossUserInfo()
    {
        if (GP.Instance.IsExistsRaidBossArea)
        {
            yield return CoroutinePlayer.Instance.StartCoroutine(sendGetRaidbossUserInfo());
        }
    }
}
