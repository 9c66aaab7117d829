/*
 * Sets up and drives one battle card. setup runs after the base card setup: it reads the attack
 * label, resolves either a combo skill or a single action skill from the card data, wires the
 * skill effect object and caches the legacy Animation. setInfo must follow setup, because it
 * recalculates Data, writes AttackLabel and rebuilds the special-attack icon that OnEnable
 * redraws. playAnim and isPlayingAnim turn eAnim values into clip names through getAnimName, while
 * UseSkill toggles an effect object instead of playing a clip.
 */
using UnityEngine;

/// <summary>
/// バトルカード.
/// </summary>
public class BattleCard : Card {

	/// <summary>
	/// カードアニメーションのIndex.
	/// </summary>
	public enum eAnim
	{
		/// <summary>
		/// Values index anim_objs_; MAX only sizes that array and stands for no animation.
		/// </summary>
		UseSkill=0,		/// スキル発動.
		Draw,			/// カード生成時.
		AttackStart,	/// 攻撃準備時.
		Attack,			/// 攻撃時.
		EnemyAttack,	/// 攻撃(敵用@テスト用).
		BattleCardSkillReady,	/// スキル使用可能時.
		MAX,
	}

	/// <summary>
	/// アニメ用オブジェクト.
	/// </summary>
	private GameObject[] anim_objs_ = new GameObject[(int)eAnim.MAX];

	/// <summary>
	/// 情報.
	/// </summary>
	public Info NowInfo { get; private set; }

	/// <summary>
	/// 使用中のスキル.
	/// </summary>
	private Param.Skill.SkillData act_skill_ = null;
	/// <summary>
	/// 使用中のスキル効果.
	/// </summary>
	private Param.Skill.SkillEfficacyData act_skill_efficacy_;
	/// <summary>
	/// 連撃スキル.
	/// </summary>
	private Param.Skill.ActionComboMst combo_mst_ = null;
	/// <summary>
	/// 連撃スキルのIDリスト.
	/// </summary>
	private GP.ActionSkillComboTable combo_id_list_ = null;

	/// <summary>
	/// アニメーション.
	/// </summary>
	private Animation anim_ = null;

	/// <summary>
	/// ドラッグフラグ.
	/// </summary>
	public bool IsDraging { get; private set; }

	/// <summary>
	/// SPアタック演出映像.
	/// </summary>
	private Menu_Raidboss_CardSPAtkIcon sp_atk_icon_ = null;

	/// <summary>
	/// 初期スケール.
	/// </summary>
	public Vector3 InitScale { get; private set; }

	/// <summary>
	/// アタック表現番号.
	/// </summary>
	public SpriteNum AttackLabel { get; private set; }

	/// <summary>
	/// スキル情報.
	/// </summary>
	public Param.Skill.SkillData ActionSkill
	{
		get { return act_skill_; }
	}

	/// <summary>
	/// スキル効果情報.
	/// </summary>
	public Param.Skill.SkillEfficacyData ActionSkillEfficacy
	{
		get { return act_skill_efficacy_; }
	}

	/// <summary>
	/// 連撃スキルデータ.
	/// </summary>
	public Param.Skill.ActionComboMst ActionCombo
	{
		get { return combo_mst_; }
	}

	/// <summary>
	/// 連撃スキルのIDリストデータ.
	/// </summary>
	public GP.ActionSkillComboTable ActionComboIDList
	{
		get { return combo_id_list_; }
	}

	public Param.User.UserCard UserCard
	{
		// Throws until setInfo has supplied NowInfo.
		get { return NowInfo.user_card; }
	}

	/// <summary>
	/// 有効化.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();

		//アニメ用必殺技エフェクト消す.
		if ( anim_objs_ != null ) {
			// setup fills only the UseSkill slot; the other entries of the array stay null.
			for ( int i = 0; i != (int)eAnim.MAX; ++i ) {
				Libs.SetActive(anim_objs_[i], false);
			}
		}

		// The icon exists only after setInfo, so before that there is nothing to redraw.
		if ( sp_atk_icon_ != null ) {
			//描画が消えていた場合は再描画.
			sp_atk_icon_.update();
		}
	}

	/// <summary>
	/// セットアップ.
	/// </summary>
	public override bool setup( int card_id, Texture tex )
	{
		// A failed base setup returns before any field here is set, so callers must check the
		// result.
		if ( base.setup( card_id, tex ) == false ) {
			return false;
		}

		Transform parts_root = PartsRoot;

		InitScale = this.transform.localScale;

		//attack表現番号取得.
		Transform target = parts_root.FindChild("Rocater/attack_num");
		AttackLabel = Libs.getChildComponent<SpriteNum>( target, "num" );
		// Shows the card's base attack here; setInfo writes the label again after recalculating
		// Data.
		AttackLabel.setNum( (int)Data.atk );

		GetComponent<UIButtonScale>().enabled = false;

		//アクションスキルのパターンを確認する.
		if ( Data.isUseActionCombo() == true ) {
			//連撃スキル.
			if ( GP.Instance.getActionCombo( Data.action_combo, out combo_mst_ ) ) {
				// Only one pair is filled: the combo master and ID list, or the single skill and
				// its efficacy; the other pair stays null. The ID list is looked up only when the
				// combo master was found.
				GP.Instance.getActionComboIDList( Data.action_combo, out combo_id_list_ );
			}
		} else {
			//通常スキル(単撃スキル).
			if ( GP.Instance.getActionSkill(Data.action_skill, out act_skill_) ) {
				// The efficacy lookup runs only when the skill was found, so act_skill_ is not
				// null here.
				GP.Instance.getActionSkillEfficacy(act_skill_.skill_efficacy, out act_skill_efficacy_);
			}
		}

		// For example, card_id 42 gives "card_instance_00042".
		name = "card_instance_" + card_id.ToString("00000");

		//アニメ用フォルダ設定.
		anim_objs_[(int)eAnim.UseSkill] = Libs.getChildGameObject(parts_root, "Rocater/effect/skill");
		Libs.attachComponent<SyncroAnimations>( anim_objs_[(int)eAnim.UseSkill] );

		//アニメ用必殺技エフェクト消す.
		for ( int i = 0; i != (int)eAnim.MAX; ++i ) {
			Libs.SetActive(anim_objs_[i], false);
		}
		
		//親のコライダーを無効.
		Rocater.parent.collider.enabled = false;

		// Cardは専用レイヤーに入れる.(ちょっとハードコード)
		Libs.SetLayer( this.gameObject, LayerMask.NameToLayer("3D") );

		updateStatusIcons();

		// Cached so playAnim and isPlayingAnim don't have to search the hierarchy again.
		anim_ = PartsRoot.FindChild("Rocater").animation;

		return true;
	}

	/// <summary>
	/// アニメーション再生.
	/// </summary>
	/// <returns>再生の長さ.</returns>
	public float playAnim(bool is_play, eAnim anim)
	{
		bool is_legacy = false;
		string play_name = string.Empty;

		switch(anim) {
		// スキル使用エフェクト.
		case eAnim.UseSkill:
			Libs.SetActive(anim_objs_[(int)anim], is_play);
			anim_objs_[(int)anim].GetComponent<UITexture>().enabled = is_play;
			break;
		default:
			// UseSkill and MAX get an empty name, so only clip-backed values reach the Animation
			// branch.
			play_name = getAnimName(anim);
			if ( play_name != string.Empty ) {
				is_legacy = true;
			}
			break;
		}

		//処理実行.
		if ( is_legacy == true ) {
			if ( anim_ == null ) {
				anim_ = PartsRoot.FindChild("Rocater").animation;
			}

			if ( is_play ) {
				// Play returns false when the clip can't start; the method then falls through and
				// returns 0.
				if ( anim_.Play( play_name ) ) {
					return anim_[play_name].length;
				}
			} else {
				// Stopping still returns the clip's full length, not the time remaining.
				anim_.Stop( play_name );
				return anim_[play_name].length;
			}
		}

		return 0.0f;
	}

	/// <summary>
	/// アニメーション再生中かどうか.
	/// </summary>
	public bool isPlayingAnim( eAnim anim )
	{
		// Needs anim_, which is set by setup or by an earlier playAnim.
		return anim_.IsPlaying( getAnimName(anim) );
	}

	/// <summary>
	/// アニメ名を解決する.
	/// </summary>
	private string getAnimName( eAnim anim )
	{
		string play_name = string.Empty;
		switch(anim) {
		case eAnim.Draw:
			play_name = "prod_card_draw";
			break;
		case eAnim.AttackStart:
			play_name = "prod_card_attack_start";
			break;
		case eAnim.Attack:
			play_name = "prod_card_attack";
			break;
		case eAnim.EnemyAttack:
			play_name = "prod_card_enemyattack";
			break;
		case eAnim.BattleCardSkillReady:
			play_name = "prod_card_skillready";
			break;
		}

		return play_name;
	}
	
	/// <summary>
	/// カード情報.
	/// </summary>
	public class Info {
		public int card_id;			///カードマスタのＩＤ
		public bool is_use_skill;	///スキルをし出す中か？
		public int unique_id;       ///バトル中のユニークＩＤ
		public int deck_index;		///デッキの順番
		public float atk_facter;	///攻撃力補正値

		public Param.User.UserCard user_card;		///カード情報
		public int[] complete_rate_factions;		///完成度補正用データ.

		/// <summary>
		/// コンストラクタ. ユニークＩＤにはカードマスタのＩＤを使う.
		/// </summary>
		public Info( Param.User.UserCard card, int unique_id, int index, int[] complete_rate_factions ) {
			this.card_id = card.card_id;
			this.is_use_skill = false;
			this.unique_id = card_id;
			this.deck_index = index;
			this.user_card = card;
			this.complete_rate_factions = complete_rate_factions;
			this.atk_facter = 1;
		}
	}

	/// <summary>
	/// 情報の更新.
	/// </summary>
	public void setInfo(Info info)
	{
		NowInfo = info;

		//値が変わっているかもしれないので、再度計算.
		Data = GP.Instance.calcCardParam(info.user_card.card_id, info.user_card.lv, info.complete_rate_factions);
		// The label shows the unscaled attack, because the factor below is applied only to
		// Data.atk.
		AttackLabel.setNum( (int)Data.atk );

		//UI数値設定をこれだけ.
		if ( info.atk_facter != 1 ) {
			// For example, atk 125 with factor 1.5 gives 187.5, floored to 187; a factor of
			// exactly 1 leaves the value untouched.
			Data.atk = Mathf.FloorToInt(Data.atk * info.atk_facter);
		}

		//特殊攻撃設定.
		sp_atk_icon_ = new Menu_Raidboss_CardSPAtkIcon();
		Transform target = Rocater.FindChild("special");
		sp_atk_icon_.setup( target, Data.card_id, NowInfo.atk_facter );
	}

	/// <summary>
	/// 押された事を知る.
	/// </summary>
	void OnPress(bool pressed)
	{
		// Mirrors the press state so other code can poll it through IsDraging.
		IsDraging = pressed;
	}
}
