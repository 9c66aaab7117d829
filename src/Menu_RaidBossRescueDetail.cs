using UnityEngine;

/// <summary>
/// One raid boss's rescue detail: its hp and rescue count, and the damage of each user who
/// joined ("member_00"...), the user's own line marked; "BTN_QuestInfo" calls OnClickCB.
/// </summary>
public class Menu_RaidBossRescueDetail : Menu_InOutAnim {

	public Libs.CB OnClickCB;

	private void Awake()
	{
		NGUILibs.registerButtonMsgNGUI(Libs.getChildGameObject(transform, "BTN_QuestInfo"), gameObject, "onClickQuestInfo", UIButtonMessage.Trigger.OnClick);
	}

	public void setup(Param.RaidBoss.RaidBossInfo info, Param.RaidBoss.RaidBossRescueDetail[] details, int user_id)
	{
		Transform t = transform;
		// With a null info the boss name, hp and rescue labels keep their earlier text.
		if(info != null)
		{
			Param.RaidBoss.RaidBossData data;
			if(GP.Instance.getRaidBossData(info.raid_boss_type, out data))
			{
				setLabel(t, "boss_name", GP.getMsg(data.quest_name_id));
			}
			setLabel(t, "boss_hp", info.boss_hp.ToString());
			// Shown as now/max, e.g. "2/5".
			setLabel(t, "rescue_num", info.now_rescue_num.ToString() + "/" + info.max_rescue_num.ToString());
		}
		// A null details array shows no member rows.
		int num = details != null ? details.Length : 0;
		for(int i = 0;i < num;i++)
		{
			// Row i uses slot "member_" plus two digits (i = 3 gives "member_03"); slots from num
			// on are not touched and keep their earlier state.
			Transform member = Libs.getChildGameObject(t, "members/member_" + i.ToString("00")).transform;
			Libs.SetActive(member.gameObject, true);
			setLabel(member, "user_name", details[i].user_name);
			setLabel(member, "damage", details[i].damage.ToString());
			setLabel(member, "total_damage", details[i].total_damage.ToString());
			// Set both ways so a reused row loses an earlier "mine" mark.
			Libs.SetActive(Libs.getChildGameObject(member, "mine"), details[i].user_id == user_id);
		}
		NGUILibs.updateAllWidgetNGUI(t);
	}

	/// <summary>
	/// A missing label is skipped, not an error.
	/// </summary>
	private static void setLabel(Transform root, string name, string text)
	{
		UILabel label = Libs.getChildComponent<UILabel>(root, name);
		if(label != null)
		{
			label.text = text;
		}
	}

	private void onClickQuestInfo(GameObject obj)
	{
		if(OnClickCB != null)
		{
			OnClickCB();
		}
	}
}
