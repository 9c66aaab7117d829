/*=============================================================================
  リソース管理-パス管理

 ==============================================================================*/
using UnityEngine;

public class ResourcesPath
{
	//==================================================
	//定数宣言
	//==================================================
	
	public enum eCardTexType {
		Small,
		Middle,
		Large,
		Cutin,
		// The shared atlas texture; Card.setTexture then reads the card UV rect.
		COMMON,
	}


	public class ASB
	{
		// ID からアセットバンドル名全文
		public static string AssetBundle(int asset_id)
		{
			// Folder pads the id to at least five digits, so 42 becomes "Asset_00042_Android" and
			// 123456 becomes "Asset_123456_Android". The "_Android" suffix is a constant string,
			// so every id gets the same tag whatever platform is running.
			return Folder(asset_id) + "_Android";
		}

		// クエストマッププレハブ
		public static string QuestMap() { return FileName(ResourcesPath.ASB.eASBPrefab.QuestMap); }
		// クエストマップのエリアアイコンプレハブ
		public static string QuestMapArea() { return FileName(ResourcesPath.ASB.eASBPrefab.QuestMapAreaIcon); }
		// クエストマップ内の各エリアプレハブ
		public static string AreaMap(int area_id) { return FileName(ResourcesPath.ASB.eASBPrefab.QuestMapArea) + "_" + area_id.ToString("0000"); }
		
		
		// ガチャトップアイテム
		public static string GachaTop(int sub_id) { return FileName(ResourcesPath.ASB.eASBPrefab.GachaListItem) + "_" + sub_id.ToString("00"); }
		// ガチャ詳細
		public static string GachaDetail(int sub_id) { return FileName(ResourcesPath.ASB.eASBPrefab.GachaDetail) + "_" + sub_id.ToString("00"); }
		// ガチャ背景
		public static string GachaBack(int sub_id) { return FileName(ResourcesPath.ASB.eASBPrefab.GachaBack) + "_" + sub_id.ToString("00"); }
		// ガチャ演出
		public static string GachaEffect(int sub_id) { return FileName(ResourcesPath.ASB.eASBPrefab.GachaEffect) + "_" + sub_id.ToString("00"); }
		//コロシアム：TOPバナー
		public static string ColiseumTopBanner(int sub_id) { return FileName(ResourcesPath.ASB.eASBPrefab.ColiseumTopBanner) + "_" + sub_id.ToString("00"); }		
		//コロシアム：ミニバナー
		public static string ColiseumMiniBanner(int sub_id) { return FileName(ResourcesPath.ASB.eASBPrefab.ColiseumMiniBanner) + "_" + sub_id.ToString("00"); }
		


		//--------------------------------------------------
		//内部使用 string生成用
		//--------------------------------------------------

		// IDからフォルダ名生成
		private static string Folder (int asset_id)
		{
			// Starts from an empty string and appends, so the result is always "Asset_" followed
			// by the padded id. A negative id keeps its sign inside the pad: -5 gives
			// "Asset_-00005".
			string retVal = string.Empty;
			retVal += "Asset_" + asset_id.ToString("00000");		// Asset_10101
			return retVal;
		}
		// 各種プレハブタイプからファイル名生成
		private static string FileName(ResourcesPath.ASB.eASBPrefab type)
		{
			string retVal = string.Empty;
			// The enum is backed by long, so a value cast from any number can arrive here.
			// Anything below zero, or from MAX upward, skips the switch and comes back as an empty
			// string instead of throwing. Callers that append a suffix would then get a name such
			// as "_03".
			if( type >= 0 && type <= ResourcesPath.ASB.eASBPrefab.MAX-1 )
			{
				// A member without a case here also yields an empty string. Adding a member to
				// eASBPrefab therefore needs a matching case, or its helpers silently produce a
				// bare suffix.
				switch(type)
				{
				case eASBPrefab.GachaListItem:		retVal += "GachaListItem";				break;	// "GachaListItem_00"
				case eASBPrefab.GachaDetail:		retVal += "panel_Summon_GachaDetail";	break;	// "panel_Summon_GachaDetail"
				case eASBPrefab.GachaBack:			retVal += "panel_Summon_bg";			break;	// "panel_Summon_bg"
				case eASBPrefab.GachaEffect:		retVal += "Summon_eff";					break;	// "Summon_eff"
				case eASBPrefab.SmallBanner:		retVal += "SmallBanner";				break;	// "_01"
				case eASBPrefab.ColiseumTopBanner:	retVal += "Coliseum_TopBanner";			break;	// "_01"
				case eASBPrefab.ColiseumMiniBanner:	retVal += "Coliseum_MiniBanner";		break;	// "_01"
				case eASBPrefab.QuestMap:			retVal += "QuestMap";					break;	// "QuestMap"
				case eASBPrefab.QuestMapArea:		retVal += "QuestArea";					break;
				case eASBPrefab.QuestMapAreaIcon:	retVal += "QuestMapArea_000";			break;
				}
			}
			return retVal;
		}

		// アセットバンドルリソース名
		private enum eASBPrefab : long {
			/// <summary>
			/// The explicit zero anchors the range check in FileName, which relies on the members
			/// being numbered consecutively from 0 up to MAX.
			/// </summary>
			GachaListItem = 0,
			GachaDetail,
			GachaBack,
			GachaEffect,
			SmallBanner,
			ColiseumTopBanner,
			ColiseumMiniBanner,
			QuestMap,
			QuestMapArea,
			QuestMapAreaIcon,

			/// <summary>
			/// MAX is a sentinel, not a resource. FileName uses MAX-1 as its upper bound, so new
			/// members must be declared above it to stay inside the accepted range.
			/// </summary>
			MAX
		};
	}


	// モーションパス
	public class Motion {
		/// <summary>
		/// Prefix under which motion assets are kept. Callers append a motion name to it.
		/// </summary>
		public const string Root = "GUI/motions/";
	}


	// プレハブパス
	public class Prefabs {
		/// <summary>
		/// Root and ScenesRoot are public prefixes for callers that build paths themselves. The
		/// nested classes below write their paths out in full and do not concatenate these.
		/// </summary>
		public const string Root = "Prefabs/";
		public const string ScenesRoot = "Prefabs/Scenes/";

		// CommonPrefabパス
		public class Common {
			/// <summary>
			/// Root is private and is not used by the constants that follow, which repeat the
			/// folder in full. Changing Root alone therefore moves none of them; each literal must
			/// be edited.
			/// </summary>
			private const string Root = "Prefabs/Scenes/Common/";
			/// <summary>
			/// These are const, so their values are compiled into every caller. A change takes
			/// effect only once the callers are rebuilt with it.
			/// </summary>
			public const string TouchEffect = "Prefabs/Scenes/Common/toucheffect";
			public const string MessageSystem = "Prefabs/Scenes/Common/MessageSystem";
			public const string Panel_Skip = "Prefabs/Scenes/Common/Panel_skip";	// ADV中の読み飛ばしボタン

			//--------------------------------------------------
			//タッチエフェクトで使用するタッチ用の物
			//--------------------------------------------------
			public static string CommonTouchIcon = "Prefabs/Scenes/Common/touch";
			
			//--------------------------------------------------
			//カード画像(ハッター)
			//--------------------------------------------------
			public static string Card(ResourcesPath.eCardTexType type) {
				// The suffix comes from Util.getCardHutter, so Large gives
				// "Prefabs/Scenes/Common/Card_l". COMMON, or any type without a case there, gives
				// "Prefabs/Scenes/Common/Card_" with nothing after the underscore.
				return "Prefabs/Scenes/Common/Card_" + ResourcesPath.Util.getCardHutter(type);
			}
		}

		
		// コロシアムシーン
		public class Coliseum {
			/// <summary>
			/// This scene folder is spelled "Colliseum", while the UI folder further down uses
			/// "Coliseum". Each string must stay exactly as written to match its own folder.
			/// </summary>
			private const string Root = "Prefabs/Scenes/Colliseum/";
		}


		// エフェクトパス
		public class Effects {
			/// <summary>
			/// The three private roots name the effect folders. The public constants below repeat
			/// those prefixes literally, so 2D and 3D effects can be told apart just by reading
			/// each path.
			/// </summary>
			private const string Root = "Prefabs/Effects/";
			private const string Root2D = "Prefabs/Effects/2D/";
			private const string Root3D = "Prefabs/Effects/3D/";

			// バトル
			public const string BattleLose = "Prefabs/Effects/2D/FX_Battle_Lose";
			public const string BattleWin = "Prefabs/Effects/2D/FX_Battle_Win";
			public const string CardSet = "Prefabs/Effects/2D/FX_CardSet";
			public const string DamagePopup_Player = "Prefabs/Effects/2D/FX_DamNum_Player";
			public const string DamagePopup_Enemy = "Prefabs/Effects/2D/FX_DamNum_Enemy";
			public const string HealPopup_Player = "Prefabs/Effects/2D/FX_HealNum_Player";
			public const string HealPopup_Enemy = "Prefabs/Effects/2D/FX_HealNum_Enemy";
			// クエスト
			public const string DropItem1 = "Prefabs/Effects/2D/FX_Card_S";
			public const string DropItem2 = "Prefabs/Effects/2D/FX_Card_M";
			public const string DropItem3 = "Prefabs/Effects/2D/FX_Card_L";
			/// <summary>
			/// LightBall and OrderSelect live under the 3D effects folder; the other entries in
			/// these groups are 2D.
			/// </summary>
			public const string LightBall = "Prefabs/Effects/3D/lightball";
			// VS
			public const string OrderSelect = "Prefabs/Effects/3D/FX_coin_3D";
			public const string NumSet = "Prefabs/Effects/2D/FX_NumSet";
			// ガチャ
			public const string SummonProduct_Rare = "Prefabs/Effects/3D/Summon_eff_nomal";
			public const string SummonProduct_HRare = "Prefabs/Effects/3D/Summon_eff_rare";
			public const string SummonProduct_SRare = "Prefabs/Effects/3D/Summon_eff_srare";

			// カード排出エフェクト
			public static string ResultCard(int rarity)
			{
				// Every result starts from the 2D "FX_Card_" prefix. The switch then appends a
				// two-digit rarity index and a label.
				string retVal = "Prefabs/Effects/2D/FX_Card_";
				// Only rarities 1 to 6 have their own effect. Textures.CardFrame accepts up to 12,
				// so a rarity above 6 that is valid there still falls to the default here.
				switch(rarity)
				{
				case 1: retVal += "01_Normal";break;
				case 2: retVal += "02_HighNormal";break;
				case 3: retVal += "03_Rare";break;
				case 4: retVal += "04_HighRare";break;
				case 5: retVal += "05_SuperRare";break;
				case 6: retVal += "06_Legend";break;
				// An unknown rarity is logged through Debug.Log and then treated as rarity 1. For
				// example, 0 or 7 returns "Prefabs/Effects/2D/FX_Card_01_Normal", so a caller
				// always receives a loadable path.
				default:	Debug.Log( "サポートされていないレアリティです : " + rarity);
					retVal += "01_Normal";
					break;
				}
				return retVal;
			}
		}


		// バトルシーン
		public class Battle {
			/// <summary>
			/// Root is private and unused by the literals. SkillPathBase, however, is used by
			/// SkillEffect, so editing it moves every skill path at once.
			/// </summary>
			private const string Root = "Prefabs/Scenes/Battle/";
			public const string HitEffect = "Prefabs/Scenes/Battle/hit_eff";
			public const string EnemyGuardEffect = "Prefabs/Scenes/Battle/battle_guardeff";
			public const string BattleCard = "Prefabs/Scenes/Battle/BattleCard";
			public const string Critical_Player = "Prefabs/Scenes/Battle/battle_critical_player";
			public const string Critical_Enemy = "Prefabs/Scenes/Battle/battle_critical_enemy";
			public const string Revive = "Prefabs/Scenes/Battle/Panel_Revive";
			private const string SkillPathBase = "Prefabs/Scenes/Battle/skills/";

			// スキルエフェクトプレハブのパスを作成するヘルパ
			public static string SkillEffect( int id )
			{
				// Joins the skills folder with the padded name: SkillEffect(12) gives
				// "Prefabs/Scenes/Battle/skills/skill_0012".
				return SkillPathBase + SkillEffectName(id);
			}
			
			/// <summary>
			/// Public on its own so callers can get the bare name without the folder. It pads to
			/// four digits, and ids of 10000 or more keep every digit.
			/// </summary>
			public static string SkillEffectName( int id )
			{
				return "skill_" + id.ToString("0000");
			}
		}
		
		// クエストシーン
		public class Quest
		{
			private const string Root = "Prefabs/Scenes/Quest/";
			/// <summary>
			/// QuestMap and QuestMapArea here are fixed scene prefabs. ASB.QuestMap and ASB.AreaMap
			/// produce separate names for lookup inside an asset bundle.
			/// </summary>
			public const string QuestMap = "Prefabs/Scenes/Quest/QuestMap";
			public const string QuestPoint = "Prefabs/Scenes/Quest/QuestPoint";
			public const string QuestMapArea = "Prefabs/Scenes/Quest/QuestMapArea";
			public const string QuestAreaOpen_Panel = "Prefabs/Scenes/Quest/Panel_area_open";
			public const string QuestAreaOpen_Point = "Prefabs/Scenes/Quest/area_open";
			public const string QuestAreaClear_Panel = "Prefabs/Scenes/Quest/Panel_area_clear";
		}
		
		// カード編集シーン
		public class Card
		{
			private const string Root = "Prefabs/Scenes/Card/";
			/// <summary>
			/// These are scene-level objects under Prefabs/Scenes/Card. The panels for the same
			/// screen are listed under UI.Card.
			/// </summary>
			public const string EditCard = "Prefabs/Scenes/Card/EditCard";	// カード編集シーン上で使われるカード3Dオブジェクト
			public const string Instruction_Prod = "Prefabs/Scenes/Card/FX_card_instruction";	// 指示出し演出
			public static string Combine_Prod(int count)
			{
				// The count is padded to two digits: Combine_Prod(3) gives
				// "Prefabs/Scenes/Card/FX_card_Combine_03", and 12 gives "..._12". A negative
				// count would produce a "-" inside the name.
				return "Prefabs/Scenes/Card/FX_card_Combine_" + count.ToString("00");
			}
		}
		
		// ガチャシーン
		public class Summons
		{
			private const string Root = "Prefabs/Scenes/Summon/";
			public const string Camera = "Prefabs/Scenes/Summon/Summon_3DCamera";	// ガチャシーンのカメラ演出；
		}
		
		// RaidBoss関連
		public class Raidboss {
			private const string Root = "Prefabs/Scenes/raidboss/";
			/// <summary>
			/// Both raid boss effects are fixed paths under the lowercase raidboss scene folder,
			/// with no id-based variant.
			/// </summary>
			public const string RaidBoss_OpenFX = "Prefabs/Scenes/raidboss/RaidBoss_OpenFX";
			public const string RaidBoss_ComboFX = "Prefabs/Scenes/raidboss/RaidBoss_ComboFX";
		}
	}



	// UI関連パス
	public class UI {
		//--------------------------------------------------
		//定数宣言
		//--------------------------------------------------
		public const string ItemRoot  = "Prefabs/NGUI/Item/";
		/// <summary>
		/// ItemRoot and PanelRoot are public prefixes for callers that build paths at runtime. None
		/// of the nested constants below are derived from them, so changing either affects only
		/// such callers.
		/// </summary>
		public const string PanelRoot = "Prefabs/NGUI/Panel/";


		// Commonで使用する物
		public class Common {
			// File Root
			public const string CommonPanelRoot = "Prefabs/NGUI/Panel/Common/";
			/// <summary>
			/// The two roots split the UI into Panel folders and Item folders. An entry's folder
			/// decides which root it belongs to, not the section it is listed in.
			/// </summary>
			public const string CommonItemRoot = "Prefabs/NGUI/Item/Common/";

			// Panel
			public const string DialogCheck = "Prefabs/NGUI/Panel/Common/Panel_dialog2_check";
			public const string DialogChoice = "Prefabs/NGUI/Panel/Common/Panel_dialog2_choice";
			public const string DialogNoBtn = "Prefabs/NGUI/Panel/Common/Panel_dialog2_nobutton";
			public const string DialogNoClose = "Prefabs/NGUI/Panel/Common/Panel_dialog2_noclose";
			public const string MenuBar = "Prefabs/NGUI/Panel/Common/Panel_menubar";
			public const string TopFrame = "Prefabs/NGUI/Panel/Common/Panel_topframe";
			public const string TitleBar = "Prefabs/NGUI/Panel/Common/Panel_static_title";
			public const string StatickBottomMenu = "Prefabs/NGUI/Panel/Common/Panel_static_Bottom_Menu";
			public const string Common_Back = "Prefabs/NGUI/Panel/Common/Panel_Common_Back";
			public const string PopupMenu_Card = "Prefabs/NGUI/Panel/Common/Panel_popupmenu_card";
			public const string PopupMenu_Etc = "Prefabs/NGUI/Panel/Common/Panel_popupmenu_etc";
			public const string PopupMenu_Summon = "Prefabs/NGUI/Panel/Common/Panel_popupmenu_summon";
			public const string PopupMenu_User = "Prefabs/NGUI/Panel/Common/Panel_popupmenu_user";
			public const string PopupMenu_SelectMenu = "Prefabs/NGUI/Panel/Common/Panel_popupmenu_selectmenu";
			public const string HaveCards = "Prefabs/NGUI/Panel/Common/Panel_HaveCards";
			public const string Quit = "Prefabs/NGUI/Panel/Common/Panel_dialog_quit";
			public const string Panel_Maintenance = "Prefabs/NGUI/Panel/Common/Panel_dialog_maintenance";
			/// <summary>
			/// EventBanner sits in the Panel group but resolves under the Item/Common folder.
			/// </summary>
			public const string EventBanner = "Prefabs/NGUI/Item/Common/eventbanner";
			/// <summary>
			/// MPDialog resolves under the Quest panel folder, not CommonPanelRoot, even though it
			/// is grouped with the common panels.
			/// </summary>
			public const string MPDialog = "Prefabs/NGUI/Panel/Quest/Panel_MP_recover";
		}


		// 対戦前画面
		public class VS {
			/// <summary>
			/// Root is private and unused by the literals that follow, as in the other UI groups.
			/// Each constant carries the full folder itself.
			/// </summary>
			private const string Root = "Prefabs/NGUI/Panel/VS/";
			public const string Back = "Prefabs/NGUI/Panel/VS/Panel_vs_back";
			public const string NumberSelect = "Prefabs/NGUI/Panel/VS/Panel_vs_numberselect";
			public const string VSMenu = "Prefabs/NGUI/Panel/VS/Panel_vs_vs";
			public const string OrderSelect = "Prefabs/NGUI/Panel/VS/Panel_vs_orderselect";
		}


		// 対戦後画面
		public class BattleResult {
			/// <summary>
			/// The result screens live in the lowercase "result" folder. Each constant spells that
			/// folder out in full.
			/// </summary>
			private const string Root = "Prefabs/NGUI/Panel/result/";
			public const string Back = "Prefabs/NGUI/Panel/result/Panel_result_back";
			public const string Total = "Prefabs/NGUI/Panel/result/Panel_result_total";
			public const string GotoSelect = "Prefabs/NGUI/Panel/result/Panel_result_popup";
			public const string LevelUP = "Prefabs/NGUI/Panel/result/Panel_result_LevelUP";
		}


		// バトル関連
		public class Battle {
			// File Root
			public const string BtlPanelRoot = "Prefabs/NGUI/Panel/Battle/";
			/// <summary>
			/// BtlPanelRoot and BtlItemRoot are public, so callers can build further battle paths
			/// from them. Every entry below except AttackLogItem is a panel.
			/// </summary>
			public const string BtlItemRoot = "Prefabs/NGUI/Item/Battle/";
			public const string MainMenu = "Prefabs/NGUI/Panel/Battle/Panel_Battle";
			public const string Back = "Prefabs/NGUI/Panel/Battle/Panel_Battleback_3D";
			public const string MainMenuHUD = "Prefabs/NGUI/Panel/Battle/Panel_Battle_HUD_3D";
			public const string HitAndBlowPlayer = "Prefabs/NGUI/Panel/Battle/Panel_playerhitandblow";
			public const string HitAndBlowEnemy = "Prefabs/NGUI/Panel/Battle/Panel_enemyhitandblow";
			public const string AttackLogItem = "Prefabs/NGUI/Item/Battle/Attack_history_item";
			public const string SkillCutinPlayer = "Prefabs/NGUI/Panel/Battle/Panel_playerskillcutin";
			public const string SkillCutinEnemy = "Prefabs/NGUI/Panel/Battle/Panel_enemyskillcutin";
			public const string SkillDialog = "Prefabs/NGUI/Panel/Battle/Panel_dialog_skill";
			public const string LogBoard = "Prefabs/NGUI/Panel/Battle/Panel_history_board";
			public const string Num_Advice = "Prefabs/NGUI/Panel/Battle/Panel_Num_Advice";
			
			/// <summary>
			/// The turn-start file names begin with a lowercase "panel_", unlike most panels in
			/// this group. The strings are kept exactly as they are.
			/// </summary>
			public const string StartTurn_Player = "Prefabs/NGUI/Panel/Battle/panel_Battle_playerturn";
			public const string StartTurn_Enemy = "Prefabs/NGUI/Panel/Battle/panel_Battle_enemyturn";
			
			public const string Continue = "Prefabs/NGUI/Panel/Battle/Panel_BattleContinue";
		}


		// タイトル
		public class Title {
			/// <summary>
			/// Title, Loading, FreeBattle and Quest expose their Root publicly, unlike most other
			/// groups, where Root is private.
			/// </summary>
			public const string Root = "Prefabs/NGUI/Panel/Title/";
			public const string TitleBack = "Prefabs/NGUI/Panel/Title/Panel_TitleBack";
		}
		
		// ローディング
		public class Loading {
			public const string Root = "Prefabs/NGUI/Panel/Loading/";
			public const string Panel_Loading = "Prefabs/NGUI/Panel/Loading/Panel_Loading";
		}
		
		// フリーバトル
		public class FreeBattle {
			public const string Root = "Prefabs/NGUI/Panel/Freebattle/";
			public const string Panel_Main = "Prefabs/NGUI/Panel/Freebattle/Panel_Freebattle";
			public const string Panel_DeckDetail = "Prefabs/NGUI/Panel/Freebattle/Panel_Freebattle_Info";
			public const string Panel_Result = "Prefabs/NGUI/Panel/Freebattle/Panel_freebattle_result";
		}
		
		// クエスト関連
		public class Quest {
			public const string Root = "Prefabs/NGUI/Panel/Quest/";
			public const string WorldHUD = "Prefabs/NGUI/Panel/Quest/Panel_Quest_WorldHUD";
			public const string AreaHUD = "Prefabs/NGUI/Panel/Quest/Panel_Quest_AreaHUD";
			public const string QuestInfo = "Prefabs/NGUI/Panel/Quest/Panel_Quest_QuestInfo";
		}
		
		// ログイン
		public class Login {
			public const string Root = "Prefabs/NGUI/Panel/Login/";
			/// <summary>
			/// Login and Friend expose their _ItemRoot publicly. The same field is private in the
			/// other groups.
			/// </summary>
			public const string _ItemRoot = "Prefabs/NGUI/Item/Login/";
			public const string Top = "Prefabs/NGUI/Panel/Login/Panel_login_Top";
			public const string Item_Card = "Prefabs/NGUI/Item/Login/Login_Item_Card";
			public const string Item_Crystal = "Prefabs/NGUI/Item/Login/Login_Item_Crystal";
			public const string Item_Ether = "Prefabs/NGUI/Item/Login/Login_Item_Ether";
			public const string Item_Jewel = "Prefabs/NGUI/Item/Login/Login_Item_Jewel";
			public const string Item_MP = "Prefabs/NGUI/Item/Login/Login_Item_MP";
			public const string Items = "Prefabs/NGUI/Item/Login/Login_Item_items";
		}
		
		// 交友
		public class Friend {
			public const string Root = "Prefabs/NGUI/Panel/friend/";
			public const string _ItemRoot = "Prefabs/NGUI/Item/friend/";
			public const string Top = "Prefabs/NGUI/Panel/friend/Panel_friend_Top";
			public const string Back = "Prefabs/NGUI/Panel/friend/Panel_friend_Back";
			/// <summary>
			/// UserInfo points to Panel_otherinfo_top, a panel for another player's info within the
			/// friend folder.
			/// </summary>
			public const string UserInfo = "Prefabs/NGUI/Panel/friend/Panel_otherinfo_top";
			public const string DeckItem = "Prefabs/NGUI/Item/friend/Friend_List_Item";
		}


		//カード編集
		public class Card {
			// File Root
			private const string Root = "Prefabs/NGUI/Panel/Card/";
			private const string _ItemRoot = "Prefabs/NGUI/Item/Card/";
			/// <summary>
			/// The two list items and the two deck items each come in player and enemy variants, as
			/// separate prefabs.
			/// </summary>
			public const string MiniDeck = "Prefabs/NGUI/Item/Card/team_List_Item";
			public const string MiniDeckEnemy = "Prefabs/NGUI/Item/Card/team_List_Item_Enemy";
			public const string DeckList = "Prefabs/NGUI/Panel/Card/Panel_Card_EditDeckList"; 
			public const string Back = "Prefabs/NGUI/Panel/Card/Panel_Card_Back";
			public const string CopyDialog = "Prefabs/NGUI/Panel/Card/Panel_Card_copyselect";
			public const string EditMember = "Prefabs/NGUI/Panel/Card/Panel_Card_memberchange";
			public const string EditLeader = "Prefabs/NGUI/Panel/Card/Panel_Card_leaderchange";
			public const string CardPocketSelect = "Prefabs/NGUI/Panel/Card/Panel_Card_pocketselect";
			public const string EditDeck = "Prefabs/NGUI/Panel/Card/Panel_Card_EditDeck";
			public const string FilterList = "Prefabs/NGUI/Panel/Card/Panel_Card_FilterList";
			public const string ChangeSameCard = "Prefabs/NGUI/Panel/Card/Panel_Card_ChangeSameCard";
			public const string EnterCheck = "Prefabs/NGUI/Panel/Card/Panel_Card_EnterCheck";
			public const string CardDetail = "Prefabs/NGUI/Panel/Card/Panel_Card_Detail";
			public const string CardBig = "Prefabs/NGUI/Panel/Card/Panel_Card_Big";
			public const string PowerUP = "Prefabs/NGUI/Panel/Card/Panel_Card_PowerUPMain";
			public const string Sale = "Prefabs/NGUI/Panel/Card/Panel_Card_SaleMain";
			public const string Combine = "Prefabs/NGUI/Panel/Card/Panel_Card_CombineMain";
			public const string Instruction = "Prefabs/NGUI/Panel/Card/Panel_Card_instructionMain";
			public const string SkillOverWrite = "Prefabs/NGUI/Panel/Card/Panel_Card_skilloverwrite";
			public const string DeckItem_Player = "Prefabs/NGUI/Item/Card/CardEdit_Deck_Item_Player";
			public const string DeckItem_Enemy = "Prefabs/NGUI/Item/Card/CardEdit_Deck_Item_Enemy";
		}


		//カード強化
		public class PowerUP {
			// File Root
			private const string Root = "Prefabs/NGUI/Panel/PowerUP/";
		}

		//召喚
		public class Summons {
			// File Root
			private const string Root = "Prefabs/NGUI/Panel/Summons/";
			private const string SItemRoot = "Prefabs/NGUI/Item/Summons/";
			public const string Back = "Prefabs/NGUI/Panel/Summons/Panel_Summon_Back";
			public const string Top  = "Prefabs/NGUI/Panel/Summons/Panel_Summon_Top";
			public const string ResultList = "Prefabs/NGUI/Panel/Summons/Panel_Summon_ResultList";
			/// <summary>
			/// Buttons resolves to the file Panel_Summon_Gachatop, so the constant name and the
			/// asset name differ.
			/// </summary>
			public const string Buttons	= "Prefabs/NGUI/Panel/Summons/Panel_Summon_Gachatop";
			public const string ResultDetail = "Prefabs/NGUI/Panel/Summons/Panel_Summon_ResultDetail";
		}

		//戦闘選択画面
		public class BattleSelect {
			// File Root
			private const string Root = "Prefabs/NGUI/Panel/BattleSelect/";
			private const string _ItemRoot = "Prefabs/NGUI/Item/BattleSelect/";
			public const string Top = "Prefabs/NGUI/Panel/BattleSelect/Panel_BattleSelect_Top";
			public const string MaintenanceBanner = "Prefabs/NGUI/Item/BattleSelect/BattleSelect_Maintenance";
		}

		//コロシアム
		public class Coliseum {
			// File Root
			private const string Root = "Prefabs/NGUI/Panel/Coliseum/";
			private const string _ItemRoot = "Prefabs/NGUI/Item/Coliseum/";
			/// <summary>
			/// ColiseumDetail and RivalInfo are two variants of the same detail panel, with the
			/// suffixes _Normal and _Rival.
			/// </summary>
			public const string ColiseumDetail = "Prefabs/NGUI/Panel/Coliseum/Panel_Coliseum_Detail_Normal";
			public const string Back = "Prefabs/NGUI/Panel/Coliseum/Panel_Coliseum_Back";
			public const string Matching_Connecting = "Prefabs/NGUI/Panel/Coliseum/Panel_Matching_Connecting";
			public const string Result = "Prefabs/NGUI/Panel/Coliseum/Panel_Coliseum_Result_total";
			/// <summary>
			/// ResultListItem is the only Item-folder entry in this group; everything else is a
			/// panel.
			/// </summary>
			public const string ResultListItem = "Prefabs/NGUI/Item/Coliseum/Coliseum_Result_Item";
			public const string RivalInfo = "Prefabs/NGUI/Panel/Coliseum/Panel_Coliseum_Detail_Rival";
		}
		
		
		// ユーザ情報
		public class User {
			// File Root
			private const string Root = "Prefabs/NGUI/Panel/user/";
			private const string _ItemRoot = "Prefabs/NGUI/Item/user/";
			/// <summary>
			/// InfoTop's file name starts with a lowercase "panel_", unlike the other user panels.
			/// CardListItem is the only item here.
			/// </summary>
			public const string InfoBack = "Prefabs/NGUI/Panel/user/Panel_userinfo_Back"; 
			public const string CardList = "Prefabs/NGUI/Panel/user/Panel_user_cardlist";
			public const string InfoTop = "Prefabs/NGUI/Panel/user/panel_userinfo_top";
			public const string UnitParameter = "Prefabs/NGUI/Panel/user/Panel_user_unitparameter";
			public const string UnitParameterPocket = "Prefabs/NGUI/Panel/user/Panel_user_unitparameter_pocket";
			public const string CardListItem = "Prefabs/NGUI/Item/user/user_cardlist_item"; 
		}
		
		
		// ミッション一覧
		public class Mission {
			// File Root
			private const string Root = "Prefabs/NGUI/Panel/Mission/";
			private const string _ItemRoot = "Prefabs/NGUI/Item/Mission/";
			public const string Back = "Prefabs/NGUI/Panel/Mission/Panel_mission_Back";
			public const string Top = "Prefabs/NGUI/Panel/Mission/Panel_mission_Top";
			public const string ListItem = "Prefabs/NGUI/Item/Mission/mission_list_item";
		}
		
		
		// プレゼントボックス
		public class PresentBox {
			// File Root
			private const string Root = "Prefabs/NGUI/Panel/present/";
			private const string _ItemRoot = "Prefabs/NGUI/Item/present/";
			/// <summary>
			/// Item_Card and Items are the two kinds of present list row: one for cards and one for
			/// other items.
			/// </summary>
			public const string Back = "Prefabs/NGUI/Panel/present/Panel_present_back";
			public const string Top = "Prefabs/NGUI/Panel/present/Panel_present_Top";
			public const string Filter = "Prefabs/NGUI/Panel/present/Panel_filter_popup";
			public const string Item_Card = "Prefabs/NGUI/Item/present/present_list_item_card";
			public const string Items = "Prefabs/NGUI/Item/present/present_list_item_items";
		}
		
		
		// システム設定パネル
		public class System {
			// File Root
			private const string Root = "Prefabs/NGUI/Panel/System/";
			/// <summary>
			/// Top resolves to the Panel_Option prefab, not a file named after the group.
			/// </summary>
			public const string Top = "Prefabs/NGUI/Panel/System/Panel_Option";
			public const string WebView = "Prefabs/NGUI/Panel/System/Panel_webview_interface";
		}
		
		
		// クレジットパネル
		public class Credit {
			// File Root
			private const string Root = "Prefabs/NGUI/Panel/credit/";
			/// <summary>
			/// Credit has only a top panel and a back panel.
			/// </summary>
			public const string Top = "Prefabs/NGUI/Panel/credit/Panel_credit_Top";
			public const string Back = "Prefabs/NGUI/Panel/credit/Panel_credit_Back";
		}


		// ロゴパネル
		public class Logo {
			// File Root
			private const string Root = "Prefabs/NGUI/Panel/Logo/";
			public const string Main = "Prefabs/NGUI/Panel/Logo/Panel_logo";
		}


		// ナビキャラパネル
		public class NaviChara {
			// File Root
			private const string Root = "Prefabs/NGUI/Panel/navichara/";
		
			/// <summary>
			/// Base is the container panel. The three numbered characters are separate prefabs with
			/// two-digit suffixes.
			/// </summary>
			public const string Base = "Prefabs/NGUI/Panel/navichara/Panel_navichara";
			public const string NaviChara1 = "Prefabs/NGUI/Panel/navichara/navichara_01";
			public const string NaviChara2 = "Prefabs/NGUI/Panel/navichara/navichara_02";
			public const string NaviChara3 = "Prefabs/NGUI/Panel/navichara/navichara_03";
		}


		//ヘルプ
		public class Help {
			// File Root
			private const string Root = "Prefabs/NGUI/Panel/help/";
			private const string _ItemRoot = "Prefabs/NGUI/Item/help/";
			public const string Back = "Prefabs/NGUI/Panel/help/Panel_help_Back"; 
			public const string Top = "Prefabs/NGUI/Panel/help/Panel_help_Top"; 
			public const string Topic = "Prefabs/NGUI/Panel/help/Panel_help_topic"; 
			/// <summary>
			/// ItemS1 is the only list item in the help group.
			/// </summary>
			public const string ItemS1 = "Prefabs/NGUI/Item/help/help_List_Item_s"; 
		}
		
		
		// ショップ
		public class Shop {
			// File Root
			private const string Root = "Prefabs/NGUI/Panel/shop/";
			private const string _ItemRoot = "Prefabs/NGUI/Item/shop/";
			public const string Back = "Prefabs/NGUI/Panel/shop/Panel_shop_Back";
			/// <summary>
			/// The crystal and jewel shops share the Back and Shop_Dialog panels but have separate
			/// top panels and list items.
			/// </summary>
			public const string Crystal_Top = "Prefabs/NGUI/Panel/shop/Panel_crystalshop_Top";
			public const string Crystal_CardDetail = "Prefabs/NGUI/Panel/shop/Panel_crystalshop_carddetail";
			public const string Crystal_ItemDetail = "Prefabs/NGUI/Panel/shop/Panel_crystalshop_itemdetail";
			public const string Jewel_Top = "Prefabs/NGUI/Panel/shop/Panel_shop_Top";
			public const string Shop_Dialog = "Prefabs/NGUI/Panel/shop/Panel_shop_dialog";
			public const string Item_Card = "Prefabs/NGUI/Item/shop/crystalshop_list_item_card";
			public const string Item_Items = "Prefabs/NGUI/Item/shop/crystalshop_list_item_items";
			public const string JewelShopItem = "Prefabs/NGUI/Item/shop/shop_list_item_jewel";
		}
		
		
		// ユーザー新規登録周りのパネル
		public class UserEntry {
			// File Root
			private const string Root = "Prefabs/NGUI/Panel/registration/";
			public const string FactionSelect = "Prefabs/NGUI/Panel/registration/Panel_factselect_top";
			public const string EntryBack = "Prefabs/NGUI/Panel/registration/Panel_registration_back";
			public const string NameSelect = "Prefabs/NGUI/Panel/registration/Panel_registration_top";
			/// <summary>
			/// Prologue resolves to Panel_goddess, and Transfer to Panel_transfer_top, inside the
			/// registration folder.
			/// </summary>
			public const string Prologue = "Prefabs/NGUI/Panel/registration/Panel_goddess";
			public const string Transfer = "Prefabs/NGUI/Panel/registration/Panel_transfer_top";
		}


		// 招待コード
		public class ExCode {
			// File Root
			private const string Root = "Prefabs/NGUI/Panel/invite/";
			private const string _ItemRoot = "Prefabs/NGUI/Item/invite/";
			/// <summary>
			/// Invite and item codes share this folder. The item-code list and the input screen
			/// each have separate rows for cards and for other items.
			/// </summary>
			public const string Back = "Prefabs/NGUI/Panel/invite/Panel_invite_back";
			public const string Select = "Prefabs/NGUI/Panel/invite/Panel_codeselect_top";
			public const string InviteTop = "Prefabs/NGUI/Panel/invite/Panel_invite_top";
			public const string ItemTop = "Prefabs/NGUI/Panel/invite/Panel_itemcode_top";
			public const string ItemInput = "Prefabs/NGUI/Panel/invite/Panel_itemcode_input";
			public const string ItemListItems = "Prefabs/NGUI/Item/invite/itemcode_item_items";
			public const string ItemListCard = "Prefabs/NGUI/Item/invite/itemcode_item_card";
			public const string ItemInputItems = "Prefabs/NGUI/Item/invite/itemcodeinput_item_items";
			public const string ItemInputCard = "Prefabs/NGUI/Item/invite/itemcodeinput_item_card";
		}
		// RaidBoss
		public class RaidBoss {
			// File Root
			private const string Root = "Prefabs/NGUI/Panel/raidboss/";
			private const string _ItemRoot = "Prefabs/NGUI/Item/raidboss/";
		
			// Panel
			public const string Back = "Prefabs/NGUI/Panel/raidboss/Panel_raidboss_Back";
			public const string Top = "Prefabs/NGUI/Panel/raidboss/Panel_raidboss";
			public const string QuestInfo = "Prefabs/NGUI/Panel/raidboss/Panel_raidboss_QuestInfo";
			public const string RequestList = "Prefabs/NGUI/Panel/raidboss/Panel_raidboss_RequestList";
			public const string RequestDetail = "Prefabs/NGUI/Panel/raidboss/Panel_raidboss_RequestDetail";
			public const string RaidBossStart = "Prefabs/NGUI/Panel/raidboss/Panel_raidboss_start";
			public const string BattleResult = "Prefabs/NGUI/Panel/raidboss/Panel_result_raid";
			/// <summary>
			/// The two point prefabs sit in the Panel folder but have no "Panel_" prefix; their
			/// suffixes are _n and _r.
			/// </summary>
			public const string RaidBossPoint_N = "Prefabs/NGUI/Panel/raidboss/raidbossPoint_n";
			public const string RaidBossPoint_R = "Prefabs/NGUI/Panel/raidboss/raidbossPoint_r";
			public const string RaidBossCardDetail = "Prefabs/NGUI/Panel/raidboss/Panel_raidboss_carddetail";
			public const string RaidBossItemDetail = "Prefabs/NGUI/Panel/raidboss/Panel_raidboss_itemdetail";

			// Item
			public const string Item_RescueRaidboss = "Prefabs/NGUI/Item/raidboss/request_List_Item";
			/// <summary>
			/// There are two versions of the rescue request row, plain and _active. Friend and
			/// player detail rows are separate prefabs.
			/// </summary>
			public const string Item_RescueRaidboss_Active = "Prefabs/NGUI/Item/raidboss/request_List_Item_active";
			public const string Item_RescueFriend = "Prefabs/NGUI/Item/raidboss/request_List_FriendDetail";
			public const string Item_RescuePlayer = "Prefabs/NGUI/Item/raidboss/request_List_PlayerDetail";
		}
	}


	// テクスチャパス
	public class Textures {
		//--------------------------------------------------
		//定数宣言
		//--------------------------------------------------
		public const string Root = "Textures/";
		
		//--------------------------------------------------
		//カード画像-通常
		//--------------------------------------------------
		public static string Card(string image_id, ResourcesPath.eCardTexType card_type)
		{
			// Builds "Textures/Card/", then the image id, an underscore and the size suffix. For
			// example, "1001" with Middle gives "Textures/Card/1001_m". A null id is treated as
			// empty by string concatenation, so the path still forms with nothing before the
			// underscore.
			string retVal = "Textures/Card/";
			retVal += image_id + "_";
			// For COMMON the suffix is empty, so the path ends in "_". That texture is read by UV
			// rect, not by a per-size file name.
			retVal += ResourcesPath.Util.getCardHutter(card_type);
			
			return retVal;
		}

		//--------------------------------------------------
		//クエストマップに貼り付ける背景テクスチャ
		//--------------------------------------------------
		public static string AreaMapTex(int area_id)
		{
			// Returns only the texture name, without the Textures/ root, so the caller supplies
			// the location. The area id is padded to four digits, as in ASB.AreaMap: 5 gives
			// "areamap_0005".
			return "areamap_" + area_id.ToString("0000");
		}

		//--------------------------------------------------
		//陣営アイコン- COMMON画像
		//--------------------------------------------------
		public static string MenuFactionIcon(Param.Common.eFaction id)
		{
			// Each faction has its own letter. Any other value, including a new faction without a
			// case, silently returns the red icon.
			switch(id)
			{
			case Param.Common.eFaction.Red:	return "common_faction_r";
			case Param.Common.eFaction.Green:return "common_faction_g";
			case Param.Common.eFaction.Blue:	return "common_faction_b";
			case Param.Common.eFaction.SP:		return "common_faction_s";
			default:return "common_faction_r";
			}
		}

		//--------------------------------------------------
		//陣営アイコン- カード画像
		//--------------------------------------------------
		public static string FactionIcon(Param.Common.eFaction id)
		{
			// Same mapping as MenuFactionIcon but with card icon names. Unknown factions again
			// fall back to red without logging.
			switch(id)
			{
			case Param.Common.eFaction.Red:	return "card_facticon_r";
			case Param.Common.eFaction.Green:	return "card_facticon_g";
			case Param.Common.eFaction.Blue:	return "card_facticon_b";
			case Param.Common.eFaction.SP:		return "card_facticon_s";
			default:return "card_facticon_r";
			}
		}

		//--------------------------------------------------
		//陣営枠
		//--------------------------------------------------
		public static string FactionFrame(Param.Common.eFaction id)
		{
			// Unlike the two icon lookups above, an unknown faction here logs a warning before
			// falling back to the red frame.
			switch(id)
			{
			case Param.Common.eFaction.Red:	return "card_framer";
			case Param.Common.eFaction.Green:	return "card_frameg";
			case Param.Common.eFaction.Blue:	return "card_frameb";
			case Param.Common.eFaction.SP:		return "card_frames";
			default:
				Debug.LogWarning("Invalid Faction : " + id);
				return "card_framer";
			}
		}

		//--------------------------------------------------
		//枠
		//--------------------------------------------------
		public static string CardFrame(int rarity)
		{
			// Rarities are paired onto frames, so the frame number equals (rarity + 1) / 2 using
			// integer division. For example, 7 gives (7 + 1) / 2 = 4, which is "card_frame4", and
			// 8 gives the same frame.
			switch(rarity)
			{
			case 1: return "card_frame1";
			case 2: return "card_frame1";
			case 3: return "card_frame2";
			case 4: return "card_frame2";
			case 5: return "card_frame3";
			case 6: return "card_frame3";
			case 7: return "card_frame4";
			case 8: return "card_frame4";
			case 9: return "card_frame5";
			case 10: return "card_frame5";
			case 11: return "card_frame6";
			case 12: return "card_frame6";
			default:
				// Anything outside 1 to 12, such as 0 or 13, logs a warning and uses the lowest
				// frame, so a name is always returned.
				Debug.LogWarning("Invalid Rarity : " + rarity);
				return "card_frame1";
			}
		}

	}

	
	// フォント
	public class Font {
		//--------------------------------------------------
		// フォントプレハブ
		//--------------------------------------------------
		public static string FontPrefab(int number = 0) {
			// The number is padded to two digits, so the default gives "Font/font00" and 12 gives
			// "Font/font12". Numbers from 100 upward keep all their digits.
			return "Font/font" + number.ToString("00");
		}
	}


	//--------------------------------------------------
	//内部使用用の物
	//--------------------------------------------------
	private class Util
	{
		//--------------------------------------------------
		//カードのハッター部分返却
		//--------------------------------------------------
		public static string getCardHutter(ResourcesPath.eCardTexType card_type)
		{
			// Util is private, so only ResourcesPath and its nested classes can call this. Both
			// card path builders share it to keep their size suffixes identical.
			string retVal = string.Empty;
			// Small, Middle, Large and Cutin map to single letters. COMMON has no case, and
			// neither does any other value, so those leave the result as the empty string it
			// started with.
			switch(card_type)
			{
			case ResourcesPath.eCardTexType.Small:	retVal = "s";break;
			case ResourcesPath.eCardTexType.Middle:	retVal = "m";break;
			case ResourcesPath.eCardTexType.Large:	retVal = "l";break;
			case ResourcesPath.eCardTexType.Cutin:	retVal = "c";break;
			}
			return retVal;
		}
	}


	// データパス
	public class Data {
		/// <summary>
		/// Root is the data folder prefix. Revision is the single fixed path below it.
		/// </summary>
		public const string Root = "Data/";
		public const string Revision = "Data/revision";
	}
}
