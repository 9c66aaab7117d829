using UnityEngine;

/// <summary>
/// The summon buttons of a gacha: "Button_1" summons once and "Button_10" as many as the gacha's
/// bulk allows; each shows its cost. A tap the user can't pay for leads to SummonsManager.buyGacha's
/// MP recovery or ruby purchase offer. The bulk button is on only while it draws more than one (a
/// box near its end), Button_1 while a draw is left (an empty box until its reset).
/// </summary>
public class Menu_Summons_Buttons : MonoBehaviour {

	public enum eBtn
	{
		one,
		max,

		MAX,
	}

	public Libs.SelectCB OnClickCB;

	private UIButton[] buttons_;

	private void Awake()
	{
		Transform t = transform;
		buttons_ = new UIButton[(int)eBtn.MAX];
		buttons_[(int)eBtn.one] = Libs.getChildComponent<UIButton>(t, "Button_1");
		buttons_[(int)eBtn.max] = Libs.getChildComponent<UIButton>(t, "Button_10");
		NGUILibs.registerButtonMsgNGUI(buttons_[(int)eBtn.one].gameObject, gameObject, "onClickOne", UIButtonMessage.Trigger.OnClick);
		NGUILibs.registerButtonMsgNGUI(buttons_[(int)eBtn.max].gameObject, gameObject, "onClickMax", UIButtonMessage.Trigger.OnClick);
	}

	public void setup(Param.User.User user, int gacha_id)
	{
		setupButton(eBtn.one, gacha_id, false);
		setupButton(eBtn.max, gacha_id, true);
		UILabel have = Libs.getChildComponent<UILabel>(transform, "have_cost");
		if(have != null)
		{
			have.text = GP.Instance.getGachaHaveCost(gacha_id).ToString();
		}
		NGUILibs.updateAllWidgetNGUI(transform);
	}

	private void setupButton(eBtn btn, int gacha_id, bool is_multi)
	{
		int count = 0;
		int cost = 0;
		GP.Instance.calcGachaCost(gacha_id, is_multi, ref count, ref cost);
		Transform t = buttons_[(int)btn].transform;
		UILabel cost_label = Libs.getChildComponent<UILabel>(t, "cost");
		if(cost_label != null)
		{
			cost_label.text = cost.ToString();
		}
		UILabel count_label = Libs.getChildComponent<UILabel>(t, "count");
		if(count_label != null)
		{
			count_label.text = count.ToString();
		}
		NGUILibs.setUIbuttonEnable(buttons_[(int)btn].gameObject, count > (is_multi ? 1 : 0));
	}

	private void onClickOne(GameObject obj)
	{
		onClick(eBtn.one);
	}

	private void onClickMax(GameObject obj)
	{
		onClick(eBtn.max);
	}

	private void onClick(eBtn btn)
	{
		if(OnClickCB != null)
		{
			OnClickCB((int)btn);
		}
	}
}
