/*
 * Button that shows the large view of the card given by CardID through StaticUI. A click is
 * ignored while a showing is running or when GP has no data for the card. Otherwise a coroutine
 * opens the big-card menu, plays pattern 1 for a level-1 card with the default limit level and no
 * experience, closes the menu and clears the busy flag.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Game/ASB/ASB Gacha OpenGachaCardBig")]
public class ASB_OpenCardBig : ASB_CardParts {
	private bool is_playing_ = false;

	protected void Start()
	{
		NGUILibs.registerButtonMsgNGUI(gameObject, gameObject, "onClick", UIButtonMessage.Trigger.OnClick);
	}

	void onClick(GameObject obj)
	{
		if(!is_playing_)
		{
			Param.Card.CardData data = null;
			if( GP.Instance.getCardData(CardID , out data ) )
			{

				StartCoroutine( openCardBig() );

				is_playing_ = true;
			}
		}
	}

	IEnumerator openCardBig()
	{
		Singleton<StaticUI>.Instance.openCardBigMenu();

		// A throwaway card record, so the view always shows the card's base state.
		Param.User.UserCard card = new Param.User.UserCard();
		card.card_id = CardID;
		card.lv = 1;
		card.limit_level = GP.Instance.getCardDefaultLimitLV(CardID);
		card.card_exp = 0;

		yield return StartCoroutine(Singleton<StaticUI>.Instance.CardBig.play_pattern1(card));

		Singleton<StaticUI>.Instance.closeCardBigMenu();


		is_playing_ = false;
	}
}
