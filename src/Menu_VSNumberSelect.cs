/*
 * Lets the player pick three different card-set points by touch and stores their indices in
 * SelectNumber, where -1 marks an empty slot. Awake finds the OK, Cancel and Random buttons and
 * collects the points named card_set_point_000, 001 and so on under CardFrame. setup must then be
 * called before Update reacts to touches. Every change goes through updateNumbers, which refreshes
 * the labels, highlights, button states and tutorial cursors. Button clicks reach OnClick as the
 * eBtn index.
 */
using UnityEngine;
using System.Collections.Generic;

public class Menu_VSNumberSelect : MonoBehaviour {
	public Libs.SelectCB OnClick;

	public int[] SelectNumber { get; private set; }

	UIButton[] buttons_;
	List<Point> points_;
	UILabel time_;
	UILabel[] numbers_;
	Point last_touch_point_;
	int now_select_index_;

	bool is_end_setup_;

	Effect.Data setEffect_;

	bool is_tutorial_mode_ = false;

	public void setTutorialMode() {
		is_tutorial_mode_ = true;
	}

	void Awake() {
		Transform trans = transform;

		SelectNumber = new int[3];
		for(int i=0;i<SelectNumber.Length;i++) {
			SelectNumber[i] = -1;
		}

		now_select_index_ = 0;
		is_end_setup_ = false;

		// Indexed by the eBtn values.
		buttons_ = new UIButton[3];
		buttons_[(int)eBtn.OK] = Libs.getChildComponent<UIButton>(trans, "button_ok");
		buttons_[(int)eBtn.Cancel] = Libs.getChildComponent<UIButton>(trans, "button_cancel");
		buttons_[(int)eBtn.Random] = Libs.getChildComponent<UIButton>(trans, "button_random");

		foreach(var btn in buttons_) {
			if(btn != null) {
				NGUILibs.registerButtonMsgNGUI(((Component)btn).gameObject, gameObject, "onClick", UIButtonMessage.Trigger.OnClick);
			}
		}

		Transform frame_trans = trans.FindChild("CardFrame");
		points_ = new List<Point>();
		// Collection stops at the first missing index, so any point after a gap is never found.
		for(int i=0;;i++) {
			Transform t = frame_trans.FindChild("card_set_point_" + i.ToString("000"));
			if(t == null) {
				break;
			}

			var p = new Point();
			p.root = ((Component)t).gameObject;
			p.select = ((Component)t.FindChild("select")).gameObject;
			p.select_tween = p.select.GetComponent<TweenAlpha>();
			p.diselectPoint();
			p.idx = i;

			points_.Add(p);
		}

		time_ = Libs.getChildComponent<UILabel>(trans, "time");
		numbers_ = new UILabel[3];
		for(int i=0;i<3;i++) {
			numbers_[i] = Libs.getChildComponent<UILabel>(trans, "select_number_" + (i+1));
			numbers_[i].text = string.Empty;
		}
	}

	class Point {
		public GameObject root;
		public GameObject select;
		public TweenAlpha select_tween;

		public int idx;

		public void diselectPoint() {
			Libs.SetActive(select_tween.gameObject, false);
		}

		public void selectPoint() {
			Libs.SetActive(select_tween.gameObject, true);
		}
	}

	public enum eBtn {
		Random = 0,
		OK = 1,
		Cancel = 2,
		MAX = 3
	}

	public void setup(int time, Effect.Data setEffect) {
		setTime(time);
		is_end_setup_ = true;
		updateNumbers();
		setEffect_ = setEffect;

		resetSelectsAll();
	}

	void setFieldTutorialCursor(){
		Tutorial.TutorialManager.clearTutorialMenu ();
	  
		// Slots fill in order, so a filled third slot means all three are set.
		bool is_full = (SelectNumber [2] != -1);

		if (is_full) {
			Tutorial.TutorialManager.addTutorialMenu(Tutorial.eAnim.AnimTouch,buttons_[(int)eBtn.OK].transform);
		} else {
			Tutorial.TutorialManager.addTutorialMenu(Tutorial.eAnim.AnimNumberSelect,SceneBase.MenuRoot);
			Tutorial.TutorialManager.addTutorialMenu (Tutorial.eAnim.AnimTouch, SceneBase.MenuRoot);
		}

	}

	public void setTime(float time) {
		if(time < 0) {
			time_.text = GP.getMsg(1300006);
		} else {
			// The time, truncated to an int, is stored as user control code 0 before the message
			// is fetched.
			UserCtrlCodeStore.Instance.setUserCtrlCode(0, (int)time);
			time_.text = GP.getMsg(1300000);
		}
	}

	public void cancel() {
		// Example: with [4,7,9] at index 2, slot 2 is cleared and the index stays 2. With [4,7,-1]
		// at index 2, the index drops to 1 and slot 1 is cleared, giving [4,-1,-1].
		if(now_select_index_ == 2 && SelectNumber[now_select_index_] != -1) {
			SelectNumber[now_select_index_] = -1;
		} else {
			now_select_index_ = Mathf.Max(now_select_index_ - 1, 0);
			SelectNumber[now_select_index_] = -1;
		}
		updateNumbers();
	}

	public void selectRandom() {
		// The whole array is replaced, and the index set to 2 marks every slot as filled.
		SelectNumber = BattleManager.calcBattleRandomNumbers(null);
		now_select_index_ = 2;

		foreach(int i in SelectNumber) {
			playEffect(getPoint(i));
		}

		updateNumbers();
	}

	public void updateNumbers() {
		for(int i=0;i<SelectNumber.Length;i++) {
			int num = SelectNumber[i];
			if(SelectNumber[i] == -1) {
				numbers_[i].text = string.Empty;
			} else {
				numbers_[i].text = num.ToString();
				getPoint(SelectNumber[i]).selectPoint();
			}
		}

		// Points that are not in any slot lose their highlight.
		foreach(var p in points_) {
			bool is_diselect = false;
			for(int i=0;i<SelectNumber.Length;i++) {
				if(p.idx == SelectNumber[i]) {
					is_diselect = true;
					break;
				}
			}

			if(is_diselect) {
				continue;
			}

			p.diselectPoint();
		}

		bool is_full = (SelectNumber[2] != -1);
		// OK needs all three slots filled; Cancel needs at least the first.
		buttons_[(int)eBtn.OK].isEnabled = is_full;

		bool cancel_enabled = (SelectNumber[0] != -1);
		buttons_[(int)eBtn.Cancel].isEnabled = cancel_enabled;

		if(is_tutorial_mode_){
			setFieldTutorialCursor();
		}

		SyncroAnimations.syncroAll();
	}

	Point getPoint(int idx) {
		foreach(var p in points_) {
			if(p.idx == idx) {
				return p;
			}
		}
		return null;
	}

	void Update() {
		if(!is_end_setup_) {
			return;
		}

		// A pick counts only when the press began on a point; the release position is not checked.
		if(Input.GetMouseButtonDown(0)) {
			last_touch_point_ = null;

			last_touch_point_ = getTouchPoint();
		}

		if(Input.GetMouseButtonUp(0) &&
		   last_touch_point_ != null) {
			touchPoint(last_touch_point_);
		}
	}

	Point getTouchPoint() {
		var ray = SceneBase.MenuCamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit = new RaycastHit();

		if(!Physics.Raycast(ray, out hit, 100000f)) {
			return null;
		}

		foreach(var point in points_) {
			if(hit.collider == point.root.collider) {
				return point;
			}
		}

		return null;
	}

	void touchPoint(Point point) {
		// A point that is already chosen is ignored.
		for(int i=0;i<SelectNumber.Length;i++) {
			if(SelectNumber[i] == point.idx) {
				return;
			}
		}

		SelectNumber[now_select_index_] = point.idx;
		// The index stops at 2, so touching a new point while all slots are full replaces the
		// third pick.
		now_select_index_ = Mathf.Min(now_select_index_ + 1, 2);

		playEffect(point);

		updateNumbers();
	}

	void playEffect(Point point) {
		StartCoroutine(Effect.Play(transform, point.root.transform, Vector3.zero, setEffect_, false));
	}

	void resetSelectsAll() {
		foreach(var p in points_) {
			p.diselectPoint();
		}
		last_touch_point_ = null;
	}

	void onClick(GameObject obj) {
		if(OnClick == null) {
			return;
		}

		// OnClick receives the matching eBtn index: Random 0, OK 1 or Cancel 2.
		for(int i=0;i<(int)eBtn.MAX;i++) {
			if(buttons_[i] == null) {
				continue;
			}

			if(((Component)buttons_[i]).gameObject == obj) {
				OnClick(i);
				return;
			}
		}
	}
}
