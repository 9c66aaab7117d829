/*
 * Debug page that sends one present to the user's present box with a chosen prize type, ID, source
 * type and source ID. OnExecute edits the four values only while no request is pending. Get starts
 * sendGetPresent, which posts the values and then refreshes the main menu.
 */
using System.Collections;

public class DebugMenuPresentBox : DebugMenuBase
{
		private bool is_sending_user_data_;

		private int type_;
		private int value_;
		private int get_root_;
		private int get_root_value_;

		public string Name = "PresentBox";

		private enum Item
		{
				Get,

				Type,
				Value,
				GetRoot,
				GetRootValue,

				MAX,
		};


		public DebugMenuPresentBox()
		{
		}

		IEnumerator Start()
		{
				// All four values start at 1, their lower limit.
				type_ = 1;
				value_ = 1;
				get_root_ = 1;
				get_root_value_ = 1;

				is_sending_user_data_ = false;

				yield return StartCoroutine(Setup((int)Item.MAX, Name));
		}

		public override void OnDraw()
		{
				DrawItem((int)Item.Get, "取得する", eItemType.unchangible);
				DrawItem((int)Item.Type, "タイプ : " + (Param.Common.ePresentPrizeType)type_);
				DrawItem((int)Item.Value, "ID : " + value_);
				DrawItem((int)Item.GetRoot, "入手経路 : " + (Param.Common.ePresentTextType)get_root_);
				DrawItem((int)Item.GetRootValue, "入手経路ＩＤ : " + get_root_value_);
		}

		public override void OnExecute()
		{
				if (false == is_sending_user_data_)
				{
						// Type 1..5 and source 1..16 are drawn as ePresentPrizeType and
						// ePresentTextType names.
						type_ = (int)Vary((int)Item.Type, type_, 1, 1, 5);
						value_ = (int)Vary((int)Item.Value, value_, 1, 1, 9999);
						get_root_ = (int)Vary((int)Item.GetRoot, get_root_, 1, 1, 16 );
						get_root_value_ = (int)Vary((int)Item.GetRootValue, get_root_value_, 1, 1, 9999);
						if (IsPressCenterButton((int)Item.Get))
						{
								// Set before the coroutine starts, so later frames block edits and
								// a second send.
								is_sending_user_data_ = true;
								StartCoroutine(sendGetPresent());
						}
				}
		}


		private IEnumerator sendGetPresent()
		{
			yield return StartCoroutine( NetworkUtility.sendDebugAddPresent(type_, value_, get_root_, get_root_value_) );
			is_sending_user_data_ = false;

			// The main menu is refreshed once the request returns and the flag is cleared.
			Singleton<StaticUI>.Instance.updateMainMenu();

			yield break;
		}
}
