using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The summoned cards in a list; a tap on one ("result_000"...) reports its GachaResult through
/// OnClickItemCB.
/// </summary>
public class Menu_Summons_ResultList : MonoBehaviour {

	public Libs.GetCB OnClickItemCB;

	private Dictionary<GameObject, Param.Gacha.GachaResult> items_ = new Dictionary<GameObject, Param.Gacha.GachaResult>();
	private List<BasicCard> cards_ = new List<BasicCard>();

	public void setup(Param.Gacha.GachaResult[] results, int gacha_id)
	{
		Transform root = Libs.getChildGameObject(transform, "Cards").transform;
		// The null check also skips cards whose objects are already destroyed, since Unity
		// compares those equal to null.
		foreach(BasicCard itr in cards_)
		{
			if(itr != null)
			{
				Destroy(itr.gameObject);
			}
		}
		cards_.Clear();
		// Slots from the last setup are hidden, so fewer results leave no old slots shown.
		foreach(GameObject itr in items_.Keys)
		{
			Libs.SetActive(itr, false);
		}
		items_.Clear();

		// results must not be null: Length is read here without a check.
		for(int i = 0;i < results.Length;i++)
		{
			GameObject item = Libs.getChildGameObject(root, "result_" + i.ToString("000"));
			Libs.SetActive(item, true);
			items_.Add(item, results[i]);
			NGUILibs.registerButtonMsgNGUI(item, gameObject, "onClickItem", UIButtonMessage.Trigger.OnClick);
			cards_.Add(Card.create<BasicCard>(results[i].card_id, item.transform, ResourcesPath.eCardTexType.Small));
			// The "new" icon is optional in a slot.
			Transform new_icon = item.transform.FindChild("new");
			if(new_icon != null)
			{
				Libs.SetActive(new_icon.gameObject, results[i].is_new);
			}
		}
		NGUILibs.updateAllWidgetNGUI(transform);
	}

	private void onClickItem(GameObject obj)
	{
		Param.Gacha.GachaResult result;
		if(!items_.TryGetValue(obj, out result))
		{
			return;
		}
		if(OnClickItemCB != null)
		{
			OnClickItemCB(result);
		}
	}
}
