using UnityEngine;

/// <summary>
/// The choice of faction at user entry: one faction shown at a time, "BTN_CursorL" and
/// "BTN_CursorR" (or a flick) turn to the next, reported through OnChangeFactionCB; "BTN_FactionOK"
/// reports through OnClickCB.
/// </summary>
public class Menu_UserEntryFactionSelect : MonoBehaviour {

	public enum eBtn
	{
		OK,
		CursorL,
		CursorR,

		MAX,
	}

	/// <summary>
	/// This order sets the cursor order and its wrap, Red, Blue, Green, then Red again. The child
	/// names come from the enum names, e.g. "faction_Red".
	/// </summary>
	private static readonly Param.Common.eFaction[] FACTIONS = new Param.Common.eFaction[]
	{
		Param.Common.eFaction.Red,
		Param.Common.eFaction.Blue,
		Param.Common.eFaction.Green,
	};

	public Libs.SelectCB OnClickCB;
	public Libs.GetCB OnChangeFactionCB;

	public Param.Common.eFaction Faction
	{
		get { return FACTIONS[index_]; }
	}

	private int index_;
	private bool is_flick_enable_;
	private UIButton[] buttons_;
	private GameObject[] faction_objs_;

	private void Awake()
	{
		Transform t = transform;
		buttons_ = new UIButton[(int)eBtn.MAX];
		buttons_[(int)eBtn.OK] = Libs.getChildComponent<UIButton>(t, "BTN_FactionOK");
		buttons_[(int)eBtn.CursorL] = Libs.getChildComponent<UIButton>(t, "BTN_CursorL");
		buttons_[(int)eBtn.CursorR] = Libs.getChildComponent<UIButton>(t, "BTN_CursorR");
		// buttons_ is indexed by eBtn, so its slots must follow the enum order.
		NGUILibs.registerButtonAllMsgNGUI(buttons_, gameObject, "onClick", UIButtonMessage.Trigger.OnClick);
		faction_objs_ = new GameObject[FACTIONS.Length];
		for(int i = 0;i < FACTIONS.Length;i++)
		{
			faction_objs_[i] = Libs.getChildGameObject(t, "faction_" + FACTIONS[i].ToString());
		}
	}

	public void setup()
	{
		// Opens on the faction the manager picked at random, the one the state sends unless changed.
		index_ = Mathf.Max(0, System.Array.IndexOf(FACTIONS, Singleton<UserEntryManager>.Instance.SelectFaction));
		is_flick_enable_ = true;
		updateView();
	}

	public void setFlickEnable(bool is_enable)
	{
		is_flick_enable_ = is_enable;
	}

	public void setButtonEnable(eBtn btn, bool is_enable)
	{
		NGUILibs.setUIbuttonEnable(buttons_[(int)btn].gameObject, is_enable);
	}

	private void Update()
	{
		if(!is_flick_enable_)
		{
			return;
		}
		switch(Input.GetFlickDir())
		{
		// A left flick moves forward like CursorR, and a right flick moves back like CursorL.
		case Input.eFlickDir.Left:	change(1);	break;
		case Input.eFlickDir.Right:	change(-1);	break;
		}
	}

	private void onClick(GameObject obj)
	{
		for(int i = 0;i < (int)eBtn.MAX;i++)
		{
			if(buttons_[i].gameObject != obj)
			{
				continue;
			}
			switch((eBtn)i)
			{
			// The faction changes before OnClickCB runs, so the callback already sees the new
			// Faction.
			case eBtn.CursorL:	change(-1);	break;
			case eBtn.CursorR:	change(1);	break;
			}
			if(OnClickCB != null)
			{
				OnClickCB(i);
			}
			return;
		}
	}

	private void change(int dir)
	{
		// Adding Length keeps the sum non-negative: from index 0 going back, (0 - 1 + 3) % 3 = 2.
		index_ = (index_ + dir + FACTIONS.Length) % FACTIONS.Length;
		Sound.Instance.playSE(Sound.eSERoot.SE001);
		updateView();
		if(OnChangeFactionCB != null)
		{
			OnChangeFactionCB(Faction);
		}
	}

	private void updateView()
	{
		for(int i = 0;i < faction_objs_.Length;i++)
		{
			Libs.SetActive(faction_objs_[i], i == index_);
		}
		NGUILibs.updateAllWidgetNGUI(transform);
	}
}
