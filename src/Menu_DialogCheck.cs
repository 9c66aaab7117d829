/*
 * A one-button message dialog: setup fills the title, body and button text. A press on BTN_close
 * invokes OnTouchCB and sets IsTouch, which setup clears again.
 */
using UnityEngine;

public class Menu_DialogCheck : MonoBehaviour {
	
	public Libs.CB OnTouchCB;
	
	/* public Param*/
	public bool IsTouch;
	
	private UILabel text_;
	private UILabel title_;
	private UIButton[] buttons_;
	
	private UILabel ok_text_; 
	/* 定数宣言*/
	public enum Btn
	{
		OK,
		MAX,
	};
	
	
	void Awake()
	{
		Transform trans = transform;
		buttons_ = new UIButton[(int)Btn.MAX];
		buttons_[0] = Libs.getChildComponent<UIButton>(trans,"BTN_close");
		foreach(UIButton button in buttons_){
			if(button){
				NGUILibs.registerButtonMsgNGUI(button.gameObject,gameObject,"onTouch",UIButtonMessage.Trigger.OnClick);
			}
		}
		ok_text_ = buttons_[(int)Btn.OK].GetComponentInChildren<UILabel>();
		text_ = Libs.getChildComponent<UILabel>(trans,"text");
		title_ = Libs.getChildComponent<UILabel>(trans,"head");
		
	}
	public void setup(string title,string text,string ok_btn)
	{
		IsTouch = false;
		if(title_ != null)
		{
			title_.text = title;
		}
		if(text_ != null)
		{
			text_.text = text;
		}
		if(ok_text_ != null)
		{
			// An empty button label falls back to message 300.
			if(ok_btn == string.Empty)
			{
				ok_btn = GP.getMsg(300);
			}
			ok_text_.text = ok_btn;
		}
	}
	/// <summary>
	/// IsTouch is set after the callback, so pollers see it only once the callback has returned.
	/// </summary>
	void onTouch(UnityEngine.GameObject obj)
	{
		if(OnTouchCB != null)
		{
			OnTouchCB();
		}
		IsTouch = true;
		
	}
}
