/*
 * Two-button selector. Awake binds BTN_item and BTN_invite into an array indexed by eBtn, and each
 * click is reported to OnClickCB as that index.
 */
using UnityEngine;
using Param;
using static Libs;

public class Menu_ExCodeSelect : MonoBehaviour {
	public enum eBtn {
		Item,
		Invite,

		MAX
	}
	
	public Libs.SelectCB OnClickCB;
	
	//ボタン
	private UIButton[] buttons_;

	// Use this for initialization
	void Awake () {
		Transform tranObj = transform;
		
		//ボタン
		buttons_ = new UIButton[(int)eBtn.MAX];
		buttons_[(int)eBtn.Invite] = tranObj.getChildComponent<UIButton>("BTN_invite");
		buttons_[(int)eBtn.Item] = tranObj.getChildComponent<UIButton>("BTN_item");
		NGUILibs.registerButtonAllMsgNGUI(buttons_,gameObject,"onClickCB",UIButtonMessage.Trigger.OnClick);
	}
	
	/// <summary>
	/// The reported value is the eBtn position, so Item gives 0 and Invite gives 1; null slots are
	/// skipped.
	/// </summary>
	private void onClickCB(GameObject obj){
		if(OnClickCB == null){
			return;
		}
		if(buttons_ == null){
			return;
		}
		
		for (int i = 0; i < (int)eBtn.MAX; i++)
		{
			if( buttons_[i] == null ){
				continue;
			}
			if( buttons_[i].gameObject == obj ){
				OnClickCB((int)i);
				break;
			}
		}
	}
}
