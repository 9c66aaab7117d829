/*
 * Shows the exchange-code item list. setup builds one scroll-list row for each item code that
 * still has inputs left, or shows the no_item object when none do. A click on a row's button is
 * routed through onClickListCB to OnClickListCB along with that row's code data. Awake must run
 * before setup, because it creates the ScrollList and its two row prefabs.
 */
using System.Collections.Generic;
using UnityEngine;
using Param;
using static Libs;

public class Menu_ExCodeItemTop : MonoBehaviour {
	public enum eBtn {
		Item,
		Invite,

		MAX
	}
	
	public Libs.GetCB OnClickListCB;
	
	//リスト
	private List<Menu_ExCodeItemListItem> items_;
	private GameObject noItem_;
	private ScrollList list_;

	// Use this for initialization
	void Awake () {
		Transform tranObj = transform;
		
		//ノーアイテム
		noItem_ = tranObj.getChildGameObject("no_item");
		
		//list
		list_ = gameObject.attachComponent<ScrollList> ();
		// list_.Add takes the eType cast to int as its prefab index, so this array order must
		// match that enum: card row first, items row second.
		list_.ItemPrefab = new GameObject[] {
			Resources.Load("Prefabs/NGUI/Item/invite/itemcode_item_card") as GameObject,
			Resources.Load("Prefabs/NGUI/Item/invite/itemcode_item_items") as GameObject
		};
	}
	
	public void setup(Param.ExCode.ItemData itemData){
		int len = 0;
		if(itemData == null) {
			noItem_.SetActive(true);
			return;
		}
		if(itemData.items_codes == null) {
			noItem_.SetActive(true);
			return;
		}
		// Counts only codes with inputs left. For example, three codes where two have
		// getRestInputNum 0 leave len at 1, so one row is built.
		len = itemData.items_codes.Length;
		foreach (Param.ExCode.ItemCode item in itemData.items_codes){
			if(itemData.getRestInputNum(item.item_code_id)== 0){
				len--;
			}
		}
		if(len <= 0) {
			noItem_.SetActive(true);
			return;
		}
		
		items_ = new List<Menu_ExCodeItemListItem>();
			
		list_.Clear();
		foreach (Param.ExCode.ItemCode item in itemData.items_codes){
			if(itemData.getRestInputNum(item.item_code_id)== 0){
				continue;
			}
			// Only the first entry of item_list picks the row style: present_type 1 gives a Card
			// row, and any other value gives an Items row.
			Param.ExCode.Item dataItem = item.item_list[0];
			Menu_ExCodeItemListItem.eType type = Menu_ExCodeItemListItem.eType.Card;
			if(dataItem.present_type != 1){
				type = Menu_ExCodeItemListItem.eType.Items;
			}
			GameObject go = list_.Add((int)type);
			Menu_ExCodeItemListItem item_obj = go.attachComponent<Menu_ExCodeItemListItem> ();
			item_obj.setup(go.transform, item, itemData.getRestInputNum(item.item_code_id));

			//リストに追加
			items_.Add(item_obj);

			//ボタン
			if(item_obj.Button != null){
				// The click is delivered as a message named onClickListCB to this object, so that
				// method name must stay as it is.
				NGUILibs.registerButtonMsgNGUI(item_obj.Button.gameObject, gameObject, "onClickListCB", UIButtonMessage.Trigger.OnClick);
			}
		}
		
		list_.Reposition();
		list_.Grid.repositionNow = true;
	}

	/// <summary>
	/// Finds the row whose button is the clicked object and passes that row's ItemCodeData to the
	/// callback. Clicks are ignored before setup has run or while no callback is set.
	/// </summary>
	private void onClickListCB(GameObject obj){
		if(OnClickListCB == null){
			return;
		}
		if(items_ == null){
			return;
		}
		
		for(int i = 0; i< items_.Count; i++){
			if(items_[i] == null){
				continue;
			}
			if(items_[i].Button == null){
				continue;
			}
			if(items_[i].Button.gameObject == obj){
				OnClickListCB(items_[i].ItemCodeData);
				break;
			}	
		}
	}
}
