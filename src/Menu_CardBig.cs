/*
 * Shows one card enlarged in one of five window layouts, picked by which play_pattern coroutine is
 * called. Each pattern hides every layout, lets a nested MenuBase subclass fill and activate its
 * own layout from the card data, then runs playBase. playBase spawns the large card, plays the
 * tweens forward, waits for the close button, plays them back and frees the texture. The close
 * button reaches onClick through registration in MenuBase.set, which ends the wait. input_count
 * records how many input disables are still pending so OnDestroy can undo them if the object dies
 * mid-play.
 */
using UnityEngine;
using System.Collections;

public class Menu_CardBig : MonoBehaviour {
	public bool IsPlaying { get; private set; }

	Transform locator_;
	GameObject[] rarity_icons_;
	Transform grade_;
	Transform new_;

    //--------------------------------------------------
    // sp 攻撃
    //--------------------------------------------------
    Menu_Raidboss_CardSPAtkIcon sp_icon_;
    Transform sp_icon_obj_;

    //------------------------------------------------------------------
    // カードタッチ検知
    bool is_click_;
    public bool is_card_click { get; private set; }
    /// <summary>
    /// The close button in each layout is registered to this handler, and the flag it sets is what
    /// playBase polls.
    /// </summary>
    void onClick(GameObject confirm)
	{
		is_click_ = true;
        is_card_click = is_click_;
	}

    void Awake ()
    {
        var root = transform;

        locator_ = root.FindChild("locator");
        new_ = root.FindChild("Status/New");
        grade_ = root.FindChild("Title/Grade");
        // Thirteen slots, one per rarity from 0 to 12, matched to children named rarity_00 to
        // rarity_12; a missing child leaves its slot null.
        rarity_icons_ = new GameObject[13];
        for (int i = 0; i < rarity_icons_.Length; i++)
        {
            Transform r = grade_.FindChild("rarity_" + i.ToString("00"));
            if(r == null) {
                continue;
            }
            rarity_icons_[i] = r.gameObject;
            Libs.SetActive(rarity_icons_[i], false);
        }

        // Created with new, not added as a component, and set up per card in playBase.
        sp_icon_ = new Menu_Raidboss_CardSPAtkIcon();
        sp_icon_obj_ = root.FindChild("special");
        Libs.SetActive(sp_icon_obj_.gameObject, false);
	}

	/// <summary>
	/// Hides all five layouts, so only the one activated by the current MenuBase subclass shows.
	/// </summary>
	void disableMenuAll()
	{
		var root = transform;
		string[] PATTERN = new string[]{
			"window_pattern01",
			"window_pattern02",
			"window_pattern03",
			"window_pattern04",
            "window_pattern05",
        };
		foreach (var itr in PATTERN) {
			var pattern = root.FindChild(itr);
			if (pattern != null) {
				Libs.SetActive(pattern.gameObject, false);
			}
		}
	}

	/// <summary>
	/// Goes down by one when playBase turns input off and up by one when it turns input back on, so
	/// a negative value means some disables are still pending.
	/// </summary>
	int input_count = 0;
	void OnDestroy()
	{
		// Issues one opposite Input.enable write for each pending count, returning input to the
		// state it had before playBase started.
		while (input_count > 0) {
			Input.enable = false;
			--input_count;
		}
		while (input_count < 0) {
			Input.enable = true;
			++input_count;
		}
	}
	/// <summary>
	/// Input is off while the card is built and the opening tweens play, on while waiting for the
	/// close click, and off again around the garbage collection step.
	/// </summary>
	IEnumerator playBase(int card_id)
	{
		Input.enable = false;
		var inst = Card.create<BasicCard>(card_id, locator_, ResourcesPath.eCardTexType.Large);
		--input_count;

		// All tweens are disabled first so they do not run until playTween starts them in
		// direction 0.
		var tweens = GetComponents<UITweener>();
		foreach (var itr in tweens) {
			itr.enabled = false;
		}
		yield return null;  // BasicCardのStartを呼ぶため

        //--------------------------------------------------
        // sp atk setup
        //--------------------------------------------------
        sp_icon_.setup( sp_icon_obj_, card_id );

        yield return StartCoroutine( NGUILibs.playTween(tweens, 0) );

		Input.enable = true;
		++input_count;

		// The icon is picked by the card's rarity, so a rarity outside 0 to 12 has no slot.
		Libs.SetActive(rarity_icons_[inst.Data.rarity], true);
		
		// The click flag is reset only after the opening tweens, so a click during them does not
		// count.
		is_click_ = false;
        is_card_click = is_click_;
		while (! is_click_) {
			yield return null;
		}
		yield return StartCoroutine(NGUILibs.playTween(tweens, 1));

		Libs.SetActive(inst.gameObject, false);
		// The texture reference is cleared before Libs.GC runs.
		inst.Tex.mainTexture = null;

		Input.enable = false;
		--input_count;
		yield return StartCoroutine(Libs.GC());
		Input.enable = true;
		++input_count;
	}

    //------------------------------------------------------------------
    // リミットブレイク_旧版
    public IEnumerator play_pattern1(Param.User.UserCard card)
    {
        // IsPlaying lets callers poll whether the coroutine is still running.
        IsPlaying = true;
        disableMenuAll();
        Menu1 menu = new Menu1();
        menu.set(transform, gameObject, card);
        yield return StartCoroutine(this.playBase(card.card_id));
        IsPlaying = false;
    }

    //------------------------------------------------------------------
    // カード強化
    public IEnumerator play_pattern2(Param.User.UserCard card)
	{
		IsPlaying = true;
		disableMenuAll();
        Menu2 menu = new Menu2();
		menu.set(transform, gameObject, card);
		yield return StartCoroutine(this.playBase(card.card_id));
		IsPlaying = false;
	}

    //------------------------------------------------------------------
    // スキル強化
    public IEnumerator play_pattern3(Param.User.UserCard base_card, int next_skill_id)
	{
		IsPlaying = true;
		disableMenuAll();
		Menu3 menu = new Menu3();
		menu.set(transform, gameObject, base_card);
		menu.setNextCard(next_skill_id);

        /// リーダースキル進化用
        grade_.gameObject.SetActive(false);

        // The instruction label is enabled for this pattern only; other patterns do not reset it.
        GameObject instruction = gameObject.transform.FindChild("Title/Complete/instruction").gameObject;
        if (instruction != null) {
            instruction.SetActive(true);
        }

        yield return StartCoroutine (this.playBase (base_card.card_id));

		IsPlaying = false;
	}

    //------------------------------------------------------------------
    // リミットブレイク
    public IEnumerator play_pattern4(Param.User.UserCard base_card, int next_limit_level)
	{
		IsPlaying = true;
		disableMenuAll();

        Menu4 menu = new Menu4();

        /// リミットブレイク_新仕様版進化用
        grade_.gameObject.SetActive(false);

        menu.set(transform, gameObject, base_card);
        // Both halves use the current level, so only the limit level differs between the previous
        // and next panels.
        menu.setNextLimitLevel(base_card.lv, next_limit_level);

        GameObject combine = gameObject.transform.FindChild("Title/Complete/Combine").gameObject;
        if (combine != null) {
            combine.SetActive(true);
        }

        yield return StartCoroutine (this.playBase (base_card.card_id));

		IsPlaying = false;
	}

    /// <summary>
    /// カード強化_新仕様版用
    /// </summary>
    public IEnumerator play_pattern5(Param.User.UserCard card, int prev_exp)
    {
        IsPlaying = true;
        disableMenuAll();
        Menu5 menu = new Menu5();
        
        grade_.gameObject.SetActive(false);
        menu.set(transform, gameObject, card, prev_exp);

        GameObject powerup = gameObject.transform.FindChild("Title/Complete/powerup").gameObject;
        if (powerup != null)
        {
            powerup.SetActive(true);
        }
        yield return StartCoroutine(this.playBase(card.card_id));

        IsPlaying = false;
    }

    /// <summary>
    /// 新規入手カード演出
    /// </summary>
    public IEnumerator play_pattern6(Param.User.UserCard card, bool is_new)
    {
        IsPlaying = true;
        disableMenuAll();
        Menu1 menu = new Menu1();
        menu.set(transform, gameObject, card);
        // The New marker is only switched on here and is never hidden by this class.
        if (is_new)
            new_.gameObject.SetActive(true);

        yield return StartCoroutine(this.playBase(card.card_id));

        IsPlaying = false;
    }

    /// <summary>
    /// Shared setup for every layout: it activates the layout root, computes card stats at the user
    /// card's level, looks up its skills and routes the close button to the owning object's
    /// onClick.
    /// </summary>
    abstract class MenuBase
	{
		public Transform root;
		public Param.Card.CardData dat;
		public Param.Skill.SkillData act_skill;
		public Param.Skill.SkillData leader_skill;

		public virtual void set(Transform root, GameObject parent, Param.User.UserCard card)
		{
			Libs.SetActive(root.gameObject, true);
            dat = GP.Instance.calcCardParam(card.card_id, card.lv, GP.Instance.ComplateRateFactions);
			GP.Instance.getActionSkill(dat.action_skill, out act_skill);
			GP.Instance.getLeaderSkill(card.getLeaderSkillID(), out leader_skill);
            this.root = root;

			NGUILibs.registerButtonMsgNGUI(Libs.getChildGameObject(root, "Button_Close"), parent, "onClick");

            // Slot 0 is set to the card's visible id before the ID label's message is fetched;
            // subclasses overwrite slot 0 afterwards.
            UserCtrlCodeStore.Instance.setUserCtrlCode(0, dat.visible_id);
            UILabel skillNum = Libs.getChildComponent<UILabel>(root, "Label01_ID");

            if (skillNum != null) {
                skillNum.text = GP.getMsg(1000035);
            }
        }
	}

    /// <summary>
    /// カードリミットブレイク_旧版
    /// </summary>
    class Menu1 : MenuBase
    {
        public const string RootName = "window_pattern01";

        public override void set(Transform t, GameObject parent, Param.User.UserCard card)
        {
            // Each subclass locates its own layout root by name before calling base.set, which
            // needs the root.
            root = t.FindChild(RootName);

            base.set(root, parent, card);
            UILabel label;

            label = Libs.getChildComponent<UILabel>(root, "01_cardname/Label01_cardname");
            label.text = GP.getMsg(dat.info_msg_id);

            label = Libs.getChildComponent<UILabel>(root, "02_artist/Label02_name");
            label.text = GP.getMsg(dat.artist_msg_id);
        }
    }

	class Menu2 : MenuBase
	{
		public const string RootName = "window_pattern02";

		public override void set(Transform t, GameObject parent, Param.User.UserCard card)
		{
			root = t.FindChild(RootName);

			base.set (root, parent, card);
            // Replaces the visible id in slot 0 with the level and puts the limit level in slot 1,
            // just before the level message is fetched.
            UserCtrlCodeStore.Instance.setUserCtrlCode(0, card.lv);

            UserCtrlCodeStore.Instance.setUserCtrlCode(1, card.limit_level);
			UILabel label;

            label = Libs.getChildComponent<UILabel>(root, "02_status/01_level/Label02_value");
            label.text = GP.getMsg(1000036);

            label = Libs.getChildComponent<UILabel>(root, "02_status/02_hp/Label02_value");
			label.text = dat.hp.ToString();

			label = Libs.getChildComponent<UILabel>(root, "02_status/03_cost/Label02_value");
			label.text = dat.cost.ToString();

			label = Libs.getChildComponent<UILabel>(root, "02_status/04_power/Label02_value");
			label.text = dat.atk.ToString();

			label = Libs.getChildComponent<UILabel>(root, "01_cardname/Label01_cardname");
			label.text = GP.getMsg(dat.info_msg_id);
		}
	}

	class Menu3 : MenuBase
	{
		public const string RootName = "window_pattern03";

		public override void set(Transform t, GameObject parent, Param.User.UserCard card)
		{
			root = t.FindChild(RootName);

			base.set (root, parent, card);
			UILabel label;

            label = Libs.getChildComponent<UILabel>(root, "01_pre_skillname/Label02_skillname");
            label.text = GP.Instance.getLeaderSkillName(card);
        }
		/// <summary>
		/// If the skill id does not resolve, the next skill label keeps its previous text.
		/// </summary>
		public void setNextCard(int leader_skill)
		{
			Param.Skill.SkillData dat = null;
			GP.Instance.getLeaderSkill (leader_skill, out dat);
			if (dat == null) {
				return;
			}

			UILabel label;
			label = Libs.getChildComponent<UILabel>(root, "02_next_skillname/Label02_skillname");
			label.text = GP.getMsg (dat.name_msg_id);
		}
	}

	class Menu4 : MenuBase
	{
		public const string RootName = "window_pattern04";

		/// <summary>
		/// Recomputes dat at the given level and fills one status panel, so after
		/// setNextLimitLevel, dat holds the stats for the last call.
		/// </summary>
		void setInner(Transform t, int level, int limit)
		{
            UserCtrlCodeStore.Instance.setUserCtrlCode(0, level);
			UserCtrlCodeStore.Instance.setUserCtrlCode(1, limit);
			UILabel label;

            this.dat = GP.Instance.calcCardParam(dat.card_id, level, GP.Instance.ComplateRateFactions );

            label = Libs.getChildComponent<UILabel>(t, "01_level/Label02_value");
            label.text = GP.getMsg(1000036);

            label = Libs.getChildComponent<UILabel>(t, "02_hp/Label02_value");
			label.text = dat.hp.ToString();

            label = Libs.getChildComponent<UILabel>(t, "03_cost/Label02_value");
			label.text = dat.cost.ToString();

            label = Libs.getChildComponent<UILabel>(t, "04_power/Label02_value");
			label.text = dat.atk.ToString();
        }

		public override void set(Transform t, GameObject parent, Param.User.UserCard card)
		{
			root = t.FindChild(RootName);
            

			base.set (root, parent, card);
            
			setInner(root.FindChild("01_previous"), card.lv, card.limit_level);
		}
		public void setNextLimitLevel(int now_lv, int limit_level)
		{
            setInner (root.FindChild ("02_next"), now_lv, limit_level);
		}
	}
	class Menu5 : MenuBase
	{
        public const string RootName = "window_pattern05";

        /// <summary>
        /// Rebuilds the card as it was before enhancement, using prev_exp and a level derived from
        /// it, then compares its stats with the current card to fill the plus labels.
        /// </summary>
        public void set(Transform t, GameObject parent, Param.User.UserCard card, int prev_exp)
        {
            root = t.FindChild(RootName);
            base.set(root, parent, card);

            Param.User.UserCard pre_card = new Param.User.UserCard();
            pre_card.card_exp = prev_exp;
            pre_card.card_id = card.card_id;
            pre_card.leader_skill = card.leader_skill;
            pre_card.lv = GP.Instance.calcCardLV(pre_card);

            Param.User.UserCard next_card = new Param.User.UserCard();
            next_card.card_exp = card.card_exp;
            next_card.card_id = card.card_id;
            next_card.leader_skill = card.leader_skill;
            next_card.lv = card.lv;

            Param.Card.CardData pre_card_status = GP.Instance.calcCardParam(pre_card.card_id, pre_card.lv, GP.Instance.ComplateRateFactions);
            Param.Card.CardData next_card_status = GP.Instance.calcCardParam(next_card.card_id, next_card.lv, GP.Instance.ComplateRateFactions);
            UILabel label;

            // レベル表示
            label = Libs.getChildComponent<UILabel>(root, "01_level/Label02_value");
            // 強化したレベル
            label.text = card.lv.ToString();
            // 現在のリミットブレイク
            label = Libs.getChildComponent<UILabel>(root, "01_level/Label02_max");
            label.text = card.limit_level.ToString();
            // プラス表記つけるのに必要
            UserCtrlCodeStore.Instance.setUserCtrlCode(0, next_card.lv - pre_card.lv);

            label = Libs.getChildComponent<UILabel>(root, "01_level/Label03_plus");
            label.text = GP.getMsg(1500018);
            // ここまで

            // 体力
            label = Libs.getChildComponent<UILabel>(root, "02_hp/Label02_value");
            // 強化後のHP
            label.text = dat.hp.ToString();

            // プラス表記つけるのに必要
            UserCtrlCodeStore.Instance.setUserCtrlCode(0, next_card_status.hp - pre_card_status.hp);

            label = Libs.getChildComponent<UILabel>(root, "02_hp/Label03_plus");
            label.text = GP.getMsg(1500018);
            // ここまで

            // COST
            label = Libs.getChildComponent<UILabel>(root, "03_cost/Label02_value");
            // 強化後のCOST
            label.text = dat.cost.ToString();

            // ATK
            label = Libs.getChildComponent<UILabel>(root, "04_power/Label02_value");
            // 強化後のATK
            label.text = dat.atk.ToString();

            // プラス表記つけるのに必要
            UserCtrlCodeStore.Instance.setUserCtrlCode(0, next_card_status.atk - pre_card_status.atk);

            label = Libs.getChildComponent<UILabel>(root, "04_power/Label03_plus");
            label.text = GP.getMsg(1500018);
            // ここまで
			
            // リーダースキル取得
            int nexteader_closed_skill = GP.Instance.getLeaderSkillOpenID(next_card);
            int preleader_closed_skill = GP.Instance.getLeaderSkillOpenID(pre_card);

            // アクティブスキル取得
            int nextact_closed_skill = GP.Instance.getActionSkillOpenID(next_card);
            int preact_closed_skill = GP.Instance.getActionSkillOpenID(pre_card);

            // 解説No
            string nextleder_name = GP.Instance.getLeaderSkillName(card);
            string nextact_name = GP.Instance.getActionSkillName(card);

            // The name is replaced by message 1500016 only when the open id is 2 both before and
            // after.
            if (nexteader_closed_skill == 2 && preleader_closed_skill == 2)
            {
                nextleder_name = GP.getMsg(1500016);
            }
            if (nextact_closed_skill == 2 && preact_closed_skill == 2)
            {
                nextact_name = GP.getMsg(1500016);
            }
	
            Color color_leader = new Color(1, 1, 1); ;
            Color color_act = new Color(1, 1, 1);

			// Green marks a skill whose open id becomes 2 only now; for example a previous id of 1
			// and a next id of 2 keeps the real name in green.
			if (preleader_closed_skill != 2 && nexteader_closed_skill == 2)
            {
                color_leader = Color.green;
            }
            if (preact_closed_skill != 2 && nextact_closed_skill == 2)
            {
                color_act = Color.green;
            }

			// リーダースキル
            label = Libs.getChildComponent<UILabel>(root, "05_skillname/Label02_name");
            label.text = nextleder_name;
            label.color = color_leader;

            // アクティブスキル                               
            label = Libs.getChildComponent<UILabel>(root, "06_askillname/Label02_name");
            label.text = nextact_name;
            label.color = color_act;
        }
	}

}
