using UnityEngine;
using System.Collections;

/// <summary>
/// The login bonus sheet: seven days of gifts ("item_00".."item_06"), the days got so far
/// marked. "BTN_LoginBonusClose" and "BTN_LoginBonusSheet" (the web page, shown when the bonus has one) report
/// through OnClickCB.
/// </summary>
public class Menu_QuestLoginBonus : MonoBehaviour {

	public enum eBtn
	{
		Close,
		Sheet,

		MAX,
	}

	public const int DAY_NUM = 7;

	public Libs.SelectCB OnClickCB;

	private UIButton[] buttons_;

	private void Awake()
	{
		Transform t = transform;
		buttons_ = new UIButton[(int)eBtn.MAX];
		buttons_[(int)eBtn.Close] = Libs.getChildComponent<UIButton>(t, "BTN_LoginBonusClose");
		buttons_[(int)eBtn.Sheet] = Libs.getChildComponent<UIButton>(t, "BTN_LoginBonusSheet");
		NGUILibs.registerButtonMsgNGUI(buttons_[(int)eBtn.Close].gameObject, gameObject, "onClickClose", UIButtonMessage.Trigger.OnClick);
		NGUILibs.registerButtonMsgNGUI(buttons_[(int)eBtn.Sheet].gameObject, gameObject, "onClickSheet", UIButtonMessage.Trigger.OnClick);
	}

	public void setup(Param.Login.BonusMst bonus)
	{
		Transform t = transform;
		// Day 1 to 7 of the current week; a multiple of 7 is a full week.
		int got_days = bonus.days <= 0 ? 0 : ((bonus.days - 1) % DAY_NUM) + 1;
		for(int i = 0;i < DAY_NUM && i < bonus.items.Length;i++)
		{
			Transform item = Libs.getChildGameObject(t, "item_" + i.ToString("00")).transform;
			UILabel label = Libs.getChildComponent<UILabel>(item, "text");
			if(label != null)
			{
				Present_Item.eResourceType type = Present_Item.ItemBase.calcItemType(bonus.items[i].present_type, bonus.items[i].value);
				UserCtrlCodeStore.Instance.setUserCtrlCode(0, bonus.items[i].value);
				label.text = GP.getMsg(2401000 + (int)type) + " " + GP.getMsg(2410000 + (int)type);
			}
			Libs.SetActive(Libs.getChildGameObject(item, "got"), i < got_days);
			Libs.SetActive(Libs.getChildGameObject(item, "today"), i == got_days - 1);
		}
		UILabel days = Libs.getChildComponent<UILabel>(t, "days");
		if(days != null)
		{
			days.text = bonus.days.ToString();
		}
		bool is_sheet = bonus.web_data != null && !string.IsNullOrEmpty(bonus.web_data.url);
		Libs.SetActive(buttons_[(int)eBtn.Sheet].gameObject, is_sheet);
		NGUILibs.updateAllWidgetNGUI(t);
	}

	/// <summary>
	/// Plays the sheet's appearance and the navigator's login bonus line.
	/// </summary>
	public IEnumerator play()
	{
		Sound.Instance.playSE(Sound.eSERoot.SE015);
		UITweener[] tweens = GetComponentsInChildren<UITweener>(true);
		yield return StartCoroutine(NGUILibs.playTween(tweens, 0));
		Singleton<StaticUI>.Instance.NaviCharaManager.playNaviCharaEvent(NaviCharaEventManager.eEventType.LoginBonusGet);
	}

	private void onClickClose(GameObject obj)
	{
		onClick(eBtn.Close);
	}

	private void onClickSheet(GameObject obj)
	{
		onClick(eBtn.Sheet);
	}

	private void onClick(eBtn btn)
	{
		if(OnClickCB != null)
		{
			OnClickCB((int)btn);
		}
	}
}
