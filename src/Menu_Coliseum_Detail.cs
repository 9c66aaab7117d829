using UnityEngine;

/// <summary>
/// The detail of a coliseum before entry: its banner, the user's points, rank and streak in it,
/// the tickets it takes, and the deck for it as a mini deck.
/// </summary>
public class Menu_Coliseum_Detail : MonoBehaviour {

	private GameObject banner_;

	public void setup(Param.Coliseum.ColiseumInfo info, Param.Common.eColiseumType type, Param.User.User user, Libs.SelectCB on_team_edit)
	{
		Transform t = transform;
		Param.Coliseum.ColiseumData data = GP.Instance.getColiseumData(type);
		// The previous banner is destroyed so repeated setups do not stack banners.
		if(banner_ != null)
		{
			Destroy(banner_);
			banner_ = null;
		}
		if(data != null)
		{
			StreamAsset asb = GP.Instance.getStreamAsset(data.assetbundle_id);
			// A banner appears only when the stream asset and its prefab are both found; otherwise
			// the slot stays empty.
			Object prefab = asb != null ? asb.get(ResourcesPath.ASB.ColiseumMiniBanner(data.sub_assetbundle_id)) : null;
			if(prefab != null)
			{
				banner_ = Instantiate(prefab) as GameObject;
				Libs.bindTransform(Libs.getChildGameObject(t, "banner").transform, banner_.transform);
			}
			setLabel(t, "ticket_num", data.ticket_consumption.ToString());
			// Ticket labels are written only when coliseum data exists; otherwise they keep their
			// earlier text.
			setLabel(t, "have_ticket_num", GP.Instance.getColiseumTicketNum((Param.Common.eTicketType)data.ticket_type).ToString());
		}
		if(info != null)
		{
			setLabel(t, "point", info.getNowPoint(type).ToString());
			setLabel(t, "rank", info.getNowRank(type).ToString());
			setLabel(t, "winning", info.getNowWinningStreak(type).ToString());
		}
		// Only Leag_SP1 uses the ColiseumSP deck; every other type uses the Coliseum deck.
		Param.Common.eDeckType deck_type = type == Param.Common.eColiseumType.Leag_SP1 ? Param.Common.eDeckType.ColiseumSP : Param.Common.eDeckType.Coliseum;
		Libs.attachComponent<Menu_CardMiniDeck>(Libs.getChildGameObject(t, "MiniDeck")).setup(user, (int)deck_type, on_team_edit);
		NGUILibs.updateAllWidgetNGUI(t);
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
