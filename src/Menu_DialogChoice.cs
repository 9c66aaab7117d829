/*
 * A dialog with up to three buttons (OK, Cancel and a close button). setup fills in its labels,
 * and its clicks are routed back through OnTouchCB. Awake looks up the child buttons and labels by
 * name and registers each button it finds to send onTouch to this object, so setup must run after
 * Awake. Any child may be missing, and each step checks for null first.
 */
using UnityEngine;

public class Menu_DialogChoice : MonoBehaviour {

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
  /// <summary>
  /// When true, onTouch passes the raw Btn index (0 to 2). When false, Cancel and the close button
  /// both report 1.
  /// </summary>
  public bool IsAllCB = false;
  UILabel    text_  = null;
  UILabel    title_ = null;
  UIButton[] buttons_ = null;

  UILabel ok_text_ = null;
  UILabel ng_text_ = null;
  UILabel close_text_ = null;


  // ------------------------------------------------
  // function
  // ------------------------------------------------
  void Awake() {
    var t = transform;

    // Indexed by Btn. Slots stay null for buttons absent from the prefab, and every later access
    // checks for that.
    buttons_ = new UIButton[(int)Btn.MAX];
    buttons_[(int)Btn.OK]     = Libs.getChildComponent<UIButton>(t, "Button_ok");
    buttons_[(int)Btn.Cancel] = Libs.getChildComponent<UIButton>(t, "Button_cancel");
    buttons_[(int)Btn.Cancel2] = Libs.getChildComponent<UIButton>(t, "BTN_close");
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
    if (buttons_[(int)Btn.Cancel2] != null) {
        close_text_ = buttons_[(int)Btn.Cancel2].GetComponentInChildren<UILabel>();
    }

    text_  = Libs.getChildComponent<UILabel>(t, "text");
    title_ = Libs.getChildComponent<UILabel>(t, "head");
  }

  /// <summary>
  /// 設定
  /// </summary>
  /// <param name="title">タイトル</param>
  /// <param name="text">テキスト</param>
  /// <param name="ok_btn">OKボタンテキスト</param>
  /// <param name="ng_btn">NGボタンテキスト</param>
  public void setup(string title, string text, string ok_btn, string ng_btn) {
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
    // This fallback only affects the close button's label below; the Cancel label has already been
    // given the empty string.
    if (ng_btn == string.Empty) {
      ng_btn = GP.getMsg(301);
    }
    if (close_text_ != null) {
        // The close button's label depends only on whether an OK button exists, not on whether
        // Cancel exists.
        if (buttons_[(int)Btn.OK] != null) { // 両方のボタンがある場合
            close_text_.text = ng_btn;
        } else { // OKしかない
            close_text_.text = ok_btn;
        }
    }

  }

  void onTouch(GameObject obj) {
    if (OnTouchCB != null) {
      for (int i=0; i<(int)Btn.MAX; i++) {
        // Example: tapping BTN_close gives i = 2, so the callback receives 2 with IsAllCB set, or
        // 1 without it.
        if (buttons_[i] != null && buttons_[i].gameObject == obj) {
          if (IsAllCB == true) {
            OnTouchCB(i);
          }
          else {
            switch ((Btn)i) {
            case Btn.OK:
              OnTouchCB(0);
              return;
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
