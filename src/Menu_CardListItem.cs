/*
 * Fills one row of up to five card slots, named card1 to card5, under a root object from a list of
 * card ids. setup reads each card's master data and catalog entry, hides unused slots, new badges
 * and pocket icons, and writes four-digit ids. It builds images only for obtained cards.
 * getItemCardID and setPocketIcon work on the arrays setup leaves behind, so setup must run first.
 */
using UnityEngine;

public class Menu_CardListItem {
	
	public Transform Root;
	
	private int card_num;
	private Param.Card.CardData[] card_data_array;
	
	private GameObject[] card_object_array;
	
	private Param.CardList.CardListData[] card_list_data_array;
	private GameObject[] card_pocket_obj;
		
	public void setup(GameObject root, int[] card_id_array, bool[] new_flg_array)
	{
		this.Root = root.transform;

		this.card_num = card_id_array.Length;
		
		this.card_data_array = new Param.Card.CardData[card_num];
		
		for(int i=0; i<this.card_num; i++)
		{
			GP.Instance.getCardData(card_id_array[i] , out this.card_data_array[i]);
		}
		
		// There are always five slots. With three ids, for example, card4 and card5 are found and
		// then hidden.
		this.card_object_array = new GameObject[5]; // 固定の数が良い
		
		for(int i=0; i<this.card_object_array.Length; i++)
		{
			this.card_object_array[i] = Libs.getChildGameObject(this.Root, "card" + (i+1));
			if(i >= this.card_num)
			{
				this.card_object_array[i].SetActive(false); // ないやつは非アクティブ化する
			}
		}
		
		// An id missing from card_list_data_ leaves a null entry, which the image step below
		// treats as not obtained.
		this.card_list_data_array = new Param.CardList.CardListData[card_num];
		for(int i=0; i<this.card_num; i++)
		{
			int card_id = card_id_array[i];
			if(Singleton<CardListManager>.Instance.card_list_data_.ContainsKey(card_id))
			{
				this.card_list_data_array[i] = Singleton<CardListManager>.Instance.card_list_data_[card_id];
			}
		}
		for(int i=0; i<this.card_num; i++)
		{
			// new_flg_array is read at the same index, so it needs at least card_num entries.
			if(new_flg_array[i] == false)
			{
				var childObj = Libs.getChildGameObject(this.Root, "card" + (i+1) + "/" + "new");
				if(childObj != null)
				{
					childObj.SetActive(false); // newフラグが無いときは非アクティブ化する
				}
			}
		}
		
		this.card_pocket_obj = new GameObject[this.card_num];
		for(int i=0; i<this.card_num; i++)
		{
			var childObj = Libs.getChildGameObject(this.Root, "card" + (i+1) + "/" + "pocket");
			if(childObj != null)
			{
				this.card_pocket_obj[i] = childObj;
				if(!Singleton<CardListManager>.Instance.card_pocket_data_.ContainsKey(card_data_array[i].card_id))
				{
					childObj.SetActive(false); // ポケットに居ないカードは非アクティブ化する
				}
			}
		}
				
		for(int i=0; i<this.card_num; i++)
		{
			UILabel ui_cardid = Libs.getChildComponent<UILabel>(this.Root, "card" + (i+1) + "/" + "id");
			// visible_id is padded to four digits, so 7 shows as 0007.
			ui_cardid.text = this.card_data_array[i].visible_id.ToString("0000");
		}
		
		for(int i=0; i<this.card_num; i++)
		{
			// Only obtained cards get an image and lose their closedcard cover. The others keep
			// the cover and have their press-scale effect turned off.
			if(card_list_data_array[i] != null && card_list_data_array[i].is_get_card == 1)
			{
				Card.create<BasicCard>(card_data_array[i].card_id, this.card_object_array[i].transform, ResourcesPath.eCardTexType.Small);
				GP.Instance.loadCardTexture(ResourcesPath.eCardTexType.Small, card_data_array[i].card_id);

				var closedcard_object = Libs.getChildGameObject(card_object_array[i].transform, "closedcard");
				if(closedcard_object != null)
				{
					closedcard_object.SetActive(false);
				}
			}
			else
			{
				UIButtonScale Btn_Scale = Libs.getChildComponent<UIButtonScale>(this.Root, "card" + (i+1));
				if (Btn_Scale != null)
				{
					card_object_array[i].GetComponent<UIButtonScale>().enabled = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the ids in the order they were passed to setup.
	/// </summary>
	public int[] getItemCardID()
	{
		int[] ret = new int[card_num];
		
		for(int i=0; i<card_num; i++)
		{
			ret[i] = card_data_array[i].card_id;
		}
		
		return ret;
	}
	
	/// <summary>
	/// index is a slot in this row. Slots whose pocket child was missing stay null and are skipped.
	/// </summary>
	public void setPocketIcon(int index , bool isActive)
	{
		if(this.card_pocket_obj[index] != null)
		{
			this.card_pocket_obj[index].SetActive(isActive);
		}
	}
	
}
