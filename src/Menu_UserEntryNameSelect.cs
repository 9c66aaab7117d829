/*
 * Wires up a name-entry window. Awake finds the name input and the OK and Transfer buttons under
 * fixed child paths, sends the input's submit message to OnSubmit and sends all button clicks to
 * onClickCB. onClickCB turns the clicked object into an eBtn index for the OnClickCB delegate. The
 * owner reads the entered name afterwards with getName.
 */
using UnityEngine;
using Param.Common;
using Ionic.Zlib;

public class Menu_UserEntryNameSelect : MonoBehaviour
{
    public enum eBtn
    {
        OK,
        Transfer,

        MAX,
    };

    public Libs.SelectCB OnClickCB;

    void Awake()
    {
        Transform myTra = transform;

        Transform windowTra = myTra.FindChild("window");
        Transform nameTra = windowTra.FindChild("name");

        input_ = Libs.getChildComponent<UIInput>(nameTra, "Input_name");
        input_.eventReceiver = gameObject;
        input_.functionName = "OnSubmit";
        // The array is sized by eBtn.MAX, so each enum value is its own slot, and onClickCB relies
        // on that to report OK as 0 and Transfer as 1.
        buttons_ = new UIButton[(int)eBtn.MAX];
        buttons_[(int)eBtn.OK] = Libs.getChildComponent<UIButton>(nameTra, "BTN_decide");
        buttons_[(int)eBtn.Transfer] = Libs.getChildComponent<UIButton>(windowTra, "transfer/BTN_transfer");

        NGUILibs.registerButtonAllMsgNGUI(buttons_, gameObject, "onClickCB", UIButtonMessage.Trigger.OnClick);// OnClick  OnPress
    }

    void OnSubmit(string inputString)
    {
        // The result of GP.Instance.stringToBadLanguage, not the raw submitted string, becomes the
        // input's text.
        input_.text = GP.Instance.stringToBadLanguage(inputString);
    }

    public string getName()
    {
        return input_.label.text;
    }

    void onClickCB(GameObject obj)
    {
        if (OnClickCB == null)
            return;

        if (buttons_ == null)
            return;

        // A click on an object that matches no registered button reports nothing, and null slots
        // are skipped.
        for (int i = 0; i < (int)eBtn.MAX; ++i)
        {
            if (buttons_[i] == null)
                continue;

            if (buttons_[i].gameObject == obj)
            {
                OnClickCB(i);
                break;
            }

        }

    }

    UIButton[] buttons_;
    UIInput input_;
}
