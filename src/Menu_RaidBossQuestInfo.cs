using UnityEngine;

/// <summary>
/// The quest info of a raid boss: the quest info panel filled from the raid boss's master data
/// and state; its buttons report Menu_QuestQuestInfo.eBtn ids through OnClick.
/// </summary>
public class Menu_RaidBossQuestInfo : Menu_QuestQuestInfo {

	public void setupRaidBoss(Param.RaidBoss.RaidBossInfo info, Param.User.User user, Libs.SelectCB on_deck_edit)
	{
		string name = string.Empty;
		string caption = string.Empty;
		Param.RaidBoss.RaidBossData data;
		if(info != null && GP.Instance.getRaidBossData(info.raid_boss_type, out data))
		{
			name = GP.getMsg(data.quest_name_id);
			caption = GP.getMsg(data.caption_id);
		}
		setLabels(name, caption, info != null ? GP.Instance.getUseCostRaidboss(info) : 0);

		UILabel hp = Libs.getChildComponent<UILabel>(transform, "locator/boss_hp");
		if(hp != null && info != null)
		{
			hp.text = info.boss_hp.ToString();
		}
		UILabel rescue = Libs.getChildComponent<UILabel>(transform, "locator/rescue_num");
		if(rescue != null && info != null)
		{
			rescue.text = info.now_rescue_num.ToString() + "/" + info.max_rescue_num.ToString();
		}
		mini_deck_.setup(user, (int)Param.Common.eDeckType.Quest, on_deck_edit);
		isBtnEnable(eBtn.Start, true);
		isBtnEnable(eBtn.Close, true);
		isMiniTeamBtnEnable(true);
	}
}
