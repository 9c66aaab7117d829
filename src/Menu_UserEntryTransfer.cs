/*
 * Collects a name and a password through two inputs and reports OK or Back clicks. Awake looks up
 * the inputs and buttons under fixed child paths and sends all button clicks to onClickCB.
 * onClickCB passes the matching eBtn index to OnClickCB. The owner reads the entered values with
 * getInputData.
 */
using UnityEngine;

public class Menu_UserEntryTransfer : MonoBehaviour
{
    enum eInput
    {
        Name,
        Pass,

        MAX,
    }

    public enum eBtn
    {
        OK,
        Back,

        MAX,
    };

    public Libs.SelectCB OnClickCB;

    void Awake()
    {
        Transform myTra = transform;

        Transform windowTra = myTra.FindChild("window");
        Transform buttonsTra = windowTra.FindChild("buttons");

        inputs_ = new UIInput[(int)eInput.MAX];
        inputs_[(int)eInput.Name] = Libs.getChildComponent<UIInput>(windowTra, "name/Input_name");
        inputs_[(int)eInput.Pass] = Libs.getChildComponent<UIInput>(windowTra, "password/Input_name");
        buttons_ = new UIButton[(int)eBtn.MAX];
        buttons_[(int)eBtn.OK] = Libs.getChildComponent<UIButton>(buttonsTra, "BTN_decide");
        buttons_[(int)eBtn.Back] = Libs.getChildComponent<UIButton>(buttonsTra, "BTN_return");

        NGUILibs.registerButtonAllMsgNGUI(buttons_, gameObject, "onClickCB", UIButtonMessage.Trigger.OnClick);// OnClick  OnPress
    }

    public void setup()
    {
    }

    public void getInputData(ref string name, ref string pass)
    {
        // Both values come from the inputs' labels and overwrite whatever the caller passed in
        // through ref.
        name = inputs_[(int)eInput.Name].label.text;
        pass = inputs_[(int)eInput.Pass].label.text;
    }

    void onClickCB(GameObject obj)
    {
        if (OnClickCB == null)
            return;

        if (buttons_ == null)
            return;

        // Index i equals the eBtn value, so OK reports 0 and Back reports 1. Null slots are
        // skipped, and a click on any other object reports nothing.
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
    UIInput[] inputs_;
}
