/*
 * A dialog with a single close button. setup fills the title and body labels and clears IsTouch. A
 * click on the close button runs OnTouchCB if it is set and then raises IsTouch.
 */
using UnityEngine;

public class Menu_DialogNoButton : MonoBehaviour {

  public enum Btn {
    Close = 0,
    MAX,
  };


  // ------------------------------------------------
  // variable
  // ------------------------------------------------
  public Libs.CB OnTouchCB = null;
  /// <summary>
  /// Lets code that does not use the callback poll for a click; only setup resets it.
  /// </summary>
  public bool    IsTouch   = false;
  UILabel    text_  = null;
  UILabel    title_ = null;
  UIButton[] buttons_ = null;


  // ------------------------------------------------
  // function
  // ------------------------------------------------
  void Awake() {
    var t = transform;

    buttons_ = new UIButton[(int)Btn.MAX];
    // There is only one slot, so any click registered here comes from the close button, and
    // onTouch does not inspect obj.
    buttons_[(int)Btn.Close] = Libs.getChildComponent<UIButton>(t, "BTN_close");
    foreach (var i in buttons_) {
        if (i) {
          NGUILibs.registerButtonMsgNGUI(i.gameObject, gameObject, "onTouch", UIButtonMessage.Trigger.OnClick);
      }
    }

    text_  = Libs.getChildComponent<UILabel>(t, "text");
    title_ = Libs.getChildComponent<UILabel>(t, "head");

  }

  /// <summary>
  /// 設定
  /// </summary>
  /// <param name="title">タイトル</param>
  /// <param name="text">テキスト</param>
  public void setup(string title, string text) {
    IsTouch = false;
    if (title_ != null) {
      title_.text = title;
    }
    if (text_ != null) {
      text_.text = text;
    }
  }

  void onTouch(GameObject obj) {
    if (OnTouchCB != null) {
        OnTouchCB.Invoke();
    }
    IsTouch = true;
  }
}
