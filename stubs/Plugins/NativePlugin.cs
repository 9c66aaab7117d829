// Stand-in for the native store-billing plug-in (NativePlugin). There is no store: every purchase answers unpaid (cancelled, no receipt). Only a test's own call, TestSetPaid, may make the next payment of a product succeed.
using System.Collections.Generic;
using UnityEngine;

public static class NativePlugin
{
	/// <summary>
	/// State of the last store request. Callers compare it with constants under three names.
	/// </summary>
	public enum Status
	{
		NONE,
		NOT_CONNECTED,
		PENDING,
		SUCCEEDED,
		FAILED,
	}

	public static class eRequestStatus
	{
		public const Status NONE = Status.NONE;
	}

	public static class RequestStatus
	{
		public const Status NOT_CONNECTED = Status.NOT_CONNECTED;
	}

	public static class RESULT_STATUS
	{
		public const Status PENDING = Status.PENDING;
	}

	public enum eError
	{
		NONE,
		CANCELED,
		FAILED,
		NOT_CONNECTED,
	}

	class Purchase
	{
		public string receipt;
		public string signature;
	}

	static Status status = Status.NONE;
	static eError error = eError.NONE;
	static string receipt = string.Empty;
	static string signature = string.Empty;
	static Dictionary<string, Purchase> paidForTests = new Dictionary<string, Purchase>();

	public static void initPayment(string publicKey)
	{
		Debug.Log("[NativePlugin] initPayment");
		status = Status.NONE;
		error = eError.NONE;
	}

	/// <summary>
	/// No store to ask for product details: the request can't start.
	/// </summary>
	public static bool requestProduct(string[] productIds)
	{
		Debug.Log("[NativePlugin] requestProduct " + string.Join(",", productIds));
		error = eError.NOT_CONNECTED;
		return false;
	}

	/// <summary>
	/// Ends at once: cancelled with no receipt, unless a test set this product as paid.
	/// </summary>
	public static void requestPayment(string productId)
	{
		Debug.Log("[NativePlugin] requestPayment " + productId);
		Purchase p;
		if (paidForTests.TryGetValue(productId, out p))
		{
			paidForTests.Remove(productId);
			receipt = p.receipt;
			signature = p.signature;
			status = Status.SUCCEEDED;
			error = eError.NONE;
		}
		else
		{
			status = Status.FAILED;
			error = eError.CANCELED;
		}
	}

	public static Status getRequestStatus()
	{
		return status;
	}

	public static eError getErrorCode()
	{
		return error;
	}

	/// <summary>
	/// No product details are known.
	/// </summary>
	public static string getPrice(string productId)
	{
		return null;
	}

	public static string getReceipt()
	{
		return receipt;
	}

	public static string getSigneture()
	{
		return signature;
	}

	public static void resetReceiptData()
	{
		receipt = string.Empty;
		signature = string.Empty;
	}

	public static void endApplication()
	{
		Debug.Log("[NativePlugin] endApplication");
		Application.Quit();
	}

	/// <summary>
	/// For tests only: the next requestPayment of productId succeeds with this receipt and signature.
	/// </summary>
	public static void TestSetPaid(string productId, string receipt, string signature)
	{
		Purchase p = new Purchase();
		p.receipt = receipt;
		p.signature = signature;
		paidForTests[productId] = p;
	}
}
