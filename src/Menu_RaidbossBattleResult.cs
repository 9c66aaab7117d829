/*
 * Extends the total battle result screen with three raid point objects that are hidden both on
 * load and before each result setup, after which the base setup runs unchanged.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Param.Quest;


public class Menu_RaidbossBattleResult : Menu_BattleResultTotal
{
    UILabel raidboss_point_;
    GameObject[] points_;


    protected override void Awake ()
    {
        base.Awake();

        var window = transform.FindChild("window");
        raidboss_point_ = Libs.getChildComponent<UILabel>(window, "raidpoint_value");

        // Holds the raid point label, its background and its value, all switched together.
        points_ = new GameObject[3];
        points_[0] = Libs.getChildGameObject(window, "raidpoint");
        points_[1] = Libs.getChildGameObject(window, "raidpoint_bg");
        points_[2] = Libs.getChildGameObject(window, "raidpoint_value");

        foreach (var itr in points_) {
            Libs.SetActive(itr, false);
        }
    }

    public override IEnumerator setup(BattleResultManager.ResultData result, Param.User.User prev, Param.User.User now, Menu_BattleResultLevelup lvup)
    {
        // Hidden again here so a reused screen does not keep them visible from an earlier result.
        foreach (var itr in points_) {
            Libs.SetActive(itr, false);
        }

        yield return StartCoroutine(base.setup(result, prev, now, lvup));

        yield break;
    }
}
