using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Sale of cards: taps on cards of the user's list add or remove them from the sale, which
/// shows the growth points it brings; "BTN_Sale" reports through OnClickButton.
/// </summary>
public class Menu_CardSaleMain : Menu_CardPickBase {

	public enum eBtn
	{
		Sale,

		MAX,
	}

	public Libs.SelectCB OnClickButton;

	private List<Param.User.UserCard> sale_ = new List<Param.User.UserCard>();
	private UIButton sale_btn_;
	private UILabel num_;
	private UILabel price_;

	/// <summary>
	/// Opens the user's card list with the given filter and sort, with nothing chosen.
	/// </summary>
	public IEnumerator setup(Param.User.User user, Menu_HaveCards.eFilter filter, Menu_HaveCards.eSort sort)
	{
		sale_.Clear();
		Transform t = transform;
		sale_btn_ = Libs.getChildComponent<UIButton>(t, "BTN_Sale");
		NGUILibs.registerButtonMsgNGUI(sale_btn_.gameObject, gameObject, "onClickSale", UIButtonMessage.Trigger.OnClick);
		num_ = Libs.getChildComponent<UILabel>(t, "sale_num");
		price_ = Libs.getChildComponent<UILabel>(t, "sale_price");

		yield return StartCoroutine(Singleton<StaticUI>.Instance.setupHaveCards(filter, sort));
		startPicking();
	}

	/// <summary>
	/// The chosen user card ids; null when nothing is chosen.
	/// </summary>
	public List<int> getSaleCardList()
	{
		if(sale_.Count <= 0)
		{
			return null;
		}
		List<int> ret = new List<int>();
		foreach(Param.User.UserCard itr in sale_)
		{
			ret.Add(itr.user_card_id);
		}
		return ret;
	}

	/// <summary>
	/// Favourite cards and cards in a deck are kept.
	/// </summary>
	protected override bool pick(Param.User.UserCard uc)
	{
		return toggle(sale_, uc, uc.is_favorite == 0 && !isDeckCard(uc.user_card_id));
	}

	private void onClickSale(GameObject obj)
	{
		if(OnClickButton != null)
		{
			OnClickButton((int)eBtn.Sale);
		}
	}

	protected override void updateView()
	{
		setText(num_, sale_.Count.ToString());
		setText(price_, GP.Instance.calcCardSalePrice(sale_).ToString());
		NGUILibs.setUIbuttonEnable(sale_btn_.gameObject, sale_.Count > 0);
	}
}
