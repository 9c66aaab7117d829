using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Power-up with growth points: each tap on a card of the user's list raises it one level,
/// paying the exp it lacks for that level out of the player's growth points, up to its limit
/// level; on the power-up day the points cost less (getUseCost). "BTN_PowerUpReset" clears the
/// choice.
/// </summary>
public class Menu_CardPowerUPMain : MonoBehaviour {

	private class PowerUP
	{
		public Param.User.UserCard card;
		public int lv;
		public int point;
	}

	private Param.User.User user_;
	private Param.Day.DayMst day_;
	private List<PowerUP> list_ = new List<PowerUP>();
	private UILabel have_point_;
	private UILabel use_point_;

	public void setup(Param.User.User user, Param.Day.DayMst day)
	{
		user_ = user;
		day_ = day;
		list_.Clear();
		Transform t = transform;
		have_point_ = Libs.getChildComponent<UILabel>(t, "have_point");
		use_point_ = Libs.getChildComponent<UILabel>(t, "use_point");
		NGUILibs.registerButtonMsgNGUI(Libs.getChildGameObject(t, "BTN_PowerUpReset"), gameObject, "onClickReset", UIButtonMessage.Trigger.OnClick);
		if(Singleton<StaticUI>.Instance != null && StaticUI.Menu_CardCtrl != null)
		{
			StaticUI.Menu_CardCtrl.OnTapCB -= onTapCard;
			StaticUI.Menu_CardCtrl.OnTapCB += onTapCard;
		}
		updateLabels();
	}

	/// <summary>
	/// The chosen cards with the points put into each; false when nothing was chosen.
	/// </summary>
	public bool getPowerUPList(out List<int> user_card_ids, out List<int> powerup_points, out List<bool> is_overwrite_skills, out int total_use_point)
	{
		user_card_ids = new List<int>();
		powerup_points = new List<int>();
		is_overwrite_skills = new List<bool>();
		total_use_point = 0;
		foreach(PowerUP itr in list_)
		{
			user_card_ids.Add(itr.card.user_card_id);
			powerup_points.Add(itr.point);
			is_overwrite_skills.Add(false);
		}
		total_use_point = getUseCost(getUsePoint());
		return user_card_ids.Count > 0;
	}

	private void OnDestroy()
	{
		if(Singleton<StaticUI>.Instance != null && StaticUI.Menu_CardCtrl != null)
		{
			StaticUI.Menu_CardCtrl.OnTapCB -= onTapCard;
		}
	}

	private int getUsePoint()
	{
		int ret = 0;
		foreach(PowerUP itr in list_)
		{
			ret += itr.point;
		}
		return ret;
	}

	/// <summary>
	/// The growth points that pay for the points put in: the day's power-up factor
	/// (DayMst.getRate) in whole percent, rounded up.
	/// </summary>
	private int getUseCost(int point)
	{
		int percent = day_ != null ? Mathf.RoundToInt(day_.getRate(Param.Common.eDayEffect.Powerup) * 100) : 100;
		return (point * percent + 99) / 100;
	}

	private void onTapCard(CardMenu.CardData card)
	{
		if(card.user_card == null)
		{
			return;
		}
		PowerUP pu = list_.Find(p => p.card.user_card_id == card.user_card.user_card_id);
		if(pu == null)
		{
			pu = new PowerUP();
			pu.card = card.user_card;
			pu.lv = card.user_card.lv;
		}
		if(pu.lv >= pu.card.limit_level)
		{
			return;
		}
		Param.Card.CardData data;
		if(!GP.Instance.getCardData(pu.card.card_id, out data))
		{
			return;
		}
		int need = GP.Instance.calcLvToEXP(pu.lv + 1, data.card_exp_data_id) - (pu.card.card_exp + pu.point);
		need = Mathf.Max(need, 0);
		if(getUseCost(getUsePoint() + need) > user_.growth_point)
		{
			return;
		}
		Sound.Instance.playSE(Sound.eSERoot.SE001);
		pu.point += need;
		pu.lv++;
		if(!list_.Contains(pu))
		{
			list_.Add(pu);
		}
		updateLabels();
		if(Tutorial.TutorialManager.getNowMainPhase() == Tutorial.eMainPhase.Phase3)
		{
			Menu_CardEditMember.guideTutorialDecide(transform);
		}
	}

	private void onClickReset(GameObject obj)
	{
		list_.Clear();
		updateLabels();
	}

	private void updateLabels()
	{
		if(have_point_ != null)
		{
			have_point_.text = (user_.growth_point - getUseCost(getUsePoint())).ToString();
		}
		if(use_point_ != null)
		{
			use_point_.text = getUseCost(getUsePoint()).ToString();
		}
	}
}
