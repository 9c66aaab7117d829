/*
 * Tracks the numbered slots on the battle field where cards can be stuck. setup builds one
 * CardPoint per entry of stick_points and attaches a UIDragObjectStickPoint whose stick callback
 * is forwarded to the public OnStick delegate. setStickPointTargets then sets which card objects
 * may stick. Each point shows one state sprite and tints its number board to match. At most one
 * point shows its select highlight, tracked by last_select_idx_ (-1 when none).
 */
using UnityEngine;
using System.Collections.Generic;

public class Menu_BattleField : MonoBehaviour {
	public enum ePointState
	{
		Idle,
		NoHitNoBlow,
		
		MAX,
	}

	/// <summary>
	/// View data for one slot; index is the key from setup's dictionary, not the position in
	/// points_.
	/// </summary>
	public class CardPoint
	{
		public int index;
		public Transform point;
		public UIDragObjectStickPoint stick;
		public ePointState state;
		public UISprite select;
		public UISprite[] state_objects;
		public UISprite num_board;
		
		public bool is_touch;
	}
	
	/// <summary>
	/// Holds the key of the highlighted point, or -1; isExistsSelectPoint relies on slot keys being
	/// non-negative.
	/// </summary>
	private int last_select_idx_ = -1;

	public UIDragObjectStickPoint.OnStick OnStick;

	private List<CardPoint> points_;
	public List<CardPoint> Points
	{
		get{ return points_; }
	}

	private void Awake()
	{
		last_select_idx_ = -1;
	}

	/// <summary>
	/// Linear search by the stick component's object; returns null when obj belongs to no point.
	/// Both overloads need setup to have run, since points_ is null before it.
	/// </summary>
	public CardPoint getPoint(GameObject obj)
	{
		foreach(CardPoint itr in points_)
		{
			if(itr.stick.gameObject == obj)
			{
				return itr;
			}
		}
		return null;
	}

	public CardPoint getPoint(int index)
	{
		foreach(CardPoint itr in points_)
		{
			if(itr.index == index)
			{
				return itr;
			}
		}
		return null;
	}

	public void setup(Dictionary<int,GameObject> stick_points,Dictionary<int,UISprite> num_sprites)
	{
		last_select_idx_ = -1;
		points_ = new List<CardPoint>();
		// Dictionary keys become point indices; num_sprites must contain every key of
		// stick_points, or the lookup throws KeyNotFoundException.
		foreach(int itr in stick_points.Keys)
		{
			GameObject obj = stick_points[itr];
			UIDragObjectStickPoint sp = Libs.attachComponent<UIDragObjectStickPoint>(obj);
			sp.OnStickCB = onStickField;

			// Points start with no targets until setStickPointTargets fills them.
			sp.Targets.Clear();

			CardPoint point = new CardPoint();
			point.point = obj.transform;
			point.stick = sp;
			point.index = itr;
			point.state_objects = new UISprite[(int)ePointState.MAX];
			point.state_objects[(int)ePointState.Idle] = Libs.getChildComponent<UISprite>(point.point,"bgimg");
			point.state_objects[(int)ePointState.NoHitNoBlow] = Libs.getChildComponent<UISprite>(point.point,"nohitnoblow");
			point.num_board = num_sprites[itr];

			point.select = Libs.getChildComponent<UISprite>(point.point,"select");
			Libs.SetActive(point.select.gameObject,false);

			points_.Add(point);
			// Called after Add because setPointState finds the point through points_.
			setPointState(ePointState.Idle,itr);
		}
		resetSelectPointAll();
	}

	/// <summary>
	/// Every point gets the same full list of cards, replacing any earlier list.
	/// </summary>
	public void setStickPointTargets(List<GameObject> cards)
	{
		foreach(CardPoint itr in points_)
		{
			itr.stick.Targets.Clear();
			foreach(GameObject card_itr in cards)
			{
				itr.stick.Targets.Add(card_itr);
			}
		}
	}
	
	public void setPointState(ePointState state,int index)
	{
		CardPoint point = getPoint(index);
		// index must belong to an existing point; otherwise getPoint returns null and
		// setPointState_ cannot apply it.
		setPointState_(state,point);
	}

	public void setPointStateAll(ePointState state)
	{
		foreach(CardPoint itr in points_)
		{
			setPointState_(state,itr);
		}
	}

	/// <summary>
	/// Re-applies each point's stored state, refreshing its sprites and board colour without
	/// changing the state.
	/// </summary>
	public void restorePointStateAll()
	{
		foreach(CardPoint itr in points_)
		{
			setPointState_(itr.state,itr);
		}
	}

	public bool isExistsSelectPoint()
	{
		return last_select_idx_ >= 0;
	}
	public void selectPoint(int idx)
	{
		// Selecting the already selected point does nothing. An idx that matches no point hides
		// every highlight but is still recorded.
		if(last_select_idx_ == idx)
		{
			return;
		}

		for(int i = 0;i < points_.Count;i++)
		{
			CardPoint point = points_[i];

			bool active = (points_[i].index == idx);
			Libs.SetActive(point.select.gameObject,active);
			point.select.enabled = active;
		}

		last_select_idx_ = idx;
	}

	public void resetSelectPoint()
	{
		// The point is looked up before the index is cleared; with nothing selected, getPoint(-1)
		// finds no point and only the index is reset.
		CardPoint point = getPoint(last_select_idx_);
		last_select_idx_ = -1;

		if(point == null)
		{
			return;
		}

		Libs.SetActive(point.select.gameObject,false);
		point.select.enabled = false;
	}

	public void resetSelectPointAll()
	{
		for(int i = 0;i < points_.Count;i++)
		{
			CardPoint point = points_[i];
			
			Libs.SetActive(point.select.gameObject,false);
			point.select.enabled = false;
		}
		last_select_idx_ = -1;
	}

	public int getSelectPointIndexl()
	{
		return last_select_idx_;
	}

	private void setPointState_(ePointState state,CardPoint point)
	{
		point.state = state;
		// State values double as indices into state_objects, so only the sprite for the new state
		// is shown; for example, NoHitNoBlow activates index 1 and hides bgimg.
		for(int i = 0;i < (int)ePointState.MAX;i++)
		{
			bool active = (point.state == (ePointState)i);
			Libs.SetActive(point.state_objects[i].gameObject,active);
			point.state_objects[i].enabled = active;
		}

		// Idle gives the number board a mid grey and NoHitNoBlow a darker grey.
		switch(state)
		{
		case ePointState.Idle:			point.num_board.color = new Color(0.5019608f,0.5019608f,0.5019608f);       break;
		case ePointState.NoHitNoBlow:	point.num_board.color = new Color(0.19607845f,0.19607845f,0.19607845f); break;
		}
	}

	private bool onStickField(GameObject card,bool is_stick,UIDragObjectStickPoint stick_point)
	{
		// With no OnStick handler set, every stick is allowed by returning true.
		if(OnStick != null)
		{
			return OnStick(card,is_stick,stick_point);
		}
		return true;
	}
}
