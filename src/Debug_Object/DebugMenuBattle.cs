/*
 * Debug menu page for an ongoing battle. Start registers Item.MAX entries under Name. Each frame
 * OnDraw lists the items with their current values, and OnExecute reacts to the buttons pressed on
 * each Item index. Items that need a live battle are drawn and handled only while the
 * BattleManager singleton exists. The global switches on GP and BattleManager.IsInvincible work at
 * any time. Fixed HP and attack values are staged in fields and applied on a center press, while
 * the percentage HP items change HP directly on a left or right press.
 */
using UnityEngine;

namespace Debug_Object
{
	public class DebugMenuBattle : DebugMenuBase
	{
		#region 項目選択
		/// <summary>
		/// The order of the entries gives the index passed to DrawItem, Vary and the button checks.
		/// MAX is the count passed to Setup, so new entries belong before MAX.
		/// </summary>
		enum Item
		{
			Win,
			Lose,
			HealHP,
			HealSP,
			HealHPEnemy,
			HealSPEnemy,
			OpenNumberAll,
			ForceBattleDrop,
			ForceLeaderDrop,
			BattleInfo,
			IsInvincible,
			ForceAttackOrder,
			IsForceLeaderSkill,
			LeaderSkillID,
			IsForceEnemyNumber890,
			SetHPPlayer,
			SetHPEnemy,
			SetHPPlayerPar,
			SetHPEnemyPar,
			BoostATK_Player,
			BoostATK_Enemy,
			DrawCTRLType,
			SetRaidBossKind,
			MAX,
		}
		#endregion

		/// <summary>
		/// Passed to Setup in Start together with the item count.
		/// </summary>
		public string Name = "Battle";
		
		/// <summary>
		/// Staged HP targets, kept by Vary between 0 and that side's user_hp_max. They are written
		/// to the character only when the matching center button is pressed.
		/// </summary>
		int player_hp_;
		int enemy_hp_;
		/// <summary>
		/// Staged attack boosts, stepped by 10 between -1000 and 1000. A center press turns the
		/// value into a one-turn buff.
		/// </summary>
		int boost_atk_player_;
		int boost_atk_enemy_;
		

		System.Collections.IEnumerator Start()
		{
			yield return StartCoroutine(Setup((int)Item.MAX, Name));
		}

		public override void OnDraw()
		{
			if(Singleton<BattleManager>.Instance != null)
			{
				DrawItem((int)Item.Win, "Win", eItemType.Normal);
				DrawItem((int)Item.Lose, "Lose", eItemType.Normal);
				DrawItem((int)Item.HealHP, "Heal HP", eItemType.Normal);
				DrawItem((int)Item.HealSP, "Heal SP", eItemType.Normal);
				DrawItem((int)Item.HealHPEnemy, "Heal Enemy HP", eItemType.Normal);
				DrawItem((int)Item.HealSPEnemy, "Heal Enemy SP", eItemType.Normal);
				DrawItem((int)Item.SetHPPlayer, "SetHP Player : " + player_hp_);
				DrawItem((int)Item.SetHPEnemy, "SetHP Enemy : " + enemy_hp_);
				DrawItem((int)Item.BoostATK_Player, "Boost ATK Player : " + boost_atk_player_);
				DrawItem((int)Item.BoostATK_Enemy, "Boost ATK Enemy : " + boost_atk_enemy_);

				// The percentage items show the live HP ratio rather than a stored value, so they
				// follow HP changes from any source.
				DrawItem((int)Item.SetHPPlayerPar, "SetHP Player Par : " + calcHPPar(Singleton<BattleManager>.Instance.Player) + "%");
				DrawItem((int)Item.SetHPEnemyPar, "SetHP Enemy Par : " + calcHPPar(Singleton<BattleManager>.Instance.Enemy) + "%");

			}

			// Shows both the raid boss kind value and the pop flag. The kind is stepped by Vary
			// and the pop flag is flipped by a center press.
			DrawItem((int)Item.SetRaidBossKind, "SetRaidBossKind : " + GP.IsRaidbossKind + " : " + GP.IsRaidbossPop);

			DrawItem((int)Item.IsInvincible, "IsInvincible : " + BattleManager.IsInvincible, eItemType.Normal);
			DrawItem((int)Item.OpenNumberAll, "OpenNumberAll", eItemType.Normal);
			DrawItem((int)Item.ForceAttackOrder, "ForceAttackOrder : " + GP.Debug_AttackOrder, eItemType.Default);
			DrawItem((int)Item.ForceBattleDrop, "IsForceBattleDrop : " + GP.isDebugFlag(GP.eDebugFlag.ForceBattleDrop), eItemType.Normal);
			DrawItem((int)Item.ForceLeaderDrop, "IsForceLeaderDrop : " + GP.isDebugFlag(GP.eDebugFlag.ForceLeaderDrop), eItemType.Normal);
			DrawItem((int)Item.IsForceEnemyNumber890, "IsForceEnemyNumber890 : " + GP.isDebugFlag(GP.eDebugFlag.IsForceEnemyNumber890), eItemType.Normal);
		}

		int calcHPPar(BattleCharacterBase p)
		{
			// Float division avoids integer truncation. For example, 350 of 1000 gives 0.35 and
			// then 35 after flooring. Partial percentages round down, so 349 of 1000 shows 34.
			float par = (float)p.NowHP / (float)p.Param.user_hp_max;
			return Mathf.FloorToInt(par * 100.0f);
		}

		void setHP(BattleCharacterBase chara, int hp)
		{
			// addHP takes a delta, so the target is reached by adding the target minus the current
			// HP. Any limits inside addHP decide the final value, which is why the gauge below is
			// refreshed from NowHP and not from hp.
			chara.addHP(hp - chara.NowHP);
			// Menuに反映.
			if(Singleton<BattleManager>.Instance.Player == chara)
			{
				Singleton<BattleManager>.Instance.Menu_BattleMain.setHPPlayer(chara.NowHP, chara.Param.user_hp_max, false);
			}
			else
			{
				Singleton<BattleManager>.Instance.Menu_BattleMain.setHPEnemy(chara.NowHP, chara.Param.user_hp_max, false);
			}
		}

		public override void OnExecute()
		{


			// These global overrides are edited whether or not a battle is running.
			GP.Debug_ForceLeaderSkillID = (int)Vary((int)Item.LeaderSkillID, GP.Debug_ForceLeaderSkillID, 1, 1, 9999);
			

			// The attack order is handled as its int value, stepped between 0 and 2, and cast back
			// to BattleManager.eOrder.
			GP.Debug_AttackOrder = (BattleManager.eOrder)Vary((int)Item.ForceAttackOrder, (int)GP.Debug_AttackOrder, 1, 0, 2);

			GP.IsRaidbossKind = (int)Vary((int)Item.SetRaidBossKind, GP.IsRaidbossKind, 1, 0, 1);

			if (Singleton<BattleManager>.Instance != null)
			{
				// The upper bound is read from the live Player every frame, so the range follows
				// the current battle.
				player_hp_ = (int)Vary((int)Item.SetHPPlayer, player_hp_, 1, 0, Singleton<BattleManager>.Instance.Player.Param.user_hp_max);

				enemy_hp_ = (int)Vary((int)Item.SetHPEnemy, enemy_hp_, 1, 0, Singleton<BattleManager>.Instance.Enemy.Param.user_hp_max);

				boost_atk_player_ = (int)Vary((int)Item.BoostATK_Player, boost_atk_player_, 10, -1000, 1000);

				boost_atk_enemy_ = (int)Vary((int)Item.BoostATK_Enemy, boost_atk_enemy_, 10, -1000, 1000);

				if (IsPressCenterButton((int)Item.BoostATK_Player))
				{
					// Each press builds a new buff that carries only boost_atk and a rest_turn of
					// 1.
					BattleSkillParameter.Buff buff = new BattleSkillParameter.Buff();

					buff.boost_atk = boost_atk_player_;

					buff.rest_turn = 1;

					Singleton<BattleManager>.Instance.Player.SkillParam.addBuff(buff);
				}

				if (IsPressCenterButton((int)Item.BoostATK_Enemy))
				{
					BattleSkillParameter.Buff buff = new BattleSkillParameter.Buff();

					buff.boost_atk = boost_atk_enemy_;

					buff.rest_turn = 1;

					Singleton<BattleManager>.Instance.Enemy.SkillParam.addBuff(buff);
				}

				if (IsPressCenterButton((int)Item.Win))
				{
					// A large negative delta drives enemy HP down through addHP. The gauge update
					// is skipped when there is no battle menu. DebugEndCode and IsYoerDebugEnd
					// then pass the result to BattleManager.
					Singleton<BattleManager>.Instance.Enemy.addHP(-999999);
					
					if(Singleton<BattleManager>.Instance.Menu_BattleMain != null)
					{
						Singleton<BattleManager>.Instance.Menu_BattleMain.setHPEnemy(Singleton<BattleManager>.Instance.Enemy.NowHP, Singleton<BattleManager>.Instance.Enemy.Param.user_hp_max, false);
					}
					Singleton<BattleManager>.Instance.DebugEndCode = BattleManager.eEndCode.Win;
					Singleton<BattleManager>.Instance.IsYoerDebugEnd = true;
				}

				if (IsPressCenterButton((int)Item.Lose))
				{
					// Mirrors Win for the player, with Lose as the end code.
					Singleton<BattleManager>.Instance.Player.addHP(-999999);
					
					if(Singleton<BattleManager>.Instance.Menu_BattleMain != null)
					{
						Singleton<BattleManager>.Instance.Menu_BattleMain.setHPPlayer(Singleton<BattleManager>.Instance.Player.NowHP, Singleton<BattleManager>.Instance.Player.Param.user_hp_max, false);
					}
					Singleton<BattleManager>.Instance.DebugEndCode = BattleManager.eEndCode.Lose;
					Singleton<BattleManager>.Instance.IsYoerDebugEnd = true;
				}

				if (IsPressCenterButton((int)Item.HealHP))
				{
					// Using 9999999 as the target makes setHP add a delta far above any normal
					// maximum.
					setHP(Singleton<BattleManager>.Instance.Player,  9999999);
				}

				if (IsPressCenterButton((int)Item.HealSP))
				{
					// SP is raised by a large addSP, and the player's SP gauge is then redrawn
					// from SP and MaxSP.
					Singleton<BattleManager>.Instance.Player.addSP(999999);
					Singleton<BattleManager>.Instance.Menu_BattleMain.setSPPlayer(Singleton<BattleManager>.Instance.Player.SP, Singleton<BattleManager>.Instance.Player.MaxSP, false);
				}

				if (IsPressCenterButton((int)Item.HealHPEnemy))
				{
					setHP(Singleton<BattleManager>.Instance.Enemy,  9999999);
					
				}

				if (IsPressCenterButton((int)Item.HealSPEnemy))
				{
					Singleton<BattleManager>.Instance.Enemy.addSP(999999);
					Singleton<BattleManager>.Instance.Menu_BattleMain.setSPEnemy(Singleton<BattleManager>.Instance.Enemy.SP, Singleton<BattleManager>.Instance.Enemy.MaxSP, false);
				}

				if (IsPressCenterButton((int)Item.SetHPPlayer))
				{
					setHP(Singleton<BattleManager>.Instance.Player, player_hp_);
				}

				if (IsPressCenterButton((int)Item.SetHPEnemy))
				{

					setHP(Singleton<BattleManager>.Instance.Enemy, enemy_hp_);
				}

				BattleCharacterBase p = Singleton<BattleManager>.Instance.Player;
				if (IsPressLeftButton((int)Item.SetHPPlayerPar))
				{
					// Steps one point from the floored current percentage, clamped between 0 and
					// 100. With 350 of 1000 HP, a left press gives 34% and therefore 340 HP.
					// CeilToInt keeps any nonzero percentage above 0 HP: 1% of 50 is 0.5, which is
					// raised to 1.
					float par = Mathf.Clamp(calcHPPar(p) - 1, 0, 100) * 0.01f;

					int hp = Mathf.CeilToInt(p.Param.user_hp_max * par);
					setHP(p, hp);

				}

				if (IsPressRightButton((int)Item.SetHPPlayerPar))
				{
					// Same step upward. Because the percentage is floored first, 349 of 1000 reads
					// as 34, and a right press gives 35%, which is 350 HP.
					float par = Mathf.Clamp(calcHPPar(p) + 1, 0, 100) * 0.01f;

					int hp = Mathf.CeilToInt(p.Param.user_hp_max * par);
					setHP(p, hp);
				}

				BattleCharacterBase c = Singleton<BattleManager>.Instance.Enemy;
				if (IsPressLeftButton((int)Item.SetHPEnemyPar))
				{

					float par = Mathf.Clamp(calcHPPar(c) - 1, 0, 100) * 0.01f;

					int hp = Mathf.CeilToInt(c.Param.user_hp_max * par);
					setHP(c, hp);
				}

				if (IsPressRightButton((int)Item.SetHPEnemyPar))
				{
					
					float par = Mathf.Clamp(calcHPPar(c) + 1, 0, 100) * 0.01f;

					int hp = Mathf.CeilToInt(c.Param.user_hp_max * par);
					setHP(c, hp);
				}

				// A center press on the enemy percentage item writes the staged enemy_hp_ value
				// directly, the same way SetHPEnemy does.
				if (IsPressCenterButton((int)Item.SetHPEnemyPar))
				{
					Singleton<BattleManager>.Instance.Enemy.addHP(enemy_hp_ - Singleton<BattleManager>.Instance.Enemy.NowHP);
					Singleton<BattleManager>.Instance.Menu_BattleMain.setHPEnemy(Singleton<BattleManager>.Instance.Enemy.NowHP, Singleton<BattleManager>.Instance.Enemy.Param.user_hp_max, false);
				}



				if (IsPressCenterButton((int)Item.OpenNumberAll))
				{
					// Marks every entry in IsOpenEnemyNumbers as open and clears
					// EnemyNumberSPText. fixHitField is then called once on the enemy after the
					// loop.
					for(int i = 0; i < Singleton<BattleManager>.Instance.IsOpenEnemyNumbers.Length; i++)
					{
						Singleton<BattleManager>.Instance.IsOpenEnemyNumbers[i] = true;
						Singleton<BattleManager>.Instance.EnemyNumberSPText = string.Empty;
					}
					
					Singleton<BattleManager>.Instance.Enemy.fixHitField();
				}
			}

			// Invincibility is a static on BattleManager, so it can be toggled outside a battle.
			if(IsPressCenterButton((int)Item.IsInvincible))
			{
				BattleManager.IsInvincible = !BattleManager.IsInvincible;
			}

			// Each flag item reads its GP debug flag first and then switches it to the opposite
			// state.
			if(IsPressCenterButton((int)Item.ForceBattleDrop))
			{
				if(GP.isDebugFlag(GP.eDebugFlag.ForceBattleDrop))
				{
					GP.offDebugFlag(GP.eDebugFlag.ForceBattleDrop);
				}
				else
				{
					GP.onDebugFlag(GP.eDebugFlag.ForceBattleDrop);
				}
			}

			if(IsPressCenterButton((int)Item.ForceLeaderDrop))
			{

				if(GP.isDebugFlag(GP.eDebugFlag.ForceLeaderDrop))
				{
					GP.offDebugFlag(GP.eDebugFlag.ForceLeaderDrop);
				}
				else
				{
					GP.onDebugFlag(GP.eDebugFlag.ForceLeaderDrop);
				}
			}

			// The IsForceLeaderSkill item flips the IsOverwriteLeaderSkill flag.
			if(IsPressCenterButton((int)Item.IsForceLeaderSkill))
			{
				if(GP.isDebugFlag(GP.eDebugFlag.IsOverwriteLeaderSkill))
				{
					GP.offDebugFlag(GP.eDebugFlag.IsOverwriteLeaderSkill);
				}
				else
				{
					GP.onDebugFlag(GP.eDebugFlag.IsOverwriteLeaderSkill);
				}
			}

			

			if (IsPressCenterButton((int)Item.IsForceEnemyNumber890))
			{
				if (GP.isDebugFlag(GP.eDebugFlag.IsForceEnemyNumber890))
				{
					GP.offDebugFlag(GP.eDebugFlag.IsForceEnemyNumber890);
				}
				else
				{
					GP.onDebugFlag(GP.eDebugFlag.IsForceEnemyNumber890);
				}
			}

			if(IsPressCenterButton((int)Item.SetRaidBossKind))
			{
				if(GP.IsRaidbossPop)
				{
					GP.IsRaidbossPop = false;
				}
				else
				{
					GP.IsRaidbossPop = true;
				}
			}

			if(IsPressCenterButton((int)Item.BattleInfo))
			{
			}

			if(IsPressCenterButton((int)Item.DrawCTRLType))
			{
			}
		}
	}
}
