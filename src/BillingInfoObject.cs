/*
 * Registers this component as the static Instance on Awake and passes the serialized publicKey to
 * NativePlugin.initPayment.
 */
using UnityEngine;

public class BillingInfoObject : MonoBehaviour
{
	// ------------------------------
	public static BillingInfoObject Instance { get; private set; } 

	[SerializeField] public string publicKey = string.Empty;

	// ------------------------------
	void Awake()
	{
		Instance = this;

		NativePlugin.initPayment( publicKey );
	}
}
