/*
 * Runs an in-app purchase as a Unity coroutine and keeps a local receipt deadline. billingProc
 * refuses to start while another purchase runs or the device is offline. It then waits a few
 * seconds and sends any receipt and signature the native plugin already holds. Only when none is
 * held does it notify the server, request a new payment, and poll the plugin until a receipt and
 * signature appear for upload. A shared static flag marks a purchase in progress; every exit after
 * beginBilling goes through endBilling, which clears that state and reports to OnEndCB whether a
 * network error ended the flow.
 */
using System.Collections;
using Param.Shop;
using System.Collections.Generic;
using System.Text;
using MiniJSON;
using System;

public class Billing {

	/// <summary>
	/// Seconds of game time to wait after the connecting overlay appears, before the plugin is
	/// asked for an existing receipt.
	/// </summary>
	private const float CLEARUP_WAIT = 4f;
	/// <summary>
	/// Upper bound in seconds on waiting for the plugin's error code to return to NONE after the
	/// payment request completes.
	/// </summary>
	private const float BILLING_WAIT = 12f;
	/// <summary>
	/// Days added to today when the local receipt deadline is stored.
	/// </summary>
	private const float LOCAL_RECEIPT_LIMIT = 3f;

	/// <summary>
	/// Receives true only when a server call ended the purchase with a network error; cancellations
	/// and other plugin errors pass false.
	/// </summary>
	public static Libs.SetBoolCB OnEndCB;

	static bool billingFlag = false;

	public static IEnumerator billingProc(string product_id) {


		if (isBilling ()
		    || UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable
		    ) {
			yield return CoroutinePlayer.Instance.StartCoroutine (Singleton<StaticUI>.Instance.showShopBillingStartErrorDialog ());
			yield break;
		}

		beginBilling ();

		{
			float tm = UnityEngine.Time.time;
			
			while( UnityEngine.Time.time - tm < CLEARUP_WAIT ) {
				yield return 0;
			}
		}


		string receipt = NativePlugin.getReceipt();
		string sigeneture = NativePlugin.getSigneture();
		JewelShopItem[] shops = GP.Instance.JewelShopItem;

		// A receipt counts as belonging to a shop item when it contains that item's product id
		// followed by a quote character; only the first match is reported to the server.
		if(receipt != null && receipt != string.Empty ) {
		foreach( JewelShopItem shop in shops ) {
				if( receipt.Contains(shop.product_id + "\"") ) {
					yield return CoroutinePlayer.Instance.StartCoroutine( NetworkUtility.sendStartBilling(shop.product_id));
					break;
				}
			}
		}

		// When a receipt and signature both exist, they are uploaded and the flow ends without
		// requesting a new payment for product_id.
		if (receipt != null && sigeneture != null && !receipt.Equals (string.Empty) && !sigeneture.Equals (string.Empty)) {
			yield return CoroutinePlayer.Instance.StartCoroutine (NetworkUtility.sendPurchaseData (receipt, sigeneture));

			if( Main.IsLastNetworkError || Main.IsLastNetworkErrorStay ) {
				endBilling(true);
				yield break;
			}

			Singleton<StaticUI>.Instance.updateJewelNum();

			// The dialog coroutine is started without waiting for it, so endBilling runs right
			// away.
			CoroutinePlayer.Instance.StartCoroutine( Singleton<StaticUI>.Instance.showShopClearUpDialog() );
			endBilling(false);
			yield break;
		}

		yield return CoroutinePlayer.Instance.StartCoroutine( NetworkUtility.sendStartBilling(product_id) );


		if( Main.IsLastNetworkError || Main.IsLastNetworkErrorStay ) {
			endBilling(true);
			yield break;
		}

		NativePlugin.requestPayment( product_id );

		// Polls once per frame until the plugin leaves the NONE request status.
		while (NativePlugin.getRequestStatus() == NativePlugin.eRequestStatus.NONE) {
			yield return 0;
		}

		{
			float tm = UnityEngine.Time.time;
			
			while (NativePlugin.getErrorCode () != NativePlugin.eError.NONE && UnityEngine.Time.time - tm < Billing.BILLING_WAIT) {
				yield return 0;
			}
		}

		// Only NONE continues to receipt upload; CANCELED shows a dialog, and any other code ends
		// quietly with no error reported.
		switch (NativePlugin.getErrorCode ()) {
			case NativePlugin.eError.NONE:
				break;

			case NativePlugin.eError.CANCELED:
				CoroutinePlayer.Instance.StartCoroutine (Singleton<StaticUI>.Instance.showShopChancelDialog ());
				endBilling(false);
				yield break;

			default:
				endBilling(false);
				yield break;
		}

		string receipt_ = NativePlugin.getReceipt();
		string sigeneture_ = NativePlugin.getSigneture();
		
		// Each loop rereads the value once per frame, first until it is non-null and then until it
		// is non-empty; no time limit applies.
		while (receipt_ == null) {
			receipt_ = NativePlugin.getReceipt();
			yield return 0;
		}
		while (receipt_ == string.Empty) {
			receipt_ = NativePlugin.getReceipt();
			yield return 0;
		}
		while (sigeneture_ == null) {
			sigeneture_ = NativePlugin.getSigneture();
			yield return 0;
		}
		while (sigeneture_ == string.Empty) {
			sigeneture_ = NativePlugin.getSigneture();
			yield return 0;
		}
		
		yield return CoroutinePlayer.Instance.StartCoroutine (NetworkUtility.sendPurchaseData (receipt_, sigeneture_));
		
		if (Main.IsLastNetworkError || Main.IsLastNetworkErrorStay) {
			endBilling(true);
			yield break;
		}

		Singleton<StaticUI>.Instance.updateJewelNum();
		CoroutinePlayer.Instance.StartCoroutine(Singleton<StaticUI>.Instance.showShopDialog());
		
		endBilling(false);
	}


	public static void setBillingFlag(bool is_billing) {
		billingFlag = is_billing;
	}

	public static bool isBilling() {
		return billingFlag;
	}


	private static void beginBilling() {
		setBillingState(true);
	}

	private static void endBilling(bool is_error) {
		setBillingState(false);

		if (OnEndCB != null) {
			OnEndCB(is_error);
		}

	}

	/// <summary>
	/// Sets the flag, shows or hides the connecting overlay, and disables input for the whole
	/// purchase.
	/// </summary>
	private static void setBillingState(bool bBegin) {
		setBillingFlag(bBegin);

		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, bBegin);
		Input.enable = !bBegin;
	}





	/// <summary>
	/// Only the 717005 prefix returns true at once; the 717002 to 717004 prefixes defer to the
	/// stored deadline and create one if missing; every other code returns false.
	/// </summary>
	public static bool isDeleteReceiptData(string errorcode) {
		if(errorcode.StartsWith("717005")) {
			return true;
		}
		else if(errorcode.StartsWith("717002") || errorcode.StartsWith("717003") || errorcode.StartsWith("717004")) {
			return checkLocalReceiptlimit(true);
		}
		else if(errorcode.StartsWith("717001") || errorcode.StartsWith("717006")) {

			return false;
		}

		return false;
	}



	/// <summary>
	/// A stored value of -1 means no deadline. Before the deadline it returns false; on or after
	/// it, the deadline is cleared and saved, and it returns true.
	/// </summary>
	public static bool checkLocalReceiptlimit(bool create) {

		DateTime daytime = DateTime.Today;

		if(GP.Instance.localSaveData.local_receipt_limit == -1) {
			if(create) {
			Debug.Log ("[checkLocalReceiptlimit] local receipt limit is not exist.");
			//負の日付は存在しない。
			saveLocalReceiptLimit();
			}
			return false;
		}
		else {

			if(calcDaysSaveFormat(daytime) < GP.Instance.localSaveData.local_receipt_limit) {
				Debug.Log ("[checkLocalReceiptlimit] in the span of local_receipt_limt: " + GP.Instance.localSaveData.local_receipt_limit.ToString());
				return false;
			}
			else {
				GP.Instance.localSaveData.clearLocalReceiptLimit();
				GP.Instance.localSave();
				Debug.Log ("[checkLocalReceiptlimit] clear limt day.");
				return true;
			}

		}
	}

	public static void saveLocalReceiptLimit() {
		DateTime daytime = DateTime.Today;
		DateTime new_time = daytime.AddDays(LOCAL_RECEIPT_LIMIT);
		GP.Instance.localSaveData.local_receipt_limit = calcDaysSaveFormat(new_time);
		GP.Instance.localSave();
		Debug.Log ("[saveLocalReceiptLimit] set the local_receipt_limit: " + calcDaysSaveFormat(new_time).ToString());
	}

	/// <summary>
	/// Packs a date as year*10000 + month*100 + day, so month 3, day 7 of year Y becomes Y0307, and
	/// integer order matches calendar order.
	/// </summary>
	static int calcDaysSaveFormat(DateTime days) {
		int year=  days.Year * 10000;
		int month = days.Month * 100;
		int day = (days.Day) * 1;
		return year + month + day;
	}


	/// <summary>
	/// Expects a JSON object whose "receipt-data" entry is Base64. That decoded text holds
	/// "purchase-info" = "...";, and the quoted part is Base64-decoded again to UTF-8 and returned.
	/// </summary>
	public static string getPurchaseInfoIOS(string receipt) {
		var json = (Json.Deserialize(receipt) as IDictionary);

		// receipt-data取得
		string encodingReceipt = json["receipt-data"]  as string;
		if (encodingReceipt == null) {
			return string.Empty;
		}
		
		// receipt-dataをBase64でデコード
		byte[] base64Decode = Convert.FromBase64String(encodingReceipt);
		// Decodeしたbyte配列をStringに
		string base64Receipt = Encoding.UTF8.GetString(base64Decode);
		
		// base64Receiptから「"purchase-info" = "XXXXXXXX";」中身を取得
		if (base64Receipt == null) {
			return string.Empty;
		}

		const string targetText = "\"purchase-info\" = \"";
		int pos = base64Receipt.IndexOf(targetText);
		
		string purchaseInfo = base64Receipt.Substring(pos + targetText.Length);

		purchaseInfo = purchaseInfo.Substring(0, purchaseInfo.IndexOf("\";"));
		// base64をデコード
		if (purchaseInfo == null) {
			return string.Empty;
		}

		base64Decode = Convert.FromBase64String(purchaseInfo);
		// byte配列をStingに
		purchaseInfo = Encoding.UTF8.GetString(base64Decode);

		// 形式チェック
		if (purchaseInfo == null) {
			return string.Empty;
		}
		//ゲットできた時点で終了
		return purchaseInfo;
	}
}
