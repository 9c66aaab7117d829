/*
 * Holds the runtime state of one card shown in the card menu: its EditCard instance, the user card
 * it shows, its deck slot and an Idle, Select or Disable state. The colour methods form a two-step
 * fade. startLerpColor snapshots each widget's current colour. setColorT or setColorTDefault then
 * blend from that snapshot toward one colour or toward default_widget_colors_. endLerpColor or
 * endLerpColorDefault snap to the final colour. widgets_ and default_widget_colors_ must be
 * parallel arrays; Menu_CardCtrlBase.createCard fills both.
 */
namespace CardMenu
{
	public partial class CardData {
		public enum eState
		{
			Idle,
			Select,
			Disable,
			MAX,
		}
		
		public EditCard card_inst;
		public Param.User.UserCard user_card;
		public float dragingTime;
		
		public bool isDraging{get;private set;}
		
		public bool isDirDraging;
		public bool isDragingOfDir{get;private set;}
		public float dragingDirMin;
		public float dragingDirMax;
		
		public eState state{get;private set;}
		
		public int deck_index;
		
		public UIWidget[] widgets_;
		public UnityEngine.Color[] default_widget_colors_;
		
		private UnityEngine.Color[] start_widget_colors_;
		
		public CardData()
		{
			isDraging = false;
			isDirDraging = false;
		}
		/// <summary>
		/// Must run before setColorT or setColorTDefault, since those index start_widget_colors_ by
		/// widget position.
		/// </summary>
		public void startLerpColor()
		{
			int num = widgets_.Length;
			start_widget_colors_ = new UnityEngine.Color[num];
			for(int i = 0;i < num;i++)
			{
				start_widget_colors_[i] = widgets_[i].color;
			}
		}
		public void setColorT(float t,UnityEngine.Color end_color)
		{
			for(int i = 0,num = widgets_.Length;i < num; i++)
			{
				widgets_[i].color = UnityEngine.Color.Lerp(start_widget_colors_[i],end_color,t);
			}
		}
		public void setColorTDefault(float t)
		{
			for(int i = 0,num = widgets_.Length;i < num; i++)
			{
				widgets_[i].color = UnityEngine.Color.Lerp(start_widget_colors_[i],default_widget_colors_[i],t);
			}
		}
		public void endLerpColor(UnityEngine.Color end_color)
		{
			for(int i = 0,num = widgets_.Length;i < num; i++)
			{
				widgets_[i].color = end_color;
			}
		}
		public void endLerpColorDefault()
		{
			for(int i = 0,num = widgets_.Length;i < num; i++)
			{
				widgets_[i].color = default_widget_colors_[i];
			}
		}
		/// <summary>
		/// Copies only the card instance contents, user card and deck slot; state, drag flags and
		/// widget colour arrays stay as they were.
		/// </summary>
		public void copy(CardData src)
		{
			card_inst.copy(src.card_inst);
			user_card = src.user_card;
			deck_index = src.deck_index;
		}
		
		/// <summary>
		/// A Disable to Select request is ignored, so a hidden card cannot be selected until it
		/// goes back to Idle. Idle shows the card object and Disable hides it. Both refresh its
		/// NGUI widgets so the change shows at once.
		/// </summary>
		public void setState(eState state)
		{
			if(this.state == eState.Disable && state == eState.Select)
				return;
			this.state = state;
			switch(this.state)
			{
			case eState.Idle:
				Libs.SetActive(card_inst.gameObject,true);
				NGUILibs.updateAllWidgetNGUI(card_inst.transform);
				break;
			case eState.Select:
				break;
			case eState.Disable:
				Libs.SetActive(card_inst.gameObject,false);
				NGUILibs.updateAllWidgetNGUI(card_inst.transform);
				break;
			}
		}
		public void update( bool is_press)
		{
		}
	}
}
