/*
 * Shows the player and enemy guess histories side by side, up to nine rows each. setup destroys
 * the rows it made before and instantiates the history prefab under the matching grid for each
 * log. It fills each row with Menu_BattleLog.Item, asks both grids to reposition, and disables all
 * tweens. playAnim then enables only the tweens in the requested group and yields until all of
 * them finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Menu_BattleLogBig : MonoBehaviour {
	/// <summary>
	/// In is 0 and Out is 1, compared with tweenGroup; these differ from Menu_BattleLog.eAnim,
	/// which starts at 1.
	/// </summary>
	public enum eAnim
	{
		In,
		Out,
	}
	private const int LOG_NUM_MAX = 9;

	private UIGrid player_grid_;
	private UIGrid enemy_grid_;
	/// <summary>
	/// Every row this object created, kept so the next setup can destroy them.
	/// </summary>
	private List<GameObject> childs_ = new List<GameObject>();

	private GameObject item_prefab_;
	private UITweener[] tweens_;

	private void Awake()
	{
		item_prefab_ = Resources.Load("Prefabs/NGUI/Item/Battle/Attack_history_item",typeof(GameObject)) as GameObject;

		getGrid("player",ref player_grid_);
		getGrid("enemy",ref enemy_grid_);

		childs_ = new List<GameObject>();

		tweens_ = gameObject.GetComponentsInChildren<UITweener>(true);
	}

	private void getGrid(string child_name,ref UIGrid grid)
	{
		Transform t = transform;
		Transform root = t.FindChild(child_name);
		grid = Libs.getChildComponent<UIGrid>(root,"Grid");
	}

	public void setup(BattleManager.BattleHitLog[] player,BattleManager.BattleHitLog[] enemy)
	{
		foreach(GameObject itr in childs_)
		{
			Destroy(itr);
		}
		childs_.Clear();

		int player_num = Mathf.Min(player.Length,LOG_NUM_MAX);
		int enemy_num = Mathf.Min(enemy.Length,LOG_NUM_MAX);

		for(int i = 0;i < player_num;i++)
		{
			add(player[i],true);
		}
		for(int i = 0;i < enemy_num;i++)
		{
			add(enemy[i],false);
		}

		player_grid_.repositionNow = true;
		enemy_grid_.repositionNow = true;

		foreach(UITweener itr in tweens_)
		{
			itr.enabled = false;
		}
	}

	public IEnumerator playAnim(eAnim anim)
	{
		foreach(UITweener itr in tweens_)
		{
			itr.enabled = (itr.tweenGroup == (int)anim);
		}

		foreach(UITweener itr in tweens_)
		{
			while(itr.enabled)
			{
				yield return null;
			}
		}
	}

	private void add(BattleManager.BattleHitLog log,bool is_player)
	{
		UIGrid grid = (is_player) ? player_grid_ : enemy_grid_;

		GameObject obj = Instantiate(item_prefab_) as GameObject;
		Libs.bindTransform(grid.transform,obj.transform);

		Menu_BattleLog.Item setup = new Menu_BattleLog.Item();
		setup.setup(obj.transform,log,true);
		childs_.Add(obj);
	}
}
