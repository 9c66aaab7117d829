/*
 * On click, replaces CardManager.NowSetupParam with a new SetupParam holding the configured mode,
 * then moves to the Card scene with the NonStaticUI fade.
 */
using UnityEngine;

[AddComponentMenu("Game/ASB/ASB BTN SceneTrans(Card)")]
public class ASB_CardTransButton : ASBPartsBase {
	public CardManager.eMode mode;

	void Awake()
	{
		NGUILibs.registerButtonMsgNGUI(gameObject, gameObject, "onClick", UIButtonMessage.Trigger.OnClick);
	}

	void onClick(GameObject obj)
	{
		CardManager.NowSetupParam = new CardManager.SetupParam();
		CardManager.NowSetupParam.mode = mode;

		SceneBase.startNextScene( SceneBase.eScene.Card, SceneBase.eFadeType.NonStaticUI );
	}
}
