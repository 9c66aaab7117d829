/*
 * Shows the scrolling list of past guesses, up to ten rows. setup clears the ScrollList, adds a
 * row per BattleHitLog and builds an Item that binds its labels. items_ maps each row object to
 * its Item, so updateLog can later rewrite a row by its list position. playAnim and waitEndAnim
 * start, or wait on, the tweeners whose tweenGroup equals the eAnim value. enableLight restarts or
 * hides the light tween.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Menu_BattleLog : MonoBehaviour {
	public class Item
	{
		public List<UILabel> numbers;

		public UILabel hit;
		public UILabel blow;

		/// <summary>
		/// Collects the labels number_000, number_001 and so on until one is missing, then fills
		/// them from param. Slots beyond param's count, up to three, are blanked, so two numbers
		/// leave number_002 empty. When is_update_hit_and_blow is false, hit and blow are cleared
		/// even if param has values. When it is true and param is null, they keep their old text.
		/// </summary>
		public void setup(Transform root,BattleManager.BattleHitLog param,bool is_update_hit_and_blow)
		{
			numbers = new List<UILabel>();

			int num_index = 0;
			while(true)
			{
				UILabel number = Libs.getChildComponent<UILabel>(root,"number_" + num_index.ToString("000"));
				if(number == null)
				{
					break;
				}
				numbers.Add(number);
				num_index++;
			}

			hit  = Libs.getChildComponent<UILabel>(root,"hit");
			blow = Libs.getChildComponent<UILabel>(root,"blow");

			if(param != null)
			{
				for(int i = 0;i < param.numbers.Count;i++)
				{
					int now_num = (int)param.numbers[i];
					numbers[i].text = now_num.ToString();
				}
				for(int i = param.numbers.Count;i < 3;i++)
				{
					numbers[i].text = string.Empty;
				}
			}

			if(is_update_hit_and_blow)
			{
				if(param != null)
				{
					hit.text  = param.hit.ToString();
					blow.text = param.blow.ToString();
				}
			}
			else
			{
				hit.text  = string.Empty;
				blow.text = string.Empty;
			}
		}
	}

	public enum eAnim
	{
		/// <summary>
		/// Compared with each tweener's tweenGroup, so these values must match the groups set on
		/// the tweens.
		/// </summary>
		In  = 1,
		Out = 2,
	}

	private ScrollList list_;

	private Dictionary<GameObject,Item>	items_;
	private UITweener[] tweens_;

	private UITweener lightTween_;

	public void updateLog(int target_idx,BattleManager.BattleHitLog param,bool is_update_hit_and_blow)
	{
		// Positions past the end are ignored. The row must have been added by setup, since items_
		// is keyed by its object.
		if(list_.Items.Count <= target_idx)
		{
			return;
		}

		GameObject obj = list_.Items[target_idx].obj;
		items_[obj].setup(obj.transform,param,is_update_hit_and_blow);
		NGUILibs.updateAllWidgetNGUI(obj.transform);
	}

	public void enableLight(bool bEnable)
	{
		if(bEnable == true)
		{
			lightTween_.gameObject.SetActive(true);
			lightTween_.Reset();
			lightTween_.Play(true);
		}
		else
		{
			lightTween_.gameObject.SetActive(false);
		}
	}

	private void Awake()
	{
		list_ = Libs.attachComponent<ScrollList>(gameObject);
		list_.ItemPrefab = new GameObject[1];
		list_.ItemPrefab[0] = Resources.Load("Prefabs/NGUI/Item/Battle/Attack_history_item",typeof(GameObject)) as GameObject;


		items_ = new Dictionary<GameObject, Item>();
		tweens_ = gameObject.GetComponentsInChildren<UITweener>(true);

		lightTween_ = transform.FindChild("light").GetComponent<UITweener>();
		enableLight(false);
	}

	public void destroy()
	{

	}

	public void playAnim(eAnim anim)
	{
		foreach(UITweener itr in tweens_)
		{
			if(itr.tweenGroup != (int)anim)
			{
				continue;
			}

			itr.Reset();
			itr.Play(true);
		}
	}

	public IEnumerator waitEndAnim(eAnim anim)
	{
		foreach(UITweener itr in tweens_)
		{
			if(itr.tweenGroup != (int)anim)
			{
				continue;
			}

			while(itr.enabled)
			{
				yield return null;
			}
		}
	}

	public void setup(BattleManager.BattleHitLog[] item_params)
	{
		list_.Clear();
		int add_index = 0;
		foreach(BattleManager.BattleHitLog param in item_params)
		{
			if(10 <= add_index)
			{
				break;
			}

			GameObject obj = list_.Add(0);
			Item item = new Item();
			item.setup(obj.transform,param,true);
			items_.Add(obj,item);
			add_index++;
		}
		list_.Grid.Reposition();
		NGUILibs.updateAllWidgetNGUI(transform);
	}
}
