using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Limit break by combining: the first tapped card of the user's list is the base, further taps
/// on other cards out of a deck add or remove them as materials; a tap on the base clears all.
/// "BTN_CombineOK" reports through OnClickButton.
/// </summary>
public class Menu_CardCombineMain : Menu_CardPickBase {

	public enum eBtn
	{
		OK,

		MAX,
	}

	public Libs.SelectCB OnClickButton;

	private Param.User.User user_;
	private Param.User.UserCard base_;
	private List<Param.User.UserCard> materials_ = new List<Param.User.UserCard>();
	private UIButton ok_;
	private UILabel base_name_;
	private UILabel material_num_;
	private UILabel limit_lv_;

	public void setup(Param.User.User user, Param.User.UserCard last_base)
	{
		user_ = user;
		materials_.Clear();
		// The last base is looked up again, as the user data was renewed by the combine.
		base_ = last_base != null ? user.getCard(last_base.user_card_id) : null;

		Transform t = transform;
		ok_ = Libs.getChildComponent<UIButton>(t, "BTN_CombineOK");
		NGUILibs.registerButtonMsgNGUI(ok_.gameObject, gameObject, "onClickOK", UIButtonMessage.Trigger.OnClick);
		base_name_ = Libs.getChildComponent<UILabel>(t, "base_name");
		material_num_ = Libs.getChildComponent<UILabel>(t, "material_num");
		limit_lv_ = Libs.getChildComponent<UILabel>(t, "limit_lv");
		startPicking();
	}

	/// <summary>
	/// The base's user card id and the materials' ones; false without a base and a material.
	/// </summary>
	public bool getCombineData(out int base_user_card_id, out List<int> combine_user_card_ids)
	{
		base_user_card_id = base_ != null ? base_.user_card_id : 0;
		combine_user_card_ids = new List<int>();
		foreach(Param.User.UserCard itr in materials_)
		{
			combine_user_card_ids.Add(itr.user_card_id);
		}
		return base_ != null && combine_user_card_ids.Count > 0;
	}

	/// <summary>
	/// The base as the player's data holds it now.
	/// </summary>
	public Param.User.UserCard getBaseUserCard()
	{
		if(base_ == null)
		{
			return null;
		}
		return GP.Instance.PlayerData.getCard(base_.user_card_id);
	}

	/// <summary>
	/// Materials are used up, so a card in a deck is none.
	/// </summary>
	protected override bool pick(Param.User.UserCard uc)
	{
		if(base_ == null)
		{
			base_ = uc;
		}
		else if(base_.user_card_id == uc.user_card_id)
		{
			base_ = null;
			materials_.Clear();
		}
		else
		{
			return toggle(materials_, uc, !isDeckCard(uc.user_card_id));
		}
		return true;
	}

	private void onClickOK(GameObject obj)
	{
		if(OnClickButton != null)
		{
			OnClickButton((int)eBtn.OK);
		}
	}

	protected override void updateView()
	{
		setText(base_name_, base_ != null ? GP.getCardName(base_.card_id) : string.Empty);
		setText(material_num_, materials_.Count.ToString());
		setText(limit_lv_, base_ != null ? (base_.limit_level + GP.Instance.calcCardCombineUpLV(materials_, base_)).ToString() : string.Empty);
		NGUILibs.setUIbuttonEnable(ok_.gameObject, base_ != null && materials_.Count > 0);
	}
}
