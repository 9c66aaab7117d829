/*
 * Drives a three-page info panel (status, action skill, leader skill) for the selected card.
 * attach must run first: it finds each page and label under the root object, wires the arrow
 * buttons, and forwards drag and press events to the parent so a flick can turn the page. update
 * fills or blanks every label from a CardData. setup also snaps the starting page into place. Page
 * turns run as coroutines on CoroutinePlayer: both pages' tweens play, the coroutine waits for
 * them to finish, and then setPage hides the old page. IsMoving is set while a turn runs and
 * blocks further arrow clicks.
 */
namespace CardMenu
{
	public class CardInfoBoard {
		public enum ePage
		{
			Status = 0,
			Skill = 1,
			Skill2 = 2,
			MAX,
		}
		/* UI Component*/
		public UILabel l_atk;
		public UILabel l_cost;
		public UILabel l_lv_now;
		public UILabel l_limit_level;
		public UILabel l_lv_slash;
		public UILabel l_name;
		public UILabel l_hp;
		
		public UILabel l_leader;
		public UILabel l_leader_info;
		
		public UILabel l_action;
		public UILabel l_action_info;
		
		public UILabel l_label_action;
		public UILabel l_label_leader;
		public UILabel l_label_action_sp;
		
		public UISprite faction;
		
		public UnityEngine.GameObject l_arrow;
		public UnityEngine.GameObject r_arrow;
		public UnityEngine.GameObject non_exists_board;
		
		public ArrangementObject rarity;
		public UILabel rarity_text;
		
		public bool IsMoving;
		
		public UnityEngine.Transform root;
		private UnityEngine.Transform[] pages;
		private ePage page_;
		/// <summary>
		/// Both skill pages are searched with the same child names ("name", "info",
		/// "label_action"), so the action and leader labels differ only by the page they live on.
		/// The UIEventCB is attached to the parent, which is the forwarding target, so releases
		/// over the board reach onUIEvent.
		/// </summary>
		public void attach(UnityEngine.GameObject obj){
			root = obj.transform;
			pages = new UnityEngine.Transform[(int)ePage.MAX];
			pages[0] = Libs.getChildComponent<UnityEngine.Transform>(root,"page_1");
			pages[1] = Libs.getChildComponent<UnityEngine.Transform>(root,"page_2");
			pages[2] = Libs.getChildComponent<UnityEngine.Transform>(root,"page_3");
			l_atk = Libs.getChildComponent<UILabel>(pages[(int)ePage.Status],"atk");
			l_cost = Libs.getChildComponent<UILabel>(pages[(int)ePage.Status],"cost");
			l_lv_now = Libs.getChildComponent<UILabel>(pages[(int)ePage.Status],"lv_now");
			l_limit_level = Libs.getChildComponent<UILabel>(pages[(int)ePage.Status],"lv_max");
			l_lv_slash = Libs.getChildComponent<UILabel>(pages[(int)ePage.Status],"lv_slash");
			l_name = Libs.getChildComponent<UILabel>(pages[(int)ePage.Status],"name");
			l_hp = Libs.getChildComponent<UILabel>(pages[(int)ePage.Status],"hp");
			faction = Libs.getChildComponent<UISprite>(pages[(int)ePage.Status],"faction");

			l_action = Libs.getChildComponent<UILabel>(pages[(int)ePage.Skill],"name");
			l_leader = Libs.getChildComponent<UILabel>(pages[(int)ePage.Skill2],"name");
			l_action_info = Libs.getChildComponent<UILabel>(pages[(int)ePage.Skill],"info");
			l_leader_info = Libs.getChildComponent<UILabel>(pages[(int)ePage.Skill2],"info");
			l_label_action = Libs.getChildComponent<UILabel>(pages[(int)ePage.Skill],"label_action");
			l_label_leader = Libs.getChildComponent<UILabel>(pages[(int)ePage.Skill2],"label_action");
			if(l_label_action != null){
				l_label_action.text = GP.getMsg(100109);
			}
			if(l_label_leader != null){
				l_label_leader.text = GP.getMsg(100110);
			}
			l_label_action_sp = Libs.getChildComponent<UILabel>(pages[(int)ePage.Skill],"sp_label");
			
			rarity = Libs.getChildComponent<ArrangementObject>(pages[(int)ePage.Status],"rare");
			rarity_text = Libs.getChildComponent<UILabel>(pages[(int)ePage.Status],"rareLabel");
			
			l_arrow = Libs.getChildGameObject(root,"cursor_l");
			r_arrow = Libs.getChildGameObject(root,"cursor_r");
			non_exists_board = Libs.getChildGameObject(root,"non_exists_board");
			
			UIButtonMsgCB cb = Libs.attachComponent<UIButtonMsgCB>(obj);
			cb.CB = onClickArrow;
			cb.register(l_arrow.gameObject,UIButtonMessage.Trigger.OnClick);
			cb.register(r_arrow.gameObject,UIButtonMessage.Trigger.OnClick);
			UIForwardEvents fevent = Libs.attachComponent<UIForwardEvents>(obj);
			fevent.onDrag = true;
			fevent.onPress = true;
			fevent.target = root.parent.gameObject;
			UIEventCB ui_event = Libs.attachComponent<UIEventCB>(fevent.target);
			ui_event.OnCB = onUIEvent;
		}
		/// <summary>
		/// The left arrow passes a negative x and goes to the previous page; the right arrow goes
		/// to the next. Both wrap around in movePage.
		/// </summary>
		private void onClickArrow(object o_obj)
		{
			UnityEngine.GameObject obj = o_obj as UnityEngine.GameObject;
			
			if(IsMoving)
			{
				return;
			}
			if(l_arrow.gameObject == obj)
			{
				IsMoving = true;
				CoroutinePlayer.Instance.StartCoroutine(movePage(new UnityEngine.Vector3(-1,0,0)));
			}
			
			if(r_arrow.gameObject == obj)
			{
				IsMoving = true;
				CoroutinePlayer.Instance.StartCoroutine(movePage(new UnityEngine.Vector3(1,0,0)));
			}
		}
		/// <summary>
		/// On release, card control input is allowed again, and IsNowTickDisableUpdate makes the
		/// card controller skip its next update so this release is not also taken as a card tap. A
		/// left flick moves to the next page and a right flick to the previous one. This path does
		/// not check IsMoving.
		/// </summary>
		void onUIEvent(int ev_code)
		{
			UIEventCB.eCB code = (UIEventCB.eCB)ev_code;
			
			switch(code)
			{
			case UIEventCB.eCB.Release:
				StaticUI.Menu_CardCtrl.IsUpdateOK = true;
				StaticUI.Menu_CardCtrl.IsNowTickDisableUpdate = true;
				Input.eFlickDir dir = Input.GetFlickDir();
				
				switch(dir)
				{
				case Input.eFlickDir.Left:
					CoroutinePlayer.Instance.StartCoroutine(movePage(UnityEngine.Vector3.right));
				break;
				case Input.eFlickDir.Right:
					CoroutinePlayer.Instance.StartCoroutine(movePage(UnityEngine.Vector3.left));
				break;
				}
				break;
			}
			
		}
		/// <summary>
		/// Clears IsMoving, so a refresh also unblocks the arrows. Stats come from calcCardParam
		/// using the card id, its level and the faction completion rates.
		/// </summary>
		public void update(CardData dat)
		{
			IsMoving = false;
			if(dat != null)
			{
				Param.Card.CardData card_param = GP.Instance.calcCardParam(dat.user_card.card_id,dat.user_card.lv,GP.Instance.ComplateRateFactions);
				
				l_atk.text       = card_param.atk.ToString();
				l_cost.text      = card_param.cost.ToString();
				l_hp.text        = card_param.hp.ToString();
				l_lv_now.text    = dat.user_card.lv.ToString();
				l_limit_level.text = dat.user_card.limit_level.ToString();
				l_name.text      = GP.getMsg(card_param.name_msg_id);
				l_lv_slash.text  = "/";
				GP.Instance.setFactionSpriteIcon((Param.Common.eFaction)card_param.faction,faction);
				
				l_action.text			= GP.Instance.getActionSkillName(dat.user_card);
				l_leader.text			= GP.Instance.getLeaderSkillName(dat.user_card);
				
				l_action_info.text		= GP.Instance.getActionSkillInfo(dat.user_card);
				l_leader_info.text		= GP.Instance.getLeaderSkillInfo(dat.user_card);
				// The SP label shows the SP cost of the action combo or action skill. It shows 0
				// when the lookup fails, message 100112 when the cost is negative, and message
				// 100111 when the action skill is not open yet.
				if(GP.Instance.isOpenActionSkill(dat.user_card))
				{
					int need_sp = 0;
					if(card_param.isUseActionCombo())
					{
						Param.Skill.ActionComboMst combo_mst;
						if(GP.Instance.getActionCombo(card_param.action_combo,out combo_mst))
						{
							need_sp = combo_mst.use_sp;
						}
					}else
					{
						Param.Skill.SkillData skill_mst;
						if( GP.Instance.getActionSkill(card_param.action_skill,out skill_mst))
						{
							need_sp = skill_mst.use_sp;
						}
					}
					if(need_sp >= 0 ){
						l_label_action_sp.text	= need_sp.ToString();
					}else{
						l_label_action_sp.text	= GP.getMsg(100112);
					}
				}
				else
				{
					l_label_action_sp.text = GP.getMsg(100111);
				}
				//rarity
				rarity.setObjectNum(card_param.rarity);
				rarity_text.text	= GP.Instance.getCardRarityText(card_param.card_id);
				
			}else {
				// A null card blanks every label and hides the faction sprite instead of leaving
				// the previous card's values.
				string empty = string.Empty;
				l_atk.text       = empty;
				l_cost.text      = empty;
				l_hp.text        = empty;
				l_lv_now.text    = empty;
				l_limit_level.text = empty;
				l_lv_slash.text  = empty;
				l_name.text      = empty;
				if(faction != null)
					faction.enabled = false;
				
				l_leader.text			= empty;
				l_action.text			= empty;
				l_action_info.text		= empty;
				l_leader_info.text		= empty;
				
				l_label_action_sp.text  = empty;
				
				//rarity
				rarity.setObjectNum(0);
				rarity_text.text		= string.Empty;
				
			}
		}
		/// <summary>
		/// The arrows and the placeholder board are mutually exclusive: showing the board hides
		/// both arrows, and hiding it shows them.
		/// </summary>
		public void setEnableNonExistsBoard(bool is_enable)
		{
			if(l_arrow != null){
				Libs.SetActive(l_arrow,!is_enable);
			}
			if(r_arrow != null){
				Libs.SetActive(r_arrow,!is_enable);
			}
			if(non_exists_board != null)
			{
				Libs.SetActive(non_exists_board,is_enable);
			}
		}
		/// <summary>
		/// Jumps the start page to the end position of its tween group 0, so it appears already in
		/// place without playing the slide-in.
		/// </summary>
		public void setup(CardData dat,ePage start_page)
		{
			update(dat);
			setPage(start_page);
			UITweener[] tweens = pages[(int)start_page].GetComponents<TweenPosition>();
			foreach(TweenPosition tween in tweens)
			{
				if(tween.tweenGroup == 0)
				{
					pages[(int)start_page].transform.localPosition = tween.to;
					break;
				}
			}
		}
		/// <summary>
		/// Wraps at both ends: from Skill2 (2) moving right, 3 reaches MAX and becomes Status; from
		/// Status moving left, -1 becomes Skill2.
		/// </summary>
		public System.Collections.IEnumerator movePage(UnityEngine.Vector3 dir)
		{
			IsMoving = true;
			int move_dir = dir.x > 0 ? 1 : -1;
			int next_page_id = (int)page_ + move_dir;
			if(next_page_id >= (int)ePage.MAX){
				next_page_id = (int)ePage.Status;
			}
			if(next_page_id <= -1){
				next_page_id = (int)ePage.MAX -1 ;
			}
			yield return CoroutinePlayer.Instance.StartCoroutine(movePage((ePage)next_page_id,dir));
		}
		/// <summary>
		/// The new page is activated before tweening so it is visible while it slides in. Moving
		/// right plays tween group 1 on the old page and group 0 on the new one; moving left plays
		/// groups 3 and 2. If the target equals the current page, no tween starts and the waits
		/// pass at once.
		/// </summary>
		private System.Collections.IEnumerator movePage(ePage new_page,UnityEngine.Vector3 move_dir){
			Sound.Instance.playSE(Sound.eSERoot.SE008);
			UITweener[] prev = pages[(int)page_].GetComponents<UITweener>();
			UITweener[] next = pages[(int)new_page].GetComponents<UITweener>();

			Libs.SetActive(pages[(int)new_page].gameObject,true);
			if(new_page != page_)
			{
				if(move_dir.x > 0)
				{
					CoroutinePlayer.Instance.StartCoroutine(NGUILibs.playTween(prev,(int)ePage.Skill));
					CoroutinePlayer.Instance.StartCoroutine(NGUILibs.playTween(next,(int)ePage.Status));
				}else{
					CoroutinePlayer.Instance.StartCoroutine(NGUILibs.playTween(prev,(int)ePage.MAX));
					CoroutinePlayer.Instance.StartCoroutine(NGUILibs.playTween(next,(int)ePage.Skill2));
				}
			}
			
			// Waits for every tween on both pages to disable itself, then hides the old page and
			// clears IsMoving.
			foreach(UITweener itr in prev)
			{
				while(itr.enabled){
					yield return null;
				}
			}
			foreach(UITweener itr in next)
			{
				while(itr.enabled){
					yield return null;
				}
			}
			
			setPage(new_page);
			IsMoving = false;
		}
	
		/// <summary>
		/// Does nothing before attach has built pages. The old page is deactivated before the new
		/// one is activated, so setting the current page again leaves it active.
		/// </summary>
		public void setPage(ePage page)
		{
			if(pages == null)
			{
				return;
			}
			Libs.SetActive(pages[(int)page_].gameObject,false);
			Libs.SetActive(pages[(int)page].gameObject,true);
			NGUILibs.updateAllWidgetNGUI(pages[(int)page]);
			NGUILibs.updateAllWidgetNGUI(pages[(int)page_]);
			page_ = page;
		}
	}
}
