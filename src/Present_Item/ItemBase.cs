/*
 * Builds one row of the present list or the crystal shop list. create picks Item_Card for card
 * prizes and Item_Items for all others, and stores a resource type from calcItemType that also
 * selects the row prefab and the message ids. setup fills a present row and setupShop fills a shop
 * row with a name, amount and icon, and the shop row also gets a price. Item_Card then places a
 * card on the row's locator and replaces the name with the card's own. ResType must be set, as
 * create does, before either setup runs, because the name and amount message ids are offset by it.
 */
using Param;
using Param.Common;
using Param.Shop;
using Param.User;
using static ResourcesPath;
using UnityEngine;

namespace Present_Item
{
	/// <summary>
	/// アイテム１個分の情報
	/// </summary>
	public abstract class ItemBase
	{
		public Transform Root;
		public GameObject RemunerationBtn;
		public GameObject SwapBtn;
		public GameObject Button;
		protected UILabel name_;

		public Param.User.UserPresent Data;
        public Param.Shop.CrystalShopItem ShopItem;
		public Param.ExCode.ItemCode ItemCodeData;
		public eResourceType ResType;

		protected ItemBase()
		{
		}

		public virtual void setup(GameObject root, UserPresent data)
		{
			this.Root = root.transform;
			this.Data = data;

			this.RemunerationBtn = Libs.getChildGameObject(this.Root, "BNT_remuneration");
			if (null != this.RemunerationBtn) {
				//投げ銭ボタンのラベル変更
				if (data.present_type == 4) {
					Libs.getChildComponent<UILabel>(this.RemunerationBtn.transform, "Label").text = GP.getMsg(2404002);
				} else {
					Libs.getChildComponent<UILabel>(this.RemunerationBtn.transform, "Label").text = GP.getMsg(2404001);
				}
			}
			var text = Libs.getChildComponent<UILabel>(this.Root, "text/explanation");
			text.text = GP.Instance.getPresentTextTypeString(data.present_text_type,
				data.present_text_value);

			this.name_ = Libs.getChildComponent<UILabel>(this.Root, "text/name");
			if(null != this.name_){
				// The name's message id is 2401000 plus ResType.
				this.name_.text = GP.getMsg(2401000 + (int)this.ResType);
			}

			// The amount's message id is 2410000 plus ResType; setNum supplies the value it shows.
			this.setNum(2410000 + (int)this.ResType, data.present_value);

			var icon = Libs.getChildComponent<UISprite>(this.Root, "item/icon");
			setSprite(icon, data.present_type, data.present_value);
		}
		public virtual void setupShop(GameObject root, CrystalShopItem data)
		{
			this.Root = root.transform;
			this.ShopItem = data;
			this.name_ = Libs.getChildComponent<UILabel>(this.Root, "text/name");
            this.SwapBtn = Libs.getChildGameObject(this.Root, "BNT_swap");

			if(null != this.name_){
				this.name_.text = GP.getMsg(2401000 + (int)this.ResType);
			}

			this.setNum(2410000 + (int)this.ResType, data.value);
			// The price uses message 3200000 and is filled by setRequireNum in the same way as the
			// amount.
			this.setRequireNum(3200000, data.price);

			var icon = Libs.getChildComponent<UISprite>(this.Root, "item/icon");
			setSprite(icon, data.present_type, data.value);
		}

		/// <summary>
		/// アイコン設定
		/// </summary>
		public static void setSprite(UISprite icon, int present_type, int present_value)
		{
			if(null != icon){
				string sprite = string.Empty;
				// Card and MAX match no case here, which leaves the sprite name empty.
				switch(calcItemType(present_type, present_value)){
				case eResourceType.Crystal:
					sprite = "present_icon_crystal";
					break;
				case eResourceType.Ether:
					sprite = "present_icon_ether";
					break;
				case eResourceType.MP_1:
					sprite = "present_icon_mp1";
					break;
				case eResourceType.MP_2:
					sprite = "present_icon_mp2";
					break;
				case eResourceType.MP_3:
					sprite = "present_icon_mp3";
					break;
				case eResourceType.Jewel1:
					sprite = "present_icon_jewel";
					break;
				case eResourceType.Jewel2:
					sprite = "present_icon_jewel2";
					break;
				case eResourceType.Jewel3:
					sprite = "present_icon_jewel3";
					break;
				case eResourceType.Jewel4:
					sprite = "present_icon_jewel4";
					break;
				case eResourceType.Jewel5:
					sprite = "present_icon_jewel5";
					break;
				case eResourceType.Ticket1:
					sprite = "icon_ticket1";
					break;
				case eResourceType.Ticket2:
					sprite = "icon_ticket2";
					break;
				}//switch
				icon.spriteName = sprite;
				// Resizes the sprite to its source size after each change.
				icon.MakePixelPerfect();
			}
		}

		protected void setNum(int msg_id, int num)
		{
			var label = Libs.getChildComponent<UILabel>(this.Root, "text/num");
			if (null != label) {
                // The number goes into UserCtrlCodeStore slot 0 right before the message is
                // fetched, so these two calls must stay together and in this order.
                UserCtrlCodeStore.Instance.setUserCtrlCode(0, num);
				label.text = GP.getMsg(msg_id);
			}
		}

		/// <summary>
		/// 必要品目数設定
		/// </summary>
		protected void setRequireNum(int msg_id, int require_num)
		{
			var label = Libs.getChildComponent<UILabel>(this.Root, "text/require_num");
			if (null != label) {
				// Uses the same slot-0 handoff as setNum.
				UserCtrlCodeStore.Instance.setUserCtrlCode(0, require_num);
				label.text = GP.getMsg(msg_id);
			}
		}

		/// <summary>
		/// 現状に合わせた作成
		/// </summary>
		public static ItemBase create(int type, int value)
		{
			ItemBase ret = null;
			// The resource type comes from both type and value, while the class chosen below
			// depends only on type.
			var res_type = ItemBase.calcItemType(type, value);
			
			switch((ePresentPrizeType)type)
			{
			case ePresentPrizeType.Card:
				ret = new Item_Card();
				break;
			default:
				ret = new Item_Items();
				break;
			}

			ret.ResType = res_type;
			return ret;
		}

		/// <summary>
		/// リソースタイプ計算
		/// </summary>
		public static eResourceType calcItemType(int type, int value)
		{
			var ret = eResourceType.MAX;

			switch((ePresentPrizeType)type)
			{
			case ePresentPrizeType.Card:
				ret = eResourceType.Card;	// カードだが座標が違う
				break;
			case ePresentPrizeType.Crystal:
				ret = eResourceType.Crystal;
				break;
			case ePresentPrizeType.Ether:
				ret = eResourceType.Ether;
				break;
			case ePresentPrizeType.Jewel:
				// Thresholds by amount: 5 or less gives Jewel1, 6-11 Jewel2, 12-29 Jewel3, 30-59
				// Jewel4, 60 and up Jewel5; for example, 12 gives Jewel3.
				if(value <= 5){
					ret = eResourceType.Jewel1;
				}else if(value <= 11){
					ret = eResourceType.Jewel2;
				}else if(value <= 29){
					ret = eResourceType.Jewel3;
				}else if(value <= 59){
					ret = eResourceType.Jewel4;
				}else{
					ret = eResourceType.Jewel5;
				}
				break;
			case ePresentPrizeType.MP:
				// 29 or less gives MP_1, 30-59 gives MP_2, 60 and up gives MP_3; for example, 45
				// gives MP_2.
				if(value <= 29){
					ret = eResourceType.MP_1;
				}else if(value <= 59){
					ret = eResourceType.MP_2;
				}else{
					ret = eResourceType.MP_3;
				}
				break;
			default:
				// Any other type, Medal included, logs a warning and returns MAX.
				Debug.LogWarning("Invalid Present Type : "+type+" : "+value);
				ret = eResourceType.MAX;
				break;
			}

			return ret;
		}
	}

	// ===========================================================================
	// アイテムクラス
	internal class Item_Items : ItemBase
	{
		public Item_Items():base()
		{
		}

		public override void setup(GameObject root, UserPresent data)
		{
			base.setup(root, data);
		}
	}

	// ===========================================================================
	// カードクラス
	internal class Item_Card : ItemBase
	{
		public Item_Card():base()
		{
		}

		public override void setup(GameObject root, UserPresent data)
		{
			base.setup(root, data);

			var locate = this.Root.FindChild("item/cardlocator");
			if(null != locate){
				// present_value is used as the card id here, so for a card present the value names
				// the card rather than an amount.
				var card = Card.create<BasicCard>(data.present_value, locate, eCardTexType.Small);
				// The card's own name replaces the generic name set by the base setup.
				this.name_.text = GP.getMsg(card.Data.name_msg_id);
			}
		}

        public override void setupShop(GameObject root, CrystalShopItem data)
        {
            base.setupShop(root, data);

            var locate = this.Root.FindChild("item/cardlocator");
            if (null != locate)
            {
                // Shop rows use the item's value as the card id in the same way.
                var card = Card.create<BasicCard>(data.value, locate, eCardTexType.Small);
                this.name_.text = GP.getMsg(card.Data.name_msg_id);
            }
        }
	}
}
