/*
 * Base controller for card menus: it builds card objects, tracks them in AllCardInsts, raises tap
 * and delete callbacks, and animates cards between slots. Each LateUpdate, input is processed only
 * when IsUpdateOK holds, which also requires that no move is running. A release raycasts the
 * RayLayer and reports the first tapped, non-disabled card through OnTapCB. moveCard and its
 * wrappers register the moving card in now_moving_card_, so input stays blocked until the last
 * animation ends. Dragging uses a separate clone (DragingCardDrawer) while the source card is
 * disabled.
 */
namespace CardMenu
{
	public class Menu_CardCtrlBase : UnityEngine.MonoBehaviour {
		public bool IsNowTickDisableUpdate;
		/// <summary>
		/// Minimum pointer travel in screen pixels before the drag direction is judged.
		/// </summary>
		public float DirDragingError;
		public float MoveCardBaseTime;
		public float DragingTime;
		/// <summary>
		/// LastDragingCard is the source of a drag, DragingCardDrawer the clone shown in its place;
		/// copyCard clears both.
		/// </summary>
		public CardData LastDragingCard;
		public CardData DragingCardDrawer;
		public CardData NowTargetCard;
		public System.Collections.Generic.List<CardData> AllCardInsts;
		/// <summary>
		/// When true, releases raise no tap.
		/// </summary>
		public bool IsDragingHaveLocater;
		public bool IsDirDragingOK;
		
		public event OnGetCardDataCB DeleteCardCB;
		public event OnGetCardDataCB OnTapCB;
		public event IsSelectOK IsSelectOKCB;
		
		/* private Param*/
		private bool is_update_ok_;
		/// <summary>
		/// Cards whose move animation is still running; a non-empty list blocks IsUpdateOK.
		/// </summary>
		private System.Collections.Generic.List<CardData> now_moving_card_;
		/// <summary>
		/// Vector3.zero marks that no press is held.
		/// </summary>
		private UnityEngine.Vector3 last_touch_pos_;
		
		public bool IsUpdateOK{
			get{
				return is_update_ok_ && !IsMovingNow;
			}
			set{
				is_update_ok_ = value;
			}
		}
		/// <summary>
		/// Creates the list on demand, so the property works even if read before Awake.
		/// </summary>
		public bool IsMovingNow{
			get{
				if(now_moving_card_ == null){
					now_moving_card_ = new System.Collections.Generic.List<CardData>();
				}
				return now_moving_card_.Count > 0;
			}
		}
		public int RayLayer{get;private set;}
		
		public delegate void OnGetCardDataCB(CardData card);
		public delegate bool IsSelectOK(CardData draging,CardData target);
		/* UnityEvents*/
		protected virtual void Awake()
		{
			RayLayer = UnityEngine.LayerMask.NameToLayer("RayRecever");
			now_moving_card_ = new System.Collections.Generic.List<CardData>();
		}
		
		/// <summary>
		/// Comparison for sorting slot transforms: higher rows sort first, then left to right. The
		/// y difference weighs 100 and x 10, so a.y=1, b.y=0 gives -100 (a first). The sum is
		/// floored, so an x gap of 0.05 alone gives 0 and counts as equal.
		/// </summary>
		public static int sortDeckLocater(UnityEngine.Transform a,UnityEngine.Transform b)
		{
			float x_dist_factor = 10;
			float y_dist_factor = 100;
			float x_dist = (a.localPosition.x - b.localPosition.x) * x_dist_factor;
			float y_dist = (b.localPosition.y - a.localPosition.y) * y_dist_factor;
			return UnityEngine.Mathf.FloorToInt(x_dist + y_dist);
		}
		/// <summary>
		/// The drag direction is the vector from the current pointer back to the press point. Its
		/// angle to straight down lies between 45 and 135 degrees when the motion is mostly
		/// sideways, and then IsDirDragingOK is cleared until the next press or release.
		/// </summary>
		private void LateUpdate()
		{
			if(!IsUpdateOK){
				return;
			}
			if(IsMovingNow){
				return;
			}
			if(Input.GetMouseButtonDown(0)){
				IsDirDragingOK = true;
				last_touch_pos_ = Input.mousePosition;
			}
			
			if(IsDirDragingOK && Input.GetMouseButton(0)
				&& last_touch_pos_ != UnityEngine.Vector3.zero){
				UnityEngine.Vector2 dist = last_touch_pos_ - Input.mousePosition;
				if(dist.magnitude > DirDragingError ){
					dist = dist.normalized;
					float dist_angle = UnityEngine.Vector2.Angle(dist,- UnityEngine.Vector2.up);
					if(45 <= dist_angle && dist_angle <= 135){
						// 上方向にスクロールしている
						IsDirDragingOK = false;
					}
				}
			}
			if(Input.GetMouseButtonUp(0)){
				IsDirDragingOK = true;
				last_touch_pos_ = UnityEngine.Vector3.zero;
			}
			updateDragingCard();
		}
		
		/// <summary>
		/// The clone is created before the source is disabled. setState(Disable) hides the source
		/// object, leaving only the clone visible.
		/// </summary>
		public void selectDragingCard(CardData card)
		{
			LastDragingCard = card;
			DragingCardDrawer = createDragingCard(LastDragingCard,card.dragingTime);
			LastDragingCard.setState(CardData.eState.Disable);
		}
		/// <summary>
		/// A set IsNowTickDisableUpdate consumes exactly one call. On release the ray is cast up to
		/// 10000 units against RayLayer only. The first matching card that is not dragging and not
		/// flagged IsTickTap raises OnTapCB and ends the search. Every card then gets
		/// update(false).
		/// </summary>
		public void updateDragingCard()
		{
			if(IsNowTickDisableUpdate){
				IsNowTickDisableUpdate = false;
				return;
			}
			if(AllCardInsts == null){
				return;
			}

			if(Input.GetMouseButtonUp(0)){
				if(!IsDragingHaveLocater){
					UnityEngine.Ray ray = SceneBase.MenuCamera.ScreenPointToRay(Input.mousePosition);
					UnityEngine.RaycastHit hit_info;
					bool is_hit = UnityEngine.Physics.Raycast(ray,out hit_info,10000,1 << RayLayer);
					if(is_hit) {
						foreach(CardData card in AllCardInsts){
							if(card.card_inst.collider == hit_info.collider && 
								card.state != CardData.eState.Disable)
							{
								card.update(true);
								if(!card.isDraging && ! card.card_inst.IsTickTap){
									if(OnTapCB != null){
										OnTapCB(card);
									}
									break;
								}
							}
							
						}
					}
				}
			}
			
			foreach(CardData card in AllCardInsts){
				card.update(false);
			}
		}
		
		/// <summary>
		/// The clone lives under this controller. It is moved to layer 0 with its collider off so
		/// the release raycast cannot hit it, and it is enlarged to 1.3 times on x and y.
		/// </summary>
		public CardData createDragingCard(CardData card,float draging_time){
			CardData create_data = createCard(card.user_card,transform,ResourcesPath.eCardTexType.Small,false);
			create_data.card_inst.transform.position = card.card_inst.transform.position;
			create_data.card_inst.gameObject.layer = 0;
			create_data.card_inst.collider.enabled = false;
			// カードの大きさを修正
			create_data.card_inst.transform.localScale = new UnityEngine.Vector3(1.3f,1.3f,1f);
			UnityEngine.Vector3 loc_pos = create_data.card_inst.transform.localPosition;
			create_data.card_inst.transform.localPosition = loc_pos;
			return create_data;
		}
		
		/// <summary>
		/// Sends the card 0.1 units down under this transform with destroy on, so it fades and is
		/// deleted. The move runs on the StaticUI.Menu_CardCtrl instance.
		/// </summary>
		public System.Collections.IEnumerator removeCard(CardData dat)
		{
			UnityEngine.Vector3 pos = dat.card_inst.transform.position + new UnityEngine.Vector3(0,-0.1f,0);
			UnityEngine.Vector3 scale = dat.card_inst.Tex.transform.localScale;
			UIWidget.Pivot pivot = dat.card_inst.Tex.pivot;
			yield return StartCoroutine(StaticUI.Menu_CardCtrl.moveCard(dat,pos,scale,transform,pivot,true));			
		}
		/// <summary>
		/// Fades every widget to the texture colour with zero alpha over MoveCardBaseTime, then
		/// deletes the card.
		/// </summary>
		public System.Collections.IEnumerator deleteCardDelay(CardData dat)
		{
			UnityEngine.Color c = dat.card_inst.Tex.color;
			UnityEngine.Color clear_color = c;
			clear_color.a = 0;
			
			float start_time = UnityEngine.Time.time;
			dat.startLerpColor();
			while( (UnityEngine.Time.time - start_time) < MoveCardBaseTime )
			{
				float t = MMath.facter(0,MoveCardBaseTime,UnityEngine.Time.time-start_time);
				dat.setColorT(t,clear_color);
				yield return null;
			}
			dat.endLerpColor(clear_color);
			deleteCard(dat);
		}
		
		/// <summary>
		/// Moves a card onto another card's position, texture scale, parent and pivot.
		/// </summary>
		public System.Collections.IEnumerator moveCard(CardData from,CardData to,bool is_end_destroy)
		{
			yield return StartCoroutine(moveCard(
				from
				,to.card_inst.transform.position
				,to.card_inst.Tex.transform.localScale
				,to.card_inst.transform.parent
				,to.card_inst.Tex.pivot
				,is_end_destroy
				)
            );
		}
		
		
		/// <summary>
		/// Registering the card first makes IsMovingNow true for the whole animation. A Bottom
		/// pivot moves the box collider centre up by half its height so the box sits above the
		/// anchor. With is_fast, the loop is skipped and the card snaps to the end state.
		/// </summary>
		public System.Collections.IEnumerator moveCard(
			CardData a
			,UnityEngine.Vector3 pos
			,UnityEngine.Vector3 scale
			,UnityEngine.Transform new_parent
			,UIWidget.Pivot pivot
			,bool is_end_destroy
			,bool is_fast = false
			)
		{
			now_moving_card_.Add(a);
			
			UnityEngine.Transform a_t = a.card_inst.transform;
			UnityEngine.Transform a_tex_t = a.card_inst.Tex.transform;

			a_t.parent= new_parent;
			if(pivot == UIWidget.Pivot.Bottom)
			{
				UnityEngine.BoxCollider col = a.card_inst.collider as UnityEngine.BoxCollider;
				UnityEngine.Vector3 col_center = col.center;
				col_center.y = col.size.y * 0.5f;
				col.center = col_center;
			}
			
			UnityEngine.Vector3 PosOffset = new UnityEngine.Vector3(0,0,0);
			
			UnityEngine.Vector3 pos_a = a_t.position + PosOffset;
			pos += PosOffset;
			
			
			UnityEngine.Vector3 scale_a = a_tex_t.localScale;
			UnityEngine.Vector3 root_scale_a = a_t.localScale;
			
			UnityEngine.Color color_a = a.card_inst.Tex.color;
			
			UnityEngine.Color clear_color = color_a;
			clear_color.a = 0;
			
			float now_swap_time = MoveCardBaseTime;
			float start_time = UnityEngine.Time.time;
			
			a.startLerpColor();
			if(is_fast == false){
				while( (UnityEngine.Time.time - start_time) < now_swap_time )
				{
					float t = MMath.facter(0,now_swap_time,UnityEngine.Time.time-start_time);
					a_t.position        = MMath.lerpVector3(pos_a,pos,t);
					a_tex_t.localScale     = MMath.lerpVector3(scale_a,scale,t);
					a_t.localScale    = MMath.lerpVector3(root_scale_a,UnityEngine.Vector3.one,t);
					// Color.Lerp clamps t, so scaling it by 1.5 makes the fade reach full
					// transparency at two-thirds of the move. A kept card blends back to its
					// default colours instead.
					if(is_end_destroy)
					{
						a.setColorT(t * 1.5f,clear_color);
					}else{
						a.setColorTDefault(t);
					}
					yield return null;
				}
			}
			if(is_end_destroy){
				a.endLerpColor(clear_color);
			}else{
				a.endLerpColorDefault();
			}
			// The collider is resized to the final texture scale so hit tests match the card's new
			// size.
			a_t.position = pos - PosOffset;
			a_tex_t.localScale = scale;
			UnityEngine.BoxCollider box = a_t.collider as UnityEngine.BoxCollider;
			box.size = scale;
			a_t.localScale = UnityEngine.Vector3.one;
			// Waits one frame before leaving the moving list, so input stays blocked for the frame
			// the card lands.
			yield return null;
			
			now_moving_card_.Remove(a);
			if(is_end_destroy){
				deleteCard(a);
			}
		}

		/// <summary>
		/// Exchanges deck_index, then starts both moves without waiting. Each card takes the
		/// other's place, scale and parent but keeps its own pivot. The coroutine ends at once, so
		/// callers use IsMovingNow to wait for completion.
		/// </summary>
		public System.Collections.IEnumerator swapMoveCard(CardData a,CardData b,bool is_end_destroy_a,bool is_end_destroy_b)
		{
			UnityEngine.Transform a_t = a.card_inst.transform;
			UnityEngine.Transform b_t = b.card_inst.transform;
			
			UnityEngine.Transform parent_a = a_t.parent;
			UnityEngine.Transform parent_b = b_t.parent;
			
			UnityEngine.Vector3 pos_a = a_t.position;
			UnityEngine.Vector3 pos_b = b_t.position;
			
			UnityEngine.Vector3 scale_a = a.card_inst.Tex.transform.localScale;
			UnityEngine.Vector3 scale_b = b.card_inst.Tex.transform.localScale;
			
			int a_idx = a.deck_index;
			a.deck_index = b.deck_index;
			b.deck_index = a_idx;
			
			a.isDirDraging = false;
			
			UIWidget.Pivot pivot_a = a.card_inst.Tex.pivot;
			UIWidget.Pivot pivot_b = b.card_inst.Tex.pivot;
			
			StartCoroutine(moveCard(a,pos_b,scale_b,parent_b,pivot_a,is_end_destroy_a));
			StartCoroutine(moveCard(b,pos_a,scale_a,parent_a,pivot_b,is_end_destroy_b));
			yield break;
		}
		/// <summary>
		/// The clone is put back on the ray layer with its collider on, so it can be tapped in its
		/// new slot. Setting it fully clear just before moveCard makes that move's colour snapshot
		/// transparent, so the card fades in while it travels to the target. Returns the clone and
		/// clears all drag references.
		/// </summary>
		public CardData copyCard(CardData card,UnityEngine.Transform target)
		{
			selectDragingCard(card);
			DragingCardDrawer.card_inst.gameObject.layer = StaticUI.Menu_CardCtrl.RayLayer;
			DragingCardDrawer.card_inst.collider.enabled = true;
			DragingCardDrawer.card_inst.transform.localScale = card.card_inst.transform.localScale;
			DragingCardDrawer.endLerpColor(UnityEngine.Color.clear);
			UnityEngine.Vector3 pos = target.position;
			UnityEngine.Vector3 scale = DragingCardDrawer.card_inst.Tex.transform.localScale;
			StartCoroutine(moveCard(DragingCardDrawer,pos,scale,target,UIWidget.Pivot.Bottom,false));
			CardData ret = DragingCardDrawer;
			
			DragingCardDrawer = null;
			NowTargetCard = null;
			LastDragingCard = null;
			return ret;
		}
		/// <summary>
		/// Ignores null. Otherwise it removes the card from the list, raises DeleteCardCB, and
		/// destroys the card object if one exists.
		/// </summary>
		public void deleteCard(CardData card){
			if(card == null ){
				return ;
			}
			if(AllCardInsts != null){
				AllCardInsts.Remove(card);
			}
			if(DeleteCardCB != null){
				DeleteCardCB(card);
			}
			if(card.card_inst != null)
			UnityEngine.Object.Destroy(card.card_inst.gameObject);
		}
		/// <summary>
		/// The texture is loaded at Small size while tex_type goes to Card.create. Colours are
		/// recorded for all child widgets, inactive ones included, and become the targets of the
		/// default fades. The collider takes the texture's scale, and the card joins AllCardInsts
		/// only when that list exists.
		/// </summary>
		public CardData createCard(Param.User.UserCard card,UnityEngine.Transform root,ResourcesPath.eCardTexType tex_type,bool favo_enable)
		{
			int card_id = card.card_id;
			Param.Card.CardData card_param;
			GP.Instance.getCardData(card_id,out card_param);
			
			
			CardData data = new CardData();
			
			data.user_card = card;
			
			data.card_inst = Card.create<EditCard>(
				card_id,
				root,
				GP.Instance.loadCardTexture(ResourcesPath.eCardTexType.Small, card_id)
				,tex_type
				);
			data.card_inst.setupEditCard(card,gameObject,favo_enable);
			UnityEngine.BoxCollider edit = data.card_inst.collider as UnityEngine.BoxCollider;
			edit.size = data.card_inst.Tex.transform.localScale;
			
			UnityEngine.GameObject gobj = data.card_inst.gameObject;
			gobj.layer = RayLayer;
			data.widgets_ = data.card_inst.GetComponentsInChildren<UIWidget>(true);
			data.default_widget_colors_ = new UnityEngine.Color[data.widgets_.Length];
			for(int i = 0;i < data.widgets_.Length;i++)
			{
				data.default_widget_colors_[i] = data.widgets_[i].color;
			}
			
			if(AllCardInsts != null)
			{
				AllCardInsts.Add(data);
			}
			return data;
		}
		
		/// <summary>
		/// Checks decks 1 to 4. A deck counts as changed when any slot's card, the leader, or the
		/// computed power or HP differs. If only a favourite flag changed, deck 1 is reported so
		/// something still refreshes. For example, toggling one favourite returns [1].
		/// </summary>
		public static System.Collections.Generic.List<int> calcChangeStatusDeckIDs(Param.User.User before,Param.User.User after)
		{
			bool IsChangeFavorite = false;
			System.Collections.Generic.List<int> DeckIDList = new System.Collections.Generic.List<int>();
			for(int i = 1;i < 5; i++){
				Param.User.UserDeck after_deck = after.getDeck(i);
				Param.User.UserDeck before_deck = before.getDeck(i);
				bool IsChange = false;
				for(int j = 0;j < AppliConstants.DECK_CARD_NUM;j++){
					Param.User.UserDeckCard after_card = after_deck.user_deck_card[j];
					Param.User.UserDeckCard before_card = before_deck.user_deck_card[j];
					if(after_card.user_card_id != before_card.user_card_id){
						IsChange = true;
						break;
					}
				}
				if(after_deck.user_deck_leader_card_id != before_deck.user_deck_leader_card_id){
					IsChange = true;
				}
					
				int before_power = 0;
				int before_hp = 0;
				int after_power = 0;
				int after_hp = 0;
				GP.Instance.calcDeckParam(after,after_deck.user_deck_id,ref after_hp,ref after_power,GP.Instance.ComplateRateFactions);
				GP.Instance.calcDeckParam(before,before_deck.user_deck_id,ref before_hp,ref before_power,GP.Instance.ComplateRateFactions);
				if(before_power != after_power ||
					before_hp != after_hp){
					IsChange = true;
				}
				if(IsChange){
					DeckIDList.Add(i);
				}
			}
			foreach( Param.User.UserCard before_card in before.user_cards){
				Param.User.UserCard after_card = after.getCard(before_card.user_card_id);
				if(after_card.is_favorite != before_card.is_favorite){
					IsChangeFavorite = true;
					break;
				}
			}
			
			if(IsChangeFavorite && DeckIDList.Count <= 0){
				DeckIDList.Add(1);
			}
			return DeckIDList;
		}
	}
}
