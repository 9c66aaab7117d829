/*
 * Runs the battle screen's on-screen controls and effects. setup() finds named child objects under
 * this transform and the HUD panel, then wires the buttons, gauges, labels, logs, field stick
 * points and the hand-deck component; setHUDPanel must be called first. Each LateUpdate reads the
 * mouse, raycasts onto the RayRecever layer to highlight a field point, and on release places,
 * swaps, returns or cancels cards. Two structures must stay in step: CardParams (one entry per
 * hand card object) and field_cards_ (the cards on the field, in the order they were placed). Card
 * motion runs in coroutines that raise AutoMovingCount and is_moving, and they usually end by
 * rewriting the player's latest hit log and refreshing the buttons and skill animations.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Menu_BattleMain : MenuBase
{
	/// <summary>
	/// Each value is an index into buttons_, btn_state_ and the first dimension of btn_tweens_, and
	/// it is the int passed to OnButtonCB. MAX sets the size of those arrays.
	/// </summary>
	public enum eBtn
	{
		Attack,
		LogBoard,
		PlayerSkill_01,
		PlayerSkill_02,
		
		MAX,
	}
	
	/// <summary>
	/// Compared as an int with UITweener.tweenGroup in playBtnTween, so in_screen (0) and
	/// out_screen (1) must match the group numbers set on each button's tweeners.
	/// </summary>
	public enum eBtnTween
	{
		in_screen,
		out_screen,
		
		MAX,
	}
	
	/// <summary>
	/// setup finds each locator by the enum value's ToString() under the "Rocaters" child, so a
	/// value must be spelled exactly like its child object. Indexes 0-2 are used for player cards
	/// and 3-5 for enemy cards.
	/// </summary>
	public enum eRocater
	{
		prod_hb_start_1,
		prod_hb_start_2,
		prod_hb_start_3,
		enemy_prod_hb_start_1,
		enemy_prod_hb_start_2,
		enemy_prod_hb_start_3,
		
		MAX,
	}
	
	/// <summary>
	/// Indexes logs_: Player (0) is bound to "Attack_history_list" and Enemy (1) to
	/// "Attack_history_list_enemy".
	/// </summary>
	public enum eLog
	{
		Player,
		Enemy,
		
		MAX,
	}
	
	public enum eCardPlace
	{
		Hand,
		Field,
	}
	
	/// <summary>
	/// Cast to int, the value indexes bMovingRestCards_ (size 2) and is matched against
	/// TweenPosition.tweenGroup on each card's "Rocater" child.
	/// </summary>
	public enum eCardTween
	{
		Out,
		In,
		
		MAX,
	}
	
	/// <summary>
	/// Cast to int and matched against tweenGroup in playDeckTweenSPs: hidden_deck 0, show_deck 1,
	/// hidden_guard 2, show_guard 3.
	/// </summary>
	public enum eDeckSPTween
	{
		hidden_deck,
		show_deck,
		hidden_guard,
		show_guard,
	}
	
	/// <summary>
	/// Holds the drag and placement state for one hand card, keyed in CardParams by the card's
	/// GameObject and also listed in field_cards_ while it is on the field.
	/// </summary>
	public class CardParam
	{
		public Menu_BattleThisDeck.CardPoint card_point;
		public bool is_stick_now;
		public bool is_remove_field_now;
		public bool is_moving;
		public int now_stick_field_number;
			
		public CardParam()
		{
			// -1 means the card is not stuck to any field point. LateUpdate and
			// checkButtonEnableAll treat -1 on a field card as "not yet placed".
			now_stick_field_number = -1;
		}
		
		/// <summary>
		/// Packs the flags into a MoveParam that points back to this CardParam and gives it to the
		/// card's drag component together with the callback. Inside this class the callback is
		/// always moveCard, which sets is_moving and clears it again when it finishes.
		/// </summary>
		public void moveStart(bool isField, bool isFieldStick, BattleCardDrag.MoveCB cb)
		{
			MoveParam param = new MoveParam();
			param.isField = isField;
			param.isFieldStick = isFieldStick;
			param.param = this;
			
			card_point.card_drag.OnMoveCB = cb;
			card_point.card_drag.moveCard(param);
		}
		
		/// <summary>
		/// Clears is_moving before stopping the drag motion, so the loops in moveCardFieldInner,
		/// cancelInner and swapCard that wait on is_moving can exit.
		/// </summary>
		public void moveStop()
		{
			is_moving = false;
			card_point.card_drag.stopMoveCard();
		}
	}
	
	public class SetupCharacter
	{
		public int now_hp;
		public int max_hp;
		public int faction;
	}
	
	/// <summary>
	/// Called through TapCardCB from LateUpdate with the last hand card tapped on release.
	/// LateUpdate does not use the returned bool.
	/// </summary>
	public delegate bool OnTapCard(CardParam param);

	/// <summary>
	/// Uniform scale a card is tweened to in moveCard when it goes to a field point.
	/// </summary>
	public const float FIELD_SCALE = 1f;
	/// <summary>
	/// Extra wait, in seconds, at the end of moveCard and after the removal animation in
	/// deleteCards.
	/// </summary>
	public const float SCALING_TIME = 0.1f;
	
	/// <summary>
	/// Rebuilt by refleshCardParam and extended by drawCard. Null until the first rebuild, and most
	/// card methods return early while it is null.
	/// </summary>
	public Dictionary<GameObject, CardParam> CardParams { get; private set; }
	/// <summary>
	/// Set by showLogBoard and cleared by hiddenLogBoard. openLogBoard polls it to detect a close
	/// made elsewhere.
	/// </summary>
	public bool IsOpenLogBoard { get; private set; }
	/// <summary>
	/// Transform found at "drop/drop_locator" during setup. It is only exposed here.
	/// </summary>
	public Transform DropLocator { get; private set; }
	
	/// <summary>
	/// Two entries indexed by eLog. An entry stays null if its log object is missing.
	/// </summary>
	private Menu_BattleLog[] logs_;
	private Menu_BattleThisDeck this_deck_;
	private Menu_BattleField field_;
	
	/// <summary>
	/// Key i is the field point read from "card_set_point_" plus i as three digits (000, 001, ...),
	/// with no gaps.
	/// </summary>
	private Dictionary<int, GameObject> field_stick_points_;
	/// <summary>
	/// Key i comes from "num_img_" plus i as two digits. An index whose object has no UISprite is
	/// left out, so keys can skip.
	/// </summary>
	private Dictionary<int, UISprite> field_numbers_;
	
	// ボタン管理
	private UIButton[]			buttons_;
	/// <summary>
	/// Slots [button, 0] and [button, 1] hold the first two UITweeners found under each button,
	/// inactive ones included.
	/// </summary>
	private UITweener[,]		btn_tweens_;
	/// <summary>
	/// Last tween state requested per button. playBtnTween returns at once when the same state is
	/// requested again.
	/// </summary>
	private eBtnTween[]			btn_state_;
		
	// 手札の絵柄に関わるもの
	private List<CardParam>	field_cards_;
	
	// ゲージ
	private MenuGauge		player_hp_;
	private MenuGauge		enemy_hp_;
	
	// 数値系
	private UILabel			my_number;
	private UILabel			enemy_number;
	
	// BG3D
	private Transform		rocater_root_;
	/// <summary>
	/// Indexed by eRocater. Filled in setup by name lookup.
	/// </summary>
	private Transform[]		rocaters_;
	private Gauge 			player_time_gauge_;
	private Gauge			enemy_time_gauge_;
	/// <summary>
	/// The "Cards" object under the HUD panel, which holds the hand card slots card_000, card_001
	/// and so on.
	/// </summary>
	private GameObject		cards_;
	
	private GameObject hud_panel_;
	/// <summary>
	/// Must run before setup, which reads hud_panel_.transform straight away.
	/// </summary>
	public void setHUDPanel(GameObject panel)
	{
		hud_panel_ = panel;
	}
	
	private UITexture		enemy_leader_card_;
	private Shake			enemy_hp_bar_shake_;
	private Shake			player_frame_shake_;
	private UILabel			enemy_name_;
	private UILabel			enemy_level_;
	private UILabel			player_name_;
	private UILabel			player_level_;
	private UILabel			rest_deck_num_;
	private UILabel			drop_num_;
	private bool			is_reposition_now_;
	/// <summary>
	/// The card found pressed while the button is held. LateUpdate takes it and clears it on
	/// release.
	/// </summary>
	private CardParam 		last_drawing_card_;
	
	// バトルターン
	private UILabel			now_turn_;

	// カード引き際
	private BoxCollider cancel_collider_;
	/// <summary>
	/// Only index 0 (the card's attack start clip) is played in this class.
	/// </summary>
	private readonly string[] CARD_ANIM_NAMES = new string[]{"prod_card_attack_start", "prod_card_attack", "prod_card_enemyattack"};
	/// <summary>
	/// Indexed by the is_enemy flag in playProd_AttackStartCardOne: start clips are 2 (player) and
	/// 3 (enemy), flight clips are 0 (player) and 1 (enemy).
	/// </summary>
	private readonly string[] LIGHTBALL_ANIM_NAMES = new string[]{"Lightball", "Lightball_enemy", "Lightball_start", "Lightball_start_enemy"};
	
	// バトルスキルポイント
	private MenuGauge		player_sp_;
	private MenuGauge		enemy_sp_;
	/// <summary>
	/// Collected in setup from the player's guard HP, guard icon and deck count objects. The enemy
	/// list has only the guard objects.
	/// </summary>
	private List<UITweener> player_decksp_tweens_;
	private List<UITweener> enemy_decksp_tweens_;
	private UILabel player_guard_hp_;
	private UILabel	enemy_guard_hp_;
	/// <summary>
	/// Each attack coroutine adds its card at the start and removes it at the end. The attack
	/// presentations wait until this list is empty.
	/// </summary>
	private List<BattleCard> playing_anim_card_ = new List<BattleCard>();
	private UITweener attackBtnTweener_;
	/// <summary>
	/// One flag per eCardTween value. It is true while moveRestCard is running that tween type.
	/// </summary>
	private bool[] bMovingRestCards_;
	
	private UISprite player_faction_;
	private UISprite enemy_faction_;

	/// <summary>
	/// Loaded from Resources on the first attack and reused for every later lightball instance.
	/// </summary>
	private UnityEngine.Object card_lightball_;
	
	/// <summary>
	/// Invoked once per attacking card, at the moment its lightball reaches the field point.
	/// </summary>
	public Libs.CB OnDamageCB;
	
	/// <summary>
	/// Makes checkButtonEnableDrawBtn disable both draw buttons, after their slide tweens have
	/// already been chosen.
	/// </summary>
	public bool IsSummonNG { get; set; }
	/// <summary>
	/// When set, a release in LateUpdate never places or swaps the dragged card.
	/// </summary>
	public bool IsFieldNG { get; set; }
	/// <summary>
	/// Stops tap handling in LateUpdate and turns off every card's skill-usable animation.
	/// </summary>
	public bool IsSkillNG { get; set; }
	/// <summary>
	/// Turns off both swapping and the cancel-collider check in LateUpdate.
	/// </summary>
	public bool IsFieldCancelNG { get; set; }
	/// <summary>
	/// Makes moveCardFieldInner and cancelInner skip resetupFieldCard when they finish.
	/// </summary>
	public bool IsResetupDisable { get; set; }
	/// <summary>
	/// Forces checkButtonEnableDrawBtn to treat the draw buttons as disabled.
	/// </summary>
	public bool IsHiddenDrawButton { get; set; }
	/// <summary>
	/// Number of moveCardFieldInner and cancelInner coroutines running. Each one increments it on
	/// start and decrements it on exit, and isMovingCard reports true while it is above zero.
	/// </summary>
	public int AutoMovingCount { get; private set; }
	/// <summary>
	/// 変更不能な絵柄配置場所
	/// </summary>
	public List<int> DisableFieldNumbers { get; set; }
	
	/// <summary>
	/// Builds a new list from field_cards_ in placement order and skips entries with no BattleCard.
	/// Returns an empty list before the first refleshCardParam.
	/// </summary>
	public List<BattleCard> getFieldCards()
	{
		List<BattleCard> ret = new List<BattleCard>();
		if(field_cards_ == null)
		{
			return ret;
		}
		
		foreach(CardParam itr in field_cards_)
		{
			if(itr.card_point.card == null)
			{
				continue;
			}
			ret.Add(itr.card_point.card);
		}
		
		return ret;
	}
	
	/// <summary>
	/// Needs setup to have filled buttons_. A button that was not found has no GameObject to
	/// return.
	/// </summary>
	public GameObject getButton(eBtn btn)
	{
		return buttons_[(int)btn].gameObject;
	}
	
	/// <summary>
	/// The hand is every CardParams entry that has a card and is not in field_cards_.
	/// </summary>
	public List<BattleCard> getHandCards()
	{
		List<BattleCard> ret = new List<BattleCard>();
		if(CardParams == null)
		{
			return ret;
		}
		
		foreach(CardParam itr in CardParams.Values)
		{
			if(itr.card_point.card == null)
			{
				continue;
			}
			
			if(field_cards_.Contains(itr))
			{
				continue;
			}
			
			ret.Add(itr.card_point.card);
		}
		
		return ret;
	}
	
	/// <summary>
	/// Returns the live list rather than a copy, so a caller that changes it changes the field
	/// state.
	/// </summary>
	public List<CardParam> getFieldCardParams()
	{
		return field_cards_;
	}

	/// <summary>
	/// Disables every field point except number, so LateUpdate highlights only that point. A number
	/// outside 0..BATTLE_FIELD_POINT_NUM-1 leaves every point disabled.
	/// </summary>
	public void setNumberEnableOnly(int number)
	{
		DisableFieldNumbers = new List<int>();
		for(int i = 0; i < AppliConstants.BATTLE_FIELD_POINT_NUM; i++)
		{
			if(i == number)
			{
				continue;
			}
			DisableFieldNumbers.Add(i);
		}
	}
	
	/// <summary>
	/// Puts every field point index in DisableFieldNumbers, so LateUpdate highlights none of them.
	/// </summary>
	public void setNumberDisableAll()
	{
		DisableFieldNumbers = new List<int>();
		for(int i = 0; i < AppliConstants.BATTLE_FIELD_POINT_NUM; i++)
		{
			DisableFieldNumbers.Add(i);
		}
	}
	
	/// <summary>
	/// An empty list lets LateUpdate highlight any field point again.
	/// </summary>
	public void clearNumberEnableOnly()
	{
		DisableFieldNumbers = new List<int>();
	}
	
	/// <summary>
	/// Several of these steps must run in order. Hand slots are read before the field, logs before
	/// buttons (the LogBoard button is found under the player log), and field_.setup needs both
	/// point dictionaries. Most lookups are by child name, so renaming an object in the scene
	/// breaks the matching step.
	/// </summary>
	public void setup()
	{
		DisableFieldNumbers = new List<int>();
		Transform root = this.transform;
		Transform hud_root = hud_panel_.transform;

		List<GameObject> card_datas = new List<GameObject>();
		// Reads card_000, card_001, ... until the first missing name. For example card_000,
		// card_001 and card_003 give two slots, because card_002 ends the loop.
		cards_ = Libs.getChildGameObject(hud_root, "Cards");
		if(cards_ != null)
		{
			this_deck_ = Libs.attachComponent<Menu_BattleThisDeck>(cards_);
			// カードデータ整理
			int cnt = 0;
			while(true)
			{
				string card_oder_name = "card_" + cnt.ToString("000");
				GameObject card_data = Libs.getChildGameObject(cards_.transform, card_oder_name);
				if(card_data == null)
				{
					break;
				}
				card_datas.Add(card_data);
				cnt++;
			}
			this_deck_.setup(card_datas);
		}
		
		field_stick_points_ = new Dictionary<int, GameObject>();
		field_numbers_ = new Dictionary<int, UISprite>();
		// フィールドの設定
		Transform field_root = hud_root.FindChild("CardFrame");
		if(field_root != null)
		{
			field_ = Libs.attachComponent<Menu_BattleField>(field_root.gameObject);
			
			// フィールド絵柄場所
			int i = 0;
			// Like the hand slots, the scan stops at the first missing index, so field points must
			// be numbered without gaps.
			while(true)
			{
				Transform field_stick_point = field_root.FindChild("card_set_point_" + i.ToString("000"));
				if(field_stick_point == null)
				{
					break;
				}
				field_stick_points_.Add(i, field_stick_point.gameObject);
				i++;
			}

			// フィールドの番号			
			i = 0;
			// The number sprites use two-digit names (num_img_00), unlike the three-digit stick
			// points.
			Transform field_numbers_root = field_root.FindChild("panel_card_set_point_num");
			while(true)
			{
				Transform field_number_one_sprite = field_numbers_root.FindChild("num_img_" + i.ToString("00"));
				if(field_number_one_sprite == null)
				{
					break;
				}
				
				var sprite = field_number_one_sprite.GetComponent<UISprite>();
				if(sprite != null)
				{
					field_numbers_.Add(i, sprite);
				}
				
				i++;
			}
		}
		
		// ログ
		bMovingRestCards_ = new bool[2];
		// Both arrays have size 2: bMovingRestCards_ matches eCardTween and logs_ matches eLog.
		logs_ = new Menu_BattleLog[2];
		Transform player_log = root.FindChild("Attack_history_list");
		if(player_log != null)
		{
			logs_[0] = Libs.attachComponent<Menu_BattleLog>(player_log.gameObject);
		}
		Transform enemy_log = root.FindChild("Attack_history_list_enemy");
		if(enemy_log != null)
		{
			logs_[1] = Libs.attachComponent<Menu_BattleLog>(enemy_log.gameObject);
		}
		
		// ボタンの設定
		buttons_ = new UIButton[(int)eBtn.MAX];
		btn_state_ = new eBtnTween[(int)eBtn.MAX];
		buttons_[(int)eBtn.Attack] = Libs.getChildComponent<UIButton>(root, "button_attack");
		// The LogBoard button is searched under the player log object, not under root.
		buttons_[(int)eBtn.LogBoard] = Libs.getChildComponent<UIButton>(player_log, "LogBoard");
		buttons_[(int)eBtn.PlayerSkill_01] = Libs.getChildComponent<UIButton>(root, "player_summon01");
		buttons_[(int)eBtn.PlayerSkill_02] = Libs.getChildComponent<UIButton>(root, "player_summon02");
		btn_tweens_ = new UITweener[(int)eBtn.MAX,2]; // トゥイーン(入場、退場
		// The Attack UIButton component starts disabled. checkButtonEnableAtkBtn compares this
		// flag with the requested state to detect a change, so the first enable plays the
		// attack-ready sound and slides the hand out.
		buttons_[(int)eBtn.Attack].enabled = false;
		attackBtnTweener_ = Libs.getChildComponent<UITweener>(buttons_[(int)eBtn.Attack].transform, "eff");
		for(int i = 0; i < (int)eBtn.MAX; i++)
		{
			// Every button starts in the out_screen state, so the first in_screen request always
			// plays its tween.
			btn_state_[i] = eBtnTween.out_screen;
			
			UIButton btn = buttons_[i];
			if(btn != null)
			{
				// Every found button sends its click to onButton, which maps it back to an eBtn
				// index.
				NGUILibs.registerButtonMsgNGUI(btn.gameObject, this.gameObject, "onButton", UIButtonMessage.Trigger.OnClick);
				UITweener[] tweeners = btn.GetComponentsInChildren<UITweener>(true);
				if(tweeners != null)
				{
					for(int t = 0; t < tweeners.Length; t++)
					{
						// Only the first two tweeners in hierarchy order are kept, one per
						// eBtnTween slot. Any extra tweeners are ignored.
						if(t >= 2)
						{
							break;
						}
						
						btn_tweens_[i, t] = tweeners[t];
					}
				}
				// The buttons are made non-interactive here. Only LogBoard is switched back on
				// below.
				btn.isEnabled = false;
			}
		}
		
		setButtonEnable(true, eBtn.LogBoard);
		
		// HPゲージ
		setupMenuGauge(ref player_hp_, "MyHPGauge", root);
		setupMenuGauge(ref enemy_hp_, "EnemyHPGauge", root);
		setupMenuGauge(ref player_sp_, "MySPGauge", root);
		setupMenuGauge(ref enemy_sp_, "enemySPGauge", root);
		
		// 数値系
		Transform my_num_root = root.FindChild("MyNumber");
		my_number = Libs.getChildComponent<UILabel>(my_num_root, "Number");
		my_num_root = root.FindChild("enemyNumber");
		enemy_number = Libs.getChildComponent<UILabel>(my_num_root, "Number");

		// ロケータ
		rocater_root_ = hud_root.FindChild("Rocaters");
		// The Rocaters root must exist. Each child name comes from the eRocater value's name.
		rocaters_ = new Transform[(int)eRocater.MAX];
		for(int i = 0; i < (int)eRocater.MAX; i++)
		{
			string child_name = ((eRocater)i).ToString();
			rocaters_[i] = rocater_root_.FindChild(child_name);
		}
		
		// 時間ゲージ
		setupTimeGauge(ref player_time_gauge_, root, "MyFGauge");
		setupTimeGauge(ref enemy_time_gauge_, root, "EnemyFGauge");
		
		// 敵カード
		enemy_leader_card_ = Libs.getChildComponent<UITexture>(hud_root, "leadercard");
		
		player_guard_hp_ = Libs.getChildComponent<UILabel>(root, "GuardWallHP_Player");
		enemy_guard_hp_ = Libs.getChildComponent<UILabel>(root, "GuardWallHP_Enemy");
		// ネームプレート
		enemy_name_ = Libs.getChildComponent<UILabel>(root, "Enemyname");
		enemy_level_ = Libs.getChildComponent<UILabel>(root, "Enemylevelnum");
		rest_deck_num_ = Libs.getChildComponent<UILabel>(root, "Cardresidualnum");
		player_name_ = Libs.getChildComponent<UILabel>(root, "playername");
		player_level_ = Libs.getChildComponent<UILabel>(root, "playerlevelnum");
		drop_num_ = Libs.getChildComponent<UILabel>(root, "drop/num");
		DropLocator = Libs.getChildComponent<Transform>(root, "drop/drop_locator");
		
		Transform turn_root = root.FindChild("turn");
		now_turn_ = Libs.getChildComponent<UILabel>(turn_root, "num");
		
		// カードパラム
		cancel_collider_ = Libs.getChildComponent<BoxCollider>(hud_root, "cancel_collider");
		
		player_faction_ = Libs.getChildComponent<UISprite>(root, "Myfaction");
		enemy_faction_ = Libs.getChildComponent<UISprite>(root, "Enemyfaction");
			
		// サモンポイント
		Param.Skill.SkillData skill;
		{
			// Both draw buttons show the cost of player skill slot 1 as a negative number. For
			// example, use_sp 3 shows "-3".
			GP.Instance.getPlayerSkill(1, out skill);
		}
		
		int sp = skill.use_sp;
		Libs.getChildComponent<UILabel>(buttons_[(int)eBtn.PlayerSkill_01].transform, "summon_value").text = "-"+sp.ToString();
		Libs.getChildComponent<UILabel>(buttons_[(int)eBtn.PlayerSkill_02].transform, "summon_value").text = "-"+sp.ToString();
		
		field_.setup(field_stick_points_, field_numbers_);
		
		// Field points are reset to Idle only when BattleManager has no NowNotHBFieldNumbers (null
		// or empty). Otherwise their current states are kept.
		if(Singleton<BattleManager>.Instance.NowNotHBFieldNumbers == null)
		{
			field_.setPointStateAll(Menu_BattleField.ePointState.Idle);
		}
		else if(Singleton<BattleManager>.Instance.NowNotHBFieldNumbers.Count <= 0)
		{
			field_.setPointStateAll(Menu_BattleField.ePointState.Idle);
		}
		
		player_decksp_tweens_ = new List<UITweener>();
		loadTween(ref player_decksp_tweens_, root.FindChild("GuardWallHP_Player"));
		loadTween(ref player_decksp_tweens_, root.FindChild("GuardWallIcon_Player"));
		loadTween(ref player_decksp_tweens_, root.FindChild("Cardresidual"));
		loadTween(ref player_decksp_tweens_, root.FindChild("Cardresidualnum"));
		
		enemy_decksp_tweens_ = new List<UITweener>();
		loadTween(ref enemy_decksp_tweens_, root.FindChild("GuardWallHP_Enemy"));
		loadTween(ref enemy_decksp_tweens_, root.FindChild("GuardWallIcon_Enemy"));
		
		// 初期状態
		foreach(UITweener t in player_decksp_tweens_)
		{
			// The deck and guard tweens start disabled and run only when playDeckTweenSPs enables
			// them.
			t.enabled = false;
		}
		
		foreach(UITweener t in enemy_decksp_tweens_)
		{
			t.enabled = false;
		}
	}
	
	/// <summary>
	/// Appends every UITweener under root, inactive ones included, to the caller's list.
	/// </summary>
	private void loadTween(ref List<UITweener> ret, Transform root)
	{
		UITweener[] tweeners = root.GetComponentsInChildren<UITweener>(true);
		foreach(UITweener i in tweeners)
		{
			ret.Add(i);
		}
	}
	
	/// <summary>
	/// Treats every collected tween as a TweenAlpha. Tweens already at their target alpha are
	/// skipped. Of the rest, only those whose tweenGroup equals the enum value are reset and
	/// played. For example, hidden_guard plays the group-2 tweens. Every tween that is not skipped
	/// gets its widgets refreshed.
	/// </summary>
	public void playDeckTweenSPs(eDeckSPTween tween_group_enum, bool is_player)
	{
		int tween_group = (int)tween_group_enum;
		List<UITweener> tweens = is_player ? player_decksp_tweens_ : enemy_decksp_tweens_;
		foreach(UITweener t in tweens)
		{
			TweenAlpha alpha_t = t as TweenAlpha;
			if(alpha_t.alpha == alpha_t.to)
			{
				continue;
			}
			bool is_enable = t.tweenGroup == tween_group;
			if(is_enable)
			{
				t.enabled = is_enable;
				t.Reset();
				t.Play(true);
			}
			NGUILibs.updateAllWidgetNGUI(t.transform);
		}
	}
	
	public void shakeEnemyFrame()
	{
	}
	
	public void shakePlayerFrame()
	{
	}
	
	/// <summary>
	/// Does nothing if the state is already requested or the button is missing. The UIButton
	/// component is switched before the tweens run, and checkButtonEnableAtkBtn reads it as the
	/// "shown" flag. The coroutine ends once each started tween has disabled itself on finishing.
	/// </summary>
	public IEnumerator playBtnTween(eBtn btn, eBtnTween btn_tween)
	{
		if(btn_state_[(int)btn] == btn_tween)
		{
			yield break;
		}
		
		if(buttons_[(int)btn] == null)
		{
			yield break;
		}
		
		if(btn_tween == eBtnTween.out_screen)
		{
			buttons_[(int)btn].enabled = false;
		}
		else
		{
			buttons_[(int)btn].enabled = true;
		}
		
		btn_state_[(int)btn] = btn_tween;
		
		// 設定したトゥイーンを流す
		List<UITweener> now_play_tweenr = new List<UITweener>();
		// Both tween slots are checked, and only those whose group matches the requested state are
		// started.
		for(int i = 0; i < 2; i++)
		{
			UITweener tw = btn_tweens_[(int)btn,i];
			if(tw.tweenGroup == (int)btn_tween)
			{
				// 順番、絶対！
				tw.Reset();
				tw.enabled = true;
				now_play_tweenr.Add(tw);
			}
		}

		foreach(UITweener tw in now_play_tweenr)
		{
			while(tw.enabled)
			{
				yield return null;
			}
		}
	} 
	
	private void setupTimeGauge(ref Gauge gauge, Transform root, string child_name)
	{
		gauge = Libs.attachComponent<Gauge>(Libs.getChildGameObject(root, child_name));
	}
	
	/// <summary>
	/// Creates the wrapper, attaches a Gauge to the named object and finds its "value_Label" child.
	/// The gauge is set to 0 with the label empty until setValue is called.
	/// </summary>
	private void setupMenuGauge(ref MenuGauge gauge, string root_name, Transform root)
	{
		gauge = new MenuGauge();
		GameObject obj = Libs.getChildGameObject(root, root_name);
		Transform trans = obj.transform;
		gauge.gauge = Libs.attachComponent<Gauge>(obj);
		gauge.label = Libs.getChildComponent<UILabel>(trans, "value_Label");
		
		StartCoroutine(gauge.gauge.play(0f, 0f));
		gauge.label.text = string.Empty;
	}
	
	/// <summary>
	/// turn is zero-based, so turn 0 displays "1". The call does nothing if setup found no turn
	/// label.
	/// </summary>
	public void setNowTurn(int turn)
	{
		if(now_turn_ == null)
		{
			return;
		}
		
		now_turn_.text = (turn + 1).ToString();
	}
	
	/// <summary>
	/// Does nothing if setup found no "drop/num" label.
	/// </summary>
	public void setDropNum(int drop_num)
	{
		if(drop_num_ == null)
		{
			return;
		}
		
		drop_num_.text = drop_num.ToString();
	}
	
	public void setPlayerName(string name)
	{
		player_name_.text = name;
	}
	
	public void setEnemyName(string name)
	{
		enemy_name_.text = name;
	}

	public void setPlayerFaction(Param.Common.eFaction faction)
	{
		GP.Instance.setMenuFactionSpriteIcon(faction, player_faction_);
	}

	public void setEnemyFaction(Param.Common.eFaction faction)
	{
		GP.Instance.setMenuFactionSpriteIcon(faction, enemy_faction_);
	}
		
	public void setPlayerLevel(int level)
	{
		player_level_.text = level.ToString();
	}
	
	public void setEnemyLevel(int level)
	{
		enemy_level_.text = level.ToString();
	}
	
	public void setPlayerDeckNum(int num)
	{
		rest_deck_num_.text = num.ToString();
	}
	
	/// <summary>
	/// is_tick passes 0f as the second argument of Gauge.play, and false passes 0.5f. The label
	/// always updates at once.
	/// </summary>
	public void setHPPlayer(int now, int max, bool is_tick = false)
	{
		player_hp_.setValue(now, max, is_tick);
	}
	
	public void setHPEnemy(int now, int max, bool is_tick = false)
	{
		enemy_hp_.setValue(now, max, is_tick);
	}
	
	public void setSPPlayer(int now, int max, bool is_tick = false)
	{
		player_sp_.setValue(now, max, is_tick);
	}
	
	public void setSPEnemy(int now, int max, bool is_tick = false)
	{
		enemy_sp_.setValue(now, max, is_tick);
	}
	
	/// <summary>
	/// A value of zero or less also plays the player's hidden_guard tween group.
	/// </summary>
	public void setGuardWallHPPlayer(int now)
	{
		player_guard_hp_.text = now.ToString();
		if(now <= 0)
		{
			playDeckTweenSPs(eDeckSPTween.hidden_guard, true);
		}
	}
	
	/// <summary>
	/// Same as the player version, but for the enemy's guard group.
	/// </summary>
	public void setGuardWallHPEnemy(int now)
	{
		enemy_guard_hp_.text = now.ToString();
		if(now <= 0)
		{
			playDeckTweenSPs(eDeckSPTween.hidden_guard, false);
		}
	}

	public void setTimeGaugePlayer(float now, float max)
	{
		player_time_gauge_.slider.sliderValue = MMath.facter(0f, max, now);
	}
	
	public void setTimeGaugeEnemy(float now, float max)
	{
		enemy_time_gauge_.slider.sliderValue = MMath.facter(0f, max, now);
	}

	public void setLeaderCardEnemy(int id)
	{
		enemy_leader_card_.mainTexture = GP.Instance.loadCardTexture(ResourcesPath.eCardTexType.Large, id);
	}
	
	/// <summary>
	/// The player's numbers are always shown in full, with no "?" masking.
	/// </summary>
	public void setPlayerSelectNumber(int[] numbers)
	{
		my_number.text = genSelectNumberText(numbers);
	}
	
	/// <summary>
	/// Hidden numbers appear as "?".
	/// </summary>
	public void setEnemySelectNumber(int[] numbers, bool[] is_open_number)
	{
		enemy_number.text = genSelectNumberText(numbers, is_open_number);
	}
	
	public void setEnemySelectNumberText(string text)
	{
		enemy_number.text = text;
	}
	
	/// <summary>
	/// Joins the numbers with single spaces and no trailing space. For example {3, 7, 1} gives "3 7
	/// 1".
	/// </summary>
	public static string genSelectNumberText(int[] numbers)
	{
		return genSelectNumberText(numbers, null);
	}
	
	/// <summary>
	/// When is_open_number is given it must be at least as long as numbers. A false entry shows
	/// "?", so {3, 7, 1} with {true, false, true} gives "3 ? 1".
	/// </summary>
	public static string genSelectNumberText(int[] numbers, bool[] is_open_number)
	{
		int numbers_length = numbers.Length;
		int cnt = 0;
		string text = string.Empty;
		
		foreach(int itr in numbers)
		{
			if(is_open_number != null)
			{
				// cnt advances on both paths, so it indexes is_open_number in step with numbers
				// and also decides whether a separator follows.
				if(!is_open_number[cnt])
				{
					text += "?";
					cnt++;
					if(cnt < numbers_length)
					{
						text += " ";
					}
					continue;
				}
			}
			
			int number = itr; // 防止用
			text += number.ToString();
			
			cnt++;
			if(cnt < numbers_length)
			{
				text += " ";
			}
		}
		
		return text;
	}
	
	/// <summary>
	/// Empties field_cards_ and builds a fresh CardParam, with no field point (-1), for every deck
	/// slot that holds a card. Each card object may appear only once, because Dictionary.Add
	/// rejects a duplicate key.
	/// </summary>
	public void refleshCardParam()
	{
		field_cards_ = new List<CardParam>();
		
		CardParams = new Dictionary<GameObject, CardParam>();
		foreach(Menu_BattleThisDeck.CardPoint itr in this_deck_.Cards)
		{
			if(itr.card == null)
			{
				continue;
			}
			CardParam param = new CardParam();
			param.card_point = itr;
			CardParams.Add(itr.card.gameObject, param);
		}
	}
	
	/// <summary>
	/// Turns every card's drag, bind, scale, stick and card_drag components on or off through
	/// setCardEnable.
	/// </summary>
	public void setCardDragEnable(bool is_enable)
	{
		if(CardParams == null)
		{
			return;
		}
		
		foreach(CardParam itr in CardParams.Values)
		{
			setCardEnable(is_enable, itr);
		}
	}
	
	/// <summary>
	/// Changes only the drag update flag, so the cards stay pressable and bound.
	/// </summary>
	public void setCardDragMoveEnable(bool is_enable)
	{
		if(CardParams == null)
		{
			return;
		}
		
		foreach(CardParam itr in CardParams.Values)
		{
			itr.card_point.drag.IsUpdateDisable = !is_enable;
		}
	}
	
	/// <summary>
	/// Used by the log board and the attack start to freeze card scaling and dragging. It also sets
	/// card_drag.IsEnable, which setCardEnable does not touch.
	/// </summary>
	public void setCardScaleEnable(bool is_enable)
	{
		if(CardParams == null)
		{
			return;
		}
		
		foreach(CardParam itr in CardParams.Values)
		{
			if(itr.card_point == null)
			{
				continue;
			}
			
			if(itr.card_point.scale != null)
			{
				itr.card_point.scale.enabled = is_enable;
			}
			if(itr.card_point.card_drag != null)
			{
				itr.card_point.card_drag.enabled = is_enable;
				itr.card_point.card_drag.IsEnable = is_enable;
			}
		}
	}
	
	/// <summary>
	/// Sets, for each card, whether it can stick to every field point and deck slot.
	/// </summary>
	public void setCardStickEnable(bool is_enable)
	{
		if(CardParams == null)
		{
			return;
		}
		
		foreach(CardParam itr in CardParams.Values)
		{
			setCardStickEnable(is_enable, itr);
		}
	}
	
	/// <summary>
	/// Hand cards only. Cards in field_cards_ keep their current state.
	/// </summary>
	public void setDeckCardDragEnable(bool is_enable)
	{
		if(CardParams == null)
		{
			return;
		}

		foreach(CardParam itr in CardParams.Values)
		{
			if(field_cards_.Contains(itr))
			{
				// フィールドにある場合
				continue;
			}
			
			setCardEnable(is_enable, itr);
		}
	}

	/// <summary>
	/// Turns off the card collider and the parts collider of the first card stuck at field_number.
	/// Does nothing if no card is stuck there.
	/// </summary>
	public void setCardDisableForce(int field_number)
	{
		if(CardParams == null)
		{
			return;
		}
		
		foreach(CardParam itr in CardParams.Values)
		{
			if(itr.now_stick_field_number == field_number)
			{
				itr.card_point.card.collider.enabled = false;
				itr.card_point.card.PartsRoot.collider.enabled = false;
				break;
			}
		}
	}

	/// <summary>
	/// Runs setCardDisableForce for every field point index.
	/// </summary>
	public void setFieldCardDisableForce()
	{
		foreach(Menu_BattleField.CardPoint itr in field_.Points)
		{
			setCardDisableForce(itr.index);
		}
	}

	/// <summary>
	/// idx counts along the dictionary's enumeration order. For example, idx 2 picks the third
	/// value, and 0 or a negative idx picks the first. An idx past the end leaves param null.
	/// </summary>
	public void setCardEnable(bool is_enable, int idx)
	{
		if(CardParams == null)
		{
			return;
		}
		
		CardParam param = null;
		foreach(CardParam itr in CardParams.Values)
		{
			if(idx <= 0)
			{
				param = itr;
				break;
			}
			idx--;
		}
		
		setCardEnable(is_enable, param);
	}
	
	/// <summary>
	/// Each component is checked for null and switched only if present.
	/// </summary>
	private void setCardEnable(bool is_enable, CardParam param)
	{
		// カード
		if(param.card_point.drag != null)
		{
			param.card_point.drag.IsUpdateDisable = !is_enable;
		}
		if(param.card_point.bind != null)
		{
			param.card_point.bind.enabled = is_enable;
		}
		
		if(param.card_point.scale != null)
		{
			param.card_point.scale.enabled = is_enable;
		}
		
		if(param.card_point.stick != null)
		{
			param.card_point.stick.enabled = is_enable;
		}
		
		if(param.card_point.card_drag != null)
		{
			param.card_point.card_drag.enabled = is_enable;
		}
	}
	
	/// <summary>
	/// Sets whether this card can stick to every field point and every deck slot.
	/// </summary>
	private void setCardStickEnable(bool is_enable, CardParam param)
	{
		GameObject card = param.card_point.card.gameObject;
	
		// 貼る場所について
		foreach(Menu_BattleField.CardPoint itr in field_.Points)
		{
			itr.stick.setTargetEnable(card, is_enable);
		}
		
		foreach(Menu_BattleThisDeck.CardPoint itr in this_deck_.Cards)
		{
			itr.stick.setTargetEnable(card, is_enable);
		}
	}

	/// <summary>
	/// Switches the field points' stick components themselves, for all cards at once.
	/// </summary>
	public void setFieldStickEnable(bool is_enable)
	{
		// 貼る場所について
		foreach(Menu_BattleField.CardPoint itr in field_.Points)
		{
			itr.stick.enabled = is_enable ;
		}
	}
	
	public List<CardParam> getStickFieldCardParams()
	{
		return field_cards_;
	}

	public void enableLogLigth(eLog logType,bool bEnable)
	{
		logs_[(int)logType].enableLight(bEnable);
	}
	
	/// <summary>
	/// Loads the entries, then refreshes row 0 without a log.
	/// </summary>
	public void setupLogs(eLog logType, BattleManager.BattleHitLog[] logs, bool bUpdateHB)
	{
		logs_[(int)logType].setup(logs);
		updateLog(logType, 0, null, bUpdateHB);
	}
	
	public void updateLog(eLog logType, int index, BattleManager.BattleHitLog hit_log, bool is_update_hit_and_blow)
	{
		// 行を選択
		logs_[(int)logType].updateLog(index, hit_log, is_update_hit_and_blow);
	}
	
	/// <summary>
	/// Returns the first field card stuck at field_index, or null if there is none.
	/// </summary>
	private CardParam getFieldCard(int field_index)
	{
		foreach(CardParam itr in field_cards_)
		{
			if(itr.now_stick_field_number == field_index)
			{
				return itr;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Handles card input each frame. While the button is held it tracks the pressed card and
	/// highlights the field point under the pointer. On release it handles taps, a placement, a
	/// swap or a cancel, then settles the released card. A final pass with the button up returns
	/// cards left in a stale pressed or dirty state.
	/// </summary>
	void LateUpdate()
	{
		// While BattleManager runs an action, the whole method, the cleanup pass included, is
		// skipped, but only when cards exist.
		bool has_cards = CardParams != null && CardParams.Count > 0;
		if(has_cards && Singleton<BattleManager>.Instance.IsNowAction)
		{
			return;
		}
		
		if(has_cards && Singleton<BattleManager>.Instance.IsUpdateMainMenu)
		{
			// The mask keeps only the RayRecever layer. For example, if that layer were 8 the mask
			// would be 1 << 8 = 256.
			int ray_receiver_layer = LayerMask.NameToLayer("RayRecever");
			int ray_receiver_layer_mask = 1 << ray_receiver_layer;
			Ray ray = SceneBase.MenuCamera3D.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			
			if(Input.GetMouseButton(0))
			{
				// On a miss, hit.collider stays null, matches no field point, and the highlight is
				// cleared.
				Physics.Raycast(ray, out hit, 10000f, ray_receiver_layer_mask);
			
				// フィールドと、当たり判定が成功 => 触れている場所について、フィールドの大きさを変える
				bool is_hit = false;
				// Only the first pressed card found in enumeration order is remembered.
				foreach(CardParam itr in CardParams.Values)
				{
					if(itr.card_point.card_drag.IsPress)
					{
						last_drawing_card_ = itr;
						break;
					}
				}
				
				foreach(Menu_BattleField.CardPoint itr in field_.Points)
				{
					if(hit.collider == itr.stick.collider)
					{
						// Hovering a disabled point ends the search with is_hit false, so the
						// highlight is cleared rather than moved.
						if(DisableFieldNumbers != null && DisableFieldNumbers.Contains(itr.index))
						{
							break;
						}
						
						field_.selectPoint(itr.index);
						is_hit = true;
						break;
					}
				}
				
				if(!is_hit)
				{
					field_.resetSelectPoint();
				}
			}
			
			if(Input.GetMouseButtonUp(0))
			{
				// finger_param is the card actually held. dragging_param may later be replaced by
				// the weakest hand card.
				CardParam finger_param = last_drawing_card_;
				CardParam dragging_param = finger_param;
				last_drawing_card_ = null;
				
				// The selected point is read before the selection is reset below. A negative value
				// means no point was under the pointer.
				int select_point_index = field_.getSelectPointIndexl();
				// Tapped field cards are sent back to their own point, and tapped hand cards are
				// returned to the hand. If any hand card was tapped, the last one is reported to
				// TapCardCB and placement is skipped.
				if(!IsSkillNG)
				{
					CardParam lock_param = null;
					foreach(CardParam itr in CardParams.Values)
					{
						BattleCardDrag drag = itr.card_point.card_drag;
						if(drag == null)
						{
							continue;
						}
						
						if(drag.IsTap)
						{
							if(field_cards_.Contains(itr))
							{
								field_cards_.Remove(itr);
								moveCardField(itr.card_point.card.NowInfo, itr.now_stick_field_number);
							}
							else
							{
								returnHandCard(itr);
								lock_param = itr;
							}
							drag.IsTap = false;
						}
					}
					
					if(lock_param != null)
					{
						TapCardCB(lock_param);
						field_.resetSelectPoint();
						goto STEP1;
					}
				}
				// Clears every selection visual. The selected index was already saved above.
				field_.resetSelectPointAll();
				
				// ドラック中のものが、指そのものだった場合(チェンジで起こる) 一番弱いものを代わりに差し込む
				if(dragging_param == null)
				{
					// The substitute is picked only when the field has room (fewer than three
					// cards) and the selected point is empty.
					if(field_cards_.Count < 3 && getFieldCard(select_point_index) == null)
					{
						dragging_param = calcWeakestCard();
					}
				}
				
				CardParam change_param = null;
				// Looks for a swap partner: another card stuck at the selected point, where at
				// least one of the two is on the field. With no selected point, nothing is found.
				if(dragging_param != null && !IsFieldNG)
				{
					foreach(CardParam itr in CardParams.Values)
					{
						if(dragging_param == itr)
						{
							continue;
						}
						
						if(!field_cards_.Contains(dragging_param) && !field_cards_.Contains(itr))
						{
							continue;
						}
						
						if(select_point_index >= 0)
						{
							if(itr.now_stick_field_number != select_point_index)
							{
								continue;
							}
						}
						else
						{
							continue;
						}
						
						change_param = itr;
						break;
					}
					
					// 入れ替わってるカードが見つかったか
					if(change_param != null && !IsFieldCancelNG)
					{
						// 変更した => 動いてるかどうか
						if(!change_param.is_moving)
						{
							// 入れ替える
							StartCoroutine(swapCard(dragging_param, change_param));
							// A partner that is still moving is not swapped. Control then falls
							// through to the cancel check.
							goto STEP1;
						}
					}
					else
					{
						// With no partner, the card is placed only if the field has room or the
						// card is already on the field and is moving to another point. Remove
						// followed by moveCardField moves it to the end of field_cards_.
						if(select_point_index >= 0)
						{
							if(field_cards_.Count < 3 || field_cards_.Contains(dragging_param))
							{
								field_cards_.Remove(dragging_param);
								moveCardField(dragging_param, select_point_index); // 置く
								goto STEP1;
							}
						}
					}
				}
				
				if(!IsFieldCancelNG)
				{
					// 引く判定 collider を一時的にRayRecever レイヤーに設定する。 これで引くときのみ判定     
					int cancel_layer = cancel_collider_.gameObject.layer;
					// Restoring the original layer straight after the raycast keeps the cancel
					// collider from being hit while dragging. A hit here cancels the most recently
					// placed field card.
					cancel_collider_.gameObject.layer = ray_receiver_layer;
					Physics.Raycast(ray, out hit, 10000f, ray_receiver_layer_mask);
					cancel_collider_.gameObject.layer = cancel_layer;
					if(hit.collider == cancel_collider_)
					{
						cancelCardOne();
					}
				}
				
				// 指した方がフィールドのカードだった場合 指した位置がフィールドだった場合等->  フィールドの位置に戻す
				STEP1:
				if(finger_param != null)
				{
					// Coroutines started above run to their first yield at once, so a card just
					// placed already has its new point number and is sent back to that same point
					// here. Otherwise the held card returns to the hand.
					if(select_point_index >= 0 && isFieldCard(finger_param.card_point.card.NowInfo))
					{
						field_cards_.Remove(dragging_param);
						moveCardField(finger_param, finger_param.now_stick_field_number);
					}
					else
					{
						returnHandCard(finger_param);
					}
				}
				
				// フィールドカードを正常化
				resetupFieldCard();
			}
		}
		
		// ポケット?のものを、元の位置に戻して 絶対
		if(!Input.GetMouseButton(0) && CardParams != null)
		{
			// With no button held, a card still marked pressed gets one frame of grace. For
			// example, PressCount goes 0 to 1 and the card is skipped, then on the next frame it
			// reaches 2. At that point, or at once for a dirty card, its flags are cleared and it
			// goes back to its field point or to the hand.
			foreach(CardParam itr in CardParams.Values)
			{
				if(itr == null)
				{
					continue;
				}
				
				if(itr.card_point == null)
				{
					continue;
				}
				
				if(itr.card_point.card_drag == null)
				{
					continue;
				}
					
				// カードがポケットにあるのに、フィールドにあるカードと判定してしまっている場合置き換える
				if(itr.card_point.card_drag.IsDurty || itr.card_point.card_drag.IsPress)
				{
					if(itr.card_point.card_drag.IsPress)
					{
						itr.card_point.card_drag.PressCount++;
						
						if(itr.card_point.card_drag.PressCount <= 1)
						{
							continue;
						}
					}
					
					itr.card_point.card_drag.IsDurty = false;
					itr.card_point.card_drag.IsPress = false;
					itr.card_point.card_drag.PressCount = 0;
					
					if(field_cards_.Contains(itr) && itr.now_stick_field_number >= 0)
					{
						field_cards_.Remove(itr);
						moveCardField(itr.card_point.card.NowInfo, itr.now_stick_field_number);
					}
					else
					{
						returnHandCard(itr);
					}
				}
				
				// A field card with no point (-1) is returned to the hand.
				if(field_cards_.Contains(itr) && itr.now_stick_field_number == -1)
				{
					returnHandCard(itr);
				}
			}
			// The field highlight is cleared on every frame the button is up.
			field_.resetSelectPoint();
		}
	}
	
	/// <summary>
	/// Among hand cards that are not on the field and not stuck to a point, returns the one with
	/// the lowest Data.atk. Ties keep the first one found, so atk values 5, 3, 3 pick the first 3.
	/// Returns null when there is no such card.
	/// </summary>
	private CardParam calcWeakestCard()
	{
		CardParam ret = null;
		foreach(CardParam itr in CardParams.Values)
		{
			if(field_cards_.Contains(itr) || itr.now_stick_field_number >= 0)
			{
				continue;
			}
			
			if(ret == null)
			{
				ret = itr;
				continue;
			}
			
			if(itr.card_point.card.Data.atk < ret.card_point.card.Data.atk)
			{
				ret = itr;
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Returns null when calcWeakestCard finds no card.
	/// </summary>
	public BattleCard.Info getWeakestCardInfo()
	{
		CardParam p = calcWeakestCard();
		if(p == null)
		{
			return null;
		}
		
		return p.card_point.card.NowInfo;
	}
	
	/// <summary>
	/// Ignores null. Any current motion is stopped first, so cancelCard sees is_moving false and
	/// starts the return.
	/// </summary>
	private void returnHandCard(CardParam param)
	{
		if(param == null)
		{
		 	return;
		}
		
		if(param.is_moving)
		{
			param.moveStop();
		}
		cancelCard(param);
	}
	
	private void resetupFieldCard()
	{
		resetupFieldCard(true);
	}
	
	/// <summary>
	/// Overwrites the numbers in the player's latest hit log with the field point of each field
	/// card, in field_cards_ order. For example, cards at points 4, 0 and 2 give [4, 0, 2], and a
	/// card with no point adds -1. Then it refreshes log row 0, optionally the buttons, and the
	/// skill animations.
	/// </summary>
	private void resetupFieldCard(bool is_check_btn_enable)
	{
		List<BattleManager.BattleHitLog> logs = Singleton<BattleManager>.Instance.Player.Recode.hit_logs;
		if(logs != null && logs.Count > 0)
		{
			BattleManager.BattleHitLog latest_log = logs[logs.Count - 1];
			latest_log.numbers.Clear();
			foreach(CardParam itr in field_cards_)
			{
				int fp_num = itr.now_stick_field_number;
				latest_log.numbers.Add(fp_num);
			}

			updateLog(eLog.Player, 0, latest_log, false);
		}
		
		if(is_check_btn_enable)
		{
			checkButtonEnableAll();
		}
		
		checkUseOKSkillCard();
	}
	
	/// <summary>
	/// Hides the draw buttons and the attack button together.
	/// </summary>
	public void hiddenButtonAll()
	{
		// ボタンの状態をチェック
		checkButtonEnableDrawBtn(false);
		checkButtonEnableAtkBtn(false);
	}
	
	/// <summary>
	/// Attack needs at least three field cards, all stuck to points. The draw buttons are
	/// re-checked only when attack is unavailable. Otherwise they are hidden by preAttackBtn, which
	/// checkButtonEnableAtkBtn calls when the attack button becomes available.
	/// </summary>
	public void checkButtonEnableAll()
	{
		if(field_cards_ != null)
		{
			bool is_can_attack = field_cards_.Count >= 3;
			foreach(CardParam itr in field_cards_)
			{
				if(itr.now_stick_field_number == -1)
				{
					is_can_attack = false;
					break;
				}
			}
			
			bool is_can_draw = isDrawOK();
			
			// ボタンを活性, 非活性のチェックを行う
			setButtonEnable(is_can_attack, eBtn.Attack);
			setButtonEnable(true, eBtn.LogBoard);
			
			// 非活性状態のとき、引き直しだけはできるようにする。
			if(!is_can_attack)
			{
				checkButtonEnableDrawBtn(is_can_draw);
			}
			
			checkButtonEnableAtkBtn(is_can_attack);
		}
	}
	
	/// <summary>
	/// Drawing is allowed when player skill slot 1 is usable by the current player.
	/// </summary>
	public bool isDrawOK()
	{
		Param.Skill.SkillData skill;
		GP.Instance.getPlayerSkill(1, out skill);
		
		return BattleSkillBase.isUsePlayerSkillOK(skill, Singleton<BattleManager>.Instance.Player);
	}	
	
	/// <summary>
	/// For each hand or field card, plays the first TweenPosition of the matching group on its
	/// "Rocater" child, unless that tween already sits at its target. Out turns the card collider
	/// off at once, and In turns it back on after each tween ends. The tweens are awaited one after
	/// another.
	/// </summary>
	public IEnumerator moveRestCard(eCardTween tweenType, eCardPlace place)
	{
		bMovingRestCards_[(int)tweenType] = true;
		int tweenGroupID = (int)tweenType;
		List<BattleCard> cardList = place == eCardPlace.Hand ? getHandCards() : getFieldCards();
		List<UITweener> tweenerList = new List<UITweener>();
		foreach(BattleCard card in cardList)
		{
			Transform rocater = card.transform.FindChild("Rocater");
			TweenPosition[] tweens = rocater.GetComponents<TweenPosition>();
			if(tweenType == eCardTween.Out)
			{
				card.collider.enabled = false;
			}
			foreach(TweenPosition tween in tweens)
			{
				if(tween.to == rocater.transform.localPosition)
				{
					continue;
				}
				
				if(tweenGroupID == tween.tweenGroup)
				{
					tween.Reset();
					tween.Play(true);
					tweenerList.Add(tween);
					break;
				}
			}
		}

		foreach(TweenPosition tween in tweenerList)
		{
			while(tween.enabled)
			{
				yield return 0;
			}
			if(tweenType == eCardTween.In)
			{
				// The tween is on the Rocater child, so its parent's collider is the card's own
				// collider.
				tween.transform.parent.collider.enabled = true;
			}
		}
		bMovingRestCards_[(int)tweenType] = false;
	}
	
	public bool isMovingRestCard(eCardTween tweenType)
	{
		return bMovingRestCards_[(int)tweenType];
	}
	
	/// <summary>
	/// Waits for the Out slide first, then the In slide.
	/// </summary>
	public IEnumerator waitMovingRestCard()
	{
		for(int i = 0; i < 2; i++)
		{
			while(isMovingRestCard((eCardTween)i))
			{
				yield return 0;
			}
		}
	}
	
	/// <summary>
	/// When attacking becomes possible, the hand slides out and the draw buttons are hidden.
	/// </summary>
	private void preAttackBtn()
	{
		StartCoroutine(moveRestCard(eCardTween.Out, eCardPlace.Hand));
		checkButtonEnableDrawBtn(false);
	}
	
	/// <summary>
	/// Reverses preAttackBtn and shows a draw button again if drawing is allowed.
	/// </summary>
	private void cancelAttackBtn()
	{
		StartCoroutine(moveRestCard(eCardTween.In, eCardPlace.Hand));
		checkButtonEnableDrawBtn(isDrawOK());
	}
	
	/// <summary>
	/// An enable request is ignored while BattleManager is not updating the main menu. The hand
	/// slide and the sound run only on a real change, detected through UIButton.enabled.
	/// playBtnTween sets that flag before its first yield, so repeated calls with the same value do
	/// nothing.
	/// </summary>
	public void checkButtonEnableAtkBtn(bool bEnable)
	{
		if(!Singleton<BattleManager>.Instance.IsUpdateMainMenu && bEnable)
		{
			return;
		}
		
		if(bEnable)
		{
			if(buttons_[(int)eBtn.Attack].enabled != bEnable)
			{
				preAttackBtn();
				Sound.Instance.playSE(Sound.eSERoot.SE021);
			}
			attackBtnTweener_.enabled = true;
			StartCoroutine(playBtnTween(eBtn.Attack, eBtnTween.in_screen));
		} 
		else 
		{
			if(buttons_[(int)eBtn.Attack].enabled != bEnable)
			{
				cancelAttackBtn();
			}
			StartCoroutine(playBtnTween(eBtn.Attack, eBtnTween.out_screen));
		}
	}
	
	/// <summary>
	/// At most one draw button is shown. PlayerSkill_01 is used when deck slot 3 is empty, and
	/// PlayerSkill_02 otherwise. IsSummonNG disables both after their slide tweens are chosen, so a
	/// button can appear without being enabled.
	/// </summary>
	public void checkButtonEnableDrawBtn(bool bEnable)
	{
		if(IsHiddenDrawButton)
		{
			bEnable = false;
		}
		
		eBtn use_draw_btn = eBtn.PlayerSkill_02;
		if(this_deck_.getPoint(3).card == null)
		{
			use_draw_btn = eBtn.PlayerSkill_01;
		}
		
		// 引き直し
		if(buttons_[(int)eBtn.PlayerSkill_01] != null)
		{
			setButtonEnable(bEnable ? use_draw_btn == eBtn.PlayerSkill_01 : false, eBtn.PlayerSkill_01);
			if(isButtonEnable(eBtn.PlayerSkill_01))
			{
				StartCoroutine(playBtnTween(eBtn.PlayerSkill_01, eBtnTween.in_screen));
			}
			else
			{
				StartCoroutine(playBtnTween(eBtn.PlayerSkill_01, eBtnTween.out_screen));
			}
		}
		if(buttons_[(int)eBtn.PlayerSkill_02] != null)
		{
			setButtonEnable(bEnable ? use_draw_btn == eBtn.PlayerSkill_02 : false, eBtn.PlayerSkill_02);
			if(isButtonEnable(eBtn.PlayerSkill_02))
			{
				StartCoroutine(playBtnTween(eBtn.PlayerSkill_02, eBtnTween.in_screen));
			}
			else
			{
				StartCoroutine(playBtnTween(eBtn.PlayerSkill_02, eBtnTween.out_screen));
			}
		}
		
		if(IsSummonNG)
		{
			setButtonEnable(false, eBtn.PlayerSkill_01);
			setButtonEnable(false, eBtn.PlayerSkill_02);
		}
	}
	
	/// <summary>
	/// True while an automatic move is counted or any card is marked moving.
	/// </summary>
	public bool isMovingCard()
	{
		if(AutoMovingCount > 0)
		{
			return true;
		}
		
		if(CardParams == null)
		{
			return false;
		}

		foreach(CardParam itr in CardParams.Values)
		{
			if(itr == null)
			{
				continue;
			}
			
			if(itr.is_moving)
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Matches by BattleCard.Info reference and moves the first matching card. Does nothing if none
	/// matches.
	/// </summary>
	public void moveCardField(BattleCard.Info info, int field_index)
	{
		CardParam command = null;
		foreach(CardParam itr in CardParams.Values)
		{
			if(itr.card_point.card.NowInfo == info)
			{
				command = itr;
				break;
			}
		}
		
		if(command != null)
		{
			moveCardField(command, field_index);
		}
	}
	
	public bool isExsitsFieldCard(int number)
	{
		foreach(CardParam itr in field_cards_)
		{
			if(itr.now_stick_field_number == number)
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns false when no card carries info.
	/// </summary>
	public bool isFieldCard(BattleCard.Info info)
	{
		foreach(CardParam itr in CardParams.Values)
		{
			if(itr.card_point.card.NowInfo == info)
			{
				return field_cards_.Contains(itr);
			}
		}
		
		return false;
	}

	/// <summary>
	/// A card is added to field_cards_ only once. The actual move runs as a coroutine.
	/// </summary>
	public void moveCardField(CardParam card, int field_index)
	{
		if(!field_cards_.Contains(card))
		{
			field_cards_.Add(card);
		}
		
		StartCoroutine(moveCardFieldInner(card, field_index));
	}
	
	/// <summary>
	/// Cancels the card placed last. Does nothing when the field is empty.
	/// </summary>
	public void cancelCardOne()
	{
		if(field_cards_ == null || field_cards_.Count <= 0)
		{
			return;
		}
		CardParam drop = field_cards_[field_cards_.Count - 1];
		cancelCard(drop);
	}
	
	/// <summary>
	/// is_moving is set before the coroutine starts, so a second cancel of the same card only
	/// rechecks the buttons. The card leaves field_cards_ at once, although it is still travelling.
	/// </summary>
	private void cancelCard(CardParam cancel_card)
	{
		// 指定カードだけ、取り除く
		if(!cancel_card.is_moving)
		{
			cancel_card.is_moving = true;
			
			// 一括で外す
			field_cards_.Remove(cancel_card);
			StartCoroutine(cancelInner(cancel_card));
		}

		checkButtonEnableAll();
	}
	
	/// <summary>
	/// Sends every field card back, empties field_cards_ and slides the hand in. The buttons are
	/// rechecked only through each cancelInner's resetup.
	/// </summary>
	public void cancelCardAll()
	{
		if(field_cards_ == null)
		{
			return;
		}

		foreach(CardParam itr in field_cards_)
		{
			itr.is_moving = true;
			StartCoroutine(cancelInner(itr));
		}
		
		field_cards_.Clear();
		StartCoroutine(moveRestCard(eCardTween.In, eCardPlace.Hand));
	}
	
	/// <summary>
	/// The point number is set before the first yield, so callers see it at once. After one frame
	/// the coroutine waits until moveCard clears is_moving.
	/// </summary>
	private IEnumerator moveCardFieldInner(CardParam card, int field_index, bool is_resetup = true)
	{
		AutoMovingCount++;
		
		// フィールドへ
		card.now_stick_field_number = field_index;
		if(card.is_moving)
		{
			card.moveStop();
		}
		card.moveStart(true, true, moveCard);
		yield return null;
		while(card.is_moving)
		{
			yield return 0;
		}

		card.is_stick_now = false;
		card.is_remove_field_now = false;

		if(!IsResetupDisable && is_resetup)
		{
			resetupFieldCard();
		}
		AutoMovingCount--;
	}
	
	/// <summary>
	/// The point number becomes -1 only after the card has arrived back in the hand. Code that
	/// reads it while the card is in flight still gets the old point.
	/// </summary>
	private IEnumerator cancelInner(CardParam cancel_card, bool is_resetup = true)
	{
		AutoMovingCount++;
		
		if(cancel_card.is_moving)
		{
			cancel_card.moveStop();
		}
		cancel_card.moveStart(false, false, moveCard);
		yield return null;
		while(cancel_card.is_moving)
		{
			yield return 0;
		}
		
		cancel_card.now_stick_field_number = -1;

		if(!IsResetupDisable && is_resetup)
		{
			resetupFieldCard();
		}
		AutoMovingCount--;
	}

	/// <summary>
	/// Same lookup as getFieldCard, but it also returns null when the list is empty or null.
	/// </summary>
	public CardParam getStickFieldCard(int field_point_number)
	{
		if(field_cards_ == null || field_cards_.Count <= 0)
		{
			return null;
		}
		
		foreach(CardParam itr in field_cards_)
		{
			if(itr.now_stick_field_number == field_point_number)
			{
				return itr;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Registers this turn's deck cards as stick targets on every field point, then rebuilds
	/// CardParams with an empty field and refreshes the log without rechecking buttons.
	/// </summary>
	public void turnStart()
	{
		List<GameObject> card_datas = new List<GameObject>();
		foreach(Menu_BattleThisDeck.CardPoint itr in this_deck_.Cards)
		{
			if(itr.card != null)
			{
				card_datas.Add(itr.card.gameObject);
			}
		}
		field_.setStickPointTargets(card_datas);
		
		refleshCardParam();
		resetupFieldCard(false);
		checkUseOKSkillCard();
	}
	
	/// <summary>
	/// A card with an ActionCombo is judged on that alone, and ActionSkill is used only when there
	/// is no combo. Field cards, or any card while IsSkillNG is set, never show the usable
	/// animation. The animations are synchronised afterwards.
	/// </summary>
	public void checkUseOKSkillCard()
	{
		foreach(CardParam itr in CardParams.Values)
		{
			BattleCard c = itr.card_point.card;
			bool isSkillOK = false;
			// スキルの判定について
			if(c.ActionCombo != null)
			{
				if(BattleSkillBase.isUseActionComboOK(c.ActionCombo, Singleton<BattleManager>.Instance.Player, c.NowInfo))
				{
					isSkillOK = true;
				}
			}
			else if(c.ActionSkill != null)
			{
				if(BattleSkillBase.isUseActionSkillOK(c.ActionSkill, Singleton<BattleManager>.Instance.Player, c.NowInfo))
				{
					isSkillOK = true;
				}
			}
			
			if(IsSkillNG)
			{
				isSkillOK = false;
			}
			
			if(field_cards_.Contains(itr))
			{
				isSkillOK = false;
			}
			
			c.playAnim(isSkillOK, BattleCard.eAnim.UseSkill);
		}
		
		SyncroAnimations.syncroAll();
	}
	
	/// <summary>
	/// Turns off the skill-usable animation on every card, skipping any entry without a card.
	/// </summary>
	public void stopAllCardAnimation()
	{
		if(CardParams != null)
		{
			foreach(CardParam itr in CardParams.Values)
			{
				if(itr == null)
				{
					continue;
				}
				
				if(itr.card_point == null)
				{
					continue;
				}
				
				if(itr.card_point.card == null)
				{
					continue;
				}
				
				var card = itr.card_point.card;
				if(card != null)
				{
					card.playAnim(false, BattleCard.eAnim.UseSkill);
				}
			}
		}
	}
	
	// フラグ設定して終了
	public void turnEnd()
	{
		// ボタンのチェック等を入れる
		for(int i = 0; i < (int)eBtn.MAX; i++)
		{
			// Slides every button off screen and disables both draw buttons before the card
			// animations stop.
			StartCoroutine(playBtnTween((eBtn)i, eBtnTween.out_screen));
		}
		
		setButtonEnable(false, eBtn.PlayerSkill_01);
		setButtonEnable(false, eBtn.PlayerSkill_02);
		
		// 絵柄のアニメ終了
		stopAllCardAnimation();
	}
		
	/// <summary>
	/// A button that was not found counts as disabled.
	/// </summary>
	public bool isButtonEnable(eBtn btn)
	{
		if(buttons_[(int)btn] == null)
		{
			return false;
		}
		
		return buttons_[(int)btn].isEnabled;
	}
		
	/// <summary>
	/// A button that was not found is ignored.
	/// </summary>
	public void setButtonEnable(bool is_enable, eBtn btn)
	{
		if(buttons_[(int)btn] != null)
		{
			NGUILibs.setButtonEnableAll(buttons_[(int)btn].gameObject, is_enable);
		}
	}

	public IEnumerator openDeal(BattleCard.Info[] cards)
	{
		yield break;
	}
	
	/// <summary>
	/// True while any deck slot holding a card is still in its draw motion.
	/// </summary>
	public bool isDrawingCard()
	{
		foreach(Menu_BattleThisDeck.CardPoint itr in this_deck_.Cards)
		{
			if(itr.card != null && itr.is_drawing_card)
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// カードドロー
	/// </summary>
	/// <returns>The deal of shortness.</returns>
	/// <param name="chara">Charactor.</param>
	public IEnumerator openDealOfShortness(BattleCharacterBase chara)
	{
		// Draws each card in the character's hand whose user_card_id is not already shown, with
		// the draw sound only on the first one. It then waits a frame, and then until no slot is
		// drawing.
		bool is_already_exists;
		
		bool bPlaySE = true;
		foreach(BattleCard.Info itr in chara.Deck.now_hand_card)
		{
			int chara_id = itr.user_card.user_card_id;
			is_already_exists = false;
			foreach (CardParam already_draw_card in CardParams.Values)
			{
				if (already_draw_card.card_point.card == null)
				{
					continue;
				}
				
				int already_id = already_draw_card.card_point.card.UserCard.user_card_id;
				if (chara_id == already_id)
				{
					is_already_exists = true;
					break;
				}
			}
			
			if (!is_already_exists)
			{
				StartCoroutine(drawCard(itr, false, true, bPlaySE));
				bPlaySE = false;
			}
		}
		
		yield return 0;
		
		while(isDrawingCard())
		{
			yield return 0;
		}
	}
	
	/// <summary>
	/// Same as the full overload with the draw sound on.
	/// </summary>
	public IEnumerator drawCard(BattleCard.Info card, bool is_tick_enable, bool is_slidein)
	{
		yield return StartCoroutine(drawCard(card, is_tick_enable, is_slidein, true));
	}
	
	public IEnumerator drawCard(BattleCard.Info card, bool is_tick_enable, bool is_slidein, bool is_play_se)
	{
		// The deck's draw is started but not awaited, and LastDrawCard is read straight after its
		// synchronous part. The new card is added to CardParams, and after one frame it is enabled
		// if is_tick_enable is set.
		StartCoroutine(	this_deck_.drawCard(card, 0.5f, is_slidein, is_play_se));
		
		if(this_deck_.LastDrawCard != null)
		{
			CardParam param = new CardParam();
			param.card_point = this_deck_.LastDrawCard;
			CardParams.Add(param.card_point.card.gameObject, param);
			yield return 0;
			if(is_tick_enable)
			{
				setCardEnable(true, param);
			}
		}
	}
	
	public IEnumerator sortCard()
	{
		yield return StartCoroutine(this_deck_.sortCard());
	}

	public bool isSorting()
	{
		return this_deck_.IsSorting;
	}
	
	// カードの取り除き、場合によっては、演出を流す
	public IEnumerator deleteCards(List<BattleCard.Info> cards, bool is_playanim)
	{
		// The wait uses the animation length of the last card found, plus SCALING_TIME. For
		// example, a 0.8 s clip waits 0.9 s. Cards with no deck slot are skipped, which can leave
		// the wait at 0.1 s. The instances are then deleted.
		if(is_playanim)
		{
			// カードを除去するときは再生される。
			float anim_time = 0f;
			foreach(BattleCard.Info itr in cards)
			{
				Menu_BattleThisDeck.CardPoint point = this_deck_.getPoint(itr);
				if(point != null)
				{
					anim_time = point.card.playAnim(true, BattleCard.eAnim.AttackStart);
				}
			}
			
			yield return new WaitForSeconds(anim_time + SCALING_TIME);
		}
		
		foreach(BattleCard.Info itr in cards)
		{
			this_deck_.deleteCardInstance(itr);
		}
	}
	
	// 攻撃演出 done
	public bool isPlayingLeaderCardAnimation()
	{
		// False when the leader card has no Animation component.
		return enemy_leader_card_.animation != null && enemy_leader_card_.animation.isPlaying;
	}
	
	/// <summary>
	/// Ends at once if the leader card has no Animation or no "enemy_break" clip. Otherwise it
	/// plays that clip and waits for it to finish.
	/// </summary>
	public IEnumerator playProd_BreakEnemy()
	{
		Animation anim = enemy_leader_card_.animation;
		if(anim == null)
		{
			yield break;
		}
		
		if(anim.GetClip("enemy_break") == null)
		{
			yield break;
		}
		
		anim.Play("enemy_break");
		
		while(anim.IsPlaying("enemy_break"))
		{
			yield return 0;
		}
	}
	
	/// <summary>
	/// Hides the player deck group, then moves the field cards in placement order to player
	/// locators 0-2 over 0.5 s. This assumes at most three field cards, one per locator.
	/// </summary>
	public IEnumerator playProd_PlayerHitAndBlowStart()
	{
		playDeckTweenSPs(eDeckSPTween.hidden_deck, true);
		List<Transform> prod_points = new List<Transform>();
		prod_points.Add(rocaters_[0]);
		prod_points.Add(rocaters_[1]);
		prod_points.Add(rocaters_[2]);
		int idx = 0;
		StartCoroutine(SceneBase.playRootAnim(SceneBase.eRootAnim.Battle_start));
		foreach(CardParam itr in field_cards_)
		{
			if(itr == null)
			{
				continue;
			}
			
			if(itr.card_point.card == null)
			{
				continue;
			}
			
			itr.card_point.card.transform.parent = prod_points[idx];
			iTween.MoveTo(itr.card_point.card.gameObject, prod_points[idx].position, 0.5f);
			iTween.ScaleTo(itr.card_point.card.Rocater.gameObject,  Vector3.one, 0.5f);
			idx++;
		}
		setCardScaleEnable(false);
		yield return new WaitForSeconds(0.5f);
	}
	
	/// <summary>
	/// Each enemy card is bound to its locator, moved 1500 units to the left in local space, then
	/// slid back to the locator over 0.5 s.
	/// </summary>
	public IEnumerator playProd_EnemyHitAndBlowStart(List<BattleCard> cards)
	{
		playDeckTweenSPs(eDeckSPTween.hidden_deck, false);
		List<Transform> prod_points = new List<Transform>();
		prod_points.Add(rocaters_[3]);
		prod_points.Add(rocaters_[4]);
		prod_points.Add(rocaters_[5]);
		int idx = 0;
		foreach(BattleCard itr in cards)
		{
			Transform card_t = itr.transform;
			Transform prod_t = prod_points[idx];
			
			Libs.bindTransform(prod_t, card_t);
			Vector3 pos = card_t.localPosition + new Vector3(-1500f, 0, 0);
			card_t.localPosition = pos;
			iTween.MoveTo(itr.gameObject, prod_t.position, 0.5f);
			
			idx++;
		}
		setCardScaleEnable(false);
		yield return new WaitForSeconds(0.5f);
	}
	
	// 攻撃演出 done
	public IEnumerator playProd_ActionEnd(bool is_not_hit_and_blow, int[] attack_field_numbers, bool is_enemy)
	{
		// Field point states and selections are reset both before and after the end animation. For
		// the player side, points are marked no-hit-no-blow after Battle_end, and then the deck
		// and guard tweens are replayed.
		field_.restorePointStateAll();
		field_.resetSelectPointAll();
		if(is_enemy)
		{
			yield return StartCoroutine(SceneBase.playRootAnim(SceneBase.eRootAnim.Battle_battle_attack_enemy_end));
		}
		else
		{
			yield return StartCoroutine(SceneBase.playRootAnim(SceneBase.eRootAnim.Battle_end));
			if(is_not_hit_and_blow && attack_field_numbers != null)
			{
				foreach(int itr in attack_field_numbers)
				{
					Singleton<BattleManager>.Instance.setFieldNoHitNoBlow(itr);
				}
			}
		}
		field_.restorePointStateAll();
		field_.resetSelectPointAll();
		checkDeckSPTween(is_enemy);
		yield return 0;
	}
	
	/// <summary>
	/// Does nothing before setup has found the field.
	/// </summary>
	public void setFieldNoHitNoBlow(int id)
	{
		if(field_ != null)
		{
			field_.setPointState(Menu_BattleField.ePointState.NoHitNoBlow, id);
		}
	}
	
	public void clearFieldStateAll()
	{
		if(field_ != null)
		{
			field_.setPointStateAll(Menu_BattleField.ePointState.Idle);
		}
	}
	
	/// <summary>
	/// Shows the deck group and shows or hides the guard group, depending on whether that side's
	/// GuardHP is above 0. is_enemy true targets the enemy's tween list.
	/// </summary>
	public void checkDeckSPTween(bool is_enemy)
	{
		eDeckSPTween sp_tweener_guard;
		if(is_enemy)
		{
			sp_tweener_guard = Singleton<BattleManager>.Instance.Enemy.GuardHP > 0 ? eDeckSPTween.show_guard : eDeckSPTween.hidden_guard;
		}
		else
		{
			sp_tweener_guard = Singleton<BattleManager>.Instance.Player.GuardHP > 0 ? eDeckSPTween.show_guard : eDeckSPTween.hidden_guard;
		}
		playDeckTweenSPs(eDeckSPTween.show_deck, !is_enemy);
		playDeckTweenSPs(sp_tweener_guard, !is_enemy);
	}

	/// <summary>
	/// Starts one card attack every 0.2 s in placement order, and only the first card checks for a
	/// critical. It then waits for all cards, the leader animation and the player damage root
	/// animation before restarting the leader loop.
	/// </summary>
	public IEnumerator playProd_AttackStartPlayer(int damage, int[] numbers)
	{
		Sound.eSERoot hitSE = getHitSE(numbers, true);
		
		int cnt = 0;
		foreach(CardParam itr in field_cards_)
		{
			StartCoroutine(playProd_AttackStartCardOne(itr.card_point.card, damage, itr.now_stick_field_number, false, hitSE, cnt));
			cnt++;
			yield return new WaitForSeconds(0.2f);
		}
		
		// 全部終わるまで待つ
		while(playing_anim_card_.Count > 0)
		{
			yield return 0;
		}
		while(enemy_leader_card_.animation.isPlaying)
		{
			yield return 0;
		}
		while(SceneBase.isPlayingRootAnim(getPlayerDamageAnime(damage, false)))
		{
			yield return 0;
		}
		enemy_leader_card_.animation.Stop();
		enemy_leader_card_.animation.Play("prod_leadercard_loop");
	}
	
	/// <summary>
	/// numbers[i] is the field point card i flies to, so numbers must be at least as long as cards.
	/// </summary>
	public IEnumerator playProd_AttackStartEnemy(List<BattleCard> cards, int damage, int[] numbers)
	{
		yield return StartCoroutine(SceneBase.playRootAnim(SceneBase.eRootAnim.Battle_battle_attack_enemy_start));
		
		Sound.eSERoot hitSE = getHitSE(numbers, true);
		
		for(int i = 0; i < cards.Count; i++)
		{
			StartCoroutine(playProd_AttackStartCardOne(cards[i], damage, numbers[i], true, hitSE, i));
			yield return new WaitForSeconds(0.2f);
		}
		
		// 全部終わるまで待つ
		while(playing_anim_card_.Count > 0)
		{
			yield return 0;
		}
	}
	
	/// <summary>
	/// Enemy skills play the player damage root animation. Player skills play the leader damage
	/// clip, wait for it plus one frame, then return to the loop.
	/// </summary>
	public IEnumerator playProd_SkillAttackStart(int damage, bool is_enemy)
	{
		if(is_enemy)
		{
			yield return StartCoroutine(SceneBase.playRootAnim(getPlayerDamageAnime(damage, true)));
		}
		else
		{
			enemy_leader_card_.animation.Stop();
			enemy_leader_card_.animation.Play(getEnemyDamageAnimeName(damage));
			while(enemy_leader_card_.animation.isPlaying)
			{
				yield return 0;
			}
			
			yield return 0;
			enemy_leader_card_.animation.Stop();
			enemy_leader_card_.animation.Play("prod_leadercard_loop");
		}
	}
			
	/// <summary>
	/// Order of checks: guard HP above 0 gives SE028, a hit-and-blow match gives SE027, anything
	/// else gives SE026. Both callers here pass true, so the enemy's guard HP and numbers decide
	/// the sound.
	/// </summary>
	private Sound.eSERoot getHitSE(int[] code, bool is_enemy)
	{
		int guard_hp = is_enemy ? Singleton<BattleManager>.Instance.Enemy.GuardHP : Singleton<BattleManager>.Instance.Player.GuardHP;
		if(guard_hp > 0)
		{
			return Sound.eSERoot.SE028;
		}
		
		int[] fields = is_enemy ? BattleManager.BattleSetupParam.enemy_numbers : BattleManager.BattleSetupParam.player_numbers;
		int hit = 0;
		int blow = 0;
		
		if(Singleton<BattleManager>.Instance.calcHitAndBlow(code, fields, ref hit, ref blow))
		{
			return Sound.eSERoot.SE027;
		}
		
		return Sound.eSERoot.SE026;
	}
	
	/// <summary>
	/// Picks the leader-card damage clip by comparing damage with BattleCommon.battle_damage_l.
	/// </summary>
	private string getEnemyDamageAnimeName(int damage)
	{
		var battle_common = GP.Instance.BattleCommon;
		if(damage >= battle_common.battle_damage_l)
		{
			return "prod_leadercard_damage_2";
		}
		if(damage >= battle_common.battle_damage_l)
		{
			return "prod_leadercard_damage_1";
		}
		return "prod_leadercard_damage";
	}
	
	/// <summary>
	/// Chooses the damage tier from battle_damage_l. bSkill selects the plain variant and otherwise
	/// the _Dim one.
	/// </summary>
	private SceneBase.eRootAnim getPlayerDamageAnime(int damage, bool bSkill)
	{
		var battle_common = GP.Instance.BattleCommon;
		if(damage >= battle_common.battle_damage_l)
		{
			return bSkill ? SceneBase.eRootAnim.Battle_damage_l : SceneBase.eRootAnim.Battle_damage_l_Dim;
		}
		if(damage >= battle_common.battle_damage_l)
		{
			return bSkill ? SceneBase.eRootAnim.Battle_damage_m : SceneBase.eRootAnim.Battle_damage_m__Dim;
		}
		return bSkill ? SceneBase.eRootAnim.Battle_damage_s : SceneBase.eRootAnim.Battle_damage_s_Dim;
		
	}
	
	/// <summary>
	/// Sequence: the card's attack start clip, a lightball start clip, then a lightball flight clip
	/// while iTween moves the card to the target field point. On arrival it plays the hit sound and
	/// effects, calls OnDamageCB and starts the damage animation.
	/// </summary>
	private IEnumerator playProd_AttackStartCardOne(BattleCard card, int damage, int fly_point_number, bool is_enemy, Sound.eSERoot hitSE, int idx)
	{
		// ヒット時のアニメ
		playing_anim_card_.Add(card);
		
		float prod_time = 0;
		Animation anim = card.PartsRoot.FindChild("Rocater").animation;
		int move_anim_number = (is_enemy) ? 2 : 1;
		if(anim != null)
		{
			Sound.Instance.playSE(Sound.eSERoot.SE024);
			anim.Play(CARD_ANIM_NAMES[0]);
		}

		if(card_lightball_ == null)
		{
			card_lightball_ = Resources.Load("Prefabs/Effects/3D/lightball", typeof(GameObject));
		}
		GameObject obj = GameObject.Instantiate(card_lightball_) as GameObject;
		Libs.bindTransform(card.transform, obj.transform);
		
		// The start clip index is 2 for the player and 3 for the enemy. The flight clip below uses
		// 0 and 1.
		move_anim_number = (is_enemy) ? 3 : 2;
		anim = obj.GetComponentInChildren<Animation>();
		if(anim != null)
		{
			anim.Play(LIGHTBALL_ANIM_NAMES[move_anim_number]);
			prod_time = anim[LIGHTBALL_ANIM_NAMES[move_anim_number]].length;
		}
		
		while(anim.isPlaying)
		{
			yield return 0;
		}
		
		move_anim_number = (is_enemy) ? 1 : 0;
		
		anim = obj.GetComponentInChildren<Animation>();
		if(anim != null)
		{
			anim.Play(LIGHTBALL_ANIM_NAMES[move_anim_number]);
			prod_time = anim[LIGHTBALL_ANIM_NAMES[move_anim_number]].length;
		}

		Sound.Instance.playSE(Sound.eSERoot.SE025);
		
		// 演出時間を図り、到着する前の更にその手前で、消える
		Menu_BattleField.CardPoint point = field_.getPoint(fly_point_number);
		
		// The move lasts as long as the flight clip, with linear easing, so the card reaches the
		// point as the clip ends.
		Hashtable table = new Hashtable();
		table.Add("time", prod_time);
		table.Add("easetype", iTween.EaseType.linear);
		table.Add("position", point.point.position);
		iTween.MoveTo(card.gameObject, table);
		
		// Waits until the flight clip stops and iTween has removed its component from the card.
		while((anim != null && anim.IsPlaying(LIGHTBALL_ANIM_NAMES[move_anim_number])) || card.GetComponent<iTween>() != null)
		{
			yield return 0;
		}
		Sound.Instance.playSE(hitSE);
		Transform card_point_t = card.transform;
		StartCoroutine(Singleton<BattleManager>.Instance.playEffect(card_point_t, Vector3.zero, BattleManager.eEffect.NormalAttackHit, true));
		StartCoroutine(Singleton<BattleManager>.Instance.playEffect(card_point_t, Vector3.zero, BattleManager.eEffect.EnemyGuardEffect, true));
		if(OnDamageCB != null)
		{
			OnDamageCB();
		}
		
		// フィールド上の絵柄の振動、カット
		if(is_enemy)
		{
			StartCoroutine(SceneBase.playRootAnim(getPlayerDamageAnime(damage, false)));
		}
		else
		{
			enemy_leader_card_.animation.Stop();
			enemy_leader_card_.animation.Play(getEnemyDamageAnimeName(damage));
		}
		
		GameObject.Destroy(obj);
		
		// Only the first attacking card checks for a critical on the first attack.
		if(idx == 0)
		{
			if(is_enemy)
			{
				bool is_critical = Singleton<BattleManager>.Instance.isNowFirstAttack(Singleton<BattleManager>.Instance.Enemy);
				if(is_critical)
				{
					StartCoroutine(criticalProduct("Prefabs/Scenes/Battle/battle_critical_enemy"));
				}
			}
			else
			{
				bool is_critical = Singleton<BattleManager>.Instance.isNowFirstAttack(Singleton<BattleManager>.Instance.Player);
				if(is_critical)
				{
					StartCoroutine(criticalProduct("Prefabs/Scenes/Battle/battle_critical_player"));
				}
			}
		}

		// Removing the card signals the waiting presentation that this card is finished.
		playing_anim_card_.Remove(card);
	}
	
	/// <summary>
	/// Creates the prefab under the locator root and destroys it once its animation stops playing.
	/// </summary>
	private IEnumerator criticalProduct(string path)
	{
		GameObject critical_obj = GameObject.Instantiate(Resources.Load(path)) as GameObject;
		Libs.bindTransform(rocater_root_, critical_obj.transform);
		Animation anim = critical_obj.animation;
		while(anim.isPlaying)
		{
			yield return 0;
		}
		
		GameObject.Destroy(critical_obj);
	}

	/// <summary>
	/// Ends at once unless BattleManager allows the log board. It shows the board, waits for the
	/// navigation character and a full click, then closes the board if it is still allowed and
	/// still open.
	/// </summary>
	public IEnumerator openLogBoard()
	{
		if(!Singleton<BattleManager>.Instance.IsOpenOKLogBoard)
		{
			yield break;
		}
		
		yield return StartCoroutine(showLogBoard());

		while(Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing)
		{
			yield return 0;
		}
		yield return 0;
		
		// クリック待機
		while(!Input.GetMouseButtonDown(0))
		{
			yield return 0;
		}
		while(!Input.GetMouseButtonUp(0) && Singleton<BattleManager>.Instance.IsOpenOKLogBoard && IsOpenLogBoard)
		{
			yield return 0;
		}
		
		if(Singleton<BattleManager>.Instance.IsOpenOKLogBoard && IsOpenLogBoard)
		{
			yield return StartCoroutine(hiddenLogBoard());	
		}
	}
	
	/// <summary>
	/// Card scaling is frozen before both logs animate in. The logs start together and are awaited
	/// in order.
	/// </summary>
	public IEnumerator showLogBoard()
	{
		if(IsOpenLogBoard)
		{
			yield break;
		}
		
		IsOpenLogBoard = true;

		// カードの絵柄、スケール不可能
		setCardScaleEnable(false);
		foreach(Menu_BattleLog log in logs_)
		{
			log.playAnim(Menu_BattleLog.eAnim.In);
		}
		foreach(Menu_BattleLog log in logs_)
		{
			yield return StartCoroutine(log.waitEndAnim(Menu_BattleLog.eAnim.In));
		}
	}
	
	/// <summary>
	/// Card scaling is restored and the flag cleared only after both logs finish animating out.
	/// </summary>
	public IEnumerator hiddenLogBoard()
	{
		if(!IsOpenLogBoard)
		{
			yield break;
		}
		
		foreach(Menu_BattleLog log in logs_)
		{
			log.playAnim(Menu_BattleLog.eAnim.Out);
		}
		foreach(Menu_BattleLog log in logs_)
		{
			yield return StartCoroutine(log.waitEndAnim(Menu_BattleLog.eAnim.Out));
		}

		// スケールは可能
		setCardScaleEnable(true);
		IsOpenLogBoard = false;
	}
		
	/// <summary>
	/// Both cards are marked moving first, so the wait below holds until every started move clears
	/// its flag. The inner moves skip their own resetup, so the field is resettled once at the end.
	/// </summary>
	private IEnumerator swapCard(CardParam a, CardParam b)
	{
		int a_idx = field_cards_.IndexOf(a);
		int b_idx = field_cards_.IndexOf(b);
		
		if(a_idx < 0 && b_idx < 0)
		{
			// ありえない
			yield break;
		}
		
		a.is_stick_now = false;
		b.is_stick_now = false;
		a.is_remove_field_now = false;
		b.is_remove_field_now = false;
		
		a.is_moving = true;
		b.is_moving = true;
		
		// When both cards are on the field they trade points.
		if(a_idx >= 0 && b_idx >= 0)
		{
			// 交換
			int a_field_idx = a.now_stick_field_number;
			int b_field_idx = b.now_stick_field_number;
			
			StartCoroutine(moveCardFieldInner(b, a_field_idx, false));
			StartCoroutine(moveCardFieldInner(a, b_field_idx, false));
			
			field_cards_.Insert(a_idx, b);
			field_cards_.RemoveAt(a_idx);
		}
		else if(a_idx >= 0)
		{
			// bを戻す、aを置く
			field_cards_.Remove(a);
			field_cards_.Insert(a_idx, b);
			
			StartCoroutine(cancelInner(a));
			// a.now_stick_field_number still holds a's old point here, because cancelInner clears
			// it only after a arrives back. Card b therefore takes that point.
			StartCoroutine(moveCardFieldInner(b, a.now_stick_field_number, false));
		}
		else if(b_idx >= 0)
		{
			// aを戻す、bを置く
			field_cards_.Remove(b);
			field_cards_.Insert(b_idx, a);
			
			StartCoroutine(cancelInner(b));
			// Mirror of the branch above: b returns to the hand and a takes b's point, which is
			// still readable at this moment.
			StartCoroutine(moveCardFieldInner(a, b.now_stick_field_number, false));
		}
		
		while(a.is_moving || b.is_moving)
		{
			yield return 0;
		}
		
		resetupFieldCard();
	}
	
	public Menu_BattleField.CardPoint getFieldPoint(int idx)
	{
		return field_.getPoint(idx);
	}
	
	/// <summary>
	/// Counts the stick points found in setup.
	/// </summary>
	public int getFieldPointNum()
	{
		return field_stick_points_.Count;
	}
	
	/// <summary>
	/// Parents the card under its field point's transform and moves it to the "3D" layer.
	/// </summary>
	private void setLayerCard3D(CardParam param)
	{
		Menu_BattleField.CardPoint point = field_.getPoint(param.now_stick_field_number);
		Libs.bindTransform(point.point, param.card_point.card.transform);
		
		Libs.SetLayer(param.card_point.card.gameObject, LayerMask.NameToLayer("3D"));
	}

	/// <summary>
	/// Parents the card under its deck stick point's parent and returns it to the "Default" layer.
	/// </summary>
	private void setLayerCard2D(CardParam param)
	{
		Libs.bindTransform(param.card_point.stick.transform.parent, param.card_point.card.transform);
		
		Libs.SetLayer(param.card_point.card.gameObject, LayerMask.NameToLayer("Default"));
	}

	public class MoveParam
	{
		public CardParam param;
		public bool isField;
		public bool isFieldStick;
	}
	
	/// <summary>
	/// Unregisters the card as a target on every stick point and turns off its collider while it
	/// travels. It goes to its field point, or back to its own deck slot when there is no field
	/// point. Targets come back after the scale tween ends, then the card is released after
	/// SCALING_TIME.
	/// </summary>
	public IEnumerator moveCard(MoveParam m_param)
	{
		CardParam param = m_param.param;
		bool isField = m_param.isField;
		bool isFieldStick = m_param.isFieldStick;
		GameObject card_obj = param.card_point.card.gameObject;
		Vector3 scale = param.card_point.card.InitScale;
		
		// 引く瞬間
		foreach(Menu_BattleField.CardPoint itr in field_.Points)
		{
			itr.stick.setTargetEnable(card_obj, false);
		}
		
		foreach(Menu_BattleThisDeck.CardPoint itr in this_deck_.Cards)
		{
			itr.stick.setTargetEnable(card_obj, false);
		}

		card_obj.collider.enabled = false;
		param.is_moving = true;
		
		Menu_BattleThisDeck.CardPoint point = param.card_point;
		
		// 場札、手札の、停泊地を決めて　スライドスライド
		yield return 0;
		
		UIDragObjectStickPoint stick = null;
		// When the card has no field point, no stick is found, and the card goes back to its hand
		// slot even if isField is set.
		Menu_BattleField.CardPoint field_point = field_.getPoint(param.now_stick_field_number);
		stick = field_point != null ? field_point.stick : null;
		if(isField && stick != null)
		{
			iTween.ScaleTo(card_obj, Vector3.one * FIELD_SCALE, point.stick.MoveTime);
			
			// When isFieldStick is false, or the stick object is inactive, the card is only
			// rescaled and not moved.
			if(isFieldStick)
			{
				Sound.Instance.playSE(Sound.eSERoot.SE029);
				if(Libs.GetActive(stick.gameObject))
				{
					// The effect and the stick motion run on CoroutinePlayer, so they continue
					// even if this behaviour stops.
					CoroutinePlayer.Instance.StartCoroutine(Singleton<BattleManager>.Instance.playEffect(stick.transform, new Vector3(0, 0, -0.02f), BattleManager.eEffect.CardSet, true));
					yield return CoroutinePlayer.Instance.StartCoroutine(stick.stick(card_obj, stick.MoveTime));
				}
			}
		}
		else
		{
			iTween.ScaleTo(card_obj, scale, point.stick.MoveTime);
			
			yield return StartCoroutine(point.stick.stick(card_obj, point.stick.MoveTime));
		}
		
		// Waits for the card's Rocater to finish any iTween still running.
		while(point.card.Rocater.GetComponent<iTween>() != null)
		{
			yield return 0;
		}
		
		foreach(Menu_BattleField.CardPoint itr in field_.Points)
		{
			itr.stick.setTargetEnable(card_obj, true);
		}
		
		foreach(Menu_BattleThisDeck.CardPoint itr in this_deck_.Cards)
		{
			itr.stick.setTargetEnable(card_obj, true);
		}

		yield return new WaitForSeconds(SCALING_TIME);
		
		param.is_moving = false;
		card_obj.collider.enabled = true;
	}
	
	//========== ボタンが押されたとき
	public Libs.SelectCB 	OnButtonCB;
	/// <summary>
	/// Reports the clicked object as an eBtn index. Clicks are ignored while no callback is set.
	/// </summary>
	private void onButton(GameObject obj)
	{
		if(OnButtonCB != null)
		{
			for(int i = 0; i < (int)eBtn.MAX; i++)
			{
				UIButton btn = buttons_[i];
				if(btn != null && btn.gameObject == obj)
				{
					OnButtonCB(i);
				}
			}
		}
	}
	
	/// <summary>
	/// Pairs a Gauge with its value label. The label shows "now/max", for example "120/300".
	/// </summary>
	private class MenuGauge
	{
		public Gauge gauge;
		public UILabel label;
		
		public MenuGauge()
		{
		}
		
		public void setValue(int now_hp, int max_hp, bool is_tick)
		{
			label.text = now_hp + "/" + max_hp;
			// The label is refreshed at once, before the gauge coroutine starts.
			label.Update();
			
			if(is_tick)
			{
				CoroutinePlayer.Instance.StartCoroutine(gauge.play(MMath.facter(0f, max_hp, now_hp), 0f));
			}
			else
			{
				CoroutinePlayer.Instance.StartCoroutine(gauge.play(MMath.facter(0f, max_hp, now_hp), 0.5f));
			}
		}
	}
	
	/// <summary>
	/// Invoked from LateUpdate when a hand card is tapped and IsSkillNG is not set.
	/// </summary>
	public OnTapCard TapCardCB = null;
}
