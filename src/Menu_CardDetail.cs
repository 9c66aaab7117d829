/*
 * Shows a card detail popup. play fills the labels from the computed card stats and skill texts,
 * creates a card model at the locator, then yields each frame until Result leaves Idle. The OK
 * button sets Result to End, after which the model is destroyed. Drag and press events on the
 * info_screen collider are forwarded to this object, where the UIEventCB handler does nothing.
 */
using UnityEngine;
using System.Collections;

public class Menu_CardDetail : MonoBehaviour {
	/// <summary>
	/// Within this class only Idle and End are assigned to Result.
	/// </summary>
	public enum eAct : int {
		Idle = 0,
		Detail,
		DragLeft,
		DragRight,
		End,
	}
	public eAct Result;


	private enum eLabel : int {
		atk = 0,
		cost,
		hp,
		limit_level,
		lv_now,
		name,
		leader,
		action,
		actioninfo,
		leaderinfo,
		MAX,
	}

	private UILabel[] labels_;
	private Transform card_locator_;
	private UISprite faction_;
	private UIButton close_button_;
	private BoxCollider drag_collider_;
	private Vector3 prev_touch_;

	/// <summary>
	/// All paths are relative to the "locator" child; card_locator_ is a second "locator" nested
	/// inside it.
	/// </summary>
	void Awake () {
		Transform tf = transform.FindChild("locator");
		labels_ = new UILabel[(int)eLabel.MAX];
		labels_[(int)eLabel.atk] = Libs.getChildComponent<UILabel>(tf, "atk");
		labels_[(int)eLabel.cost] = Libs.getChildComponent<UILabel>(tf, "cost");
		labels_[(int)eLabel.hp] = Libs.getChildComponent<UILabel>(tf, "hp");
		labels_[(int)eLabel.limit_level] = Libs.getChildComponent<UILabel>(tf, "lv_max");
		labels_[(int)eLabel.lv_now] = Libs.getChildComponent<UILabel>(tf, "lv_now");
		labels_[(int)eLabel.name] = Libs.getChildComponent<UILabel>(tf, "nananan/name");
		labels_[(int)eLabel.leader] = Libs.getChildComponent<UILabel>(tf, "leader");
		labels_[(int)eLabel.action] = Libs.getChildComponent<UILabel>(tf, "action");
		labels_[(int)eLabel.leaderinfo] = Libs.getChildComponent<UILabel>(tf, "leaderinfo");
		labels_[(int)eLabel.actioninfo] = Libs.getChildComponent<UILabel>(tf, "actioninfo");

		faction_ = Libs.getChildComponent<UISprite>(tf, "faction");
		card_locator_ = Libs.getChildComponent<Transform>(tf, "locator");
		close_button_ = Libs.getChildComponent<UIButton>(tf, "BTN_ok");
		NGUILibs.registerButtonMsgNGUI(close_button_.gameObject, gameObject, "onClick", UIButtonMessage.Trigger.OnClick);

		drag_collider_ = Libs.getChildComponent<BoxCollider>(tf, "info_screen");
		UIForwardEvents forwarder = Libs.attachComponent<UIForwardEvents>(drag_collider_.gameObject);
		forwarder.onDrag = true;
		forwarder.onPress = true;
		forwarder.target = this.gameObject;

		UIEventCB cb = Libs.attachComponent<UIEventCB>(this.gameObject);
		cb.OnCB = onScreenUIEvent;
	}

	/// <summary>
	/// Must run as a coroutine. The stats come from the card's id and current level, together with
	/// the faction completion rates.
	/// </summary>
	public IEnumerator play(Param.User.UserCard card) {
		Param.Card.CardData dat = GP.Instance.calcCardParam(card.card_id, card.lv, GP.Instance.ComplateRateFactions);
		labels_[(int)eLabel.atk].text = dat.atk.ToString();
		labels_[(int)eLabel.cost].text = dat.cost.ToString();
		labels_[(int)eLabel.hp].text = dat.hp.ToString();
		labels_[(int)eLabel.limit_level].text = card.limit_level.ToString();
		labels_[(int)eLabel.lv_now].text = card.lv.ToString();
		labels_[(int)eLabel.name].text = GP.getMsg(dat.name_msg_id);
		labels_[(int)eLabel.leader].text = GP.Instance.getLeaderSkillName(card);
		labels_[(int)eLabel.action].text = GP.Instance.getActionSkillName(card);
		labels_[(int)eLabel.leaderinfo].text = GP.Instance.getLeaderSkillInfo(card);
		labels_[(int)eLabel.actioninfo].text = GP.Instance.getActionSkillInfo(card);
		GP.Instance.setFactionSpriteIcon((Param.Common.eFaction)dat.faction, faction_);

		BasicCard card_inst = Card.create<BasicCard>(card.card_id, card_locator_, ResourcesPath.eCardTexType.Small);
		// Removing the model's collider keeps the card from taking input inside the popup.
		Destroy(card_inst.collider);

		NGUILibs.updateAllWidgetNGUI(transform);

		// Result is reset first so that an End left over from an earlier play does not end this
		// one at once.
		Result = eAct.Idle;
		while (Result == eAct.Idle) {
			yield return null;
		}

		GameObject.Destroy(card_inst.gameObject);
		card_inst = null;

		yield break;
	}

	/// <summary>
	/// Setting End ends the wait loop in play on its next frame.
	/// </summary>
	void onClick(GameObject obj) {
		Result = eAct.End;
		return;
	}


	private void onScreenUIEvent(int event_id) {
	}
};
