using UnityEngine;

/// <summary>
/// The detail of a card sold in the crystal shop: the item detail with the card shown; a tap on
/// the card ("card") reports a user card of it through OnClickCard, for the big view.
/// </summary>
public class Menu_Shop_CrystalCardDetail : Menu_Shop_CrystalItemDetail {

	public Libs.GetCB OnClickCard;

	private BasicCard card_;
	private int card_id_;

	public override void setup(Param.Shop.CrystalShopItem goods, int crystal)
	{
		base.setup(goods, crystal);
		card_id_ = goods.value;
		if(card_ != null)
		{
			Destroy(card_.gameObject);
		}
		GameObject locator = Libs.getChildGameObject(transform, "card");
		card_ = Card.create<BasicCard>(card_id_, locator.transform, ResourcesPath.eCardTexType.Middle);
		NGUILibs.registerButtonMsgNGUI(locator, gameObject, "onClickCardObj", UIButtonMessage.Trigger.OnClick);
	}

	private void onClickCardObj(GameObject obj)
	{
		if(OnClickCard != null)
		{
			OnClickCard(GP.Instance.createDefaultUserCard(card_id_));
		}
	}
}
