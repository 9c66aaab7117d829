/*
 * Holds static tutorial state and helpers. It maps main tutorial phases to starting sub-steps and
 * reads the current phase from player data. It decides which one-shot tutorial a scene and state
 * should show. It also creates, animates and clears overlay panels built from the tutorial prefab.
 * The panels and their animation names sit in two parallel lists, so index i of one always matches
 * index i of the other, and clearTutorialMenu empties both together.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Tutorial {
	//----- class -----
	public class TutorialManager {
		public const string	BTNName_Skip			= "BTN_skip";
		public const string	BTNName_NonSkip			= "BTN_tutorial";
		/// <summary>
		/// Navi event played on the summon detail during the tutorial; the name is the event id.
		/// </summary>
		public const int	TUTORIAL_7620			= 7620;

		/// <summary>
		/// The first sub-step of the current main phase, set by startMainPhase, or an explicit
		/// value set by setSubStep. It is -1 once the tutorial has ended.
		/// </summary>
		public static int  SubStep{get;private set;}
		/// <summary>
		/// The object that receives the "onClickSkip" message from the skip buttons. It must be set
		/// before addTutorialMenu is called with eAnim.Skip, because that is when the buttons are
		/// bound.
		/// </summary>
		public static GameObject BtnCBTarget{get;set;}
		
		//-------- tutorial menu用 --------
		private static List<GameObject> TutorialPanel = null;
		/// <summary>
		/// The animation name for the panel at the same index in TutorialPanel. An empty string
		/// means no locator animation is replayed for that panel.
		/// </summary>
		private static List<string> TutorialPanelAnimName = null;
		
		/// <summary>
		/// Each phase starts at a fixed sub-step; for example, Phase3 sets SubStep to 20. Any phase
		/// not listed leaves SubStep unchanged.
		/// </summary>
		public static void startMainPhase(eMainPhase phase) {
			switch (phase) {
				case eMainPhase.Phase0: SubStep = 1;  break;
				case eMainPhase.Phase1: SubStep = 6;  break;
				case eMainPhase.Phase2: SubStep = 9;  break;
				case eMainPhase.Phase3: SubStep = 20; break;
				case eMainPhase.Phase4: SubStep = 24; break;
				case eMainPhase.Phase5: SubStep = 30; break;
				case eMainPhase.Phase6: SubStep = 35; break;
				case eMainPhase.Phase7: SubStep = 39; break;
				case eMainPhase.End:	SubStep = -1;  break;
			}
		}
		
		public static void setSubStep(int sub_step) {
			SubStep = sub_step;
		}
		
		/// <summary>
		/// The phase number is sent to the server while the Connecting overlay is shown. The
		/// coroutine runs on CoroutinePlayer because this class is not a MonoBehaviour.
		/// </summary>
		public static IEnumerator setTutorialStep(eMainPhase phase) {
			FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
			yield return CoroutinePlayer.Instance.StartCoroutine(NetworkUtility.sendSetTutorialInfo((int)phase));
			FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
		}
		
		public static eMainPhase getNowMainPhase() {
			// Returns Non when there is no player data yet. Otherwise the first tutorial record's
			// step is cast straight to eMainPhase.
			if(GP.Instance == null || GP.Instance.PlayerData == null)return eMainPhase.Non;
			return (eMainPhase)GP.Instance.PlayerData.user_tutorial[0].tutorial_step;
		}
		
		public static eMainPhase getNextMainPhase() {
			eMainPhase now_step = getNowMainPhase();
			switch (now_step) {
				case eMainPhase.End: {
					return eMainPhase.End;
				}
			}
			// The phase after the current one is the next enum value; for example, Phase2 gives
			// Phase3. End stays at End.
			return (eMainPhase)((int)now_step + 1);
		}
		
		/// <summary>
		/// Returns MAX when there is no one-shot for this scene and state, or when the local save
		/// says it was already shown.
		/// </summary>
		public static eOneShot checkOneShot(SceneBase.eScene scene, int state) {
			eOneShot shot_type = eOneShot.MAX;
			switch (scene) {
				case SceneBase.eScene.Card: {
					// On the Card scene, a state of 4, 5 or 6 is checked after the leader-change
					// check, so it overrides it. A state of 5 gives Combine even when a leader
					// change is pending.
					if (Singleton<StaticUI>.Instance.CardLeaderChange != null) {
						shot_type = eOneShot.ChangeLeaderCard;
					}
					if (state == 5) { shot_type = eOneShot.Combine;}
					if (state == 6) { shot_type = eOneShot.SkillInstruction;}
					if (state == 4) { shot_type = eOneShot.Sale;}
				} break;
				case SceneBase.eScene.Mission: {
					shot_type = eOneShot.Mission;
				} break;
				case SceneBase.eScene.CardList: {
					shot_type = eOneShot.UnitList;
				} break;
				case SceneBase.eScene.Friend: {
					shot_type = eOneShot.Friend;
				} break;
				case SceneBase.eScene.Shop: {
					shot_type = eOneShot.CrystalShop;
				} break;
			}

			if(GP.Instance.localSaveData.isAlreadyOneShotTutorial((int)shot_type))return eOneShot.MAX;

			return shot_type;
		}
		
		public static bool isEnd() {
			return (getNowMainPhase() == eMainPhase.End);
		}

		/// <summary>
		/// Finds a registered panel by exact GameObject name and returns the first match, or null.
		/// The lists are created here if needed, so it can be called before any panel exists.
		/// </summary>
		public static GameObject getTutorialMenu(string name) {
			if(TutorialPanel == null)TutorialPanel = new List<GameObject>();
			if(TutorialPanelAnimName == null)TutorialPanelAnimName = new List<string>();
			
			foreach(GameObject obj in TutorialPanel) {
				if(obj.name == name) {
					return obj;
				}
			}
			
			return null;
		}
		
		public static GameObject addTutorialMenu(eAnim anim, Transform parent) {
			return addTutorialMenu(anim, parent, false);
		}

		/// <summary>
		/// Instantiates the tutorial panel under parent at local origin and unit scale, registers
		/// it with its animation name, and shows the part that matches anim.
		/// </summary>
		public static GameObject addTutorialMenu(eAnim anim, Transform parent, bool bThreeD) {
			if(TutorialPanel == null)TutorialPanel = new List<GameObject>();
			if(TutorialPanelAnimName == null)TutorialPanelAnimName = new List<string>();
			
			GameObject tutorial_obj = Object.Instantiate(Resources.Load("Prefabs/NGUI/Panel/tutorial/Panel_tutorial")) as GameObject;
			tutorial_obj.transform.parent = parent;
			Transform tra = tutorial_obj.transform;
			Libs.bindTransform(parent, tra);
			tra.localPosition = Vector3.zero;
			tra.localScale = Vector3.one;

			// In 3D mode, the parent's world position is projected to the screen through the 3D
			// menu camera and back into the 2D menu camera's world. z is set to 0 so the panel
			// lies on the 2D UI plane.
			if(bThreeD){
				Vector3 screenPos = SceneBase.MenuCamera3D.WorldToScreenPoint(parent.position);
				Vector3 screenPos2D = SceneBase.MenuCamera.ScreenToWorldPoint(screenPos);
				screenPos2D.z = 0 ;
				tra.position = screenPos2D;
			}
			
			// The panel and its name are added together so the two lists keep the same length and
			// order.
			TutorialPanel.Add(tutorial_obj);
			string anim_name = getAnimName(anim);
			TutorialPanelAnimName.Add(anim_name);
			
			//アニメに合わせていじる
			GameObject locator_obj = Libs.getChildGameObject(tra, "locator");
			GameObject cursor_obj = Libs.getChildGameObject(tra, "cursor");
			GameObject frame_obj = Libs.getChildGameObject(tra, "frame");
			GameObject numberSelect_frame_obj = Libs.getChildGameObject(frame_obj.transform, "numberselect");
			GameObject battle_frame_obj = Libs.getChildGameObject(frame_obj.transform, "battle");
			GameObject skip_obj = Libs.getChildGameObject(tra, "skip");
			//アニメーションさせるオブジェクトは全て非表示にする
			Libs.SetActive(locator_obj, false);
			Libs.SetActive(cursor_obj, false);
			Libs.SetActive(frame_obj, true);
			Libs.SetActive(numberSelect_frame_obj, false);
			Libs.SetActive(battle_frame_obj, false);
			Libs.SetActive(skip_obj, false);
			switch (anim) {
				case eAnim.AnimCursor: {
					Libs.SetActive(cursor_obj, true);
				} break;
				case eAnim.AnimNumberSelect: {
					Libs.SetActive(numberSelect_frame_obj, true);
				} break;
				case eAnim.AnimBattleSelect: {
					Libs.SetActive(battle_frame_obj, true);
				} break;
				case eAnim.Skip: {
					Libs.SetActive(skip_obj, true);
					NGUILibs.registerButtonMsgNGUI(Libs.getChildGameObject(skip_obj.transform, BTNName_Skip), BtnCBTarget, "onClickSkip", UIButtonMessage.Trigger.OnClick);
					NGUILibs.registerButtonMsgNGUI(Libs.getChildGameObject(skip_obj.transform, BTNName_NonSkip), BtnCBTarget, "onClickSkip", UIButtonMessage.Trigger.OnClick);
				} break;
				// Touch, drag, long press and any unmapped anim play the locator animation. An
				// unmapped anim gets an empty name from getAnimName.
				default: {
					Libs.SetActive(locator_obj, true);
					Animation anim_com = locator_obj.animation;
					anim_com.Play(anim_name);
				} break;
			}
			
			return tutorial_obj;
		}
		
		/// <summary>
		/// Only touch, drag, long press and cursor have animation names; every other anim gets
		/// string.Empty.
		/// </summary>
		private static string getAnimName(eAnim anim) {
			string ret = string.Empty;
			switch (anim) {
				case eAnim.AnimTouch: 	ret = "tutorial_touch"; break;
				case eAnim.AnimDrug: 	ret = "tutorial_drug";  break;
				case eAnim.AnimLong:	ret = "tutorial_long";  break;
				case eAnim.AnimCursor:	ret = "tutorial_cusor"; break;
			}
			return ret;
		}
		
		/// <summary>
		/// Destroys every registered panel and empties both lists. The lists stay allocated for
		/// later additions.
		/// </summary>
		public static void clearTutorialMenu() {
			if(TutorialPanel == null) return;
			
			for(int i = 0 ; i < TutorialPanel.Count ; i++) {
				Object.Destroy(TutorialPanel[i]);
				TutorialPanel[i] = null;
				TutorialPanelAnimName[i] = null;
			}
			TutorialPanel.Clear();
			TutorialPanelAnimName.Clear();
			
			Libs.LightGC();
		}
		
		/// <summary>
		/// Replays the stored animation on each panel's locator child, skipping panels with no
		/// locator or an empty name.
		/// </summary>
		public static void TutorialMenuAnimStart() {
			if(TutorialPanel == null) return;
			
			for(int i = 0 ; i < TutorialPanel.Count ; i++) {
				GameObject locator_obj = Libs.getChildGameObject(TutorialPanel[i].gameObject.transform, "locator");
				if(locator_obj != null && TutorialPanelAnimName[i] != string.Empty) {
					locator_obj.animation.Play(TutorialPanelAnimName[i]);
				}
			}
		}
		
		/// <summary>
		/// Returns fixed positions for known targets and Vector3.zero for any other value.
		/// </summary>
		public static Vector3 getTutorialMenuPos(eTutorialMenuPos menu_pos) {
			Vector3 ret = Vector3.zero;
			switch (menu_pos) {
				case eTutorialMenuPos.QuastArea: 	ret = new Vector3( 30, -50, 608);  break;
				case eTutorialMenuPos.DialogBack: 	ret = new Vector3( 62, -188, -500); break;
				case eTutorialMenuPos.DialogDecide: ret = new Vector3( 70, -230, -600); break;
				case eTutorialMenuPos.HaveCard:		ret = new Vector3( -200, -180, 0); break;
				case eTutorialMenuPos.EditMember:	ret = new Vector3( -155, 185, 0); break;
				case eTutorialMenuPos.Decide:		ret = new Vector3( 150, -500, 0); break;
				case eTutorialMenuPos.CardBig:		ret = new Vector3( 85, -400, -600); break;
				case eTutorialMenuPos.GachaBunner:	ret = new Vector3( 250, 50, 0); break;
				case eTutorialMenuPos.OneGachaBtn:	ret = new Vector3( 100, -30, 0); break;
			}
			return ret;
		}
	}
}
