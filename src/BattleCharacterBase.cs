/*
 * Holds one battle side's state and rules: a three-point hit field, a card deck split into draw
 * pile, hand and junk yard, HP behind a guard wall, an SP gauge, a countdown timer, per-type
 * damage totals and a record of hits and used cards. An instance comes from create<T>, and setup
 * is then called on it; setup copies the user parameters, fills CardCompleteRateFactions and
 * builds the deck, HP and SP that the deck and HP methods read. Presentation is left to the
 * virtual playProd_ coroutines, which BattlePlayer and BattleEnemy override, and guardDamage
 * starts playProd_setGuardHP itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class BattleCharacterBase : MonoBehaviour
{
	public class BattleHitFieldPoint
	{
		public int		 id;
		public int		 order;
	}

	public class BattleDamage
	{
		public int Sum;
		public int Max;
		public int Last;
	}

	public class BattleHitField
	{
		public BattleHitFieldPoint[]	hit_field_point;
		/// <summary>
		/// Creates exactly three points so getSelectNumbers and setSelectNumbers can index slots 0
		/// to 2 without null checks.
		/// </summary>
		public BattleHitField()
		{
			hit_field_point = new BattleHitFieldPoint[3];
			
			for( int i = 0; i < 3; i++)
			{
				hit_field_point[i] = new BattleHitFieldPoint();
			}
		}

		/// <summary>
		/// Copies the ids in slot order into a new array, so changing the result does not touch the
		/// points.
		/// </summary>
		public int[] getSelectNumbers()
		{
			int[] numbers = new int[3];

			for (int i = 0; i < 3; i ++)
			{
				numbers[i] = hit_field_point[i].id;
			}

			return numbers;
		}

		/// <summary>
		/// Writes numbers[0..2] into the points in slot order; an array shorter than three throws
		/// IndexOutOfRangeException.
		/// </summary>
		public void setSelectNumbers( int[] numbers )
		{
			for (int i = 0; i < 3; i ++)
			{
				hit_field_point[i].id = numbers[i];
			}
		}
	}

	[System.Serializable]
	public class ActionRecode
	{
		/// <summary>
		/// hit_logs is appended by addRecode and read newest-first by getLastLog; use_recode keeps
		/// each card id once.
		/// </summary>
		public List<BattleManager.BattleHitLog> hit_logs;
		
		//使ったカード
		public List<int>	use_recode;
		
		//直前までに使用したカード
		public List<int>	last_use_card;
		
		public List<int>	skill_recode;
		public int leader_skill_recode;
		public int last_brow_skill;
		
		//叩いた回数
		public int use_skill_num;

		public ActionRecode()
		{
			hit_logs		= new List<BattleManager.BattleHitLog>();
			use_recode 		= new List<int>();
			last_use_card	= new List<int>();
			skill_recode 	= new List<int>();
			use_skill_num	= 0;
		}
	};
	
	/// <summary>
	/// drawCardOne puts each drawn card into both now_hand_card and junk_yard, so junk_yard also
	/// holds cards still in hand; shuffleJunkyardAndRefuleshDeck skips those.
	/// </summary>
	public class BattleDeck
	{
		//オリジナルの山札
		public Param.User.UserDeck 	org_deck;
		
		//リーダー情報
		public BattleCard.Info				leader_card;
		
		//オリジナルの山札
		public List<BattleCard.Info>		org_deck_info;
		
		//まだ使われていない山札
		public List<BattleCard.Info>		now_deck;
		
		//使用中の手札
		public List<BattleCard.Info>		now_hand_card;
		
		//使用済みの山札
		public List<BattleCard.Info>		junk_yard;
		
		/// <summary>
		/// ユニークIDでBattleCard.Infoを取得する
		/// </summary>
		/// <param name="unique_id">ユニークID</param>
		public BattleCard.Info getCardOfUniqueID( int unique_id )
		{
			// Searches the draw pile, then the hand, then the junk yard and returns the first
			// match, so a card in both hand and junk yard is found through the hand; null when no
			// list has the id.
			foreach (BattleCard.Info card_info in now_deck)
			{
				if(card_info.unique_id == unique_id)
				{
					return card_info;
				}
			}
			
			foreach (BattleCard.Info card_info in now_hand_card)
			{
				if(card_info.unique_id == unique_id)
				{
					return card_info;
				}
			}
			
			foreach (BattleCard.Info card_info in junk_yard)
			{
				if(card_info.unique_id == unique_id)
				{
					return card_info;
				}
			}
			
			return null;
		}
	};
	
	//HitField
	public BattleHitField	HitField;

	//カードデッキ
	public BattleDeck		Deck;

	//ユーザーパラメーター
	public Param.User.User	Param
	{
		get;
		private set;
	}
	
	//元ユーザーパラメーター
	public Param.User.User	OrgParam
	{
		get;
		private set;
	}

	//倒したNPC
	public Param.Quest.QuestNPC NPC;

	public BattleSkillParameter SkillParam;

	/// <summary>
	/// Indexed by (int)Param.Common.eDamage; setup creates two entries, which getSumDamage and
	/// getMaxDamage read as Skill and Card.
	/// </summary>
	public BattleDamage[] Damages;
	
	public ActionRecode	Recode;

	//奥義ポイント
	public int SP;
	
	//奥義ポイント（前）
	public int PrevSP
	{
		get;
		private set;
	}
	
	//奥義ポイント最大値
	public int MaxSP;

	/// <summary>
	/// Starts at battle_time_max in setup; updateTime counts it down and stops at 0.
	/// </summary>
	public float NowTime
	{
		get; private set;
	}
	
	//コントローラー
	public BattleCtrlBase Ctrl
	{
		get;
		private set;
	}
	
	/// <summary>
	/// Guard wall that absorbs damage before HP; setGuardHP keeps it within 0..99999 and
	/// guardDamage floors it at 0.
	/// </summary>
	public int GuardHP
	{
		get;
		private set;
	}

	/// <summary>
	/// Reads and writes Param.now_hp, so it needs the Param copy from setup; assignment goes
	/// through setNowHP, which also updates PrevHP.
	/// </summary>
	public int NowHP
	{
		get { 
			return Param.now_hp;
			}
		set {
			setNowHP(value);
		}
	}
	
	//さっきまでのHP
	public int PrevHP
	{
		get;
		private set;
	}
	
	//HPをセット
	public void setNowHP(int hp)
	{
		PrevHP = NowHP;
		Param.now_hp = hp;
		
		// Only a drop or no change is reported: 100 to 70 stores -30 in LastDamage, while a heal
		// from 70 to 100 leaves LastDamage as it was.
		if( PrevHP >= NowHP )
		    BattleManager.Instance.LastDamage = NowHP - PrevHP;
	}
	
	private int card_unique_id_counter_;

	/// <summary>
	/// Built from OrgParam in setup and passed to each BattleCard.Info constructor and
	/// calcCardParam call here, so all card stats use the same factors.
	/// </summary>
	public int[] CardCompleteRateFactions
	{
		get;
		private set;
	}

	/// <summary>
	/// ランダムな数値配列の算出
	/// </summary>
	public int[] calcRandomNumbers()
	{
		int[] basic_numbers = HitField.getSelectNumbers();

		int[] random_numbers = new int[ basic_numbers.Length ];
		
		// Shuffles the three hit-field ids and retries until the result differs from the current
		// order in at least one slot, so [1,2,3] can give [2,1,3] or [3,1,2] but never [1,2,3].
		while(true)
		{
			List<int>	tmp_numbers = new List<int>();
			
			for( int i = 0; i < basic_numbers.Length; i++)
			{
				tmp_numbers.Add( basic_numbers[i] );
			}
			
			// Picks without replacement from the fresh copy, so each id appears exactly once per
			// try.
			for( int i = 0; i < basic_numbers.Length; i++)
			{
				int ran = Random.Range(0, tmp_numbers.Count );
				random_numbers[i] = tmp_numbers[ran];
				tmp_numbers.RemoveAt( ran );
			}
			
			bool is_break = false;
			
			for( int i = 0; i < basic_numbers.Length; i++)
			{
				if(random_numbers[i] != basic_numbers[i])
				{
					is_break = true;
					break;
				}
			}
			
			if(is_break)
				break;
		}
		
		return random_numbers;
	}
	
	/// <summary>
	/// コントローラー作成
	/// </summary>
	public static T create<T>() where T : BattleCharacterBase
	{
		// Creates a GameObject named after T, attaches T through Libs.attachComponent and binds it
		// to BattleManager.Instance's transform; setup is a separate call.
		GameObject obj = new GameObject(typeof(T).ToString());
		T ret = Libs.attachComponent<T>(obj);
		Libs.bindTransform( BattleManager.Instance.transform, ret.transform );
		return ret;
	}
	
	/// <summary>
	/// ヒットフィールドを確定する
	/// </summary>
	public abstract void fixHitField();
	
	/// <summary>
	/// ユーザーの種類を取得
	/// </summary>
	public abstract BattleManager.eUser	getUserType();
	
	/// <summary>
	/// コントローラー登録
	/// </summary>
	public void setCtrl( BattleCtrlBase ctrl )
	{
		Ctrl = ctrl;
	}
	
	/// <summary>
	/// 受入れ側（ ゲーム側 ）
	/// </summary>
	public virtual void setup(Param.User.User param, int deck_id = 0 )
	{
		//battleのbaseをセットする
		BattleManager.Instance.setNowCharacterSeed( this );
		
		OrgParam	= param;
		// CardCompleteRateFactions is derived before setDeck runs because the deck and card infos
		// read it; battle HP writes go to the Param copy, while deck and card lookups use
		// OrgParam.
		CardCompleteRateFactions = GP.createCompleteRateFactions(OrgParam);
		Param		= MemoryUtil.DeepCopy<Param.User.User>( OrgParam );
		
		// setDeck needs OrgParam, CardCompleteRateFactions and Param set above; it also sets
		// NowHP, MaxSP and SP.
		setDeck( deck_id );
		
		Recode		= new ActionRecode();
		SkillParam	= new BattleSkillParameter();
		
		Damages		= new BattleDamage[2];
		for (int i = 0; i < Damages.Length; i++)
		{
			Damages[i] = new BattleDamage();
		}

		NowTime		= GP.Instance.BattleCommon.battle_time_max;
		
		// The NowHP setter inside setDeck left PrevHP at the HP before the deck was applied; this
		// makes PrevHP equal the starting HP.
		PrevHP		= NowHP;
	}
	
	/// <summary>
	/// 合計ダメージ取得
	/// </summary>
	public int getSumDamage()
	{
		return Damages[(int)global::Param.Common.eDamage.Skill].Sum + Damages[(int)global::Param.Common.eDamage.Card].Sum;
	}
	
	/// <summary>
	/// 最大ダメージ取得
	/// </summary>
	public int getMaxDamage()
	{
		// On a tie the Card entry is returned, which holds the same value.
		if(Damages[(int)global::Param.Common.eDamage.Skill].Max > Damages[(int)global::Param.Common.eDamage.Card].Max)
			return Damages[(int)global::Param.Common.eDamage.Skill].Max;
		else
			return Damages[(int)global::Param.Common.eDamage.Card].Max;
	}

	public BattleManager.BattleHitLog getLastLog( int offset = 0 )
	{
		if (Recode == null)
			return null;

		if (Recode.hit_logs == null)
			return null;

		// Offset 0 is the newest log: with 3 logs, offset 1 returns index 1 and offset 3 returns
		// null.
		if (Recode.hit_logs.Count <= offset)
			return null;

		return Recode.hit_logs[ Recode.hit_logs.Count - 1 - offset ];
	}

	public void addRecode( BattleManager.BattleHitLog log, List<int> use_cards )
	{
		Recode.hit_logs.Add(log);

		addUseCards( use_cards );
	}

	public void addUseCards( List<int> use_cards )
	{
		foreach( int card in use_cards )
		{
			// The Contains check keeps each card id once, in first-use order.
			if(!Recode.use_recode.Contains( card ))
				Recode.use_recode.Add( card );
		}
	}

	public void updateLastRecode( BattleManager.BattleHitLog log )
	{
		// Replaces the newest log in place; with no logs, Count-1 is -1 and the List indexer
		// throws ArgumentOutOfRangeException.
		Recode.hit_logs[Recode.hit_logs.Count-1] = log;
	}

	/// <summary>
	/// デッキをセットする
	/// </summary>
	public void setDeck( int deck_id )
	{
		//オリジナルのデッキ情報
		Param.User.UserDeck 	org_deck 		= OrgParam.getDeck(deck_id);
		
		//ゲーム用の情報
		Deck = new BattleDeck();
		Deck.org_deck = org_deck;
		
		Deck.now_deck = new List<BattleCard.Info>();
		Deck.now_hand_card = new List<BattleCard.Info>();
		Deck.junk_yard = new List<BattleCard.Info>();
		
		//リーダー情報をセットする
		int leader_unique_card_id = org_deck.user_deck_leader_card_id;
		
		if( Deck.leader_card!= null )
		{
			Deck.leader_card.user_card = OrgParam.getCard( leader_unique_card_id );
		 	Deck.leader_card.unique_id = leader_unique_card_id;
		}
		else
		{
			// The leader info gets order index 0 and the same completion factors as the deck
			// cards.
			Deck.leader_card = new BattleCard.Info( OrgParam.getCard( leader_unique_card_id ),
		 											leader_unique_card_id,
			                           				0,
		 											CardCompleteRateFactions);
		}

		// shuffleCard reads Deck.org_deck, so it runs only after org_deck is stored above.
		shuffleCard();
		
		int hp		= 0;
		int power	= 0;
		
		// Raid enemies keep their own user_hp_max as HP; every other side gets HP from
		// calcDeckParam, which also replaces Param.user_hp_max so addHP clamps to the deck total.
		// Both paths go through the NowHP setter.
		if(BattleManager.isRaid() && getUserType() == BattleManager.eUser.Enemy)
		{
			//ユーザー最大HPをキープする
			NowHP		= OrgParam.user_hp_max;
		}
		else
		{
			//デッキのステータス情報
			GP.Instance.calcDeckParam( OrgParam,
			                          deck_id,
			                          ref hp,
			                          ref power,
			                          CardCompleteRateFactions );

			//ユーザー最大HPをキープする
			NowHP		= hp;
			Param.user_hp_max	= hp;
		}

		//SPの計算
		MaxSP		= GP.Instance.getDeckSP( Param, deck_id );
		// The gauge starts full, with SP and PrevSP both equal to MaxSP.
		SP			= MaxSP;
		PrevSP		= SP;
	}
	
	//ドローしてみる
	public enum eDrawType
	{
		Normal,
		Strongest,
		NonAction,
		Action,
		ATKFacter,
	};

	/// <summary>
	/// カードを引く
	/// </summary>
	public BattleCard.Info drawCardOne( eDrawType draw_type )
	{
		// Returns null without drawing when the draw pile is empty or the hand already holds 5
		// cards; drawCardShortness simply skips these nulls.
		if(Deck.now_deck.Count <= 0)
			return null;
		
		if(Deck.now_hand_card.Count >= 5)
			return null;
		
		BattleCard.Info ret = null;
		
		// Normal takes the top card; Action and NonAction take the first card whose
		// getActionSkillOpenID is or is not 2, falling back to the top card; Strongest and
		// ATKFacter take the highest calcCardParam atk or atk_facter, keeping the earliest card on
		// ties because the comparison is strict.
		switch( draw_type )
		{
		case eDrawType.Normal:
		{
			ret = Deck.now_deck[0];
			
			break;
		}
		case eDrawType.Action:
		{
			foreach( BattleCard.Info card in Deck.now_deck)
			{
				if(GP.Instance.getActionSkillOpenID( card.user_card ) == 2)
				{
					ret = card;
					break;
				}
			}
			
			if (ret == null)
			{
				Debug.Log ("アクションスキルを持つカードが１枚もありません");
				ret = Deck.now_deck[0];
			}
			
			break;
		}
		case eDrawType.NonAction:
		{
			foreach( BattleCard.Info card in Deck.now_deck)
			{
				int action_skill_id = GP.Instance.getActionSkillOpenID( card.user_card );

				if(action_skill_id != 2)
				{
					ret = card;
					break;
				}
			}
			
			if (ret == null)
			{
				Debug.Log ("アクションスキルを持たないカードが１枚もありません");
				ret = Deck.now_deck[0];
			}
			
			break;
		}
		case eDrawType.Strongest:
		{
			int atk = 0;
			
			foreach( BattleCard.Info card in Deck.now_deck)
			{
				//カードパラメーター
				Param.Card.CardData card_data = GP.Instance.calcCardParam( card.card_id,
				                                                 	 	   card.user_card.lv,
				                                                     	   CardCompleteRateFactions );
				if(card_data.atk > atk)
				{
					ret = card;
					atk = card_data.atk;
				}
			}
			
			break;
		}
		case eDrawType.ATKFacter:
		{
			float sp_atk_facter = 0.0f;
			
			foreach( BattleCard.Info card in Deck.now_deck)
			{
				if(card.atk_facter > sp_atk_facter)
				{
					sp_atk_facter = card.atk_facter;
					ret = card;
				}
			}
			
			break;
		}
		}
		
		ret.is_use_skill = false;
		
		// The card joins the hand and the junk yard at once and leaves the draw pile.
		Deck.now_hand_card.Add( ret );
		Deck.now_deck.Remove( ret );
		Deck.junk_yard.Add( ret );
		
		return ret;
	}
	
	/// <summary>
	/// 不足した分をドローする
	/// </summary>
	public List<BattleCard.Info> drawCardShortness( eDrawType draw_type )
	{
		List<BattleCard.Info>		ret = new List<BattleCard.Info>();

		int hand_card_num = AppliConstants.HAND_CARD_NUM;

		// With HAND_CARD_NUM of 5 and 2 cards in hand this tries 3 draws; zero or a negative value
		// draws nothing, and null draws are left out, so the list can be shorter.
		int short_num		= hand_card_num - Deck.now_hand_card.Count;
		
		for(int i = 0; i < short_num; i++)
		{
			BattleCard.Info draw_card = drawCardOne( draw_type );
			
			if(draw_card != null)
				ret.Add( draw_card );
		}
		
		return ret;
	}
	
	/// <summary>
	/// カードをシャッフル
	/// </summary>
	public void shuffleCard()
	{
		Deck.now_deck 		= new List<BattleCard.Info>();
		Deck.org_deck_info	= new List<BattleCard.Info>();
		
		List<Param.User.UserCard> card_list = new List<Param.User.UserCard>();
		
		// Maps each UserCard to its slot in the deck definition, used as the order argument of
		// BattleCard.Info; Dictionary.Add throws if two slots return the same UserCard object.
		Dictionary<Param.User.UserCard, int> cardlist_dic
			= new Dictionary<Param.User.UserCard, int>();

		int card_num = Deck.org_deck.user_deck_card.Length;
		
		for(int i = 0; i < card_num; i++)
		{
			Param.User.UserCard card = OrgParam.getCard( Deck.org_deck.user_deck_card[i].user_card_id );
			card_list.Add( card );
			cardlist_dic.Add( card, i );
		}
		
		// A random remaining card per pass, so now_deck and org_deck_info get the same order and
		// share the same BattleCard.Info objects.
		while( card_list.Count > 0 )
		{
			int ran				= Random.Range(0, card_list.Count );
			Param.User.UserCard card			= card_list[ran];
			
			BattleCard.Info battle_card		= new BattleCard.Info( card, card.user_card_id, cardlist_dic[ card ], CardCompleteRateFactions );
			
			Deck.org_deck_info.Add(battle_card);
			Deck.now_deck.Add( battle_card );
			card_list.Remove( card );
		}
		
		// Hand and junk yard are emptied, so a call here starts the whole deck over.
		Deck.now_hand_card	= new List<BattleCard.Info>();
		Deck.junk_yard		= new List<BattleCard.Info>();
	}
	/// <summary>
	/// 使用済みのカードをシャッフルして山札に戻す
	/// </summary>
	public void shuffleJunkyardAndRefuleshDeck()
	{
		List<BattleCard.Info>	tmp_junkyard = new List<BattleCard.Info>();
		
		// Cards still in hand stay in junk_yard; the rest move in random order to the end of
		// now_deck, after any cards already there.
		foreach( BattleCard.Info card in Deck.junk_yard )
		{
			if(Deck.now_hand_card.Contains( card ))
			{
				continue;
			}
			
			tmp_junkyard.Add( card );
		}
		
		while( tmp_junkyard.Count > 0 )
		{
			int ran						= Random.Range(0, tmp_junkyard.Count );
			BattleCard.Info	add_battle_card	= tmp_junkyard[ran];
			
			Deck.now_deck.Add( add_battle_card );
			
			Deck.junk_yard.Remove( add_battle_card );
			
			tmp_junkyard.Remove( add_battle_card );
		}
	}
	
	/// <summary>
	/// カードを減らして山札へ戻す
	/// </summary>
	public void removeCards( List<BattleCard.Info> cards )
	{
		// Only takes cards out of the hand; they remain in junk_yard from the draw, which makes
		// them eligible for shuffleJunkyardAndRefuleshDeck.
		for( int i = 0; i < cards.Count; i++ )
		{
			cards[i].is_use_skill = false;
			Deck.now_hand_card.Remove( cards[i] );
		}
	}
	
	/// <summary>
	/// 山札が手札の数より少ない場合は引き直す
	/// </summary>
	public bool isNowShuffle()
	{
		// True when draw pile plus hand hold fewer than 3 cards, e.g. 1 in the pile and 1 in hand.
		return Deck.now_deck.Count + Deck.now_hand_card.Count < 3;
	}

	/// <summary>
	/// ダメージ処理
	/// 描画の為に必要なものを保存してHP段階の操作を行う
	/// </summary>
	public void damage( int damage, Param.Common.eDamage damage_type )
	{
		BattleDamage dam = Damages[(int)damage_type];
		dam.Last	= damage;
		
		dam.Sum		+= damage;

		if (damage > dam.Max)
		{
			dam.Max = damage;
		}
		
		// addHP can overwrite this: unless IsInvincible, setNowHP stores the HP difference
		// instead, e.g. -20 when 50 damage meets 30 guard HP, or 0 when the guard absorbs it all.
		BattleManager.Instance.LastDamage = damage;

		//ダメージ加算
		addHP( -damage );		
	}
	
	/// <summary>
	/// HP変動用
	/// +でHP回復。-でダメージ
	/// </summary>
	public void addHP( int hp )
	{
		// While IsInvincible is set, neither HP nor guard HP changes.
		if( BattleManager.IsInvincible )
			return;

		int new_hp = NowHP;
		// Damage drains the guard wall first; only the part it cannot absorb reaches HP.
		if(hp < 0)
		{
			//ガードウォールの現在HPを減らす。
			new_hp += guardDamage( -hp );
		}
		else
		{
			//HPを回復する。
			new_hp += hp;
		}
		
		// Clamped to 0..user_hp_max, so healing beyond the maximum is lost.
		NowHP = Mathf.Clamp( new_hp, 0, Param.user_hp_max );
	}
	
	/// <summary>
	/// ガードウォールのHP変動用
	/// +で加算。-で減算
	/// </summary>
	public void addGuardHP( int guard_hp )
	{
		setGuardHP( GuardHP + guard_hp );
	}
	
	/// <summary>
	/// ガードウォールのHPをセットする
	/// </summary>
	public void setGuardHP( int guard_hp )
	{
		GuardHP = Mathf.Clamp( guard_hp, 0, 99999 );
	}
	
	/// <summary>
	/// ガードウォールによるダメージ計算
	/// </summary>
	private int guardDamage( int damage )
	{
		// Guard 50 and damage 30 leave guard 20 and return 0; guard 30 and damage 50 leave guard 0
		// and return -20 for addHP to apply to HP.
		int ret_damage = GuardHP - damage;
		GuardHP = Mathf.Max( ret_damage, 0 );
		
		// Started rather than awaited; the subclass overrides call setGuardHP with this value and
		// refresh their gauge.
		StartCoroutine( playProd_setGuardHP( GuardHP ) );
		
		if(ret_damage > 0)
			return 0;
		else
			return ret_damage;
	}
	
	/// <summary>
	/// 奥義ゲージへ加算する
	/// </summary>
	public void addSP( int sp )
	{
		PrevSP = SP;
		
		// Capped at MaxSP; there is no lower bound here.
		SP = Mathf.Min(SP + sp, MaxSP);
	}
	
	/// <summary>
	/// 奥義ゲージから減算
	/// </summary>
	public void useSP( int use_sp )
	{
		PrevSP = SP;
		
		// A negative use_sp empties the gauge; otherwise SP is floored at 0.
		if(use_sp < 0)
			SP = 0;
		else
			SP = Mathf.Max( SP - use_sp, 0 );
	}
	
	/// <summary>
	/// 指定の奥義の使用ＯＫか
	/// </summary>
	public bool isUseOKSP( int use_sp )
	{
		// Matches useSP: a negative cost needs any SP above 0, so SP 1 passes, while a positive
		// cost needs at least that much.
		if(use_sp < 0)
			return SP > 0;
		else
			return SP >= use_sp;
	}
	
	/// <summary>
	/// 時間をセット
	/// </summary>
	public void setTime( float time )
	{
		NowTime = time;
		
		// Both time setters pass the value and battle_time_max to playProd_updateTime so the
		// subclass can redraw its gauge.
		playProd_updateTime( NowTime, GP.Instance.BattleCommon.battle_time_max );
	}
	
	/// <summary>
	/// 時間を更新
	/// </summary>
	public void updateTime( float delta )
	{
		NowTime -= delta;
		NowTime = Mathf.Max( NowTime, 0.0f );
		
		playProd_updateTime( NowTime, GP.Instance.BattleCommon.battle_time_max );
	}
	
	/// <summary>
	/// タイムボーナス
	/// </summary>
	public void leterHandicap()
	{
	}
	
	/// <summary>
	/// ターン開始時の演出
	/// </summary>
	public virtual IEnumerator playProd_turnStart()
	{
		// Base hooks do nothing; BattlePlayer and BattleEnemy override them, and being iterators
		// the overrides run only when the returned coroutine is iterated.
		yield break;
	}
	
	/// <summary>
	/// 行動中の演出
	/// </summary>
	public virtual IEnumerator playProd_turnThinking()
	{
		yield break;
	}
	
	/// <summary>
	/// ターン終了時の演出
	/// </summary>
	public virtual IEnumerator playProd_turnEnd()
	{
		yield break;
	}

	public virtual IEnumerator playProd_addSP( int add_sp )
	{
		yield break;
	}

	public virtual IEnumerator playProd_useSP( int use_sp )
	{
		yield break;
	}
	
	/// <summary>
	/// スキルのカットイン演出
	/// </summary>
	public virtual IEnumerator playProd_skillCutin( int card_id, int skill_name, int skill_cutin_msg )
	{
		yield break;
	}	
	
	/// <summary>
	/// スキルの演出
	/// </summary>
	public virtual IEnumerator playProd_skillEffect( int card_id, BattleSkillBase invoker, bool is_stack, bool is_notclear_fade )
	{
		yield break;
	}	

	/// <summary>
	/// 時間ゲージの演出
	/// </summary>
	public virtual void playProd_updateTime( float now_time, float max_time )
	{

	}

	/// <summary>
	/// ダメージの演出
	/// </summary>
	public virtual IEnumerator playProd_damage( int damage, Param.Common.eDamage damage_type )
	{
		yield break;
	}

	/// <summary>
	/// ガードウォールの演出
	/// </summary>
	public virtual IEnumerator playProd_setGuardHP( int hp )
	{
		yield break;
	}

	/// <summary>
	/// 回復の演出
	/// </summary>
	public virtual IEnumerator playProd_healHP( int hp )
	{
		yield break;
	}
}
