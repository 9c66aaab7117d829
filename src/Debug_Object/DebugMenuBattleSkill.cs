/*
 * Debug page for choosing a skill by category and ID, showing its name and description, and
 * playing it on the player or the enemy in the current battle. skill_id_ holds one ID per eType.
 * Because it is static, along with type_ and is_draw_info_, the selection outlives any single
 * instance. OnExecute adjusts the ID with the digit items or getNextSkillID and then stores it
 * back. It then either launches playSkill or, for Leader, feeds the ID into GP's forced leader
 * skill override.
 */
using UnityEngine;

namespace Debug_Object
{
	public class DebugMenuBattleSkill : DebugMenuBase
	{
		#region 項目選択
		enum Item
		{
			Type,
			Run_Player,
			Run_Enemy,
			SkillName_ID,
			_1,
			_2,
			_3,
			_4,
			Next,
			Prev,
			DrawInfo,
			MAX
		}
		#endregion

		/// <summary>
		/// MAX sets the size of skill_id_ and the upper bound of the Type item.
		/// </summary>
		enum eType
		{
			Action,
			Combo,
			Leader,


			MAX,
		}

		public string Name = "Skill";

		/// <summary> スキルID. </summary>
		static int[] skill_id_ = null;

		/// <summary> タイプ. </summary>
		static eType type_;

		/// <summary>
		/// Set when playSkill is started and cleared when useSkillForce finishes, so only one
		/// forced skill runs at a time.
		/// </summary>
		bool is_playing_skill_;

		static bool is_draw_info_;

		System.Collections.IEnumerator Start()
		{
			// Allocated only when null, so the IDs chosen earlier are kept.
			if(skill_id_ == null)
			{
				skill_id_ = new int[(int)eType.MAX];
			}


			yield return StartCoroutine(Setup((int)Item.MAX, Name));
		}


		 

		public override void OnDraw()
		{

			// Returns early without GP, because every lookup below goes through GP.Instance.
			if(GP.Instance == null)
			{
				return;
			}

			DrawItem((int)Item.Type, "Type : " + type_, eItemType.Default);
			DrawItem((int)Item.Run_Player, "Run : Player", eItemType.Normal);
			DrawItem((int)Item.Run_Enemy, "Run : Enemy", eItemType.Normal);
			
			// If the lookup for the current type fails, name_msg_id stays -1 and the item shows
			// "unknown".
			int id = skill_id_[(int)type_];
			int name_msg_id = -1;
			int info_msg_id = -1;
			switch (type_)
			{
				case eType.Action:
				{
					Param.Skill.SkillData data = null;
					if (GP.Instance.getActionSkill(id, out data))
					{
						name_msg_id = data.name_msg_id;
						info_msg_id = data.info_msg_id;
					}
					else
						break;
				}
					break;

				case eType.Combo:
				{
					Param.Skill.ActionComboMst data = null;
					if (GP.Instance.getActionCombo(id, out data))
					{
						name_msg_id = data.name_msg_id;
						info_msg_id = data.info_msg_id;
					}
					else
						break;
				}
					break;

				case eType.Leader:
				{
					Param.Skill.SkillData data = null;
					if (GP.Instance.getLeaderSkill(id, out data))
					{
						name_msg_id = data.name_msg_id;
						info_msg_id = data.info_msg_id;
					}
					else
						break;
				}
					break;
			}

			if (name_msg_id != -1)
			{
				DrawItem((int)Item.SkillName_ID, id + " : " + GP.getMsg(name_msg_id), eItemType.Normal);
			}
			else
			{

				DrawItem((int)Item.SkillName_ID, id + " : unknown ", eItemType.Normal);
			}

			if (is_draw_info_)
			{
				GUI.Label(new Rect(20f, 200f, 900f, 800f), GP.getMsg(info_msg_id));
			}
			// These items step the ID by 1000, 100, 10 or 1 in OnExecute.
			DrawItem((int)Item._1, "1000 up");
			DrawItem((int)Item._2, "100 up");
			DrawItem((int)Item._3, "10 up");
			DrawItem((int)Item._4, "1 up");

			DrawItem((int)Item.Prev, "前のスキルへ", eItemType.Normal);
			DrawItem((int)Item.Next, "次のスキルへ", eItemType.Normal);
			DrawItem((int)Item.DrawInfo, "説明文表示", eItemType.Normal);

		}

		

		public override void OnExecute()
		{
			// Guards against OnExecute running before Start has allocated the array.
			if (skill_id_ == null)
			{
				return;
			}
			type_ = (eType)Vary((int)Item.Type, (int)type_, 1, 0, (int)eType.MAX - 1);
			int id = skill_id_[(int)type_];

			// Every digit step uses the same range of 0 to 9999.
			id = (int)Vary((int)Item._1, id, 1000, 0, 9999);
			id = (int)Vary((int)Item._2, id, 100, 0, 9999);
			id = (int)Vary((int)Item._3, id, 10, 0, 9999);
			id = (int)Vary((int)Item._4, id, 1, 0, 9999);

			if (GP.Instance != null)
			{
				if (IsPressCenterButton((int)Item.Next))
				{
					// true steps forward and false steps backward, within the current type passed
					// as its int value.
					id = GP.Instance.getNextSkillID(id, true, (int)type_);
				}
				if (IsPressCenterButton((int)Item.Prev))
				{
					id = GP.Instance.getNextSkillID(id, false, (int)type_);
				}

				if ( IsPressCenterButton((int)Item.DrawInfo) )
				{
					is_draw_info_ = !is_draw_info_;
				}
			}
			// Stored back under the current type, so switching types brings back each type's own
			// ID.
			skill_id_[(int)type_] = id;

			// Leader skills are never run from here. A run needs a live battle and no other forced
			// skill in progress.
			if (is_playing_skill_ == false 
				&& Singleton<BattleManager>.Instance != null
				&& type_ != eType.Leader)
			{
				if (IsPressCenterButton((int)Item.Run_Player))
				{
					StartCoroutine(playSkill(true, id));
					is_playing_skill_ = true;
				}

				if (IsPressCenterButton((int)Item.Run_Enemy))
				{
					StartCoroutine(playSkill(false, id));
					is_playing_skill_ = true;
				}
			}


			// For Leader, the ID is pushed to GP every frame. The overwrite flag is turned on only
			// while getLeaderSkill finds that ID.
			if (type_ == eType.Leader && GP.Instance != null)
			{
				GP.Debug_ForceLeaderSkillID = id;

				Param.Skill.SkillData data = null;
				if (GP.Instance.getLeaderSkill(id, out data))
				{
					GP.onDebugFlag(GP.eDebugFlag.IsOverwriteLeaderSkill);
				}
				else
				{
					GP.offDebugFlag(GP.eDebugFlag.IsOverwriteLeaderSkill);
				}
			}

		}

		/// <summary>
		/// スキルを使用させる.
		/// </summary>
		System.Collections.IEnumerator playSkill(bool is_player, int skill_id)
		{
			// Runs on CoroutinePlayer.Instance, and its third argument marks Combo skills. type_
			// is read when the coroutine starts, which is the frame of the press.
			yield return CoroutinePlayer.Instance.StartCoroutine(Singleton<BattleManager>.Instance.useSkillForce(is_player, skill_id,  type_ == eType.Combo));
			is_playing_skill_ = false;
		}


	}
}
