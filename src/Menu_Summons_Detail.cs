using UnityEngine;

/// <summary>
/// The detail of one gacha (its asset bundle panel): the cost and the open period.
/// </summary>
public class Menu_Summons_Detail : MonoBehaviour {

	public void setup(int gacha_id)
	{
		Param.Gacha.GachaMst mst;
		if(!GP.Instance.getGachaData(gacha_id, out mst))
		{
			return;
		}
		Transform t = transform;
		UILabel cost = Libs.getChildComponent<UILabel>(t, "cost_value");
		if(cost != null)
		{
			cost.text = mst.consume.ToString();
		}
		UILabel time = Libs.getChildComponent<UILabel>(t, "open_time");
		if(time != null)
		{
			time.text = GP.Instance.createOpenTimeString(mst.start_time, mst.end_time);
		}
		// A box gacha's detail holds the box's card list, whose reset button refills the box.
		if(mst.gacha_type == (int)Param.Common.eGachaType.PayBox)
		{
			Libs.attachComponent<ASB_Gacha_BoxGachaList>(gameObject);
			NGUILibs.registerButtonMsgNGUI(Libs.getChildGameObject(t, "BTN_reset"), gameObject, "reset", UIButtonMessage.Trigger.OnClick);
		}
		NGUILibs.updateAllWidgetNGUI(t);
	}
}
