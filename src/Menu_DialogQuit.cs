/*
 * A yes/no dialog that works like the choice dialog but is opened by a coroutine. open fills the
 * title, body and two button labels, then waits for the child Fade's startFadeOut coroutine to
 * finish. Awake finds the buttons, labels and Fade child by name and registers each button it
 * finds to send onTouch here. Clicks are reported through OnTouchCB as a Btn index or as 0 or 1,
 * depending on IsAllCB.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Menu_DialogQuit : MonoBehaviour {
    public enum Btn {
        OK = 0,
        Cancel,
        Cancel2,
        MAX,
    };


    // ------------------------------------------------
    // variable
    // ------------------------------------------------
    /// <summary>
    /// 選択したボタンのIndexを返却
    /// </summary>
    public Libs.SelectCB OnTouchCB = null;
    public bool IsAllCB = false;
    UILabel text_ = null;
    UILabel title_ = null;
    UIButton[] buttons_ = null;

    UILabel ok_text_ = null;
    UILabel ng_text_ = null;
    /// <summary>
    /// Looked up in Awake and used by open without a check, so open needs the Fade child to exist.
    /// </summary>
    private Fade fade_;

    // ------------------------------------------------
    // function
    // ------------------------------------------------
    void Awake() {
        var t = transform;

        buttons_ = new UIButton[(int)Btn.MAX];
        buttons_[(int)Btn.OK] = Libs.getChildComponent<UIButton>(t, "Button_ok");
        buttons_[(int)Btn.Cancel] = Libs.getChildComponent<UIButton>(t, "Button_cancel");
        // Unlike the choice dialog, BTN_close gets no label lookup, so open never changes its
        // text.
        buttons_[(int)Btn.Cancel2] = Libs.getChildComponent<UIButton>(t, "BTN_close");
        fade_ = Libs.getChildComponent<Fade>(t, "Fade");
        foreach (var i in buttons_) {
            if (i) {
                NGUILibs.registerButtonMsgNGUI(i.gameObject, gameObject, "onTouch", UIButtonMessage.Trigger.OnClick);
            }
        }

        if (buttons_[(int)Btn.OK] != null) {
            ok_text_ = buttons_[(int)Btn.OK].GetComponentInChildren<UILabel>();
        }
        if (buttons_[(int)Btn.Cancel] != null) {
            ng_text_ = buttons_[(int)Btn.Cancel].GetComponentInChildren<UILabel>();
        }

        text_ = Libs.getChildComponent<UILabel>(t, "text");
        title_ = Libs.getChildComponent<UILabel>(t, "head");

    }

    /// <summary>
    /// 設定
    /// </summary>
    /// <param name="title">タイトル</param>
    /// <param name="text">テキスト</param>
    /// <param name="ok_btn">OKボタンテキスト</param>
    /// <param name="ng_btn">NGボタンテキスト</param>
    public IEnumerator open(string title, string text, string ok_btn, string ng_btn) {
        if (title_ != null) {
            title_.text = title;
        }
        if (text_ != null) {
            text_.text = text;
        }
        if (ok_text_ != null) {
            ok_text_.text = ok_btn;
        }
        if (ng_text_ != null) {
            ng_text_.text = ng_btn;
        }
        // Callers that yield on open resume only after this fade coroutine completes.
        yield return StartCoroutine(fade_.startFadeOut());

    }

    void onTouch(GameObject obj) {
        if (OnTouchCB != null) {
            for (int i = 0; i < (int)Btn.MAX; i++) {
                if (buttons_[i] != null && buttons_[i].gameObject == obj) {
                    // With IsAllCB set, the loop keeps going after the callback instead of
                    // returning, and the callback gets 0, 1 or 2.
                    if (IsAllCB == true) {
                        OnTouchCB(i);
                    } else {
                        switch ((Btn)i) {
                            case Btn.OK:
                                OnTouchCB(0);
                                return;
                            // Both cancel-type buttons map to 1, so a caller without IsAllCB
                            // cannot tell them apart.
                            case Btn.Cancel:
                            case Btn.Cancel2:
                                OnTouchCB(1);
                                return;
                        }
                    }
                }
            }
        }
    }
}
