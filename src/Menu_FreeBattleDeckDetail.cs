/*
 * Fills a versus panel for a free battle. Awake looks up the name and level labels, the deck
 * locators and the two info backgrounds. setup then writes both users' names and levels, places a
 * display-only deck card for each side, and rearranges the info area when there is no
 * giant-killing reward. Awake has to run first, since setup reads the arrays it fills.
 */
using System;
using UnityEngine;
using Param;
using static Libs;

public class Menu_FreeBattleDeckDetail : MonoBehaviour {

	public enum eLabel{
		PlayerName,
		PlayerLevel,
		EnemyName,
		EnemyLevel,
		
		MAX
	}
	
	public enum eLocator{
		PlayerDeck,
		EnemyDeck,
		GiantKilling,
		
		MAX
	}
	
	/// <summary>
	/// Input for setup: the two users to show, and whether the giant-killing reward area stays
	/// visible.
	/// </summary>
	public class VSUserInfo{
		public Param.User.User Player;
		public Param.User.User Enemy;
		public bool IsGiantKilling;
	}

	/// <summary>
	/// Timer component found under BG6's remain child in Awake; callers reach it through this
	/// property.
	/// </summary>
	public Menu_RestTime Menu_RestTime { get; private set; }
	
	public Libs.SelectCB OnClickCB;

	private UILabel[] labels_;
	private Transform[] locators_;

	private Transform bg5_;
	private Transform bg6_;
	
	void Awake () {
		Transform tranObj = transform;

		Transform rival = tranObj.FindChild("deck01_rival");
		Transform player = tranObj.FindChild("deck02_player");
		Transform info = tranObj.FindChild("Infomation");
		
		this.labels_ = new UILabel[(int)eLabel.MAX];
		this.labels_[(int)eLabel.PlayerName] = player.getChildComponent<UILabel> ("player");
		this.labels_[(int)eLabel.PlayerLevel] = player.getChildComponent<UILabel> ("player_lv");
		this.labels_[(int)eLabel.EnemyName] = rival.getChildComponent<UILabel> ("rival");
		this.labels_[(int)eLabel.EnemyLevel] = rival.getChildComponent<UILabel> ("rival_lv");
		
		locators_ = new Transform[(int)eLocator.MAX];
		locators_[(int)eLocator.EnemyDeck] = tranObj.FindChild("deck01_locator_rival");
		locators_[(int)eLocator.PlayerDeck] = tranObj.FindChild("deck02_locator_player");

		// This locator is taken from the Infomation child rather than the root, because it is used
		// to reposition BG6, not a deck card.
		locators_ [(int)eLocator.GiantKilling] = info.getChildComponent<Transform> ("locator01");

		bg5_ = info.getChildComponent<Transform> ("BG5");
		bg6_ = info.getChildComponent<Transform> ("BG6");

		Menu_RestTime = bg6_.getChildComponent<Menu_RestTime> ("remain");
	}

	public void setup(VSUserInfo vsUser){
		setUserMenu (vsUser.Player, false);
		setUserMenu (vsUser.Enemy, true);

		//巨殺報酬なし
		if (!vsUser.IsGiantKilling) {
			bg5_.gameObject.SetActive(false);
			Libs.bindTransform(locators_[(int)eLocator.GiantKilling], bg6_);
		}
	}
	
	private void setUserMenu (Param.User.User user, bool bEnemy){
		eLabel label_name = bEnemy ? eLabel.EnemyName : eLabel.PlayerName;
		eLabel label_level = bEnemy ? eLabel.EnemyLevel : eLabel.PlayerLevel;
		eLocator locator = bEnemy ? eLocator.EnemyDeck : eLocator.PlayerDeck;
		string prefabName = bEnemy ? "Prefabs/NGUI/Item/Card/CardEdit_Deck_Item_Enemy" : "Prefabs/NGUI/Item/Card/CardEdit_Deck_Item_Player";

		labels_ [(int)label_name].text = user.user_name;
		// The level label is not set from user_level directly. The level is first stored under
		// UserCtrlCode.Type.LEVEL, and the label then takes message 2100000, fetched after that
		// store.
		UserCtrlCodeStore.Instance.setUserCtrlCode(UserCtrlCode.Type.LEVEL, user.user_level);
		labels_ [(int)label_level].text = GP.getMsg (2100000);

		// Each call makes a new card instance, sets it up with deck index 0, binds it under the
		// side's locator, and disables its UIButton so the card only displays.
		GameObject deck_item = UnityEngine.Object.Instantiate(Resources.Load(prefabName)) as GameObject;
		Menu_CardDeckListItem item = deck_item.attachComponent<Menu_CardDeckListItem>();
		item.setup(user, 0, item.gameObject, false, false);
		Libs.bindTransform (locators_ [(int)locator], deck_item.transform);
		item.GetComponent<UIButton> ().enabled = false;
	}
}
