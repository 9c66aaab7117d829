/*
 * Debug page that grants every card ID in an inclusive range in one server request. The minimum
 * and maximum are each edited through five stepped rows and then normalized so that 1 ≤ min ≤ max
 * ≤ 100000. Pressing Get passes both bounds to the get coroutine. It expands them into a list and
 * holds is_sending_user_data_ until the request finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DebugMenuGetCardRange : DebugMenuBase
{

		private bool is_sending_user_data_;

		private int card_id_min_;
		private int card_id_max_;
		private int lv_;

		public string Name = "GetCard_Range";

		private enum Item
		{
				Get,

				MinCardID,
				MinCardID_10,
				MinCardID_100,
				MinCardID_1000,
				MinCardID_10000,
				MaxCardID,
				MaxCardID_10,
				MaxCardID_100,
				MaxCardID_1000,
				MaxCardID_10000,

				MAX,
		};


		public DebugMenuGetCardRange()
		{
		}

		IEnumerator Start()
		{
				// Starts with the one-card range 1 to 1.
				card_id_min_ = 1;
				card_id_max_ = 1;
				
				yield return StartCoroutine(Setup((int)Item.MAX, Name));
		}

		public override void OnDraw()
		{
				DrawItem((int)Item.Get, "Get! : " + card_id_min_ + " ～ " + card_id_max_, eItemType.unchangible);

				DrawItem((int)Item.MinCardID, "MinCardID : " + card_id_min_, eItemType.changible);
				DrawItem((int)Item.MinCardID_10, "MinCardID10 : " + card_id_min_, eItemType.changible);
				DrawItem((int)Item.MinCardID_100, "MinCardID100 : " + card_id_min_, eItemType.changible);
				DrawItem((int)Item.MinCardID_1000, "MinCardID1000 : " + card_id_min_, eItemType.changible);
				DrawItem((int)Item.MinCardID_10000, "MinCardID10000 : " + card_id_min_, eItemType.changible);
				DrawItem((int)Item.MaxCardID, "MaxCardID : " + card_id_max_, eItemType.changible);
				DrawItem((int)Item.MaxCardID_10, "MaxCardID10 : " + card_id_max_, eItemType.changible);
				DrawItem((int)Item.MaxCardID_100, "MaxCardID100 : " + card_id_max_, eItemType.changible);
				DrawItem((int)Item.MaxCardID_1000, "MaxCardID1000 : " + card_id_max_, eItemType.changible);
				DrawItem((int)Item.MaxCardID_10000, "MaxCardID10000 : " + card_id_max_, eItemType.changible);
		}

		public override void OnExecute()
		{
				// Edits are skipped on the frame Get fires, but they still run while a send is in
				// progress.
				if (false == is_sending_user_data_ && IsPressCenterButton((int)Item.Get))
				{
						StartCoroutine(get(card_id_min_, card_id_max_));
				}
				else
				{

						card_id_min_ = (int)Vary((int)Item.MinCardID, card_id_min_, 1, 1, 100000);
						card_id_min_ = (int)Vary((int)Item.MinCardID_10, card_id_min_, 10, 1, 100000);
						card_id_min_ = (int)Vary((int)Item.MinCardID_100, card_id_min_, 100, 1, 100000);
						card_id_min_ = (int)Vary((int)Item.MinCardID_1000, card_id_min_, 1000, 1, 100000);
						card_id_min_ = (int)Vary((int)Item.MinCardID_10000, card_id_min_, 10000, 1, 100000);

						card_id_max_ = (int)Vary((int)Item.MaxCardID, card_id_max_, 1, 1, 100000);
						card_id_max_ = (int)Vary((int)Item.MaxCardID_10, card_id_max_, 10, 1, 100000);
						card_id_max_ = (int)Vary((int)Item.MaxCardID_100, card_id_max_, 100, 1, 100000);
						card_id_max_ = (int)Vary((int)Item.MaxCardID_1000, card_id_max_, 1000, 1, 100000);
						card_id_max_ = (int)Vary((int)Item.MaxCardID_10000, card_id_max_, 10000, 1, 100000);

						// Raising max keeps the range valid: a min of 50 with a max of 10 becomes
						// 50 to 50.
						if (card_id_min_ > card_id_max_)
						{
								card_id_max_ = card_id_min_;
						}

						// After the raise, these clamps hold min within 1..max and max within
						// min..100000.
						card_id_min_ = Mathf.Clamp(card_id_min_, 1, card_id_max_);
						card_id_max_ = Mathf.Clamp(card_id_max_, card_id_min_, 100000);

				}

		}





		IEnumerator get(int card_id_min,int card_id_max)
		{
				is_sending_user_data_ = true;

				List<int> cards = new List<int>();
				// Inclusive on both ends: 3 to 5 sends 3, 4 and 5, and the list can hold up to
				// 100000 IDs.
				for (int i = card_id_min; i <= card_id_max; ++i)
				{
						cards.Add(i);
				}

				// One request carries the whole range.
				yield return StartCoroutine(NetworkUtility.sendDebugAddCards(cards.ToArray()));

				is_sending_user_data_ = false;
		}

}
