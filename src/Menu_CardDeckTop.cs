/*
 * Builds the deck overview screen. setup creates one DeckCardMenu per deck type except None, each
 * with a DeckParam of HP/ATK/SP/Cost totals from GP and card instances parented to the same shared
 * locators, so showing a deck means hiding the previous one. A checkbox click maps the box to a
 * deck type, refreshes the stat labels through DeckMenu and swaps the visible cards. The buttons
 * open the copy dialog, or run fading coroutines that replace this menu with the leader-change or
 * member-change menu through StaticUI. Awake must run before setup, because setup reads the
 * locators, labels and checkboxes that Awake collects.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Param;
using Param.User;
using Param.Card;
using Param.GetCard;
using Param.Common;
using Tutorial;

public class Menu_CardDeckTop : MonoBehaviour {
	/// <summary>
	/// Holds one deck's totals as they were at the last update call; the values do not follow later
	/// changes to the user's deck until update is called again.
	/// </summary>
	private class DeckParam {
		public eDeckType DeckType;
		public UserDeck Deck;

		public int HP;
		public int ATK;
		public int SP;
		public int Cost;

		public DeckParam(eDeckType deckType, User user) {
			DeckType = deckType;
			update(user);
		}

		/// <summary>
		/// Reads the deck by casting DeckType to its int slot, then recomputes all four totals;
		/// onClickCopyDeck calls this after a copy so the stats match the new contents.
		/// </summary>
		public void update(User user) {
			Deck = user.getDeck((int)DeckType);
			int hp = 0, atk = 0;
			// calcDeckParam writes the HP and ATK totals back through the ref locals, which are
			// copied into the fields only after all the calls.
			GP.Instance.calcDeckParam(user, Deck.user_deck_id, ref hp, ref atk, GP.Instance.ComplateRateFactions);
			Cost = GP.Instance.getSumDeckCost(user, Deck.user_deck_id);
			SP = GP.Instance.getDeckSP(user, Deck.user_deck_id);

			HP = hp;
			ATK = atk;
		}
	}

	/// <summary>
	/// Holds the card objects for one deck: member i sits under MemberLocators[i] and the leader
	/// sits under LeaderLocator.
	/// </summary>
	private class DeckCardMenu {
		public enum eMemberLocator : int {
			Member1 = 0,
			Member2,
			Member3,
			Member4,
			Member5,
			Member6,
			Member7,
			Member8,
			Member9,

			MAX,
		};

		public Transform[] MemberLocators;
		public Transform LeaderLocator;

		public DeckParam Parameter;
		public List<EditCard> CardList;
		public EditCard LeaderCard;

		public DeckCardMenu(DeckParam param, Transform[] memberLocators, Transform leaderLocator, bool bActive) {
			Parameter = param;
			CardList = new List<EditCard>();

			if (memberLocators != null) {
				MemberLocators = memberLocators;
				for (int i = 0; i < memberLocators.Length; i++) {
					// The deck's card list is indexed by locator position, so it needs at least
					// memberLocators.Length entries (nine with the array built in Awake).
					EditCard card = createEditCard(param.Deck.user_deck_card[i].user_card_id, memberLocators[i], false);
					CardList.Add(card);
				}
			}

			if (leaderLocator != null) {
				LeaderLocator = leaderLocator;
				LeaderCard = createEditCard(param.Deck.user_deck_leader_card_id, leaderLocator, false);
			}

			// setup passes false for every deck, so all cards start hidden until DeckMenu or
			// setActiveDeck shows one.
			setActive(bActive);
		}

		/// <summary>
		/// Destroys the member card objects and builds them again from Parameter.Deck, so call
		/// Parameter.update first or the old contents are rebuilt.
		/// </summary>
		public void recreate() {
			for (int i = 0; i < CardList.Count; i++) {
				if (CardList[i].gameObject != null) {
					GameObject.Destroy(CardList[i].gameObject);
				}
			}
			// The list is emptied after the objects are destroyed so it holds only the new cards.
			CardList.Clear();

			if (MemberLocators != null) {
				for (int i = 0; i < MemberLocators.Length; i++) {
					EditCard card = createEditCard(Parameter.Deck.user_deck_card[i].user_card_id, MemberLocators[i], false);
					CardList.Add(card);
				}
			}

			if (LeaderLocator != null) {
				LeaderCard = createEditCard(Parameter.Deck.user_deck_leader_card_id, LeaderLocator, false);
			}
		}

		public void setActive(bool bActive) {
			if (LeaderCard != null) {
				LeaderCard.gameObject.SetActive(bActive);
			}
			if (CardList != null) {
				foreach (EditCard card in CardList) {
					card.gameObject.SetActive(bActive);
				}
			}
		}
	};

	/// <summary>
	/// Writes the selected deck's totals into the four stat labels and shows that deck's cards; it
	/// does not hide other decks, which setActiveDeck handles.
	/// </summary>
	private class DeckMenu {
		public enum eLabel : int {
			HP = 0,
			ATK,
			SP,
			Cost,

			MAX,
		};

		public UILabel[] Labels;
		public DeckCardMenu[] CardMenus;

		public DeckMenu(eDeckType deckType, UILabel[] labels, DeckCardMenu[] cardMenus) {
			Labels = labels;

			// cardMenus is indexed by the deck type's int value; setup leaves the None slot null,
			// so deckType must be a real deck.
			DeckCardMenu cms = cardMenus[(int)deckType];
			CardMenus = cardMenus;

			DeckParam ps = cms.Parameter;
			cms.setActive(true);

			// Label i gets the stat of the same eLabel value, so labels must be ordered HP, ATK,
			// SP, Cost with eLabel.MAX entries, as Awake builds them.
			for (int i = 0; i < (int)eLabel.MAX; i++) {
				string buf = string.Empty;
				switch ((eLabel)i) {
					case eLabel.ATK:
						buf = ps.ATK.ToString();
						break;
					case eLabel.Cost:
						buf = ps.Cost.ToString();
						break;
					case eLabel.HP:
						buf = ps.HP.ToString();
						break;
					case eLabel.SP:
						buf = ps.SP.ToString();
						break;
				}

				labels[i].text = buf;
			}
		}

		/// <summary>
		/// Does the same work as the constructor on the existing menu; clickCheckBox calls it each
		/// time a checkbox is switched on.
		/// </summary>
		public void DeckMenuUpdate(eDeckType deckType, UILabel[] labels, DeckCardMenu[] cardMenus) {
			Labels = labels;

			DeckCardMenu cms = cardMenus[(int)deckType];
			CardMenus = cardMenus;

			DeckParam ps = cms.Parameter;
			cms.setActive(true);

			for (int i = 0; i < (int)eLabel.MAX; i++) {
				string buf = string.Empty;
				switch ((eLabel)i) {
				case eLabel.ATK:
					buf = ps.ATK.ToString();
					break;
				case eLabel.Cost:
					buf = ps.Cost.ToString();
					break;
				case eLabel.HP:
					buf = ps.HP.ToString();
					break;
				case eLabel.SP:
					buf = ps.SP.ToString();
					break;
				}

				labels[i].text = buf;
			}
		}
	}

	/// <summary>
	/// Indices into buttons_; OnClickButton casts the matched index back to this enum.
	/// </summary>
	public enum eBtn : int {
		Copy = 0,
		LeaderChange,
		MemberChange,

		MAX,
	};

	/// <summary>
	/// Indices into checkBoxs_; Awake also builds each handler name from these enum names, so
	/// renaming a member means renaming its OnClickCheckBox handler.
	/// </summary>
	public enum eCheckBox : int {
		Quest = 0,
		Coliseum,
		ColiseumSP,
		FreeBattle,
		FriendBattle,


		MAX,
	};


	/// <summary>
	/// The deck whose cards are shown; setActiveDeck hides it before switching, and the sub-menus
	/// receive it as the deck to edit.
	/// </summary>
	private eDeckType currentDeckType_;
	private UIButton[] buttons_;
	private UICheckbox[] checkBoxs_;
	private Transform[] locators_;
	private Transform leaderLoactor_;

	private UILabel[] labels_;

	private DeckMenu menu_;
	private DeckCardMenu[] cardMenus_;

	/// <summary>
	/// Looks the card id up in PlayerData, creates a small-texture EditCard under parent and turns
	/// off its collider, so cards on this screen take no touches.
	/// </summary>
	private static EditCard createEditCard(int user_card_id, Transform parent, bool favo_enable) {
		UserCard user_card = GP.Instance.PlayerData.getCard(user_card_id);
		EditCard card = Card.create<EditCard>(user_card.card_id, parent, ResourcesPath.eCardTexType.Small);

		card.setupEditCard(user_card, null, favo_enable);
		card.collider.enabled = false;
		return card;
	}

	public void isEnableBtn( eBtn btn, bool isEnable ){
		buttons_[(int)btn].isEnabled = isEnable;
	}
	public void isEnableCheckBox(eCheckBox check_box, bool isEnable){
		// Only the collider is switched off, so the checkbox stays visible but ignores clicks.
		checkBoxs_[(int)check_box].collider.enabled = isEnable;
	}

	// Use this for initialization
	void Awake () {
		Transform tf = transform;
		// Two different transforms named "teamselect" are used: main_view is the child of this
		// object, and team_select is the child of the same name inside main_view.
		Transform main_view = tf.FindChild("teamselect");
		Transform cards_view = main_view.FindChild("cards");
		Transform detail_view = main_view.FindChild("detail");
		Transform team_select = main_view.FindChild("teamselect");

		const int button_scale = (int)eBtn.MAX;
		buttons_ = new UIButton[button_scale];
		buttons_[(int)eBtn.Copy] = Libs.getChildComponent<UIButton>(main_view, "BTN_copy");
		buttons_[(int)eBtn.LeaderChange] = Libs.getChildComponent<UIButton>(main_view, "BTN_leaderchange");
		buttons_[(int)eBtn.MemberChange] = Libs.getChildComponent<UIButton>(main_view, "BTN_memberchange");

		foreach (UIButton b in buttons_) {
			// Every button sends OnClickButton with its own GameObject, which OnClickButton
			// matches back to an eBtn index.
			NGUILibs.registerButtonMsgNGUI(b.gameObject, gameObject, "OnClickButton", UIButtonMessage.Trigger.OnClick);
		}

		const int check_box_scale = (int)eCheckBox.MAX;
		checkBoxs_ = new UICheckbox[check_box_scale];
		checkBoxs_[(int)eCheckBox.Coliseum] = Libs.getChildComponent<UICheckbox>(team_select, "BTN_team_coliseum");
		checkBoxs_[(int)eCheckBox.ColiseumSP] = Libs.getChildComponent<UICheckbox>(team_select, "BTN_team_special");
		checkBoxs_[(int)eCheckBox.FreeBattle] = Libs.getChildComponent<UICheckbox>(team_select, "BTN_team_free");
		checkBoxs_[(int)eCheckBox.FriendBattle] = Libs.getChildComponent<UICheckbox>(team_select, "BTN_team_friend");
		checkBoxs_[(int)eCheckBox.Quest] = Libs.getChildComponent<UICheckbox>(team_select, "BTN_team_quest");
		// Each handler name is built from the enum name; for example, i = 2 gives
		// "OnClickCheckBoxColiseumSP". Every slot must be assigned above, or this loop fails on a
		// null entry.
		for( int i = 0; i < check_box_scale; ++i ) {
			UICheckbox cBox = checkBoxs_[i];
			cBox.eventReceiver = gameObject;
			cBox.functionName = "OnClickCheckBox" + ((eCheckBox)i).ToString();
		}


		//card
		locators_ = new Transform[9];
		// Children whose name contains "card" are locators. One that also contains "leader"
		// becomes the leader locator. For the rest, the single character after the first
		// underscore is the slot: "card_3" reads '3' and fills locators_[2]. A name with no
		// underscore reads its first character 'c', which does not parse, so it is skipped. Slots
		// must use digits 1-9 to fit the nine-element array.
		for (int i = 0; i < cards_view.childCount; i++) {
			Transform tChild = cards_view.GetChild(i);

			string name = tChild.name;
			if (!name.Contains("card")) {
				continue;
			}

			if (name.Contains("leader")) {
				leaderLoactor_ = tChild;
				continue;
			}

			int idx = 1;
			if (Int32.TryParse(name.Substring(name.IndexOf("_") + 1, 1), out idx)) {
				locators_[idx - 1] = tChild;
			}
		}

		//Label
		labels_ = new UILabel[(int)DeckMenu.eLabel.MAX];
		// Each label is looked up by its child path under the detail view, in the same index order
		// that DeckMenu writes to.
		for (int i = 0; i < (int)DeckMenu.eLabel.MAX; i++) {
			switch ((DeckMenu.eLabel)i) {
				case DeckMenu.eLabel.ATK:
					labels_[(int)DeckMenu.eLabel.ATK] = Libs.getChildComponent<UILabel>(detail_view, "atk/atk");
					break;
				case DeckMenu.eLabel.HP:
					labels_[(int)DeckMenu.eLabel.HP] = Libs.getChildComponent<UILabel>(detail_view, "hp/hp");
					break;
				case DeckMenu.eLabel.SP:
					labels_[(int)DeckMenu.eLabel.SP] = Libs.getChildComponent<UILabel>(detail_view, "sp/sp");
					break;
				case DeckMenu.eLabel.Cost:
					labels_[(int)DeckMenu.eLabel.Cost] = Libs.getChildComponent<UILabel>(detail_view, "usecost/use_cost");
					break;
			}
		}
	}

	void OnDestroy() {
		// Removes the handler that setup added, so MainMenu stops calling into a destroyed menu.
		StaticUI.Instance.MainMenu.OnClick -= onClickBottomBtn;
	}

	// Use this for initialization
	public void setup(User user, eDeckType deckType) {
		StaticUI.Instance.MainMenu.OnClick += onClickBottomBtn;
		StaticUI.Instance.Setup(StaticUI.Type.CardTop);

		// The array is indexed by deck type; the None slot is skipped and stays null.
		cardMenus_ = new DeckCardMenu[(int)eDeckType.MAX];
		for (int i = 0; i < (int)eDeckType.MAX; i++) {
			eDeckType edt = (eDeckType)i;
			if (edt == eDeckType.None) {
				continue;
			}

			DeckParam param = new DeckParam(edt, user);
			// Every deck uses the same locators_ and leader locator, so their cards overlap under
			// the same transforms and all start hidden.
			cardMenus_[i] = new DeckCardMenu(param, locators_, leaderLoactor_, false);
		}

		menu_ = new DeckMenu(deckType, labels_, cardMenus_);
		currentDeckType_ = deckType;
		// Selects the checkbox matching the starting deck; castCheckBoxType maps types it does not
		// list to the Quest box.
		checkBoxs_[(int)castCheckBoxType(currentDeckType_)].isChecked = true;
		NGUILibs.updateAllWidgetNGUI(transform);
	}

	/// <summary>
	/// Hides the current deck first, then shows the new one. If both are the same deck, that order
	/// leaves it visible.
	/// </summary>
	public void setActiveDeck(eDeckType deckType) {
		menu_.CardMenus[(int)currentDeckType_].setActive(false);
		menu_.CardMenus[(int)deckType].setActive(true);
		currentDeckType_ = deckType;
	}

	private void onClickBottomBtn(int idx) {
		// Main menu clicks are forwarded only when a close callback has been set.
		if (StaticUI.Instance.CloseCardMenuCB == null) {
			return;
		}

		StaticUI.Instance.CloseCardMenuCB(idx);
	}

	/// <summary>
	/// Unchecks every other box and re-enables every collider, then disables the selected box's
	/// collider so it cannot be clicked off again.
	/// </summary>
	private void updateCheckBox( eCheckBox currentIdx ){
		for( int i = 0; i < checkBoxs_.Length; ++i ) {
			if( i != (int)currentIdx ) {
				checkBoxs_[i].isChecked = false;
			}
			checkBoxs_[i].collider.enabled = true;
		}
		checkBoxs_[(int)currentIdx].collider.enabled = false;
	}
	private void OnClickCheckBoxQuest(bool bActive) {
		clickCheckBox(bActive, eCheckBox.Quest);
	}

	private void OnClickCheckBoxColiseum(bool bActive) {
		clickCheckBox(bActive, eCheckBox.Coliseum);
	}

	private void OnClickCheckBoxFreeBattle(bool bActive) {
		clickCheckBox(bActive, eCheckBox.FreeBattle);
	}

	private void OnClickCheckBoxFriendBattle(bool bActive) {
		clickCheckBox(bActive, eCheckBox.FriendBattle);
	}

	private void OnClickCheckBoxColiseumSP(bool bActive) {
		clickCheckBox(bActive, eCheckBox.ColiseumSP);
	}

	/// <summary>
	/// Handles only a box being switched on; calls for a box turning off return at once. The labels
	/// and cards are updated before the checkbox state.
	/// </summary>
	private void clickCheckBox(bool bActive, eCheckBox checkBox) {
		if (!bActive) {
			return;
		}
		
		eDeckType deckType = castDeckType(checkBox);
		menu_.DeckMenuUpdate(deckType, labels_, cardMenus_);
		setActiveDeck(deckType);
		updateCheckBox(checkBox);
	}
	
	/// <summary>
	/// Finds the button that sent the message by comparing GameObjects, skips null slots and stops
	/// at the first match.
	/// </summary>
	private void OnClickButton(GameObject obj) {
		const int max = (int)eBtn.MAX;
		for (int i = 0; i < max; ++i) {
			UIButton button = buttons_[i];
			if (null == button) continue;
			if (button.gameObject == obj) {
				switch ((eBtn)i) {
					case eBtn.Copy:
						openCopyDialog();
						break;
					case eBtn.LeaderChange:
						CoroutinePlayer.Instance.StartCoroutine(openLeaderChange());
						break;
					case eBtn.MemberChange:
						CoroutinePlayer.Instance.StartCoroutine(openMemverChange());
						break;
				}
				return;
			}
		}
	}

	/// <summary>
	/// FriendBattle is never returned here, and any unlisted deck type falls back to the Quest box.
	/// </summary>
	private eCheckBox castCheckBoxType(eDeckType deckType) {
		switch (deckType) {
			case eDeckType.Coliseum:
				return eCheckBox.Coliseum;
			case eDeckType.ColiseumSP:
				return eCheckBox.ColiseumSP;
			case eDeckType.FreeBattle:
				return eCheckBox.FreeBattle;
			case eDeckType.Quest:
				return eCheckBox.Quest;
		}

		return eCheckBox.Quest;

	}

	/// <summary>
	/// The FreeBattle and FriendBattle boxes both map to the FreeBattle deck, so both show the same
	/// cards; unlisted boxes give Invalid.
	/// </summary>
	private eDeckType castDeckType(eCheckBox checkBox) {
		switch ( checkBox) {
			case eCheckBox.Coliseum :
				return eDeckType.Coliseum;
			case eCheckBox.ColiseumSP :
				return eDeckType.ColiseumSP;
			case eCheckBox.FreeBattle :
			case eCheckBox.FriendBattle :
				return eDeckType.FreeBattle;
			case eCheckBox.Quest :
				return eDeckType.Quest;
		}

		return eDeckType.Invalid;
	}

	/// <summary>
	/// Fades out and shows the connecting overlay, swaps the Deck menu for the LeaderChange menu,
	/// waits for its setup, then fades back in. It runs on CoroutinePlayer, so it is not tied to
	/// this component's lifetime. If one-shot tutorial 0 is not done yet, input stays off through
	/// the transition and comes back on one second after the fade, just before the tutorial event;
	/// IsUpdateOK stays false until that event ends.
	/// </summary>
	private IEnumerator openLeaderChange() {
		yield return CoroutinePlayer.Instance.StartCoroutine(FadeSystem.Instance.fadeOut(FadeSystem.eType.Global));
		if (!GP.Instance.localSaveData.isAlreadyOneShotTutorial(0)) {
			Input.enable = false;
		}
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);

		yield return null;
		StaticUI.Instance.destroyCardMenu(StaticUI.eCardMenu.Deck);
		StaticUI.Instance.createCardMenu(StaticUI.eCardMenu.LeaderChange);

		yield return CoroutinePlayer.Instance.StartCoroutine(StaticUI.Instance.CardLeaderChange.setup(GP.Instance.PlayerData, currentDeckType_));
		yield return null;
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
		yield return CoroutinePlayer.Instance.StartCoroutine(FadeSystem.Instance.fadeIn(FadeSystem.eType.Global));
		
		if (!GP.Instance.localSaveData.isAlreadyOneShotTutorial(0)) {
			StaticUI.Menu_CardCtrl.IsUpdateOK = false;
			yield return new WaitForSeconds(1f);

			int play_event_id = StaticUI.Instance.NaviCharaManager.getTutorialFirstEventID(Tutorial.eOneShot.ChangeLeaderCard);
			
			Input.enable = true;
			yield return StaticUI.Instance.StartCoroutine(StaticUI.Instance.NaviCharaManager.playTutorialFirstSceneEvent(play_event_id, eOneShot.ChangeLeaderCard));
			StaticUI.Menu_CardCtrl.IsUpdateOK = true;
		}

	}

	private IEnumerator closeLeaderChange() {
		yield break;
	}

	/// <summary>
	/// Follows the same transition as openLeaderChange. In tutorial Phase6 it also keeps input and
	/// IsUpdateOK off, disables the AllRemove, Auto, main-menu and filter buttons, then after the
	/// fade and one second turns input back on. It starts the tutorial step without waiting for it.
	/// </summary>
	private IEnumerator openMemverChange() {
		if (Tutorial.TutorialManager.getNowMainPhase() == Tutorial.eMainPhase.Phase6) {
			Tutorial.TutorialManager.clearTutorialMenu();
		}
		
		yield return CoroutinePlayer.Instance.StartCoroutine(FadeSystem.Instance.fadeOut(FadeSystem.eType.Global));
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);

		yield return null;
		StaticUI.Instance.destroyCardMenu(StaticUI.eCardMenu.Deck);
		StaticUI.Instance.createCardMenu(StaticUI.eCardMenu.MemberChange);
		yield return CoroutinePlayer.Instance.StartCoroutine(StaticUI.Instance.CardMemberChange.setup(GP.Instance.PlayerData, currentDeckType_));

		yield return null;
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
		
		if (Tutorial.TutorialManager.getNowMainPhase() == Tutorial.eMainPhase.Phase6) {
			Tutorial.TutorialManager.clearTutorialMenu();
			
			Input.enable = false;
			StaticUI.Menu_CardCtrl.IsUpdateOK = false;
			
			yield return null;
			
			StaticUI.Instance.CardMemberChange.isBtnEnable(Menu_CardEditMember.eBtn.AllRemove, false);
			StaticUI.Instance.CardMemberChange.isBtnEnable(Menu_CardEditMember.eBtn.Auto, false);

			StaticUI.Instance.MainMenu.setEnableButtonAll(false);
			StaticUI.Menu_HaveCards.setEnableButton(Menu_HaveCards.eBtn.Filter, false);
		}
		
		yield return CoroutinePlayer.Instance.StartCoroutine(FadeSystem.Instance.fadeIn(FadeSystem.eType.Global));
		
		if (Tutorial.TutorialManager.getNowMainPhase() == Tutorial.eMainPhase.Phase6) {
			yield return new WaitForSeconds(1f);
			Input.enable = true;
			CoroutinePlayer.Instance.StartCoroutine(TutorialPhase6MemberChange());
		}
	}

	/// <summary>
	/// Waits until the navigation event stops playing, then places a touch-animation marker under
	/// the member-change menu at the tutorial position and lets the card controller update again.
	/// </summary>
	private IEnumerator TutorialPhase6MemberChange() {
		StaticUI.Instance.NaviCharaManager.playTutorialEvent(7720);

		
		while (StaticUI.Instance.NaviCharaManager.IsPlyaing) {
			yield return null;
		}
		
		GameObject panel = new GameObject();
		panel.transform.localPosition = TutorialManager.getTutorialMenuPos(eTutorialMenuPos.EditMember);
		Libs.bindTransform(StaticUI.Instance.CardMemberChange.transform, panel.transform);

		TutorialManager.clearTutorialMenu();
		TutorialManager.addTutorialMenu(Tutorial.eAnim.AnimTouch, panel.transform);

		StaticUI.Menu_CardCtrl.IsUpdateOK = true;
		
		yield break;

	}

	private IEnumerator closeMemberChange() {
		yield break;
	}

	/// <summary>
	/// Opens the copy dialog for the current deck; the copy callback and the Return button both
	/// destroy the dialog again.
	/// </summary>
	private void openCopyDialog() {
		StaticUI.Instance.createCardMenu(StaticUI.eCardMenu.Copy);
		Menu_CardCopyDialog copyDialog = StaticUI.Instance.CardCopyDialog;
		copyDialog.setup(GP.Instance.PlayerData, currentDeckType_);
		copyDialog.OnClickCopyCB = onClickCopyDeck;
		copyDialog.OnClickCB = onClickCopyDialog;
	}

	/// <summary>
	/// Refreshes the totals of the deck index passed back by the dialog and rebuilds its cards. The
	/// cards are hidden, and the stat labels are not rewritten here.
	/// </summary>
	private void onClickCopyDeck(int deckType) {
		DeckCardMenu copyDeck = cardMenus_[deckType];
		copyDeck.Parameter.update(GP.Instance.PlayerData);
		copyDeck.recreate();
		copyDeck.setActive(false);

		StaticUI.Instance.destroyCardMenu(StaticUI.eCardMenu.Copy);
	}

	/// <summary>
	/// Only Return is handled, and it closes the dialog; other button indices are ignored.
	/// </summary>
	private void onClickCopyDialog(int idx) {
		Menu_CardCopyDialog.eBtn btn = (Menu_CardCopyDialog.eBtn)idx;
		switch (btn) {
			case Menu_CardCopyDialog.eBtn.Return:
				StaticUI.Instance.destroyCardMenu(StaticUI.eCardMenu.Copy);
				break;
		}
	}
};
