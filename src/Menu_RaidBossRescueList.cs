using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The raid-boss rescue requests: one item ("rescue_000"...) per request with the requester and the
/// join count; a tap reports its RaidBossRescueList through OnSelectCB.
/// </summary>
public class Menu_RaidBossRescueList : Menu_InOutAnim {

	public Libs.GetCB OnSelectCB;

	private Dictionary<GameObject, Param.RaidBoss.RaidBossRescueList> items_ = new Dictionary<GameObject, Param.RaidBoss.RaidBossRescueList>();

	public void setup(Param.RaidBoss.RaidBossRescueList[] list)
	{
		Transform grid = Libs.getChildGameObject(transform, "Drag/Grid").transform;
		// Rows from the last setup are hidden before the dictionary is cleared, so a shorter list
		// leaves no old rows on screen.
		foreach(GameObject itr in items_.Keys)
		{
			Libs.SetActive(itr, false);
		}
		items_.Clear();
		if(list != null)
		{
			for(int i = 0;i < list.Length;i++)
			{
				// Request i needs grid slot "rescue_" plus three digits (i = 12 gives
				// "rescue_012").
				GameObject item = Libs.getChildGameObject(grid, "rescue_" + i.ToString("000"));
				Libs.SetActive(item, true);
				items_.Add(item, list[i]);
				NGUILibs.registerButtonMsgNGUI(item, gameObject, "onClickItem", UIButtonMessage.Trigger.OnClick);
				setLabel(item.transform, "user_name", list[i].user_name);
				setLabel(item.transform, "user_level", list[i].user_level.ToString());
				setLabel(item.transform, "join_num", list[i].join_num.ToString() + "/" + list[i].max_join_num.ToString());
			}
		}
		// Shown for a null list as well as an empty one.
		Libs.SetActive(Libs.getChildGameObject(transform, "no_request"), list == null || list.Length == 0);
		NGUILibs.updateAllWidgetNGUI(transform);
	}

	private static void setLabel(Transform root, string name, string text)
	{
		UILabel label = Libs.getChildComponent<UILabel>(root, name);
		if(label != null)
		{
			label.text = text;
		}
	}

	private void onClickItem(GameObject obj)
	{
		Param.RaidBoss.RaidBossRescueList request;
		// Taps on objects not filled by the latest setup are ignored.
		if(items_.TryGetValue(obj, out request) && OnSelectCB != null)
		{
			OnSelectCB(request);
		}
	}
}
