using UnityEngine;

/// <summary>
/// One present code campaign in the list: its title, its first gift (a card or items) and the
/// entries left; the list registers its button ("BTN_Input_" + item.item_code_id).
/// </summary>
public class Menu_ExCodeItemListItem : MonoBehaviour {

	/// <summary>
	/// Doubles as the list's prefab index.
	/// </summary>
	public enum eType
	{
		Card,
		Items,

		MAX,
	}

	public UIButton Button { get; private set; }
	public Param.ExCode.ItemCode ItemCodeData { get; private set; }

	private BasicCard card_;

	public void setup(Transform root, Param.ExCode.ItemCode item, int rest_num)
	{
		ItemCodeData = item;
		Button = Libs.getChildComponent<UIButton>(root, "BTN_Input_" + item.item_code_id);
		setLabel(root, "title", GP.getMsg(item.msg_title));
		setLabel(root, "rest_num", rest_num.ToString());
		if(item.item_list != null && item.item_list.Length > 0)
		{
			Param.ExCode.Item gift = item.item_list[0];
			// present_type 1 is a card, as the list picks the layout.
			if(gift.present_type == 1)
			{
				if(card_ != null)
				{
					Destroy(card_.gameObject);
				}
				card_ = Card.create<BasicCard>(gift.value, Libs.getChildGameObject(root, "card").transform, ResourcesPath.eCardTexType.Small);
			}
			else
			{
				// Name and amount messages of the resource, as the mission rewards show them.
				Present_Item.eResourceType type = Present_Item.ItemBase.calcItemType(gift.present_type, gift.value);
				UserCtrlCodeStore.Instance.setUserCtrlCode(0, gift.value);
				setLabel(root, "item", GP.getMsg(2401000 + (int)type) + " " + GP.getMsg(2410000 + (int)type));
			}
		}
		NGUILibs.updateAllWidgetNGUI(root);
	}

	private static void setLabel(Transform root, string name, string text)
	{
		UILabel label = Libs.getChildComponent<UILabel>(root, name);
		if(label != null)
		{
			label.text = text;
		}
	}
}
