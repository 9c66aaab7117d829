/*
 * Registers its own onClick with NGUI in Awake, then on each click moves to the scene set in
 * TransScene using the NonStaticUI fade.
 */
using UnityEngine;

[AddComponentMenu("Game/ASB/ASB BTN SceneTrans(Basic)")]
public class ASB_BasicTransButton : ASBPartsBase {
	public SceneBase.eScene TransScene;

	void Awake()
	{
		NGUILibs.registerButtonMsgNGUI(gameObject, gameObject, "onClick", UIButtonMessage.Trigger.OnClick);
	}

	void onClick(GameObject obj)
	{
		SceneBase.startNextScene(TransScene , SceneBase.eFadeType.NonStaticUI);
	}
}
