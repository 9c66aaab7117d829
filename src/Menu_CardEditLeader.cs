using UnityEngine;
using System.Collections;

/// <summary>
/// Leader change of one deck: the leader is shown on top of the user's card list; a tap on a
/// listed card makes it the leader in the user data (sent when the card menu closes), and
/// "BTN_LeaderBack" returns to the deck list.
/// </summary>
public class Menu_CardEditLeader : MonoBehaviour {

	private Param.User.User user_;
	private Param.Common.eDeckType deck_type_;
	private Transform leader_locator_;
	private EditCard leader_card_;
	private UILabel name_;

	private void Awake()
	{
		Transform t = transform;
		leader_locator_ = Libs.getChildGameObject(t, "leader").transform;
		name_ = Libs.getChildComponent<UILabel>(t, "leader_name");
		NGUILibs.registerButtonMsgNGUI(Libs.getChildGameObject(t, "BTN_LeaderBack"), gameObject, "onClickBack", UIButtonMessage.Trigger.OnClick);
	}

	public IEnumerator setup(Param.User.User user, Param.Common.eDeckType deck_type)
	{
		user_ = user;
		deck_type_ = deck_type;
		yield return StartCoroutine(Singleton<StaticUI>.Instance.setupHaveCards());
		StaticUI.Menu_CardCtrl.OnTapCB += onTapCard;
		StaticUI.Instance.MainMenu.OnClick += onClickBottomBtn;
		updateLeader();
	}

	private void OnDestroy()
	{
		if(Singleton<StaticUI>.Instance != null && StaticUI.Menu_CardCtrl != null)
		{
			StaticUI.Menu_CardCtrl.OnTapCB -= onTapCard;
		}
		if(Singleton<StaticUI>.Instance != null)
		{
			StaticUI.Instance.MainMenu.OnClick -= onClickBottomBtn;
		}
	}

	/// <summary>
	/// The bottom menu's OK ("Decide") acts as on the deck list: this menu and the card list
	/// close, then the card menu, which sends the changed decks.
	/// </summary>
	private void onClickBottomBtn(int idx)
	{
		decide(StaticUI.eCardMenu.LeaderChange, idx);
	}

	/// <summary>
	/// The bottom menu's OK on a change menu (leader or member): the menu and the card list close,
	/// then the card menu.
	/// </summary>
	internal static void decide(StaticUI.eCardMenu menu, int idx)
	{
		if(idx != (int)Menu_Main.eBtn.OK || StaticUI.Instance.CloseCardMenuCB == null)
		{
			return;
		}
		Singleton<StaticUI>.Instance.endHaveCards();
		StaticUI.Instance.destroyCardMenu(menu);
		StaticUI.Instance.CloseCardMenuCB(idx);
	}

	private void onTapCard(CardMenu.CardData card)
	{
		Param.User.UserDeck deck = user_.getDeck((int)deck_type_);
		if(deck == null || card.user_card == null)
		{
			return;
		}
		// A member of the deck can't also lead it.
		foreach(Param.User.UserDeckCard itr in deck.user_deck_card)
		{
			if(itr.user_card_id == card.user_card.user_card_id)
			{
				return;
			}
		}
		Sound.Instance.playSE(Sound.eSERoot.SE001);
		deck.user_deck_leader_card_id = card.user_card.user_card_id;
		updateLeader();
	}

	private void updateLeader()
	{
		if(leader_card_ != null)
		{
			Destroy(leader_card_.gameObject);
			leader_card_ = null;
		}
		Param.User.UserDeck deck = user_.getDeck((int)deck_type_);
		if(deck == null)
		{
			return;
		}
		Param.User.UserCard user_card = user_.getCard(deck.user_deck_leader_card_id);
		if(user_card == null)
		{
			return;
		}
		leader_card_ = Card.create<EditCard>(user_card.card_id, leader_locator_, ResourcesPath.eCardTexType.Small);
		leader_card_.setupEditCard(user_card, null, false);
		leader_card_.collider.enabled = false;
		if(name_ != null)
		{
			name_.text = GP.getCardName(user_card.card_id);
		}
	}

	private void onClickBack(GameObject obj)
	{
		CoroutinePlayer.Instance.StartCoroutine(backToDeckList(StaticUI.eCardMenu.LeaderChange, deck_type_));
	}

	/// <summary>
	/// Closes a change menu (leader or member) and the card list and opens the deck list again on
	/// the same deck; runs on CoroutinePlayer as the menu is destroyed on the way.
	/// </summary>
	internal static IEnumerator backToDeckList(StaticUI.eCardMenu menu, Param.Common.eDeckType deck_type)
	{
		yield return CoroutinePlayer.Instance.StartCoroutine(FadeSystem.Instance.fadeOut(FadeSystem.eType.Global));
		Singleton<StaticUI>.Instance.endHaveCards();
		StaticUI.Instance.destroyCardMenu(menu);
		StaticUI.Instance.createCardMenu(StaticUI.eCardMenu.Deck);
		StaticUI.Instance.CardDeckMenu.setup(GP.Instance.PlayerData, deck_type);
		yield return null;
		yield return CoroutinePlayer.Instance.StartCoroutine(FadeSystem.Instance.fadeIn(FadeSystem.eType.Global));
	}
}
