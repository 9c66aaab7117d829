/*
 * Quest area HUD. Awake binds the single Return button and the area-name label, and setup fills in
 * the name and hides Return when the raid boss info points at this area. setup finishes in its
 * first step and needs Awake to have run. Clicks go to OnClick with the button's eBtn index.
 */
using UnityEngine;
using System.Collections;
using static ResourcesPath;
using Param.Quest;
using Param.User;

/// <summary>
/// クエスト状態メニュー
/// </summary>
public class Menu_QuestAreaHUD : MonoBehaviour
{
	public enum eBtn
	{
		Return,
		MAX,
	}

	public Libs.SelectCB OnClick;

	UIButton[] buttons_;				// ボタン
	private UILabel area_name_ = null;

	public void isBtnEnable(eBtn btn, bool enable)
	{
		// Changes only the button's enabled state, whereas setup deactivates the Return button's
		// whole GameObject.
		this.buttons_[(int)btn].isEnabled = enable;
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	private void Awake()
	{
		this.buttons_ = new UIButton[(int)eBtn.MAX];

		var t = this.transform;
		this.buttons_[(int)eBtn.Return] = Libs.getChildComponent<UIButton>(t, "BTN_Return");
		
		// #33830対応
		this.area_name_ = Libs.getChildComponent<UILabel>(t, "Label");

		NGUILibs.registerButtonAllMsgNGUI(this.buttons_, this.gameObject, "onClick", UIButtonMessage.Trigger.OnClick);
	}

	public IEnumerator setup(Param.Quest.AreaData area)
	{
		// #33830対応
		this.area_name_.text = GP.getMsg(area.area_name_id);

		// イベント期間で戻れるのを無効にする
		if (GP.Instance.RaidBossUserInfo != null && GP.Instance.RaidBossUserInfo.area_id == area.area_id)
		{
			Libs.SetActive(this.buttons_[(int)(Menu_QuestAreaHUD.eBtn.Return)].gameObject, false);
		}

		yield break;
	}


	/// <summary>
	/// 完了時に発火
	/// </summary>
	private void onClick(GameObject button)
	{
		if(null == this.OnClick){
			return;
		}
		for(int i = 0;i < (int)(eBtn.MAX); ++i)
		{
			if(null == this.buttons_[i])
			{
				continue;
			}
			if(this.buttons_[i].transform.gameObject == button)
			{
				this.OnClick.Invoke(i);
				break;
			}
		}
	}
}
