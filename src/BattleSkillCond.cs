/*
 * Decides whether a skill's cast conditions hold for a character by matching each condition id to
 * a static method by name. isUseSkillOK walks the skill's condition slots, and cond_check turns an
 * id such as 4 into the method name "c00004" and calls it through reflection on the nested Checker
 * class. Each checker reads the character's battle record, the opponent's record or the current
 * turn, and compares it with the first float parameter. A skill passes only when every nonzero
 * condition passes, and an id without a matching method counts as a failure.
 */
using System.Reflection;
using UnityEngine;

//============================================================================
/// <summary>
/// バトルスキル発動条件。
/// </summary>
//============================================================================
public class BattleSkillCond
{
	//============================================================================
	//============================================================================
	public static bool	isUseSkillOK( Param.Skill.SkillData skill, BattleCharacterBase user )
	{
		// Slots with id 0 or less are empty and are skipped, so a skill with no conditions is
		// always allowed.
		for( int i = 0; i < skill.array_chant_cond.Length; ++i ){
			int	cond_id = skill.getChantCond( i );
			if( cond_id <= 0 ){ continue; }
			if( !cond_check( skill, user, cond_id, skill.getChantCondParams( i ) ) ){ return false; }
		}
		return	true;
	}

	//============================================================================
	//============================================================================
	private static bool	cond_check( Param.Skill.SkillData skill, BattleCharacterBase user, int check_id, float[] check_params )
	{
		if( check_id <= 0 ){ return true; }
		// Id 4 gives "c00004". The lookup needs an exact match on the public static signature
		// (SkillData, BattleCharacterBase, float[]).
		string	name = "c" + check_id.ToString( "00000" );
		System.Type[]	arg_types = { typeof(Param.Skill.SkillData), typeof(BattleCharacterBase), typeof(float[]) };
		MethodInfo  method = typeof(Checker).GetMethod( name, arg_types );
		if (method != null){
			object[] args = new object[3];
			args[0] = skill;
			args[1] = user;
			args[2] = check_params;
			// A null target works because every checker is static.
			return	(bool)method.Invoke( null, args );
		}
		// An id with no checker blocks the skill instead of being ignored.
		return false;
	}

	//============================================================================
	/// <summary>
	/// スキル発動条件内で使用するメソッド適用クラス。
	/// </summary>
	//============================================================================
	private class Checker
	{
		//============================================================================
		//============================================================================
		public static bool c00001( Param.Skill.SkillData skill, BattleCharacterBase user, float[] args ) { return false; }
		//============================================================================
		/// <summary>
		/// [引数１] 　今戦闘中に使用したアクションスキルの回数（(引数１)以上）
		/// 例：アクションスキル「トラップ」を２回以上使用したことがある
		/// </summary>
		//============================================================================
		public static bool c00002( Param.Skill.SkillData skill, BattleCharacterBase user, float[] args )
		{
			// The threshold is truncated, so 2.9 requires 2 uses.
			int			use_num = (int)args[ 0 ];
			int			rv = 0;
			Param.Card.CardData	data = null;
			for( int i = 0; i < user.Recode.last_use_card.Count; ++i ){
				int	card_id = user.Recode.last_use_card[ i ];
				if( GP.Instance.getCardData( card_id, out data ) ){
					// A card counts when its action skill is this same skill, so only cards
					// carrying this skill are tallied.
					if( data.action_skill == skill.skill_id ){
						++rv;
					}
				}
			}
			return rv >= use_num;
		}
		//============================================================================
		/// <summary>
		/// [引数１] 効果（ダメージ）（(引数１)以上）
		/// 例：前回のダメージが ７ 以上だった
		/// </summary>
		//============================================================================
		public static bool c00003( Param.Skill.SkillData skill, BattleCharacterBase user, float[] args )
		{
			// Each record-based checker fails when the history is empty and otherwise looks only
			// at the latest entry.
			if( user.Recode.hit_logs.Count <= 0 ){ return false; }
			return	user.Recode.hit_logs[ user.Recode.hit_logs.Count - 1 ].hit >= (int)args[ 0 ];
		}
		//============================================================================
		/// <summary>
		/// [引数１] 経過ターン
		/// 現在ターンが(引数１)より後
		/// </summary>
		//============================================================================
		public static bool c00004( Param.Skill.SkillData skill, BattleCharacterBase user, float[] args )
		{
			// A strict comparison: with a parameter of 3 the condition first holds on turn 4.
			return ( (int)args[ 0 ] < Singleton<BattleManager>.Instance.NowTurn );
		}
		//============================================================================
		/// <summary>
		/// [引数１] 効果（ダメージ）（(引数１)以上）
		/// 例：モンスターに与えたダメージが２以上だった
		/// （自分の前回のダメージと同義）
		/// </summary>
		//============================================================================
		public static bool c00005( Param.Skill.SkillData skill, BattleCharacterBase user, float[] args )
		{
			if( user.Recode.hit_logs.Count <= 0 ){ return false; }
			return	user.Recode.hit_logs[ user.Recode.hit_logs.Count - 1 ].hit >= (int)args[ 0 ];
		}
		//============================================================================
		/// <summary>
		/// [引数１] 効果（回復）（(引数１)以上）
		/// 与えたダメージが全体への(引数１)以上
		/// （自分の前回の吹き飛ばしと同義）
		/// </summary>
		//============================================================================
		public static bool c00006( Param.Skill.SkillData skill, BattleCharacterBase user, float[] args )
		{
			if( user.Recode.hit_logs.Count <= 0 ){ return false; }
			// Compares the blow value of the latest entry, not the hit value.
			return	user.Recode.hit_logs[ user.Recode.hit_logs.Count - 1 ].blow >= (int)args[ 0 ];
		}
		//============================================================================
		/// <summary>
		/// [引数１] 効果（ダメージ）（(引数１)以上）
		/// 例：プレイヤーの前回のダメージが２以上だった
		/// </summary>
		//============================================================================
		public static bool c00007( Param.Skill.SkillData skill, BattleCharacterBase user, float[] args )
		{
			// The same test as c00003 but run on the opposing character returned by
			// getReceverChara.
			BattleCharacterBase		recever = BattleManager.Instance.getReceverChara( user );
			if( recever.Recode.hit_logs.Count <= 0 ){ return false; }
			return	recever.Recode.hit_logs[ recever.Recode.hit_logs.Count - 1 ].hit >= (int)args[ 0 ];
		}
		//============================================================================
		/// <summary>
		/// [引数１] 効果（ダメージ）（(引数１)以上）
		/// 例：プレイヤーの前回の回復量が２以上だった
		/// </summary>
		//============================================================================
		public static bool c00008( Param.Skill.SkillData skill, BattleCharacterBase user, float[] args )
		{
			BattleCharacterBase	recever = BattleManager.Instance.getReceverChara( user );
			if( recever.Recode.hit_logs.Count <= 0 ){ return false; }
			// Reads the opponent's latest blow value.
			return	recever.Recode.hit_logs[ recever.Recode.hit_logs.Count - 1 ].blow >= (int)args[ 0 ];
		}

		//============================================================================
		/// <summary>
		/// [引数１] スキルｆ種別番号（(引数１)以上）
		/// </summary>
		//============================================================================
		public static bool c00009( Param.Skill.SkillData skill, BattleCharacterBase user, float[] args ) { return true; }
		//============================================================================
		/// <summary>
		/// 使用しているスキルが[引数１]と[引数２]を満たす
		/// 例：斬撃武器で斬撃系のアビリティを使用している
		/// </summary>
		//============================================================================
		public static bool c00010( Param.Skill.SkillData skill, BattleCharacterBase user, float[] args ) { return true; }
	}
}
