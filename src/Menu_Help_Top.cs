/*
 * Shows a scrolling list of help entries with the app version and slides its window in and out
 * with tweens. Awake finds the list, the window tweens and the version label. setup adds one
 * clickable row per HelpData, and a click hands that entry to OnClickCB. moveIn and moveOut are
 * coroutines that stop all tweens before playing one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Menu_Help_Top : MonoBehaviour
{
	public enum eMode
	{
		L_In,
		R_In
	}
	private enum eLabel
	{
		AppVersion,
		
		MAX
	}
	
	private class Item
	{
		public GameObject root;
		public Param.Help.HelpData data;
		
		public void setup( GameObject obj, Param.Help.HelpData data)
		{
			root = obj;
			this.data = data;
			
			Transform trans = obj.transform;
			
			UILabel label = Libs.getChildComponent<UILabel>(trans, "Label");
			label.text = GP.getMsg(data.b_name);
		}
	}
	
	private UILabel[] labels_;
	private ScrollList list_;
	private List< Item > items_;
	
	private UITweener[] tweens_;
	
	void Awake()
	{
		Transform trans = this.transform;
		Transform window_anim = trans.FindChild("window");
		
		this.list_ = this.GetComponent<ScrollList>();
		this.tweens_ = window_anim.GetComponents< UITweener >();

		this.labels_ = new UILabel[(int)eLabel.MAX];
		this.labels_[(int)eLabel.AppVersion] = Libs.getChildComponent< UILabel >(window_anim, "Version_Label");
	}
	
	public void setup( List< Param.Help.HelpData > helps)
	{
		this.labels_[(int)eLabel.AppVersion].text = GP.getAppVersionMsg();
		
		this.items_ = new List<Item>();
		
		// helps must be non-null; each row's root is kept so onClick can map the clicked object
		// back to its HelpData.
		foreach(Param.Help.HelpData data in helps)
		{
			GameObject obj = this.list_.Add(0);
			
			Item item = new Item();
			item.setup( obj, data );
			this.items_.Add( item );
			NGUILibs.registerButtonMsgNGUI(item.root, this.gameObject, "onClick", UIButtonMessage.Trigger.OnClick);
		}
		
		this.list_.Reposition();
	}
	
	public IEnumerator moveIn( eMode mode ) 
	{
		foreach (UITweener tween in  this.tweens_)
		{
			tween.enabled = false;
		}
		
		// Waits one frame between disabling the tweens and playing; R_In passes 0 and L_In passes
		// 2 to playTween, while moveOut passes 1.
		yield return null;
		
		switch(mode)
		{
			case eMode.R_In:
				yield return this.StartCoroutine( NGUILibs.playTween( this.tweens_, 0 ) );
				break;
			case eMode.L_In:
				yield return this.StartCoroutine( NGUILibs.playTween( this.tweens_, 2 ) );
				break;
		}
	}
	
	public IEnumerator moveOut( ) 
	{
		foreach (UITweener tween in  this.tweens_)
		{
			tween.enabled = false;
		}
		yield return this.StartCoroutine( NGUILibs.playTween( this.tweens_, 1 ) );
	}
	
	/// ============================================================
	// コールバック
	/// ============================================================
	void onClick(GameObject obj)
	{
		if(this.OnClickCB == null)
		{
			return;
		}
		
		// The first row whose root is the clicked object wins.
		foreach(Item item in this.items_)
		{
			if(item.root == obj)
			{
				this.OnClickCB(item.data);
				return;
			}
		}
	}
	
	// クリックコールバック
	public Libs.GetCB OnClickCB;
}
