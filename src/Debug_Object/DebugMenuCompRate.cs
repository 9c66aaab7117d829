/*
 * Debug page that toggles GP's IsOverrideCompRate flag and sets the three percentages
 * GP.Debug_CompRate_R, G and B. Each percentage stays between 0 and 100 and can be edited whether
 * or not the flag is on.
 */
using UnityEngine;
using System.Collections;

namespace Debug_Object
{
	public class DebugMenuCompRate : DebugMenuBase
	{
		#region 項目選択
		enum Item
		{
			IsOverrideON,
			R_Rate,
			G_Rate,
			B_Rate,
			MAX
		}
		#endregion

		public string Name = "CompRate";

		IEnumerator Start()
		{
			yield return StartCoroutine(Setup((int)Item.MAX, Name));
		}

		public override void OnDraw()
		{
			DrawItem((int)Item.IsOverrideON, "Is Override : " + GP.isDebugFlag(GP.eDebugFlag.IsOverrideCompRate), eItemType.Normal);
			DrawItem((int)Item.R_Rate, "R Rate " + GP.Debug_CompRate_R + "%", eItemType.Default);
			DrawItem((int)Item.G_Rate, "G Rate " + GP.Debug_CompRate_G + "%", eItemType.Default);
			DrawItem((int)Item.B_Rate, "B Rate " + GP.Debug_CompRate_B + "%", eItemType.Default);
		}

		public override void OnExecute()
		{
			// Reads the flag first and then switches it to the opposite state.
			if(IsPressCenterButton((int)Item.IsOverrideON))
			{
				if(GP.isDebugFlag(GP.eDebugFlag.IsOverrideCompRate))
				{
					GP.offDebugFlag(GP.eDebugFlag.IsOverrideCompRate);
				}
				else
				{
					GP.onDebugFlag(GP.eDebugFlag.IsOverrideCompRate);
				}
			}

			// The range of 0 to 100 matches the percentage shown in OnDraw.
			GP.Debug_CompRate_R =  (int)Vary((int)Item.R_Rate, GP.Debug_CompRate_R, 1, 0, 100);
			GP.Debug_CompRate_G =  (int)Vary((int)Item.G_Rate, GP.Debug_CompRate_G, 1, 0, 100);
			GP.Debug_CompRate_B =  (int)Vary((int)Item.B_Rate, GP.Debug_CompRate_B, 1, 0, 100);
		}
	}
}
