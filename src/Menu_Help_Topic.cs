/*
 * Shows one help entry as a list of page titles beside a message body. Awake sets up the page list
 * with its item prefab, the title and message labels and the message scroll panel. setup builds a
 * title row for each page id above zero, shows the first row's page and plays the opening tween
 * while IsMoving blocks clicks. Clicking a title calls setPage, which refreshes the control codes,
 * sets the message, resets its scroll and moves the highlight.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Menu_Help_Topic : MonoBehaviour
{
	private enum eLabel
	{
		title,
		msg,
		
		MAX
	}
	
	/// <summary>
	/// on marks the row selected by disabling its collider, showing check and hiding the
	/// background, so the current page cannot be clicked again; off reverses this, and setup leaves
	/// every row off.
	/// </summary>
	private class PageTitle
	{
		public GameObject obj;
		public BoxCollider col;
		public int idx;
		public GameObject check;
		public GameObject bg;
		private UILabel label_;
		
		public void setup( GameObject obj, Param.Help.HelpData data, int idx)
		{
			this.obj = obj;
			this.col = obj.collider as BoxCollider;
			
			this.idx = idx;
			
			Transform trans = obj.transform;
			this.label_ = Libs.getChildComponent<UILabel>(trans, "Label");
			this.label_.text = GP.getMsg(data.array_s_name[idx]);
			
			this.check = Libs.getChildGameObject( trans, "check");
			this.bg = Libs.getChildGameObject( trans, "windowbg");
			
			this.off();
		}
		
		public void on()
		{
			this.col.enabled = false;
			Libs.SetActive(this.check, true);
			Libs.SetActive(this.bg, false);
			
			NGUILibs.updateAllWidgetNGUI(this.obj.transform);
		}
		
		public void off()
		{
			this.col.enabled = true;
			Libs.SetActive(this.check, false);
			Libs.SetActive(this.bg, true);
			
			NGUILibs.updateAllWidgetNGUI(this.obj.transform);
		}
	}
	
	private UILabel[] labels_;
	private UITweener[] tweens_;
	private List<PageTitle> page_titles_;
	private Param.Help.HelpData data_;
	private ScrollList page_list_;					// ページリスト情報
	
	private UIDraggablePanel topic_drag_;
	/// <summary>
	/// True while setup builds rows and plays the opening tween; onClick ignores clicks meanwhile.
	/// </summary>
	public bool IsMoving { get; private set; }
	
	/**
	 */
	void Awake()
	{
		Transform trans = this.transform;
		Transform window_anim = trans.FindChild("window");
		this.tweens_ = window_anim.GetComponents< UITweener >();

		// The page list is attached at runtime to the drug child and given a single item prefab
		// loaded from Resources.
		this.page_list_ = Libs.attachComponent<ScrollList>(window_anim.FindChild("drug").gameObject);
		this.page_list_.ItemPrefab = new GameObject[1];
		this.page_list_.ItemPrefab[0] = Resources.Load("Prefabs/NGUI/Item/help/help_List_Item_s") as GameObject;
		
		
		this.labels_ = new UILabel[(int)eLabel.MAX];
		this.labels_[(int)eLabel.title] = Libs.getChildComponent<UILabel>(window_anim, "head");
		this.labels_[(int)eLabel.msg] = Libs.getChildComponent<UILabel>(window_anim, "message/drug/locator/Label");
		
		Transform message = window_anim.FindChild ("message");
		this.topic_drag_ = Libs.getChildComponent<UIDraggablePanel>(message, "drug");
	}
	
	/// ============================================================
	// I/O
	/// ============================================================
	public IEnumerator setup( Param.Help.HelpData data )
	{
		setupCtrlCode();
		this.data_ = data;
		
		this.page_titles_ = new List<PageTitle>();
		
		this.IsMoving = true;
		
		int page_num = data.array_s_name.Length;
		for(int i = 0; i < page_num; ++i)
		{
			// Slots with an id of 0 or below are skipped. After a gap, list positions no longer
			// match data indexes, so setPage uses each page's stored idx for array_s_msg.
			if(data.array_s_name[i] <= 0)
			{
				continue;
			}
			
			GameObject obj = null;
			
			obj = this.page_list_.Add(0);
			
			PageTitle title = new PageTitle();
			title.setup( obj, data, i );
			this.page_titles_.Add( title );
			NGUILibs.registerButtonMsgNGUI(obj, this.gameObject, "onClick", UIButtonMessage.Trigger.OnClick);
		}
		
		this.page_list_.Reposition();
		// 早めに位置計算
		this.page_list_.Grid.repositionNow=true;
		
		// NowPage starts at -1 so setPage(0) has no earlier title to switch off. With no valid
		// pages MaxPage is 0, setPage returns at once and the message label keeps its old text.
		this.NowPage = -1;
		
		this.labels_[(int)eLabel.title].text = GP.getMsg(data.b_name);
		
		setPage( 0 );
		
		yield return this.StartCoroutine( NGUILibs.playTween( this.tweens_, 0 ) );
		
		this.IsMoving = false;
	}
	
	public IEnumerator moveOut( )
	{
		yield return this.StartCoroutine( NGUILibs.playTween( this.tweens_, 1 ) );
	}
	
	/// ============================================================
	// 内部処理
	/// ============================================================
	void setupCtrlCode()
	{
		// Stores the player's name, id and the app version under codes 8000, 8001 and 8002;
		// setPage calls this again before each message lookup.
		UserCtrlCodeStore.Instance.setUserCtrlCode( 8000, GP.Instance.PlayerData.user_name );
		UserCtrlCodeStore.Instance.setUserCtrlCode( 8001, GP.Instance.PlayerData.user_id );
		UserCtrlCodeStore.Instance.setUserCtrlCode( 8002, AppliConstants.VERSION );	
	}
	
	private int NowPage;
	
	private int MaxPage { get { return this.page_titles_.Count; } }
	
	void setPage( int page )
	{
		// Out-of-range pages are ignored, which includes every page when the list is empty.
		if( page < 0 || page >= this.MaxPage )
		{
			return;
		}
		
		setupCtrlCode();
		
		this.labels_[(int)eLabel.msg].text = GP.getMsg(this.data_.array_s_msg[this.page_titles_[page].idx]);
		this.topic_drag_.ResetPosition();
		
		if(this.NowPage != page && this.NowPage >= 0 && this.NowPage <= this.MaxPage)
		{
			this.page_titles_[this.NowPage].off();
		}
		
		this.NowPage = page;
		this.page_titles_[page].on();
	}
	
	void onClick( GameObject o )
	{
		// Clicks during the opening tween are dropped; otherwise the matching row becomes the
		// current page.
		if(this.IsMoving)
		{
			return;
		}
		
		for(int i = 0; i < this.page_titles_.Count; ++i)
		{
			GameObject obj = this.page_titles_[i].obj;
			
			if(obj == o)
			{
				setPage( i );
				break;
			}
		}
	}
}
