/*
 * Debug page that grants one card at a chosen level and previews its stats. Card ID and level are
 * edited through stepped rows or found by name. Each change calls updateParams, which asks
 * GP.Instance.calcCardParam for attack and HP. Pressing Get sends the ID and level to the server
 * in the get coroutine, which holds is_sending_user_data_ until the reply.
 */
using Param.Card;
using System.Collections;
using UnityEngine;

public class DebugMenuGetCard : DebugMenuBase
{

		private bool is_sending_user_data_;

		private int card_id_;
		private int lv_;
		private int atk_;
		private int hp_;
		private string card_name = string.Empty;

		public string Name = "GetCard";

		private enum Item
		{
				Get,

				CardID,
				CardID_10,
				CardID_100,
				CardID_1000,
				CardID_10000,
				LV,
				LV_10,
				LV_100,

				ATK,
				HP,

				Name,
				Find,

				MAX,
		};


		public DebugMenuGetCard()
		{
		}

		IEnumerator Start()
		{
				// Defaults to card 1 at level 1; updateParams does nothing until the title screen
				// has been passed.
				card_id_ = 1;
				lv_=1;
				updateParams();

				yield return StartCoroutine(Setup((int)Item.MAX, Name));
		}

		public override void OnDraw()
		{
				DrawItem((int)Item.Get, "Get! : " + GP.getCardName(card_id_), eItemType.unchangible);

				DrawItem((int)Item.HP, "Hp : " + hp_, eItemType.unchangible);
				DrawItem((int)Item.ATK, "Atk : " + atk_, eItemType.unchangible);

				DrawItem((int)Item.CardID, "CardID : " + card_id_, eItemType.changible);
				DrawItem((int)Item.CardID_10, "CardID10 : " + card_id_, eItemType.changible);
				DrawItem((int)Item.CardID_100, "CardID100 : " + card_id_, eItemType.changible);
				DrawItem((int)Item.CardID_1000, "CardID1000 : " + card_id_, eItemType.changible);
				DrawItem((int)Item.CardID_10000, "CardID10000 : " + card_id_, eItemType.changible);

				DrawItem((int)Item.LV, "LV : " + lv_, eItemType.changible);
				DrawItem((int)Item.LV_10, "LV10 : " + lv_, eItemType.changible);
				DrawItem((int)Item.LV_100, "LV100 : " + lv_, eItemType.changible);

				DrawItem((int)Item.Name, card_name, eItemType.writable);
				DrawItem((int)Item.Find, "Find", eItemType.unchangible);
		}

		public override void OnExecute()
		{
				// Editing runs in the else branch, so it keeps working during a send; only a new
				// Get is blocked.
				if (false == is_sending_user_data_ && IsPressCenterButton((int)Item.Get) )
				{
						StartCoroutine(get(card_id_,lv_));
				}
				else
				{
						card_name = VaryString((int)Item.Name, card_name);

						if (IsPressCenterButton((int)Item.Find))
						{
								// Linear scan of IDs 0 to 9999 for the first existing card whose
								// name contains the text; an empty text matches the first existing
								// card, and the level is kept.
								for (int i = 0; i < 10000; ++i)
								{
										CardData dat = null;
										if (GP.Instance.getCardData(i, out dat))
										{
												if (GP.getCardName(i).Contains(card_name))
												{
														card_id_ = i;
														updateParams();
														// Returning here skips this frame's stepped edits.
														return;
												}
										}
								}

						}

						int card_id = card_id_;

						// All five rows adjust the same ID with step sizes from 1 to 10000,
						// limited to 1..100000.
						card_id_ = (int)Vary((int)Item.CardID, card_id_, 1, 1, 100000);
						card_id_ = (int)Vary((int)Item.CardID_10, card_id_, 10, 1, 100000);
						card_id_ = (int)Vary((int)Item.CardID_100, card_id_, 100, 1, 100000);
						card_id_ = (int)Vary((int)Item.CardID_1000, card_id_, 1000, 1, 100000);
						card_id_ = (int)Vary((int)Item.CardID_10000, card_id_, 10000, 1, 100000);

						int lv = lv_;
						lv_ = (int)Vary((int)Item.LV, lv_, 1, 1, 100);
						lv_ = (int)Vary((int)Item.LV_10, lv_, 10, 1, 100);
						lv_ = (int)Vary((int)Item.LV_100, lv_, 100, 1, 100);

						// Stats are recalculated only when the ID or level actually changed.
						if ( card_id_ != card_id || lv != lv_ )
						{
								updateParams();
						}
				}

		}

		private void updateParams()
		{

				if (SceneBase.Next == SceneBase.eScene.None || SceneBase.Next == SceneBase.eScene.Loading)
				{
						return;
				}

				if (GP.Instance != null)
				{
						// A null result leaves 0 attack and 0 HP on screen.
						CardData dat = GP.Instance.calcCardParam(card_id_, lv_, null);
						if (dat != null)
						{
								atk_ = dat.atk;
								hp_ = dat.hp;
						}
						else
						{
								atk_ = 0;
								hp_ = 0;
						}
				}

		}





		IEnumerator get(int card_id, int lv )
		{
				is_sending_user_data_ = true;

				yield return StartCoroutine(NetworkUtility.sendDebugGetCardAndSetLV(card_id, lv));

				is_sending_user_data_ = false;
		}
}
