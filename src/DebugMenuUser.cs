/*
 * Debug page for changing the player's account on the server: deleting data, healing or setting
 * MP, adding jewels, tickets, crystals and growth points, and changing faction, plus two local
 * debug settings. Values are chosen with Vary on their rows and sent by a coroutine when that
 * row's center button is pressed. is_sending_user_data_ lets only one request run and freezes the
 * value rows while it does. Skill full open and the forced login bonus day are handled outside
 * that guard, so they can change during a request.
 */
using System.Collections;

public class DebugMenuUser : DebugMenuBase
{
	public string Name = "User";

	private enum Item
	{
		DeleteUserData,
		HealMP,
		AddJewel,
		AddNormalTicket,
		AddSPTicket,
		IsSkillFullOpen,
		ForceLoginBonus_Days,
		ChangeFaction,
		AddCrystal,
		DeleteUserAll,
		SetMP,
		AddGrowthPoint_1,
		AddGrowthPoint_10,
		AddGrowthPoint_100,
		AddGrowthPoint_1000,
		MAX
	}

	private bool is_sending_user_data_;

	private int growth_point_;

	private int jewel_;

	private int ticket_;

	private int sp_ticket_;

	private int crystal_;

	/// <summary>
	/// Copied from player data in Start; it stays 0 when there is none, which is drawn as Invalid.
	/// </summary>
	private int faction_;

	/// <summary>
	/// Static, so the chosen MP survives a new instance of this page; edited within 0..100.
	/// </summary>
	private static int mp_ = 1;

	private IEnumerator Start()
	{
		yield return StartCoroutine(Setup(15, Name));
		if (GP.Instance != null && GP.Instance.PlayerData != null)
		{
			faction_ = GP.Instance.PlayerData.user_faction;
		}
	}

	public override void OnDraw()
	{
		DrawItem(0, "DeleteUserData", eItemType.PressCenterButton);
		DrawItem(1, "Heal MP", eItemType.PressCenterButton);
		DrawItem(10, "Set MP : " + mp_);
		DrawItem(2, "AddJewel : " + jewel_);
		DrawItem(3, "AddTicket : " + ticket_);
		DrawItem(4, "AddSPTicket : " + sp_ticket_);
		DrawItem(5, "IsSkillFullOpen : " + GP.isDebugFlag(GP.eDebugFlag.IsSkillFullOpen), eItemType.PressCenterButton);
		DrawItem(6, "ForceLoginBonus_Days : " + GP.Debug_ForceLoginBonusDay);
		// All four growth rows show the same value, because they share growth_point_ and differ
		// only in their step.
		DrawItem(11, "AddGrowthPoint 1 : " + getNowPoint());
		DrawItem(12, "AddGrowthPoint 10 : " + getNowPoint());
		DrawItem(13, "AddGrowthPoint 100 : " + getNowPoint());
		DrawItem(14, "AddGrowthPoint 1000 : " + getNowPoint());
		if (faction_ > 0)
		{
			// Faction message ids start at 1001000, so faction 2 reads message 1001001.
			DrawItem(7, "Faction : " + GP.getMsg(1001000 + (faction_ - 1)));
		}
		else
		{
			DrawItem(7, "Faction : Invalid ");
		}
		DrawItem(8, "AddCrystal : " + crystal_);
	}

	private int getNowPoint()
	{
		return growth_point_;
	}

	public override void OnExecute()
	{
		if (!is_sending_user_data_)
		{
			// The else-if chain starts at most one request per frame, and delete is checked first.
			if (IsPressCenterButton(0))
			{
				is_sending_user_data_ = true;
				StartCoroutine(sendDeleteUserData());
			}
			else if (IsPressCenterButton(11) || IsPressCenterButton(12) || IsPressCenterButton(13) || IsPressCenterButton(14))
			{
				is_sending_user_data_ = true;
				StartCoroutine(sendAddGrowthPoint());
			}
			else if (IsPressCenterButton(1))
			{
				is_sending_user_data_ = true;
				StartCoroutine(sendHealMP());
			}
			else if (IsPressCenterButton(2))
			{
				is_sending_user_data_ = true;
				StartCoroutine(sendAddJewel());
			}
			else if (IsPressCenterButton(4))
			{
				is_sending_user_data_ = true;
				// Row 4 sends ticket type 2 with the SP amount, and row 3 sends type 1 with the
				// normal amount.
				StartCoroutine(sendAddTicket(2, sp_ticket_));
			}
			else if (IsPressCenterButton(3))
			{
				is_sending_user_data_ = true;
				StartCoroutine(sendAddTicket(1, ticket_));
			}
			else if (IsPressCenterButton(7))
			{
				is_sending_user_data_ = true;
				StartCoroutine(sendChangeFaction(faction_));
			}
			else if (IsPressCenterButton(8))
			{
				is_sending_user_data_ = true;
				StartCoroutine(sendAddCrystal(crystal_));
			}
			else if (IsPressCenterButton(10))
			{
				is_sending_user_data_ = true;
				StartCoroutine(sendSetMP(mp_));
			}
			// Rows 11-14 step the shared growth point by 1, 10, 100 and 1000 within 1..10000000;
			// e.g. 1 plus one step of 1000 gives 1001.
			growth_point_ = (int)Vary(11, growth_point_, 1, 1, 10000000);
			growth_point_ = (int)Vary(12, growth_point_, 10, 1, 10000000);
			growth_point_ = (int)Vary(13, growth_point_, 100, 1, 10000000);
			growth_point_ = (int)Vary(14, growth_point_, 1000, 1, 10000000);
			// The jewel and ticket ranges go below zero, so negative amounts can be sent; crystals
			// stay within 1..1000.
			jewel_ = (int)Vary(2, jewel_, 1, -100, 1000);
			ticket_ = (int)Vary(3, ticket_, 1, -10, 10);
			sp_ticket_ = (int)Vary(4, sp_ticket_, 1, -10, 10);
			crystal_ = (int)Vary(8, crystal_, 1, 1, 1000);
			faction_ = (int)Vary(7, faction_, 1, 1, 3);
			mp_ = (int)Vary(10, mp_, 1, 0, 100);
		}
		if (IsPressCenterButton(5))
		{
			if (GP.isDebugFlag(GP.eDebugFlag.IsSkillFullOpen))
			{
				GP.offDebugFlag(GP.eDebugFlag.IsSkillFullOpen);
			}
			else
			{
				GP.onDebugFlag(GP.eDebugFlag.IsSkillFullOpen);
			}
		}
		// The forced login bonus day is a global on GP, edited within 0..7 whether or not a
		// request is running.
		GP.Debug_ForceLoginBonusDay = (int)Vary(6, GP.Debug_ForceLoginBonusDay, 1, 0, 7);
	}

	/// <summary>
	/// The flag is cleared before the forced move to the Logo scene with a full fade.
	/// </summary>
	private IEnumerator sendDeleteUserData()
	{
		yield return StartCoroutine(NetworkUtility.sendDeleteUserData());
		is_sending_user_data_ = false;
		yield return StartCoroutine(SceneBase.startNextSceneForce(SceneBase.eScene.Logo, SceneBase.eFadeType.All));
	}

	private IEnumerator sendDeleteUserAll()
	{
		yield return StartCoroutine(NetworkUtility.sendDeleteUserAll());
		is_sending_user_data_ = false;
	}

	/// <summary>
	/// The growth, MP heal, jewel and ticket requests refresh the main menu through StaticUI once
	/// they finish.
	/// </summary>
	private IEnumerator sendAddGrowthPoint()
	{
		yield return StartCoroutine(NetworkUtility.sendDebugAddGrowPoint(getNowPoint()));
		is_sending_user_data_ = false;
		Singleton<StaticUI>.Instance.updateMainMenu();
	}

	private IEnumerator sendHealMP()
	{
		yield return StartCoroutine(NetworkUtility.sendDebugHealMP());
		is_sending_user_data_ = false;
		Singleton<StaticUI>.Instance.updateMainMenu();
	}

	private IEnumerator sendAddJewel()
	{
		yield return StartCoroutine(NetworkUtility.sendDebugAddJewel(jewel_));
		is_sending_user_data_ = false;
		Singleton<StaticUI>.Instance.updateMainMenu();
	}

	private IEnumerator sendAddTicket(int type, int num)
	{
		yield return StartCoroutine(NetworkUtility.sendDebugAddTicket(type, num));
		is_sending_user_data_ = false;
		Singleton<StaticUI>.Instance.updateMainMenu();
	}

	private IEnumerator sendAddCrystal(int num)
	{
		yield return StartCoroutine(NetworkUtility.sendDebugAddCrystal(num));
		is_sending_user_data_ = false;
	}

	private IEnumerator sendChangeFaction(int faction)
	{
		yield return StartCoroutine(NetworkUtility.sendDebugChangeFaction(faction_));
		is_sending_user_data_ = false;
	}

	private IEnumerator sendSetMP(int mp)
	{
		yield return StartCoroutine(NetworkUtility.sendDebugSetMP(mp));
		is_sending_user_data_ = false;
	}
}
