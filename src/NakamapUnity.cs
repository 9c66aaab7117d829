/*
 * Forwards calls on Android to static methods of one Java bridge class through Unity's
 * AndroidJavaClass. Each working method resolves that class by its fully qualified name, then
 * calls CallStatic on a method with the arguments converted to Java-friendly values. Calls that
 * report results take a GameObject name, a callback method name and an id, and hand them to Java
 * unchanged. Only the ready and installed queries return anything to C#. Lists become comma-joined
 * strings, enums and one bool become ints, overloads with an origin drop their position arguments,
 * and several methods are log-only stubs.
 */
using UnityEngine;
using Object = UnityEngine.Object;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System;

public class NakamapUnity
{
    /// <summary>
    /// Codes are public static string fields rather than const, so they are compared as strings and
    /// could be reassigned at runtime; nothing in this class reads them.
    /// </summary>
    public static class NKAPIStatusCode
    {
        public static string Success = "0";
        public static string NetworkError = "100";
        public static string ResponseError = "101";
        public static string FatalError = "102";
    }

    /// <summary>
    /// Accepted only by the overloads that take an on-screen origin; every one of those overloads
    /// discards it along with the coordinates.
    /// </summary>
    public enum ArrowDirection {
        Up,
        Left,
        Right,
    }

    /// <summary>
    /// Sent to Java as its underlying int (Today 0, Week 1, All 2, LastWeek 3), so reordering or
    /// inserting members changes what the Java side receives.
    /// </summary>
    public enum RankingRange {
        Today,
        Week,
        All,
        LastWeek,
    }

    /// <summary>
    /// Also sent as an int: Top is 0 and Self is 1, so the member order is part of what Java
    /// receives.
    /// </summary>
    public enum RankingCursorOrigin {
        Top,
        Self,
    }

    /// <summary>
    /// A new AndroidJavaClass for the bridge is created on each call, and CallStatic invokes a
    /// static void Java method by its exact name; the same two steps repeat in every forwarding
    /// method below.
    /// </summary>
    public static void NakamapChatView() {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapChatView");
    }

    /// <summary>
    /// Position and arrow direction are ignored; the call is identical to the parameterless one.
    /// </summary>
    public static void NakamapChatView(float origin_x, float origin_y, ArrowDirection direction) 
    {
        NakamapChatView();
    }

    /// <summary>
    /// The external group id goes to Java as the only argument, with no check made on it here.
    /// </summary>
    public static void NakamapOpenChatWithGroupId(string group_ex_id) {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapOpenChatWithGroupId", group_ex_id);
    }

    /// <summary>
    /// Drops the position and direction and forwards only the group id.
    /// </summary>
    public static void NakamapOpenChatWithGroupId(string group_ex_id, float origin_x, float origin_y, ArrowDirection direction) 
    {
        NakamapOpenChatWithGroupId(group_ex_id);
    }

    /// <summary>
    /// Both strings go to Java in the order they arrive: id first, then display name.
    /// </summary>
    public static void NakamapOpenChatWithGroupName(string group_ex_id, string group_name) {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapOpenChatWithGroupName", group_ex_id, group_name);
    }

    /// <summary>
    /// Same as the two-argument form; origin and arrow are discarded.
    /// </summary>
    public static void NakamapOpenChatWithGroupName(string group_ex_id, string group_name, float origin_x, float origin_y, ArrowDirection direction) 
    {
        NakamapOpenChatWithGroupName(group_ex_id, group_name);
    }

    /// <summary>
    /// The message is passed through untouched, with no length or content check on this side.
    /// </summary>
    public static void NakamapOpenChatWithMessage(string group_ex_id, string message) {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapOpenChatWithMessage", group_ex_id, message);
    }

    /// <summary>
    /// Forwards id and message only.
    /// </summary>
    public static void NakamapOpenChatWithMessage(string group_ex_id, string message, float origin_x, float origin_y, ArrowDirection direction)
    {
        NakamapOpenChatWithMessage (group_ex_id, message);
    }

    /// <summary>
    /// The url is handed to Java as is.
    /// </summary>
    public static void NakamapOpenInvite(string url) {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapOpenInvite", url);
    }

    /// <summary>
    /// Ignores position and direction.
    /// </summary>
    public static void NakamapOpenInvite(string url, float origin_x, float origin_y, ArrowDirection direction) 
    {
        NakamapOpenInvite (url);
    }

    /// <summary>
    /// The bridge method is called with an empty argument list.
    /// </summary>
    public static void NakamapOpenRanking() {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapOpenRanking");
    }

    /// <summary>
    /// Equivalent to the parameterless call.
    /// </summary>
    public static void NakamapOpenRanking(float origin_x, float origin_y, ArrowDirection direction) 
    {
        NakamapOpenRanking();
    }

    /// <summary>
    /// The Java method name here differs from the C# name, so renaming either side must keep this
    /// string matching the bridge method exactly.
    /// </summary>
    public static void NakamapOpenRankingEntries(string ranking_id) {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapOpenRankingWithRankingId", ranking_id);
    }

    public static void NakamapOpenRankingEntries(string ranking_id, float origin_x, float origin_y, ArrowDirection direction) 
    {
    }

    /// <summary>
    /// CallStatic&lt;int&gt; reads a Java int return value; only 1 maps to true, so 0 or any other
    /// code gives false. The initial false is always overwritten by the call.
    /// </summary>
    public static bool NakamapIsReady() {
        bool result = false;
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        result = cls.CallStatic<int>("NakamapIsReady") == 1;
        return result;
    }

    /// <summary>
    /// Same int-to-bool rule as the ready query: 1 is true, anything else is false.
    /// </summary>
    public static bool NakamapIsInstalled() {
        bool result = false;
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        result = cls.CallStatic<int>("NakamapIsInstalled") == 1;
        return result;
    }

    /// <summary>
    /// No arguments and no result; any effect happens entirely on the Java side.
    /// </summary>
    public static void NakamapUserReset() {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapUserReset");
    }

    /// <summary>
    /// Only logs; client_id is not used on Android.
    /// </summary>
    public static void NakamapSetClientId(string client_id) {
        Debug.Log("NakamapSetClientId is iOS only");
    }

    /// <summary>
    /// The base name is passed straight to the bridge.
    /// </summary>
    public static void NakamapSetAccountBaseName(string user_name) {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapSetAccountBaseName", user_name);
    }

    /// <summary>
    /// Log-only stub; both arguments are ignored.
    /// </summary>
    public static void NakamapSetInvitation(string message_title, string download_url) {
        Debug.Log("NakamapSetInvitation does not currently support.");
    }

    /// <summary>
    /// Log-only stub; title, url and code are ignored.
    /// </summary>
    public static void NakamapSetInvitationWithCode(string message_title, string download_url, string code) {
        Debug.Log("NakamapSetInvitationWithCode does not currently support.");
    }

    /// <summary>
    /// Sets nothing: invitation_text is ignored, and the three log lines tell the developer to
    /// override an Android string resource instead.
    /// </summary>
    public static void NakamapSetInvitationText(string invitation_text) {
        Debug.Log("In Android, please replace string resource named lobisdk_invitation_message.");
        Debug.Log("ex.");
        Debug.Log("<string name=\"lobisdk_invitation_message\">message for invitation</string>");
    }

    /// <summary>
    /// Only logs; the url argument is ignored.
    /// </summary>
    public static void NakamapSetInvitationURL(string invitation_url) {
        Debug.Log("NakamapSetInvitationURL is iOS only.");
    }

    /// <summary>
    /// Every call of this form passes the GameObject name, callback method name and id to Java
    /// first and unchanged, followed by the request's own arguments; the C# method returns
    /// immediately and gets no result back.
    /// </summary>
    public static void NakamapSignupWithBaseName(string game_object_name, string callback_method_name, string id, string user_name) {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapSignupWithBaseName", game_object_name, callback_method_name, id, user_name);
    }

    /// <summary>
    /// The encrypted id and iv are passed as already-encoded strings; no encryption or encoding
    /// happens in C#.
    /// </summary>
    public static void NakamapSignupWithEncryptedExternalId(string game_object_name, string callback_method_name, string id, string user_name, string encrypted_ex_id, string iv) {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapSignupWithEncryptedExternalId", game_object_name, callback_method_name, id, user_name, encrypted_ex_id, iv);
    }

    /// <summary>
    /// Same argument layout as signup minus the user name: target, callback, id, then encrypted id
    /// and iv.
    /// </summary>
    public static void NakamapUpdateEncryptedExternalId(string game_object_name, string callback_method_name, string id, string encrypted_ex_id, string iv) {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapUpdateEncryptedExternalId", game_object_name, callback_method_name, id, encrypted_ex_id, iv);
    }

    /// <summary>
    /// Forwards target, callback, id and the new name in that order.
    /// </summary>
    public static void NakamapUpdateUserName(string game_object_name, string callback_method_name, string id, string user_name) {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapUpdateUserName", game_object_name, callback_method_name, id, user_name);
    }

    /// <summary>
    /// file_path is sent as a plain string; the file is not opened or checked here.
    /// </summary>
    public static void NakamapUpdateUserIcon(string game_object_name, string callback_method_name, string id, string file_path) {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapUpdateUserIcon", game_object_name, callback_method_name, id, file_path);
    }

    /// <summary>
    /// Log-only stub; no call reaches the named GameObject from here.
    /// </summary>
    public static void NakamapGetUnreadGroupCount(string game_object_name, string callback_method_name, string id) {
        Debug.Log("Not supported yet");
    }

    /// <summary>
    /// The bridge method name starts lower-case, unlike the others, and must match the Java side
    /// exactly; file_path follows the message as the last argument.
    /// </summary>
    public static void NakamapPostChatWithGroupExternalID(string game_object_name, string callback_method_name, string id, string group_external_id, string message, string file_path ) {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("postChatWithGroupExternalId", game_object_name, callback_method_name, id, group_external_id, message, file_path );
    }

    /// <summary>
    /// Id, external group id and name go to Java in that order.
    /// </summary>
    public static void NakamapCreateGroupWithExternalId(string game_object_name, string callback_method_name, string id, string group_external_id, string group_name ) {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapCreateGroupWithExternalId", game_object_name, callback_method_name, id, group_external_id, group_name);
    }

    /// <summary>
    /// Adds description as a sixth string after the name.
    /// </summary>
    public static void NakamapUpdateGroupWithExternalId(string game_object_name, string callback_method_name, string id, string group_external_id, string group_name, string description) {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapUpdateGroupWithExternalId", game_object_name, callback_method_name, id, group_external_id, group_name, description);
    }

    public static void NakamapDeleteGroupWithExternalId(string game_object_name, string callback_method_name, string id, string group_external_id) {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapDeleteGroupWithExternalId", game_object_name, callback_method_name, id, group_external_id);
    }

    /// <summary>
    /// The list is flattened because the call sends strings: ["a","b","c"] becomes "a,b,c", a
    /// single id stays as is, and an empty list gives an empty string. A null list throws at
    /// ToArray before any Java call.
    /// </summary>
    public static void NakamapMakeGroupWithName(string game_object_name, string callback_method_name, string id, string group_name, List<string> user_external_ids) {
        string user_external_ids_str = String.Join(",", user_external_ids.ToArray());
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapMakeGroupWithName", game_object_name, callback_method_name, id, group_name, user_external_ids_str );
    }

    public static void NakamapJoinGroupWithExternalId(string game_object_name, string callback_method_name, string id, string group_external_id, string group_name) {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapJoinGroupWithExternalId", game_object_name, callback_method_name, id, group_external_id, group_name);
    }

    public static void NakamapPartGroupWithExternalId(string game_object_name, string callback_method_name, string id, string group_external_id) {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapPartGroupWithExternalId", game_object_name, callback_method_name, id, group_external_id);
    }

    /// <summary>
    /// Ids are joined with commas as in the group-creation call, and the joined string is sent
    /// before the group id, matching the C# parameter order.
    /// </summary>
    public static void NakamapAddGroupMembersWithExternalIds(string game_object_name, string callback_method_name, string id, List<string> user_external_ids, string group_external_id) {
        string user_external_ids_str = String.Join(",", user_external_ids.ToArray());
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapAddGroupMembersWithExternalIds", game_object_name, callback_method_name, id, user_external_ids_str, group_external_id );
    }

    /// <summary>
    /// User id precedes group id in the Java call.
    /// </summary>
    public static void NakamapKickUserWithExternalId(string game_object_name, string callback_method_name, string id, string user_external_id, string group_external_id) {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapKickUserWithExternalId", game_object_name, callback_method_name, id, user_external_id, group_external_id);
    }

    /// <summary>
    /// Same argument order as the kick call: user id, then group id.
    /// </summary>
    public static void NakamapChangeLeaderWithExternalId(string game_object_name, string callback_method_name, string id, string user_external_id, string group_external_id) {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapChangeLeaderWithExternalId", game_object_name, callback_method_name, id, user_external_id, group_external_id);
    }

    /// <summary>
    /// Joined the same way; with no group involved, the joined ids are the last argument.
    /// </summary>
    public static void NakamapAddFriendsWithExternalIds(string game_object_name, string callback_method_name, string id, List<string> user_external_ids) {
        string user_external_ids_str = String.Join(",", user_external_ids.ToArray());
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapAddFriendsWithExternalIds", game_object_name, callback_method_name, id, user_external_ids_str );
    }

    /// <summary>
    /// Takes a single user id rather than a list, so no joining is needed.
    /// </summary>
    public static void NakamapRemoveFriendWithExternalId(string game_object_name, string callback_method_name, string id, string user_external_id) {
		AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
		cls.CallStatic("NakamapRemoveFriendWithExternalId", game_object_name, callback_method_name, id ,user_external_id);
    }

    /// <summary>
    /// stamp_uid is passed as a string after the target, callback and id.
    /// </summary>
    public static void NakamapUnlockStamp(string game_object_name, string callback_method_name, string id, string stamp_uid) {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapUnlockStamp", game_object_name, callback_method_name, id, stamp_uid);
    }

    /// <summary>
    /// Identical argument layout to the unlock call; only the Java method name differs.
    /// </summary>
    public static void NakamapAskUnlockStamp(string game_object_name, string callback_method_name, string id, string stamp_uid) {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapAskUnlockStamp", game_object_name, callback_method_name, id, stamp_uid);
    }

    /// <summary>
    /// score stays a 64-bit long and save a bool when marshalled, so the Java method must accept a
    /// long and a boolean in these positions.
    /// </summary>
    public static void NakamapSendRanking(string game_object_name, string callback_method_name, string id, string ranking_id, long score, bool save) {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapSendRanking", game_object_name, callback_method_name, id, ranking_id, score, save);
    }

    /// <summary>
    /// Log-only stub.
    /// </summary>
    public static void NakamapDeleteSavedRankings() {
        Debug.Log("Not supported yet");
    }

    /// <summary>
    /// Log-only stub; no callback is made.
    /// </summary>
    public static void NakamapSendRankingSavedScores(string game_object_name, string callback_method_name, string id) {
        Debug.Log("Not supported yet");
    }

    /// <summary>
    /// Both enums are cast to int before the call (for example, Week and Self both become 1).
    /// Cursor and limit go through unchanged as ints, with no range check here.
    /// </summary>
    public static void NakamapGetRanking(string game_object_name, string callback_method_name, string id, string ranking_id, RankingRange type, RankingCursorOrigin origin, int cursor, int limit) {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapGetRanking", game_object_name, callback_method_name, id, ranking_id, (int)type, (int)origin, cursor, limit);
    }

    /// <summary>
    /// Only the range enum is sent, as an int.
    /// </summary>
    public static void NakamapGetRankingList(string game_object_name, string callback_method_name, string id, RankingRange type) {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapGetRankingList", game_object_name, callback_method_name, id, (int)type);
    }

    /// <summary>
    /// The range is sent as an int, followed by user_uid, in parameter order.
    /// </summary>
    public static void NakamapGetUserRankingList(string game_object_name, string callback_method_name, string id, RankingRange type, string user_uid) {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapGetUserRankingList", game_object_name, callback_method_name, id, (int)type, user_uid);
    }

    /// <summary>
    /// Sending, getting and removing app data are all log-only stubs; the data and field lists are
    /// ignored.
    /// </summary>
    public static void NakamapSendAppData(string game_object_name, string callback_method_name, string id, string data) {
        Debug.Log("Not supported yet");
    }

    public static void NakamapGetAppData(string game_object_name, string callback_method_name, string id, List<string> fields) {
        Debug.Log("Not supported yet");
    }

    public static void  NakamapRemoveAppData(string game_object_name, string callback_method_name, string id, List<string> fields) {
        Debug.Log("Not supported yet");
    }

    /// <summary>
    /// ignore_official_groups is sent as 1 or 0 rather than a bool, and this observer call takes no
    /// id.
    /// </summary>
    public static void NakamapRegisterUnreadObserver(string game_object_name, string callback_method_name, bool ignore_official_groups) {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapRegisterUnreadObserver", game_object_name, callback_method_name, ignore_official_groups ? 1 : 0);
    }

    /// <summary>
    /// Takes no target names, so unregistering is not tied to a particular GameObject on this side.
    /// </summary>
    public static void NakamapUnregisterUnreadObserver() {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapUnregisterUnreadObserver");
    }

    /// <summary>
    /// Registers with only a GameObject name and a callback method; no id is passed.
    /// </summary>
    public static void NakamapRegisterChatViewCloseObserver(string game_object_name, string callback_method_name) {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapRegisterChatViewCloseObserver", game_object_name, callback_method_name);
    }

    public static void NakamapUnregisterChatViewCloseObserver() {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapUnregisterChatViewCloseObserver");
    }

    /// <summary>
    /// Same two-name registration shape as the chat-view close observer.
    /// </summary>
    public static void NakamapRegisterJumpObserver(string game_object_name, string callback_method_name) {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapRegisterJumpObserver", game_object_name, callback_method_name);
    }

    public static void NakamapUnregisterJumpObserver() {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapUnregisterJumpObserver");
    }

    /// <summary>
    /// Invokes the bridge method as void, so any message it produces is not returned to C#.
    /// </summary>
    public static void NakamapGetJumpObserverMessage() {
        AndroidJavaClass cls = new AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        cls.CallStatic("NakamapGetJumpObserverMessage");
    }
}
