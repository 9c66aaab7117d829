using UnityEngine;
using System.Collections;

/// <summary>
/// Picks one of the user's cards of a kind (the ids given) to put into the card list's pocket:
/// the user's list is opened, a tap picks the card, and the main menu's OK button is enabled
/// once one is picked.
/// </summary>
public class Menu_CardListUnitSelect : MonoBehaviour {

	/// <summary>
	/// The picked card; null until one is tapped.
	/// </summary>
	public CardMenu.CardData select_card_;

	private int[] user_card_ids_;

	public IEnumerator setup(int[] user_card_ids)
	{
		user_card_ids_ = user_card_ids;
		select_card_ = null;
		yield return StartCoroutine(Singleton<StaticUI>.Instance.setupHaveCards());
		StaticUI.Menu_CardCtrl.OnTapCB += onTapCard;
	}

	private void OnDestroy()
	{
		if(Singleton<StaticUI>.Instance != null && StaticUI.Menu_CardCtrl != null)
		{
			StaticUI.Menu_CardCtrl.OnTapCB -= onTapCard;
		}
	}

	private void onTapCard(CardMenu.CardData card)
	{
		if(card.user_card == null || user_card_ids_ == null)
		{
			return;
		}
		if(System.Array.IndexOf(user_card_ids_, card.user_card.user_card_id) < 0)
		{
			return;
		}
		Sound.Instance.playSE(Sound.eSERoot.SE001);
		select_card_ = card;
		Singleton<StaticUI>.Instance.MainMenu.setEnableButton(Menu_Main.eBtn.OK, true);
	}
}
