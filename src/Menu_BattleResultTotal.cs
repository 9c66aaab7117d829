/*
 * Builds the battle result screen, fills its labels, experience gauge and judgement badge from a
 * result and the user's before and after states, then brings in each dropped card one at a time.
 * The Awake step caches labels, card locators, judgement objects and one effect prefab per rarity
 * band, so it must run before setup or updateCards. While cards are shown, LateUpdate watches for
 * a press and release on a card and opens an enlarged view of it. The bShowingBigCard_ flag blocks
 * new selections until that view closes. clearCards destroys the card objects and runs before each
 * rebuild and on destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Param.Quest;

public class Menu_BattleResultTotal : Menu_BattleResultBase
{
    public Libs.GetCB OnSelectCard;

    /// <summary>
    /// Each value is an index into labels_, and MAX sizes that array.
    /// </summary>
    enum eLabel
    {
        title = 0,
        name,

        upgrade_pt,
        exp,

        next_lvup_exp,
        next_lvup_exp_caption,

        judgement,

        MAX
    }

    UILabel[] labels_;

    /// <summary>
    /// Filled in order from the children named card1, card2 and so on, so position i is where the
    /// i-th shown drop card is placed.
    /// </summary>
    List<Transform> get_card_rocaters_;
    GameObject[] judges_;

    /// <summary>
    /// Groups the spawned effect object, the card built inside it and the drop record it came from,
    /// so clearCards can destroy the object and drop the references together.
    /// </summary>
    class DropCardData
    {
        public GameObject root;
        public ResultCard card;
        public QuestDropCard drop;
    }
    List<DropCardData> get_cards_;

    /// <summary>
    /// Set on mouse down over a card and read on mouse up, so the enlarged view opens only after a
    /// full press and release.
    /// </summary>
    ResultCard selectCard_;
    /// <summary>
    /// True while an enlarged card is on screen; LateUpdate ignores input while it is set.
    /// </summary>
    bool bShowingBigCard_;

    void OnDestroy()
    {
        clearCards();
    }

    protected virtual void Awake()
    {
        // The label lookups below each rely on a fixed child path under the "window" child.
        labels_ = new UILabel[(int)eLabel.MAX];

        var window = transform;
        window     = window.FindChild("window");
        labels_[(int)eLabel.title]                      = Libs.getChildComponent<UILabel>(window, "area_name");
        labels_[(int)eLabel.name]                       = Libs.getChildComponent<UILabel>(window, "quest_name");
        labels_[(int)eLabel.upgrade_pt]                 = Libs.getChildComponent<UILabel>(window, "point_value");
        labels_[(int)eLabel.exp]                        = Libs.getChildComponent<UILabel>(window, "exp_value");
        labels_[(int)eLabel.next_lvup_exp]              = Libs.getChildComponent<UILabel>(window, "next_value");
        labels_[(int)eLabel.next_lvup_exp_caption]      = Libs.getChildComponent<UILabel>(window, "next");
        labels_[(int)eLabel.judgement]                  = Libs.getChildComponent<UILabel>(window, "Judgement/Judgement");

        get_card_rocaters_ = new List<Transform>();
        var locators = window.FindChild("Locators");
        // The loop stops at the first missing number, so with card1 to card4 present and no card5
        // there are four locators; a gap such as a missing card3 ends the list at two.
        for (int i = 1; ; ++i)
        {
            var card = locators.FindChild("card" + i);
            if (card == null){
                break;
            }
            get_card_rocaters_.Add(card);
        }

        var progress = window.FindChild("Progress Bar");
        next_lvup_exp_gauge_ = Libs.attachComponent<Gauge>(progress.gameObject);
        next_lvup_exp_gauge_.slider.sliderValue = 0.0f;

        var judge = window.FindChild("Judgement");
        // One object per evaluation grade, indexed by the base class's eJudge so that setup can
        // select by result.evaluation.
        judges_ = new GameObject[(int)Menu_BattleResultBase.eJudge.MAX];
        judges_[(int)eJudge.Marvelous] = Libs.getChildGameObject(judge, "01_marvelous");
        judges_[(int)eJudge.Excellent] = Libs.getChildGameObject(judge, "02_excellent");
        judges_[(int)eJudge.Great] = Libs.getChildGameObject(judge, "03_great");
        judges_[(int)eJudge.Good] = Libs.getChildGameObject(judge, "04_good");
        judges_[(int)eJudge.Fine] = Libs.getChildGameObject(judge, "05_fine");
        judges_[(int)eJudge.Nicetry] = Libs.getChildGameObject(judge, "06_nicetry");

        // Every judge badge starts hidden, and setup turns on only the one that matches the
        // result.
        foreach (var o in judges_) {
            Libs.SetActive(o, false);
        }

        // One prefab per eFxCardRare value; getCardRarityToFxCardIdx maps a card rarity to one of
        // these slots.
        fx_card_prefab_ = new GameObject[(int)eFxCardRare.MAX];
        fx_card_prefab_[(int)eFxCardRare.Normal]    = Resources.Load("Prefabs/Effects/2D/FX_Card_01_Normal") as GameObject;
        fx_card_prefab_[(int)eFxCardRare.HighNormal] = Resources.Load("Prefabs/Effects/2D/FX_Card_02_HighNormal") as GameObject;
        fx_card_prefab_[(int)eFxCardRare.Rare]      = Resources.Load("Prefabs/Effects/2D/FX_Card_03_Rare") as GameObject;
        fx_card_prefab_[(int)eFxCardRare.HighRare]  = Resources.Load("Prefabs/Effects/2D/FX_Card_04_HighRare") as GameObject;
        fx_card_prefab_[(int)eFxCardRare.SuperRare] = Resources.Load("Prefabs/Effects/2D/FX_Card_05_SuperRare") as GameObject;
        fx_card_prefab_[(int)eFxCardRare.Legend]    = Resources.Load("Prefabs/Effects/2D/FX_Card_06_Legend") as GameObject;
    }

    /// <summary>
    /// Returns early unless drop cards exist and no enlarged card is showing, so taps do nothing
    /// during the drop animation or while a card is enlarged.
    /// </summary>
    void LateUpdate()
    {
        if (get_cards_ == null) {
            return;
        }
        if (get_cards_.Count <= 0) {
            return;
        }
        if (bShowingBigCard_) {
            return;
        }

        Ray ray = SceneBase.MenuCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        // A press that hits anything without a ResultCard returns at once, so the mouse-up check
        // below is skipped for that frame.
        if (Input.GetMouseButtonDown(0) && Physics.Raycast (ray, out hit, 10000.0f)) {
            var card = hit.collider.gameObject.GetComponent<ResultCard>();
            if (card == null) {
                return;
            }

            selectCard_ = card;
        }
        // The card is cleared right after its coroutine starts, so one release opens exactly one
        // view.
        if (Input.GetMouseButtonUp(0) && selectCard_ != null) {
            StartCoroutine(openCardBigDialog(selectCard_));
            selectCard_ = null;
        }
    }

    /// <summary>
    /// Shows the card's base stats: a level 1 user card whose limit level is taken from the rarity
    /// master for that card's rarity.
    /// </summary>
    IEnumerator openCardBigDialog(ResultCard selectCard)
    {
        var card_data = selectCard.Data;
        var user_dat = new Param.User.UserCard();
        Param.Common.RarityMst rarity_data;
        GP.Instance.getRarity(card_data.rarity, out rarity_data);
        user_dat.lv = 1;
        user_dat.card_id = card_data.card_id;
        user_dat.limit_level = rarity_data.limit_level;

        // Blocks LateUpdate from starting another view until play_pattern2 completes and the menu
        // is closed.
        bShowingBigCard_ = true;

        Singleton<StaticUI>.Instance.openCardBigMenu();
        yield return StartCoroutine(Singleton<StaticUI>.Instance.CardBig.play_pattern2(user_dat));
        Singleton<StaticUI>.Instance.closeCardBigMenu();

        bShowingBigCard_ = false;
        yield break;
    }

    /// <summary>
    /// Creates a large card under this transform and destroys it once Libs.clickCoroutine returns,
    /// with the same input block as openCardBigDialog.
    /// </summary>
    IEnumerator showBigCard(ResultCard card)
    {
        bShowingBigCard_ = true;
        var big_card = Card.create<BasicCard>(card.Data.card_id, transform, ResourcesPath.eCardTexType.Large);

        yield return StartCoroutine(Libs.clickCoroutine());

        Destroy(big_card.gameObject);

        bShowingBigCard_ = false;
        yield break;
    }

    /// <summary>
    /// The retry cost goes into user control code slot 0, which other code reads from the shared
    /// UserCtrlCodeStore.
    /// </summary>
    public void setUseRetryMP(int mp)
    {
        UserCtrlCodeStore.Instance.setUserCtrlCode(0, mp);
    }

    enum eFxCardRare
    {
        Normal = 0,
        HighNormal,
        Rare,
        HighRare,
        SuperRare,
        Legend,
        MAX
    }
    GameObject[] fx_card_prefab_;
    /// <summary>
    /// Runs as a coroutine: it clears old cards, hides the level-up panel, sets labels and the
    /// gauge, plays the evaluation and experience effects, then reveals the drop cards one after
    /// another.
    /// </summary>
    public virtual IEnumerator setup(BattleResultManager.ResultData result, Param.User.User prev, Param.User.User now, Menu_BattleResultLevelup levelUpPanel)
    {
        clearCards();

        level_up_ = levelUpPanel;
        level_up_.gameObject.SetActive(false);

        // The user is at the cap when experience is past the next threshold; for example next_exp
        // 500 and user_exp 520 gives -20, which counts as the limit.
        bool is_limit = (now.next_exp - now.user_exp) < 0;

        // The experience label always starts at 0, and prodExpAdd is handed the label along with
        // result.get_exp.
        const int AddExpView = 0;
        int exp = AddExpView;
        labels_[(int)eLabel.upgrade_pt].text = result.get_upgrade_pt.ToString();
        labels_[(int)eLabel.exp].text = exp.ToString();

        // At the cap the gauge is emptied, the remaining value is blanked, a fixed message
        // replaces the caption and get_exp is zeroed, so prodExpAdd is handed 0 experience.
        if (is_limit) {
            next_lvup_exp_gauge_.slider.sliderValue = 0.0f;
            labels_[(int)eLabel.next_lvup_exp].text = string.Empty;
            result.get_exp = 0;
            labels_[(int)eLabel.next_lvup_exp_caption].text = GP.getMsg (1310100);
        } else {
            // The gauge starts at the value MMath.facter computes from the previous state's three
            // experience fields; the remaining-to-next label is clamped so it never shows a
            // negative number.
            float start_facter = MMath.facter(prev.prev_exp, prev.next_exp, prev.user_exp);
            next_lvup_exp_gauge_.slider.sliderValue = start_facter;
            labels_[(int)eLabel.next_lvup_exp].text = Mathf.Max(now.next_exp - now.user_exp, 0).ToString();
        }

        GameObject judgeObject = null;
        // Only the badge whose index equals result.evaluation is shown; if the value is out of
        // range, all badges are hidden and judgeObject stays null.
        for (int i = 0; i < (int)eJudge.MAX; ++i) {
            if ((int)result.evaluation == i) {
                judgeObject = judges_[i];
            }
            Libs.SetActive(judges_[i], i == (int)result.evaluation);
        }

        // The evaluation effect finishes before the experience count starts, and both finish
        // before any cards appear.
        yield return StartCoroutine(prodEvaluation(judgeObject));

        yield return StartCoroutine(prodExpAdd(labels_[(int)eLabel.exp], result.get_exp, prev, now));

        // Input stays off during the card reveals so that taps cannot start an enlarged view
        // mid-animation.
        Input.enable = false;

        get_cards_ = new List<DropCardData>();
        int idx = 0;
        // Drops beyond the locator count are never shown; with 3 locators and 5 drops, only the
        // first three that resolve appear.
        foreach (var itr in result.drop_cards) {
            if (get_card_rocaters_.Count <= idx) {
                break;
            }
            DropCardData data = createDropCardData(itr, idx);
            // An unknown card id is skipped without advancing idx, so the next drop takes the same
            // locator.
            if (data == null) {
                continue;
            }
            get_cards_.Add(data);

            Sound.Instance.playSE(Sound.eSERoot.SE015);
            // Each card's sound and root animation are played, and the loop waits for that
            // animation to end before it moves to the next drop.
            data.root.animation.Play();
            while (data.root.animation.isPlaying) {
                yield return 0;
            }

            idx++;
        }

        Input.enable = true;
    }

    /// <summary>
    /// Returns null when the card id has no master data; otherwise it places the rarity's effect
    /// prefab at locator idx and builds a small ResultCard under its "Rocater/textures" child.
    /// </summary>
    DropCardData createDropCardData(QuestDropCard data, int idx)
    {
        Param.Card.CardData card_data = null;
        if (!GP.Instance.getCardData(data.card_id, out card_data)) {
            return null;
        }

        // For example, rarity 6 maps to Rare, which instantiates the FX_Card_03_Rare prefab.
        int fx_card_idx = getCardRarityToFxCardIdx(card_data.rarity);
        var obj = Instantiate(fx_card_prefab_[fx_card_idx]) as GameObject;
        Libs.bindTransform(get_card_rocaters_[idx], obj.transform);
        var tex_root = obj.transform.FindChild("Rocater/textures").gameObject;
        ResultCard card = Card.create<ResultCard>(data.card_id, tex_root.transform, ResourcesPath.eCardTexType.Small, card_data.rarity);

        var card_data2 = new DropCardData();
        card_data2.card = card;
        card_data2.drop = data;
        card_data2.root = obj;

        return card_data2;
    }
    /// <summary>
    /// Covers rarities 0 to 12, two per effect band above the lowest; any other value is outside
    /// the table and indexing it throws.
    /// </summary>
    int getCardRarityToFxCardIdx(int rarity)
    {
        int[] TABLE = {
            0, //0
            0, //1
            0, //2
            (int)eFxCardRare.HighNormal,    //3
            (int)eFxCardRare.HighNormal,    //4
            (int)eFxCardRare.Rare,          //5
            (int)eFxCardRare.Rare,          //6
            (int)eFxCardRare.HighRare,      //7
            (int)eFxCardRare.HighRare,      //8
            (int)eFxCardRare.SuperRare,     //9
            (int)eFxCardRare.SuperRare,     //10
            (int)eFxCardRare.Legend,        //11
            (int)eFxCardRare.Legend,        //12
        };
        return TABLE[rarity];
    }

    /// <summary>
    /// Rebuilds the drop cards in their final state with no animation: animations are skipped and
    /// particle objects removed. As in setup, drops beyond the last locator are not shown.
    /// </summary>
    public void updateCards(List<QuestDropCard> drop_cards)
    {
        // Old cards are destroyed first, so calling this again replaces the set instead of
        // stacking a second one.
        clearCards();

        get_cards_ = new List<DropCardData>();
        int idx = 0;
        foreach (var itr in drop_cards) {
            if (get_card_rocaters_.Count <= idx) {
                break;
            }
            DropCardData data = createDropCardData(itr, idx);
            if (data == null) {
                continue;
            }

            get_cards_.Add(data);

            // Animations jump to their end state, so the cards appear already revealed.
            Libs.skipAnimationAllChild(data.root);

            // Particle objects are destroyed outright, including inactive ones, because the true
            // argument makes GetComponentsInChildren include them.
            var particles = data.root.GetComponentsInChildren<ParticleSystem>(true);
            if (particles != null) {
                for (int i=0; i<particles.Length; ++i) {
                    Destroy(particles[i].gameObject);
                }
            }

            idx++;
        }
    }
    /// <summary>
    /// Nulls each entry's references before clearing the list and then nulls the list, which makes
    /// LateUpdate return early until setup or updateCards builds a new one.
    /// </summary>
    void clearCards()
    {
        if (get_cards_ != null) {
            foreach (var itr in get_cards_) {
                Destroy(itr.root);
                itr.root = null;
                itr.drop = null;
                itr.card = null;
            }
            get_cards_.Clear();
        }
        get_cards_ = null;
    }
}
