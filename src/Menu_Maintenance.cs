/*
 * Maintenance notice panel: setup fills the title and body labels, and the retry button sets a
 * flag that callers poll through isRetryOK.
 */
using UnityEngine;

public class Menu_Maintenance : MonoBehaviour
{
	private enum eLabel
	{
		Text,
		Title,
		
		MAX
	}
	private UILabel[] labels_;
	private bool is_touch_ = false;
	
	void Awake()
	{
		Transform trans = this.transform;
		
		this.labels_ = new UILabel[(int)eLabel.MAX];
		this.labels_[(int)eLabel.Text] = Libs.getChildComponent< UILabel >( trans, "text" );
		this.labels_[(int)eLabel.Title] = Libs.getChildComponent< UILabel >( trans, "head" );

		GameObject button = trans.FindChild("Button_retry").gameObject;
		NGUILibs.registerButtonMsgNGUI(button, this.gameObject, "onClick", UIButtonMessage.Trigger.OnClick);
	}

	public void setup(string title, string text)
	{
		this.labels_[(int)eLabel.Text].text = text;
		
		this.labels_[(int)eLabel.Title].text = title;
	}
	
	public bool isRetryOK()
	{
		return this.is_touch_;
	}
	
	void onClick(GameObject o)
	{
		// Nothing resets the flag, so once touched isRetryOK stays true for the life of this
		// component.
		this.is_touch_ = true;
	}
}
