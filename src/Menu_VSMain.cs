/*
 * Runs the versus intro before a battle. Awake gathers each side's HP and SP gauges, level, name,
 * faction icon, leader textures and leader skill labels, plus seven tweeners, and disables every
 * tweener so nothing animates early. The play coroutine fills the player side from the battle
 * setup deck and the enemy side from deck 0. It then enables the tweeners on active objects, plays
 * one sound effect and yields until each of those tweeners has turned itself off. Callers yield on
 * play to wait for the intro to end.
 */
using UnityEngine;
using System.Collections;

public class Menu_VSMain : MonoBehaviour
{
    /// <summary>
    /// Holds the widgets for one side, so play fills the player and the enemy through the same
    /// fields.
    /// </summary>
    class UIData
    {
        public UITexture Leader;
        public UITexture Cut;
        public UISprite FactionIcon;
        public GaugeData HPGauge;
        public GaugeData SPGauge;
        public UILabel Level;
        public UILabel Name;
        public Transform LeaderSkillRoot;
        public UILabel LeaderSkillName;
        public UILabel LeaderSkillDetail;
    }

    /// <summary>
    /// Pairs a Gauge component attached to the named child with that child's value label.
    /// </summary>
    class GaugeData
    {
        public GaugeData(Transform root, string gauge_name)
        {
            GameObject obj = Libs.getChildGameObject(root, gauge_name);
            Transform tra = obj.transform;

            gauge = Libs.attachComponent<Gauge>(obj);

            label = Libs.getChildComponent<UILabel>(tra, "value_Label");
        }

        public void init(int now_v, int max_v)
        {
            // The gauge animation is started on CoroutinePlayer.Instance rather than on this
            // MonoBehaviour. The label shows current over max, for example 80/120.
            CoroutinePlayer.Instance.StartCoroutine(gauge.play(MMath.facter(0, max_v, now_v), 0));
            label.text = now_v + "/" + max_v;
        }

        public Gauge gauge;
        public UILabel label;
    }

    // Use this for initialization
    void Awake()
    {
        Transform myTra = transform;

        Transform pInfo = myTra.FindChild("player_info");
        Transform eInfo = myTra.FindChild("enemy_info");

        Transform pCard = myTra.FindChild("player_card");
        Transform eCard = myTra.FindChild("enemy_card");

        Transform pLeader = pCard.FindChild("Leader_skill");
        Transform eLeader = eCard.FindChild("Leader_skill");

        playerUI_ = new UIData();
        enemyUI_ = new UIData();

        playerUI_.HPGauge = new GaugeData(pInfo, "MyHPGauge");
        playerUI_.SPGauge = new GaugeData(pInfo, "MySPGauge");
        playerUI_.Level = Libs.getChildComponent<UILabel>(pInfo, "playerlevelnum");
        playerUI_.Name = Libs.getChildComponent<UILabel>(pInfo, "playername");
        playerUI_.FactionIcon = Libs.getChildComponent<UISprite>(pInfo, "Myfaction");

		player_number_ = Libs.getChildComponent<UILabel>(pInfo, "MyNumber/Number");

        enemyUI_.HPGauge = new GaugeData(eInfo, "EnemyHPGauge");
        enemyUI_.SPGauge = new GaugeData(eInfo, "enemySPGauge");
        enemyUI_.Level = Libs.getChildComponent<UILabel>(eInfo, "Enemylevelnum");
        enemyUI_.Name = Libs.getChildComponent<UILabel>(eInfo, "Enemyname");
        enemyUI_.FactionIcon = Libs.getChildComponent<UISprite>(eInfo, "Enemyfaction");

        playerUI_.Leader = Libs.getChildComponent<UITexture>(pCard, "player_leadercard");
        playerUI_.Cut = Libs.getChildComponent<UITexture>(pCard, "player_leadercut");

        enemyUI_.Leader = Libs.getChildComponent<UITexture>(eCard, "enemy_leadercard");
        enemyUI_.Cut = Libs.getChildComponent<UITexture>(eCard, "enemy_leadercut");

        playerUI_.LeaderSkillRoot = pLeader;
        playerUI_.LeaderSkillName = Libs.getChildComponent<UILabel>(pLeader, "Labe01");
        playerUI_.LeaderSkillDetail = Libs.getChildComponent<UILabel>(pLeader, "Labe02");
        enemyUI_.LeaderSkillRoot = eLeader;
        enemyUI_.LeaderSkillName = Libs.getChildComponent<UILabel>(eLeader, "Labe01");
        enemyUI_.LeaderSkillDetail = Libs.getChildComponent<UILabel>(eLeader, "Labe02");

        // The fixed order is player card, player info, enemy card, enemy info, player and enemy
        // leader skill roots, then scroll_bg. Disabling them here keeps them from updating until
        // play enables them.
        tweeners_ = new UITweener[7];
        tweeners_[0] = pCard.GetComponent<UITweener>();
        tweeners_[1] = pInfo.GetComponent<UITweener>();
        tweeners_[2] = eCard.GetComponent<UITweener>();
        tweeners_[3] = eInfo.GetComponent<UITweener>();
        tweeners_[4] = pLeader.GetComponent<UITweener>();
        tweeners_[5] = eLeader.GetComponent<UITweener>();
        tweeners_[6] = Libs.getChildComponent<UITweener>(myTra, "scroll_bg");
		foreach (UITweener itr in tweeners_)
		{
			itr.enabled = false;
		}
    }

    public IEnumerator play(BattleCharacterBase player_user, BattleCharacterBase enemy_user)
    {
        Param.User.User player = player_user.Param;
        Param.User.User enemy = enemy_user.Param;

		// The player's leader and SP come from the deck type in BattleManager.BattleSetupParam,
		// while the enemy below always uses deck 0.
		Param.User.UserCard user_card = player.getDeckLeaderCard(BattleManager.BattleSetupParam.user_deck_type);

        int l_id = user_card.card_id;
        int sp = GP.Instance.getDeckSP(player, BattleManager.BattleSetupParam.user_deck_type);

        Param.Card.CardData dat = null;
        GP.Instance.getCardData(l_id, out dat);

        playerUI_.HPGauge.init(player.now_hp, player.user_hp_max);
        // Both SP gauges start full, because current and max are both the deck SP.
        playerUI_.SPGauge.init(sp, sp);
        playerUI_.Level.text = player.user_level.ToString();
        playerUI_.Name.text = player.user_name;
        GP.Instance.setMenuFactionSpriteIcon((Param.Common.eFaction)player.user_faction, playerUI_.FactionIcon);
		player_number_.text = Menu_BattleMain.genSelectNumberText(BattleManager.BattleSetupParam.player_numbers);

        playerUI_.Leader.mainTexture = GP.Instance.loadCardTexture(ResourcesPath.eCardTexType.Large, l_id);
        // Resets the UV rect to the whole texture after the new card texture is assigned.
        playerUI_.Leader.uvRect = new Rect(0, 0, 1, 1);
        setLeaderSkillText(playerUI_, dat, user_card);

        // user_card, l_id, sp and dat are reused for the enemy, so everything on the player side
        // has to be read before this point.
        user_card = enemy.getDeckLeaderCard(0);
        l_id = user_card.card_id;
        sp = GP.Instance.getDeckSP(enemy, 0);
        GP.Instance.getCardData(l_id, out dat);

        enemyUI_.HPGauge.init(enemy.now_hp, enemy.user_hp_max);
        enemyUI_.SPGauge.init(sp, sp);
        enemyUI_.Level.text = enemy.user_level.ToString();
        enemyUI_.Name.text = enemy.user_name;
        GP.Instance.setMenuFactionSpriteIcon((Param.Common.eFaction)enemy.user_faction, enemyUI_.FactionIcon);

        enemyUI_.Leader.mainTexture = GP.Instance.loadCardTexture(ResourcesPath.eCardTexType.Large, l_id);
        enemyUI_.Leader.uvRect = new Rect(0, 0, 1, 1);
        setLeaderSkillText(enemyUI_, dat, user_card);

        foreach (UITweener itr in tweeners_)
        {
            // Tweeners on inactive objects are neither started here nor waited on below, because
            // both loops use the same active check.
            if (!Libs.GetActive(itr.gameObject))
                continue;

            itr.enabled = true;
        }

        Sound.Instance.playSE(Sound.eSERoot.SE009);
        foreach (UITweener itr in tweeners_)
        {
            if (!Libs.GetActive(itr.gameObject))
                continue;

            // Waits one frame at a time until this tweener's enabled flag turns false. Since all
            // of them started together, the whole wait lasts about as long as the longest tweener.
            while (itr.enabled)
            {
                yield return null;
            }
        }
    }

    void setLeaderSkillText(UIData ui, Param.Card.CardData cardData, Param.User.UserCard user_card)
    {
        // Each label gets a heading message and a line break, followed by the leader skill name or
        // description that GP returns for this user card.
        string skill_name = GP.getMsg(1200009) + "\n";
        string skill_text = GP.getMsg(1200010) + "\n";
		
		ui.LeaderSkillName.text = skill_name + GP.Instance.getLeaderSkillNameOfBattle(user_card);
        ui.LeaderSkillDetail.text = skill_text + GP.Instance.getLeaderSkillInfoOfBattle(user_card);
    }

	UILabel player_number_;
    UITweener[] tweeners_;

    UIData playerUI_;
    UIData enemyUI_;
}
