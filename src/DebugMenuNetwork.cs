/*
 * Debug page that edits static WWWManager flags to force timeouts or network errors, the error ID
 * to force, and the server URL choice on URLObject. Every frame, OnExecute reads the current
 * values, applies the row edits and writes them back. The settings therefore live in those shared
 * objects rather than in this page.
 */
using System.Collections;
using UnityEngine;

public class DebugMenuNetwork : DebugMenuBase
{
		public string Name = "Network";
	
		private enum Item
		{
				URL,

				ForceTimeout,
				ForceNetworkError,

				ForceNetworkErrorID,
				ForceNetworkErrorID_10,
				ForceNetworkErrorID_100,
				ForceNetworkErrorID_1000,
				ForceNetworkErrorID_10000,
				ForceNetworkErrorID_100000,
				ForceNetworkErrorID_1000000,

				MAX,
		};

		public DebugMenuNetwork()
		{
			
		}

		public static string development_device_id = "abcdefg0123456hijklmn789opqrstuv";

		IEnumerator Start()
		{
				yield return StartCoroutine( Setup((int)Item.MAX, Name ) );

				yield break;
		}

		public override void OnDraw()
		{
				DrawItem( (int)Item.URL, "URL : " + URLObject.Instance.server_url_);
				// Each flag flips on a center press in OnExecute.
				DrawItem((int)Item.ForceTimeout, "Force TimeOut : " + WWWManager.Debug_IsForceTimeOut , eItemType.unchangible);
				DrawItem((int)Item.ForceNetworkError, "Force NetworkError : " + WWWManager.Debug_IsForceNetworkError, eItemType.unchangible);

				// Only this row shows the ID; the six rows below step the same value by 10 up to
				// 1000000.
				DrawItem((int)Item.ForceNetworkErrorID, "ErrorID : " + WWWManager.Debug_ForceNetworkErrorID, eItemType.changible);
				DrawItem((int)Item.ForceNetworkErrorID_10, "ErrorID 10" , eItemType.changible);
				DrawItem((int)Item.ForceNetworkErrorID_100, "ErrorID 100", eItemType.changible);
				DrawItem((int)Item.ForceNetworkErrorID_1000, "ErrorID 1000", eItemType.changible);
				DrawItem((int)Item.ForceNetworkErrorID_10000, "ErrorID 10000", eItemType.changible);
				DrawItem((int)Item.ForceNetworkErrorID_100000, "ErrorID 100000" , eItemType.changible);
			DrawItem((int)Item.ForceNetworkErrorID_1000000, "ErrorID 1000000", eItemType.changible);
		}

		public override void OnExecute()
		{
				int id = WWWManager.Debug_ForceNetworkErrorID;
				// Kept within 0..9999999 for every step size.
				id = (int)Vary((int)Item.ForceNetworkErrorID, id, 1, 0, 9999999);
				id = (int)Vary((int)Item.ForceNetworkErrorID_10, id, 10, 0, 9999999);
				id = (int)Vary((int)Item.ForceNetworkErrorID_100, id, 100, 0, 9999999);
				id = (int)Vary((int)Item.ForceNetworkErrorID_1000, id, 1000, 0, 9999999);
				id = (int)Vary((int)Item.ForceNetworkErrorID_10000, id, 10000, 0, 9999999);
				id = (int)Vary((int)Item.ForceNetworkErrorID_100000, id, 100000, 0, 9999999);
				id = (int)Vary((int)Item.ForceNetworkErrorID_1000000, id, 1000000, 0, 9999999);
				// Written back every frame, even when nothing was edited.
				WWWManager.Debug_ForceNetworkErrorID = id;

				if (IsPressCenterButton((int)Item.ForceNetworkError))
				{
						WWWManager.Debug_IsForceNetworkError = !WWWManager.Debug_IsForceNetworkError;
				}
				if (IsPressCenterButton((int)Item.ForceTimeout))
				{
						WWWManager.Debug_IsForceTimeOut = !WWWManager.Debug_IsForceTimeOut;
				}

				// Selects among enum values 0 through AWS_Staging3 by stepping the integer value
				// by 1.
				URLObject.Instance.server_url_ = (URLObject.ServerURL)(int)Vary(
					(int)Item.URL, (int)URLObject.Instance.server_url_
					,1, 0, (int)URLObject.ServerURL.AWS_Staging3);

		}

}
