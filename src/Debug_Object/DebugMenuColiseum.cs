/*
 * Debug page that asks the server to add a coliseum middle prize with an ID, type and state chosen
 * here. is_sending_user_data_ blocks further edits and sends while the request runs. It is cleared
 * once NetworkUtility's coroutine completes.
 */
using UnityEngine;
using System.Collections;

namespace Debug_Object
{
	public class DebugMenuColiseum : DebugMenuBase {

		public string Name = "Coliseum";

		bool is_sending_user_data_;

		int id_;
		int type_;
		int state_;

		enum Item
		{
			Get,
			ID,
			Type,
			State,
			MAX
		}

		// Use this for initialization
		IEnumerator Start ()
		{
			id_ = 0;
			// Starting values. A type of 1 is the lowest value Vary allows below.
			type_ = 1;
			state_ = 1;
			is_sending_user_data_ = false;
			yield return StartCoroutine(Setup((int)Item.MAX, Name));
		}

		public override void OnDraw()
		{
			DrawItem((int)Item.Get, "取得する", eItemType.Normal);
			DrawItem((int)Item.ID, "ID : " + id_);
			DrawItem((int)Item.Type, "タイプ : " + (Param.Common.eColiseumType)type_);
			DrawItem((int)Item.State, "ステート: " + (Param.Common.eMiddlePrizeStateType)state_ );
		}
		
		public override void OnExecute()
		{
			if(is_sending_user_data_ == false)
			{
				id_ = (int)Vary((int)Item.ID, id_, 1, 1, 9999);
				type_ = (int)Vary((int)Item.Type, type_, 1, 1, 5);
				state_ = (int)Vary((int)Item.State, state_, 1, 0, 3);
				if(IsPressCenterButton((int)Item.Get))
				{
					is_sending_user_data_ = true;
					StartCoroutine(send());
				}
			}
		}


		IEnumerator send()
		{
			yield return StartCoroutine(NetworkUtility.sendDebugAddColliseumMiddlePrize(id_, type_ , state_));

			is_sending_user_data_ = false;
		}
	}
}
