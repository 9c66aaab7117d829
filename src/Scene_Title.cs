/*
 * Runs the title scene. load first waits for the native plugin to connect and, if a stored
 * purchase receipt and signature are both present, either discards them or sends them to the
 * server. It then builds the title back panel, fills its labels and wires every button in it to
 * onClick by method name. execute keeps the scene alive until a button press starts another scene.
 * A transfer dialog can be opened from the model-change button, but that button is hidden when the
 * player's move_pass is "-1".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Param;
using Param.User;

public class Scene_Title : SceneBase
{
	private UIInput id;
	private UIInput password;
	private UIPopupList serverList;
	private static Dictionary<string, int> asi;

	public Scene_Title()
	{

	}

	protected override IEnumerator load()
	{
		Sound.Instance.playBGM(Sound.eBGMRoot.BGM001, true);

		if (Singleton<StaticUI>.Instance != null)
		{
			Singleton<StaticUI>.Instance.disableUI();
			Singleton<StaticUI>.Instance.NaviChara.stopNaviCharaEvent();
			Tutorial.TutorialManager.clearTutorialMenu();
        }

		// The receipt and signature are read only once the plugin reports a status other than
		// NOT_CONNECTED, so this check runs one frame at a time.
		while (NativePlugin.getRequestStatus() == NativePlugin.RequestStatus.NOT_CONNECTED)
		{
			yield return 0;
		}
		var purchase_data = NativePlugin.getReceipt();
		var purchase_siginature = NativePlugin.getSigneture();

		if (purchase_data != null && purchase_data != string.Empty)
		{
			if (purchase_siginature != null && purchase_siginature != string.Empty)
			{
				// When the local receipt limit check passes, the stored receipt is reset without
				// being sent. Otherwise it is forwarded to the server.
				if(Billing.checkLocalReceiptlimit(false))
				{
					NativePlugin.resetReceiptData();
				}
				else
				{
					var item_list = GP.Instance.JewelShopItem;
					foreach(var i in item_list)
					{
						// The closing quote is part of the match, so an id is found only when
						// followed by a quote. For example, "gem1\"" does not match inside
						// "gem10\"". Only the first matching shop item gets a start-billing call
						// before the loop breaks.
						if(purchase_data.Contains(i.product_id+"\""))
						{
							yield return StartCoroutine(NetworkUtility.sendStartBilling(i.product_id));	
							break;
						}
					}
					
					// The purchase data is sent whether or not any shop item matched above. The
					// confirmation dialog opens only when neither network error flag is set.
					yield return StartCoroutine(NetworkUtility.sendPurchaseData(purchase_data,purchase_siginature));
					if( !Main.IsLastNetworkError && !Main.IsLastNetworkErrorStay )
					{
						CoroutinePlayer.Instance.StartCoroutine( Singleton<StaticUI>.Instance.openCommonDialog( StaticUI.eCommonDialogType.Check, GP.getMsg(3200015), GP.getMsg(3200016), GP.getMsg(3201005), null ) );
					}
				}

			}

			
		}

		// Replaces any battle setup left from an earlier battle before the title screen is shown.
		BattleManager.BattleSetupParam = new BattleManager.SetupParam();

		GameObject panel_back = this.instantiateObject(this.loadObject("Prefabs/NGUI/Panel/Title/Panel_TitleBack", typeof(GameObject), false));

		UILabel web_label = Libs.getChildComponent<UILabel>(panel_back.transform, "BTN_web/Label");
		if (web_label != null)
		{
			web_label.text = GP.getMsg(1006000);
		}

		UILabel modelchange_label = Libs.getChildComponent<UILabel>(panel_back.transform, "BTN_modelchange/Label");
		if (modelchange_label != null)
		{
			modelchange_label.text = GP.getMsg(1006001);
		}

		UILabel app_version_label = Libs.getChildComponent<UILabel>(panel_back.transform, "Version_Label");
		if (app_version_label != null)
		{
			app_version_label.text = GP.getAppVersionMsg();
		}

		UIButton[] hud_buttons = panel_back.GetComponentsInChildren<UIButton>(true);
		// Every UIButton under the panel, including inactive ones, reports clicks by calling this
		// object's onClick with the pressed button's GameObject.
		NGUILibs.registerButtonAllMsgNGUI(hud_buttons, this.gameObject, "onClick", UIButtonMessage.Trigger.OnClick);

		const int invalid = -1;
		string move_pass = GP.Instance.PlayerData.move_pass;
		// invalid.ToString() yields "-1", so the model-change button is hidden only when move_pass
		// holds exactly that text.
		if ( move_pass == invalid.ToString() )
		{
			UIButton btn = Libs.getChildComponent<UIButton>( panel_back.transform, "BTN_modelchange" );
			btn.gameObject.SetActive( false );
		}

		yield return null;
	}

	protected override IEnumerator end()
	{
		yield break;
	}

	protected override void start()
	{
	}
	
	protected override IEnumerator execute()
	{
		// Never ends on its own. The scene stays until onClick calls startNextScene.
		while (true)
		{
			yield return null;
		}
	}

	private void onClick(GameObject btn)
	{
		// Cases match the GameObject names of the buttons in Panel_TitleBack. Unknown names are
		// ignored.
		switch (btn.name)
		{
			case "BTN_NormalPlay":
				// A quest save, or first_quest_save, sends the player straight to Battle. Without
				// either, tutorial phase None leads to UserEntry and any other phase leads to
				// Quest.
				if (ACSaveDataUtil.isExistsQuestSaveData() || GP.Instance.localSaveData.first_quest_save != null)
				{
					Sound.Instance.stopBGM();
					SceneBase.startNextScene(SceneBase.eScene.Battle, SceneBase.eFadeType.All);
				}
				else
				{
					if (Tutorial.TutorialManager.getNowMainPhase() == Tutorial.eMainPhase.None)
					{
						SceneBase.startNextScene(SceneBase.eScene.UserEntry, SceneBase.eFadeType.All);
					}
					else
					{
						SceneBase.startNextScene(SceneBase.eScene.Quest, SceneBase.eFadeType.All);
					}
				}
				break;
			case "BTN_web":
				Application.OpenURL(GP.Instance.ExtendData.OfficialURL);
				break;
			case "BTN_policy":
				Application.OpenURL(GP.Instance.ExtendData.PolicyURL);
				break;
			case "BTN_modelchange":
				StartCoroutine(this.openTransferDialog());
				break;
		}
	}

	private IEnumerator openTransferDialog()
	{

		var code = GP.Instance.PlayerData.move_pass;
		// The code is stored in slot 0 of UserCtrlCodeStore before the dialog opens. Both button
		// texts are passed as empty strings.
		UserCtrlCodeStore.Instance.setUserCtrlCode(0, code);
		yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Check, GP.getMsg(3500000), GP.getMsg(3500001), string.Empty, string.Empty));

		yield break;

	}
}
