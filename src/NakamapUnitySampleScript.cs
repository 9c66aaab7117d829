/*
 * Sample MonoBehaviour that drives the NakamapUnity plugin. Start sets the client id and account
 * base name and logs whether the plugin is ready and installed. It registers the unread observer
 * only when the plugin reports ready, but registers the chat-view-close and jump observers every
 * time, then requests the jump message. OnGUI draws a column of ten buttons, some of which call
 * plugin functions. Every callback method logs its own name and then the message it receives.
 */
using UnityEngine;

public class NakamapUnitySampleScript : MonoBehaviour {
	void Start() {
		NakamapUnity.NakamapSetClientId("YOUR_NAKAMAP_CLIENT_ID");
		NakamapUnity.NakamapSetAccountBaseName("game user name");
		Debug.Log("NakamapUnity.NakamapIsReady() : " + NakamapUnity.NakamapIsReady());
		Debug.Log("NakamapUnity.NakamapIsInstalled() : " + NakamapUnity.NakamapIsInstalled());

		if(NakamapUnity.NakamapIsReady())
		{
			// The callback is named only by this object's name and a method-name string, so those
			// strings must match the object and the method exactly.
			NakamapUnity.NakamapRegisterUnreadObserver(this.name, "NakamapRegisterUnreadObserverCallback", false);
		}
		NakamapUnity.NakamapRegisterChatViewCloseObserver(this.name, "NakamapRegisterChatViewCloseObserverCallback");
		NakamapUnity.NakamapRegisterJumpObserver(this.name, "NakamapRegisterJumpObserverCallback");
		// Called after the jump observer is registered, so NakamapRegisterJumpObserverCallback is
		// already named when the message is requested.
		NakamapUnity.NakamapGetJumpObserverMessage();
	}

	void OnGUI() {
		// Buttons are 200 by 50 and stack downward 50 pixels apart: the button at position n from
		// 0 sits at y = 50*n, so "ranking" at position 7 is at y = 350.
		if (GUI.Button(new Rect(0, 0, 200, 50), "Nakamap chat")) {
			NakamapUnity.NakamapChatView();
		}

		if (GUI.Button(new Rect(0, 0 + 50*1, 200, 50), "signup functions")) {

		}

		if (GUI.Button(new Rect(0, 0 + 50*2, 200, 50), "group functions")) {
		}

		if (GUI.Button(new Rect(0, 0 + 50*3, 200, 50), "friend functions")) {
		}

		if (GUI.Button(new Rect(0, 0 + 50*4, 200, 50), "stamp functions")) {
		}

		if (GUI.Button(new Rect(0, 0 + 50*5, 200, 50), "Nakamap invite")) {
		}

		if (GUI.Button(new Rect(0, 0 + 50*6, 200, 50), "user reset")) {
			NakamapUnity.NakamapUserReset();
		}
		if (GUI.Button(new Rect(0, 0 + 50*7, 200, 50), "ranking")) {
			// Passes the user id "id", the key "ranking_a", long.MaxValue and false; the result is
			// reported to NakamapSendRankingCallback, named by string.
			NakamapUnity.NakamapSendRanking(this.name, "NakamapSendRankingCallback", "id", "ranking_a", long.MaxValue, false);
		}
		if (GUI.Button(new Rect(0, 0 + 50*8, 200, 50), "update user icon")) {

		}
		if (GUI.Button(new Rect(0, 0 + 50*9, 200, 50), "update user name")) {
			// Passes "id" and "update_user_name"; the result is reported to
			// NakamapUpdateUserNameCallback, named by string.
			NakamapUnity.NakamapUpdateUserName(this.name, "NakamapUpdateUserNameCallback", "id", "update_user_name");
		}
	}

	/// <summary>
	/// Registered in Start only when the plugin was ready; logs the message without parsing it.
	/// </summary>
	private void NakamapRegisterUnreadObserverCallback(string message) {
		Debug.Log("NakamapRegisterUnreadObserverCallback");
		Debug.Log(message);
	}

	/// <summary>
	/// Registered in Start every time; logs the message without parsing it.
	/// </summary>
	private void NakamapRegisterChatViewCloseObserverCallback(string message) {
		Debug.Log("NakamapRegisterChatViewCloseObserverCallback");
		Debug.Log(message);
	}

	/// <summary>
	/// Registered in Start before the jump message is requested; logs whatever message arrives.
	/// </summary>
	private void NakamapRegisterJumpObserverCallback(string message) {
		Debug.Log("NakamapRegisterJumpObserverCallback");
		Debug.Log(message);
	}

	private void NakamapSignupWithBaseNameCallback(string message) {
		Debug.Log("NakamapSignupWithBaseNameCallback");
		Debug.Log(message);
	}

	private void NakamapSignupWithEncryptedExternalIdCallback(string message) {
		Debug.Log("NakamapSignupWithEncryptedExternalIdCallback");
		Debug.Log(message);
	}

	private void NakamapUpdateEncryptedExternalIdCallback(string message) {
		Debug.Log("NakamapUpdateEncryptedExternalIdCallback");
		Debug.Log(message);
	}

	private void NakamapUpdateGroupWithExternalIdCallback(string message) {
		Debug.Log("NakamapUpdateGroupWithExternalIdCallback");
		Debug.Log(message);
	}

	private void NakamapDeleteGroupWithExternalIdCallback(string message) {
		Debug.Log("NakamapDeleteGroupWithExternalIdCallback");
		Debug.Log(message);
	}

	private void NakamapMakeGroupWithNameCallback(string message) {
		Debug.Log("NakamapMakeGroupWithNameCallback");
		Debug.Log(message);
	}

	private void NakamapJoinGroupWithExternalIdCallback(string message) {
		Debug.Log("NakamapJoinGroupWithExternalIdCallback");
		Debug.Log(message);
	}

	private void NakamapPartGroupWithExternalIdCallback(string message) {
		Debug.Log("NakamapPartGroupWithExternalIdCallback");
		Debug.Log(message);
	}

	private void NakamapAddGroupMembersWithExternalIdsCallback(string message) {
		Debug.Log("NakamapAddGroupMembersWithExternalIdsCallback");
		Debug.Log(message);
	}

	private void NakamapKickUserWithExternalIdCallback(string message) {
		Debug.Log("NakamapKickUserWithExternalIdCallback");
		Debug.Log(message);
	}

	private void NakamapChangeLeaderWithExternalIdCallback(string message) {
		Debug.Log("NakamapChangeLeaderWithExternalIdCallback");
		Debug.Log(message);
	}

	private void NakamapAddFriendsWithExternalIdsCallback(string message) {
		Debug.Log("NakamapAddFriendsWithExternalIdsCallback");
		Debug.Log(message);
	}

	private void NakamapRemoveFriendWithExternalIdCallback(string message) {
		Debug.Log("NakamapRemoveFriendWithExternalIdCallback");
		Debug.Log(message);
	}

	private void NakamapUnlockStampCallback(string message) {
		Debug.Log("NakamapUnlockStampCallback");
		Debug.Log(message);
	}

	private void NakamapAskUnlockStampCallback(string message) {
		Debug.Log("NakamapAskUnlockStampCallback");
		Debug.Log(message);
	}

	/// <summary>
	/// Named by the ranking button's NakamapSendRanking call.
	/// </summary>
	private void NakamapSendRankingCallback(string message) {
		Debug.Log("NakamapSendRankingCallback");
		Debug.Log(message);
	}

	private void NakamapUpdateUserIconCallback(string message) {
		Debug.Log("NakamapUpdateUserIconCallback");
		Debug.Log(message);
	}

	/// <summary>
	/// Named by the "update user name" button's NakamapUpdateUserName call.
	/// </summary>
	private void NakamapUpdateUserNameCallback(string message) {
		Debug.Log("NakamapUpdateUserNameCallback");
		Debug.Log(message);
	}
}
