// Stand-in for the game's prefabs, which can't be had (see PrefabStandIn.cs): what a prefab made for this code
// holds in the list slots the code reads by their children.
public partial class PrefabStandIn
{
	// The battle select's list (BattleSelect/Grid) holds the free battle entry in its slot "02"
	// (the coliseum banner is attached to "01" at run time): Menu_BattleSelectTop.setup takes the
	// slot's first child as the free battle button.
	static void FillPlaceholder(UnityEngine.Transform t)
	{
		if (t.m_gameObject.name == "02" && t.m_parent.m_gameObject.name == "Grid" && t.m_parent.m_parent != null && t.m_parent.m_parent.m_gameObject.name == "BattleSelect")
		{
			t.Find("BattleSelect_FreeBattle");
		}
	}
}
