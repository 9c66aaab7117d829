/*
 * Drives the free-battle result screen. Awake binds the labels, the exp gauge, the six judgement
 * marks and the Follow button. The setup coroutine fills the labels, plays the evaluation and exp
 * animations in order, then decides whether Follow may be pressed. The gauge and level-up panel
 * fields are inherited from Menu_BattleResultBase, whose prodEvaluation and prodExpAdd coroutines
 * setup waits on. A click on Follow reaches OnClick as eBtn.Follow.
 */
using static Libs;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Menu_FreeBattleResult : Menu_BattleResultBase
{
	private enum eLabel
	{
		title,
		name,
		upgrade_pt,
		exp,
		next_lvup_exp,
		next_lvup_exp_caption,
		judgement,
		follow,			//フォロー登録するか否か
		now_friend_num,
		max_friend_num,
		MAX
	}
	
	//クリックコールバック(ボタンとかちゅー)
	public enum eBtn
	{
		Follow,
		MAX
	}
	public Libs.SelectCB OnClick;

	
	//リザルトページのオブジェクトなど
	//----------------
	private UIButton[] buttons_;
	private UILabel[] labels_;
	private GameObject[] judges_;
	//----------------
	
	void Awake()
	{
		labels_ = new UILabel[(int)eLabel.MAX];
		
		Transform tranObj = transform;
		Transform window = tranObj.FindChild("window");
		Transform friendNum = tranObj.FindChild("friend_num");
		labels_[(int)eLabel.title] = window.getChildComponent<UILabel>("area_name");
		labels_[(int)eLabel.name] = window.getChildComponent<UILabel>("quest_name");
		labels_[(int)eLabel.upgrade_pt] = window.getChildComponent<UILabel>("point_value");
		labels_[(int)eLabel.exp] = window.getChildComponent<UILabel>("exp_value");
		labels_[(int)eLabel.next_lvup_exp] = window.getChildComponent<UILabel>("next_value");		
		labels_[(int)eLabel.judgement] = window.getChildComponent<UILabel>("Judgement/Judgement");
		labels_[(int)eLabel.follow] = window.getChildComponent<UILabel>("text");
		labels_ [(int)eLabel.now_friend_num] = friendNum.getChildComponent<UILabel> ("now");
		labels_ [(int)eLabel.max_friend_num] = friendNum.getChildComponent<UILabel> ("max");
		labels_[(int)eLabel.next_lvup_exp_caption] = window.getChildComponent<UILabel>("next");
		Transform next_lvup_exp_gauge = window.FindChild("Progress Bar");
		next_lvup_exp_gauge_ = next_lvup_exp_gauge.gameObject.attachComponent<Gauge>(); 
		next_lvup_exp_gauge_.slider.sliderValue = 0.0f;	//0.0fで開始する

		Transform judgeTop = window.FindChild("Judgement");
		// The array is indexed directly by result.evaluation, so it holds 7 slots: marks in slots
		// 1 through 6, with slot 0 left empty.
		judges_ = new GameObject[7];
		judges_[1] = judgeTop.getChildGameObject ("01_marvelous");
		judges_[2] = judgeTop.getChildGameObject ("02_excellent");
		judges_[3] = judgeTop.getChildGameObject ("03_great");
		judges_[4] = judgeTop.getChildGameObject ("04_good");
		judges_[5] = judgeTop.getChildGameObject ("05_fine");
		judges_[6] = judgeTop.getChildGameObject ("06_nicetry");

		foreach (GameObject j in judges_) {
			Libs.SetActive (j, false);
		}

		buttons_ = new UIButton[(int)eBtn.MAX];
		buttons_ [(int)eBtn.Follow] = window.getChildComponent<UIButton>("BTN_follow");
		NGUILibs.registerButtonAllMsgNGUI(buttons_,gameObject,"onClick",UIButtonMessage.Trigger.OnClick);
	}

	/// <summary>
	/// Applies is_enable to the button's object through NGUILibs.setButtonEnableAll; setup uses
	/// this to keep Follow off during the animations.
	/// </summary>
	public void setButtonEnable(eBtn btn, bool is_enable){
		NGUILibs.setButtonEnableAll(buttons_[(int)btn].gameObject, is_enable);
	}

	#region Setup
	/// <summary>
	/// Must be started as a coroutine. It finishes only after both animations complete, and then
	/// enables Follow only if is_friend_ok is true and is_friend is false.
	/// </summary>
	public IEnumerator setup(FreeBattleManager.ResultParam result, Param.User.User prev, Param.User.User now, bool is_friend, bool is_friend_ok, int now_friend_num, int max_friend_num, Menu_BattleResultLevelup levelUpPanel){
		level_up_ = levelUpPanel;
		level_up_.gameObject.SetActive(false);

		// A negative gap means user_exp has passed next_exp, for example next_exp 1000 and
		// user_exp 1200. In that case no exp is animated, the remaining-exp value is blank and the
		// caption is replaced with message 1310100.
		bool is_limit = now.next_exp - now.user_exp < 0;
		int exp = 0;

		labels_[(int)eLabel.upgrade_pt].text = result.get_upgrade_pt.ToString();
		// The exp label starts at 0; prodExpAdd counts it up afterwards.
		labels_[(int)eLabel.exp].text = exp.ToString();
		labels_ [(int)eLabel.now_friend_num].text = now_friend_num.ToString ();
		labels_ [(int)eLabel.max_friend_num].text = max_friend_num.ToString ();



		if (is_limit) {
			next_lvup_exp_gauge_.slider.sliderValue = 0.0f;
			labels_[(int)eLabel.next_lvup_exp].text = string.Empty;
			// Zeroing get_exp here makes the later prodExpAdd call add nothing.
			result.get_exp = 0;
			labels_[(int)eLabel.next_lvup_exp_caption].text = GP.getMsg (1310100);
		}else {
			next_lvup_exp_gauge_.slider.sliderValue = MMath.facter(prev.prev_exp, prev.next_exp, prev.user_exp);
			// Clamped at 0 so the remaining exp never shows as negative.
			labels_[(int)eLabel.next_lvup_exp].text = Mathf.Max(now.next_exp - now.user_exp, 0).ToString();
		}

		//フォローボタンNG（クリックもNG）
		setButtonEnable (eBtn.Follow, false);

		//フォロワーが最大なら、メッセージ差し替え
		//フォロー云々テキスト
		if (is_friend_ok) {
			labels_ [(int)eLabel.follow].text = is_friend ? GP.getMsg(2100006) : GP.getMsg(2100005);
		} else {
			labels_ [(int)eLabel.follow].text = GP.getMsg(2100007);
		}
	
		// Before the animation, the gauge is set to the progress of the prev user state computed
		// by MMath.facter, whichever branch ran above.
		float start_facter = MMath.facter(prev.prev_exp, prev.next_exp, prev.user_exp);
		next_lvup_exp_gauge_.slider.sliderValue = start_facter;

		GameObject judgeObject = null;
		// Only the mark at result.evaluation is shown; for example, evaluation 3 shows 03_great
		// and hides the rest. A value outside 0 to 6 leaves judgeObject null.
		for (int i = 0; i < 7; ++i) {
			if(i == result.evaluation){
				judgeObject = judges_[i];
			}
			Libs.SetActive(judges_[i], (i == result.evaluation));
		}

		//評価演出
		yield return StartCoroutine(prodEvaluation (judgeObject));

		//経験値演出
		yield return StartCoroutine(prodExpAdd (labels_[(int)eLabel.exp], result.get_exp, prev, now));

		//フォローボタンアクティブ判定
		bool is_friend_enable = is_friend_ok && !is_friend;
		setButtonEnable (eBtn.Follow, is_friend_enable);

		yield break;
	}
	
	/// <summary>
	/// Lets callers refresh the current friend count after setup, leaving the max label unchanged.
	/// </summary>
	public void setNowFriendNum(int now){
		labels_ [(int)eLabel.now_friend_num].text = now.ToString ();
	}
	#endregion

	#region event
	/// <summary>
	/// Reports the index of the clicked button and stops at the first match; does nothing while
	/// OnClick is null.
	/// </summary>
	public void onClick(GameObject trigger)
	{
		if(OnClick == null){
			return;
		}
		
		for (int i = 0; i < (int)eBtn.MAX; ++i) {
			UIButton btn = buttons_[i];
			if(btn == null) { continue; }
			if(btn.gameObject == trigger){
				OnClick((int)i);
				return;
			}
		}
	}
	#endregion
}
