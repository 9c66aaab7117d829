/*
 * Builds the battle-mode selection menu: Awake maps each list item to a numbered slot under
 * "BattleSelect/Grid", other code places item objects in those slots with attachItem, and setup
 * then finds the buttons inside them. A click is mapped back to its eBtn index and passed to
 * OnClickCB, so setup must run after the items are attached, or no buttons are registered.
 */
using System.Collections.Generic;

using UnityEngine;

using Param.Day;

public class Menu_BattleSelectTop : MonoBehaviour
{
    public enum eBtn
    {
        Coliseum,
        ColiseumReward,
        FreeBattle,

        MAX
    }
    public enum eListItem
    {
        Coliseum,
        FreeBattle,

        MAX
    }
    public Libs.SelectCB OnClickCB;

    UIButton[] buttons_;
    /// <summary>
    /// Filled in Awake from the grid children "01" and "02", in eListItem order.
    /// </summary>
    Dictionary<eListItem, GameObject> listDict_ = new Dictionary<eListItem, GameObject>();

    /// <summary>
    /// Entries never found by setup stay null and are skipped.
    /// </summary>
    public void isAllBtnEnable(bool isEnable)
    {
        foreach (var btn in buttons_)
        {
            if (btn != null)
            {
                btn.isEnabled = isEnable;
            }
        }
    }

    void Awake()
    {
        var root = transform;
        buttons_ = new UIButton[(int)eBtn.MAX];
        GameObject bsbList = Libs.getChildGameObject(root, "BattleSelect/Grid");

        for (int i = 0; i < (int)eListItem.MAX; ++i)
        {
            // Item i takes the child named by i + 1 with two digits, so Coliseum maps to "01" and
            // FreeBattle to "02".
            listDict_.Add((eListItem)i, Libs.getChildGameObject(bsbList.transform, (i + 1).ToString("00")));
        }
    }

    /// <summary>
    /// Parents the object under its slot and removes any UIPanel on it, so the item renders within
    /// the menu rather than as its own panel.
    /// </summary>
    public void attachItem(eListItem item, GameObject obj)
    {
        Libs.bindTransform(listDict_[item].transform, obj.transform);

        var uiPanel = obj.GetComponent<UIPanel>();
        if (uiPanel)
        { 
            GameObject.Destroy(uiPanel);
        }
    }

    /// <summary>
    /// Only the first child of each slot is examined; an empty slot is skipped, and its buttons
    /// stay null.
    /// </summary>
    public void setup(DayMst day)
    {
        for (int i = 0; i < (int)eListItem.MAX; i++)
        {
            GameObject sel = null;
            if (listDict_[(eListItem)i].transform.childCount > 0)
            {
                sel = listDict_[(eListItem)i].transform.GetChild(0).gameObject;
            }
            else
            {
                continue;
            }
            
            // Any slot holding a ColiseumPartsRoot is checked, but only the Leag_1 type fills the
            // Coliseum and ColiseumReward buttons; other types leave them null.
            var coliseumRoot = sel.GetComponent<ColiseumPartsRoot>();
            if (coliseumRoot != null)
            {
                var btn = sel.GetComponent<UIButton>();
                var sub = Libs.getChildComponent<UIButton>(sel.transform, "01_Coliseum/Button_confirm");

                Param.Common.eColiseumType type = (Param.Common.eColiseumType)coliseumRoot.ColiseumTypeID;
                switch (type)
                {
                    case Param.Common.eColiseumType.Leag_1:
                        buttons_[(int)eBtn.Coliseum] = btn;
                        buttons_[(int)eBtn.ColiseumReward] = sub;
                        break;
                    default:
                        break;
                }
            }

            var startButton = sel.GetComponent<UIButton>();
            switch ((eListItem)i)
            {
                case eListItem.FreeBattle:
                    if (startButton != null)
                    {
                        buttons_[(int)eBtn.FreeBattle] = startButton;

                        // The daily bonus object starts hidden; if both day effects are active,
                        // setup runs twice and the FreeBattleExp call comes last.
                        var daily_effect = Libs.attachComponent<Menu_DayEffect>(startButton.transform.FindChild("daily_bonus").gameObject);
                        if (daily_effect != null)
                        {
                            Libs.SetActive(daily_effect.gameObject, false);
                            if (GP.Instance.isDayEffect(Param.Common.eDayEffect.FreeBattleEther))
                            {
                                daily_effect.setup(GP.Instance.getDayEffect(Param.Common.eDayEffect.FreeBattleEther));
                            }
                            if (GP.Instance.isDayEffect(Param.Common.eDayEffect.FreeBattleExp))
                            {
                                daily_effect.setup(GP.Instance.getDayEffect(Param.Common.eDayEffect.FreeBattleExp));
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        // Registers the whole array, null slots included, so each found button sends onClickButton
        // to this object.
        NGUILibs.registerButtonAllMsgNGUI(buttons_, gameObject, "onClickButton");
    }
    /// <summary>
    /// Compares the clicked object with each stored button and passes the first match's eBtn index
    /// to OnClickCB; clicks with no callback, or on no stored button, are ignored.
    /// </summary>
    void onClickButton(GameObject obj)
    {
        if (OnClickCB == null) {
            return;
        }
        for (int i=0; i<(int)eBtn.MAX; ++i)
        {
            var btn = buttons_[i];

            if (btn == null) {
                continue;
            }
            if (btn.gameObject == obj)
            {
                OnClickCB(i);
                return;
            }
        }
    }
}
