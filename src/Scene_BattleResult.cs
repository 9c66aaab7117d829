/*
 * Loads the battle result scene. load creates the manager object, registers the panel prefabs and
 * runs the manager's setup; end shuts the manager down and destroys its object. Panels must be
 * registered before setup, because setup activates Back and the Main state then activates the
 * rest. The Total prefab is chosen by the same raid-boss area flag that the manager uses to choose
 * its component.
 */
using UnityEngine;
using System.Collections;

public class Scene_BattleResult : SceneBase {
    protected override IEnumerator load() {

        GameObject obj = new GameObject("result_mng");
        Libs.attachComponent<BattleResultManager>(obj);

        // Prefabs are only registered here; they are shown later by setActivePanel.
        Singleton<BattleResultManager>.Instance.setPanel((int)BattleResultManager.ePanel.Back, Resources.Load("Prefabs/NGUI/Panel/result/Panel_result_back") as GameObject);
        Singleton<BattleResultManager>.Instance.setPanel((int)BattleResultManager.ePanel.GotoSelect, Resources.Load("Prefabs/NGUI/Panel/result/Panel_result_popup") as GameObject);
		Singleton<BattleResultManager>.Instance.setPanel((int)BattleResultManager.ePanel.LevelUP, Resources.Load("Prefabs/NGUI/Panel/result/Panel_result_LevelUP") as GameObject);
		Singleton<BattleResultManager>.Instance.setPanel((int)BattleResultManager.ePanel.CardDetail, Resources.Load("Prefabs/NGUI/Panel/Summons/Panel_Summon_ResultDetail") as GameObject);

        // attachPanelComponent checks the same flag, so the raid prefab always gets the raid
        // result component.
        if (GP.Instance.BattleResult.is_raidboss_area)
        {
            Singleton<BattleResultManager>.Instance.setPanel((int)BattleResultManager.ePanel.Total, Resources.Load("Prefabs/NGUI/Panel/raidboss/Panel_result_raid") as GameObject);
        }
        else
        {
            Singleton<BattleResultManager>.Instance.setPanel((int)BattleResultManager.ePanel.Total, Resources.Load("Prefabs/NGUI/Panel/result/Panel_result_total") as GameObject);
        }

        // The result state opens these panels only through its raid-boss detail callbacks, which
        // it runs only when IsLastBattleRaidboss is true.
        if (BattleManager.IsLastBattleRaidboss)
        {
            Singleton<BattleResultManager>.Instance.setPanel((int)BattleResultManager.ePanel.Raidboss_CardDetail, Resources.Load("Prefabs/NGUI/Panel/raidboss/Panel_raidboss_carddetail") as GameObject);
            Singleton<BattleResultManager>.Instance.setPanel((int)BattleResultManager.ePanel.Raidboss_ItemDetail, Resources.Load("Prefabs/NGUI/Panel/raidboss/Panel_raidboss_itemdetail") as GameObject);
        }

        yield return StartCoroutine(Singleton<BattleResultManager>.Instance.setup());

        yield return null;
    }

    protected override IEnumerator end() {
        // The null check lets end run even if load never created the manager; end is called on the
        // manager before its object is destroyed.
        if (Singleton<BattleResultManager>.Instance != null) {
            Singleton<BattleResultManager>.Instance.end();
            GameObject.Destroy(Singleton<BattleResultManager>.Instance.gameObject);
        }

        yield return null;
    }

    protected override void start() {
    }

    protected override IEnumerator execute() {
        yield break;
    }
}
