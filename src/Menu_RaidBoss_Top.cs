using UnityEngine;

/// <summary>
/// The raid-boss frame of the main menu: the user's raid points and rank, and a mark while
/// rescue requests wait.
/// </summary>
public class Menu_RaidBoss_Top : MonoBehaviour {

	public void setup(int point, int rank, bool is_rescue)
	{
		Transform t = transform;
		UILabel point_label = Libs.getChildComponent<UILabel>(t, "point");
		if(point_label != null)
		{
			point_label.text = point.ToString();
		}
		UILabel rank_label = Libs.getChildComponent<UILabel>(t, "rank");
		if(rank_label != null)
		{
			rank_label.text = rank.ToString();
		}
		Libs.SetActive(Libs.getChildGameObject(t, "rescue"), is_rescue);
		NGUILibs.updateAllWidgetNGUI(t);
	}
}
