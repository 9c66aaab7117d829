using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Limit break by combining: the first tapped card of the user's list is the base, further taps
/// on cards of the same kind add or remove them as materials; a tap on the base clears all.
/// "BTN_CombineOK" reports through OnClickButton.
/// </summary>
public class Menu_CardCombineMain : MonoBehaviour {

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
		if(Singleton<StaticUI>.Instance != null && StaticUI.Menu_CardCtrl != null)
		{
			StaticUI.Menu_CardCtrl.OnTapCB -= onTapCard;
			StaticUI.Menu_CardCtrl.OnTapCB += onTapCard;
		}
		updateView();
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

	private void OnDestroy()
	{
		if(Singleton<StaticUI>.Instance != null && StaticUI.Menu_CardCtrl != null)
		{
			StaticUI.Menu_CardCtrl.OnTapCB -= onTapCard;
		}
	}

	private void onTapCard(CardMenu.CardData card)
	{
		Param.User.UserCard uc = card.user_card;
		if(uc == null)
		{
			return;
		}
		if(base_ == null)
		{
			base_ = uc;
		}
		else if(base_.user_card_id == uc.user_card_id)
		{
			base_ = null;
			materials_.Clear();
		}
		else if(uc.card_id == base_.card_id)
		{
			Param.User.UserCard found = materials_.Find(m => m.user_card_id == uc.user_card_id);
			if(found != null)
			{
				materials_.Remove(found);
			}
			else
			{
				materials_.Add(uc);
			}
		}
		else
		{
			return;
		}
		Sound.Instance.playSE(Sound.eSERoot.SE001);
		updateView();
	}

	private void onClickOK(GameObject obj)
	{
		if(OnClickButton != null)
		{
			OnClickButton((int)eBtn.OK);
		}
	}

	private void updateView()
	{
		if(base_name_ != null)
		{
			base_name_.text = base_ != null ? GP.getCardName(base_.card_id) : string.Empty;
		}
		if(material_num_ != null)
		{
			material_num_.text = materials_.Count.ToString();
		}
		if(limit_lv_ != null)
		{
			limit_lv_.text = base_ != null ? (base_.limit_level + GP.Instance.calcCardCombineUpLV(materials_, base_)).ToString() : string.Empty;
		}
		NGUILibs.setUIbuttonEnable(ok_.gameObject, base_ != null && materials_.Count > 0);
	}
}
