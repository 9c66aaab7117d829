/*
 * Debug page with a single row that opens the Lobi chat window through Main.
 */
using System.Collections;
using UnityEngine;

public class DebugMenuLobi : DebugMenuBase
{
		public DebugMenuLobi()
		{
		}

		IEnumerator Start()
		{

				yield return StartCoroutine(Setup((int)eItem.Max, "Lobi"));

		}

		public override void OnDraw()
		{
				DrawItem((int)eItem.OpenChatWindow, "Open Chat Window");
		}

		public override void OnExecute()
		{
				if (IsPressCenterButton((int)eItem.OpenChatWindow))
				{
						Singleton<Main>.Instance.openLobiChatWindow();
				}
		}

		void OnDestroy()
		{
				close();
		}

		private void close()
		{

		}

		/// <summary>
		/// Values are row indices; Max gives the row count passed to Setup.
		/// </summary>
		private enum eItem
		{
				OpenChatWindow = 0,
				Max,
		}
}
