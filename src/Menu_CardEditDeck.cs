using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Deck edit of CardManager.LastSelectDeck in two modes: Leader (a tapped card of the user's
/// list becomes the leader) and Deck (a tapped card goes into the first free slot, or out when
/// it is a member). Edits go into a copy of the player, read back with getEditPlayerParameter.
/// </summary>
public class Menu_CardEditDeck : MonoBehaviour {

	public enum eMode
	{
		Deck,
		Leader,

		MAX,
	}

	private eMode mode_;
	private Param.User.User edit_user_;
	private GameObject[] mode_roots_;
	private Transform leader_locator_;
	private List<Transform> locators_ = new List<Transform>();
	private List<EditCard> cards_ = new List<EditCard>();

	private void Awake()
	{
		Transform t = transform;
		mode_roots_ = new GameObject[(int)eMode.MAX];
		mode_roots_[(int)eMode.Deck] = Libs.getChildGameObject(t, "deck");
		mode_roots_[(int)eMode.Leader] = Libs.getChildGameObject(t, "leader");
		leader_locator_ = Libs.getChildGameObject(t, "leader/locator").transform;
		for(int i = 0;i < AppliConstants.DECK_CARD_NUM;i++)
		{
			locators_.Add(Libs.getChildGameObject(t, "deck/member_" + i.ToString("00")).transform);
		}
	}

	/// <summary>
	/// Switches the mode. The copy of the player is taken when the leader step starts afresh;
	/// coming back from the deck step by cancel (is_last_cancel) keeps the edits so far.
	/// </summary>
	public IEnumerator setMode(eMode mode, bool is_last_cancel, bool is_anim)
	{
		if(edit_user_ == null || (mode == eMode.Leader && !is_last_cancel))
		{
			edit_user_ = MemoryUtil.DeepCopy<Param.User.User>(GP.Instance.PlayerData);
		}
		mode_ = mode;
		for(int i = 0;i < (int)eMode.MAX;i++)
		{
			Libs.SetActive(mode_roots_[i], i == (int)mode);
		}
		if(Singleton<StaticUI>.Instance != null && StaticUI.Menu_CardCtrl != null)
		{
			StaticUI.Menu_CardCtrl.OnTapCB -= onTapCard;
			StaticUI.Menu_CardCtrl.OnTapCB += onTapCard;
		}
		updateCards();
		if(is_anim)
		{
			UITweener[] tweens = mode_roots_[(int)mode].GetComponentsInChildren<UITweener>(true);
			yield return StartCoroutine(NGUILibs.playTween(tweens, 0));
		}
		yield break;
	}

	public Param.User.User getEditPlayerParameter()
	{
		return edit_user_;
	}

	private void OnDestroy()
	{
		if(Singleton<StaticUI>.Instance != null && StaticUI.Menu_CardCtrl != null)
		{
			StaticUI.Menu_CardCtrl.OnTapCB -= onTapCard;
		}
	}

	private Param.User.UserDeck getDeck()
	{
		return edit_user_.getDeck((int)Singleton<CardManager>.Instance.LastSelectDeck);
	}

	private void onTapCard(CardMenu.CardData card)
	{
		Param.User.UserDeck deck = getDeck();
		if(deck == null || card.user_card == null)
		{
			return;
		}
		int id = card.user_card.user_card_id;
		Param.User.UserDeckCard member = null;
		Param.User.UserDeckCard free = null;
		foreach(Param.User.UserDeckCard itr in deck.user_deck_card)
		{
			if(itr.user_card_id == id)
			{
				member = itr;
			}
			if(free == null && edit_user_.getCard(itr.user_card_id) == null)
			{
				free = itr;
			}
		}
		switch(mode_)
		{
		case eMode.Leader:
			if(member != null)
			{
				return;
			}
			deck.user_deck_leader_card_id = id;
			break;
		case eMode.Deck:
			if(deck.user_deck_leader_card_id == id)
			{
				return;
			}
			if(member != null)
			{
				member.user_card_id = 0;
			}
			else if(free != null)
			{
				free.user_card_id = id;
			}
			else
			{
				return;
			}
			break;
		}
		Sound.Instance.playSE(Sound.eSERoot.SE001);
		updateCards();
	}

	private void updateCards()
	{
		foreach(EditCard itr in cards_)
		{
			if(itr != null)
			{
				Destroy(itr.gameObject);
			}
		}
		cards_.Clear();
		Param.User.UserDeck deck = getDeck();
		if(deck == null)
		{
			return;
		}
		createCard(deck.user_deck_leader_card_id, leader_locator_);
		for(int i = 0;i < deck.user_deck_card.Length && i < locators_.Count;i++)
		{
			createCard(deck.user_deck_card[i].user_card_id, locators_[i]);
		}
	}

	private void createCard(int user_card_id, Transform locator)
	{
		Param.User.UserCard user_card = edit_user_.getCard(user_card_id);
		if(user_card == null)
		{
			return;
		}
		EditCard card = Card.create<EditCard>(user_card.card_id, locator, ResourcesPath.eCardTexType.Small);
		card.setupEditCard(user_card, null, false);
		card.collider.enabled = false;
		cards_.Add(card);
	}
}
