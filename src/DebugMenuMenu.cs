/*
 * Registers an empty debug page named Menu with no rows; drawing and input do nothing.
 */
using UnityEngine;
using System.Collections;

public class DebugMenuMenu : DebugMenuBase
{
		public string Name = "Menu";
		
		private enum Item
		{
				MAX,
		};
	
		public DebugMenuMenu()
		{
		}

		IEnumerator Start()
		{
				yield return StartCoroutine( Setup((int)Item.MAX, Name ) );
		}

		public override void OnDraw()
		{
		}

		public override void OnExecute()
		{
				
		}
}
