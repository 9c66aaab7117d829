/*
 * Plays the draw presentation after a purchase: it hides the draw buttons, opens the skip control,
 * lowers the BGM, plays SE036 and instantiates the gacha effect prefab. The opening effect ends on
 * its animation event or on a click, and a click jumps straight to Result. Otherwise each entry of
 * GP.Instance.LastGachaResult is revealed in turn on a rarity panel while skipRoutine watches for
 * a skip tap, and setBGMVolume restores the music once the SE ends. is_skip_ and is_card_product_
 * are shared between the main coroutine and those helpers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 召喚・演出
/// </summary>
public class SummonsState_Product : StateBase
{

	/// <summary>
	/// Cleared by onAnimEvent or a click to end the wait on the opening effect.
	/// </summary>
	bool is_playing_preanim_  = false;
	/// <summary>
	/// True while cards are being revealed; skipRoutine stops polling once it goes false.
	/// </summary>
	bool is_card_product_ = false;
	/// <summary>
	/// Set by an opening click or by skipRoutine; the reveal loop then stops after the current
	/// card.
	/// </summary>
	bool is_skip_ = false;
		
	protected override IEnumerator stateAction()
	{
		yield return null;		//小画面が消えるのを待つため
		SummonsManager.Instance.setActivePanel((int)SummonsManager.ePanel.SummonButtons, false);
		Singleton<StaticUI>.Instance.Setup(StaticUI.Type.SummonsProduct);
		Singleton<StaticUI>.Instance.openSkip();
		Sound.Instance.setBGMVolume(Sound.Instance.LastPlayingBGM,Sound.BGM_VOLUME_SUMMON);
		Sound.Instance.playSE(Sound.eSERoot.SE036);//召喚演出SE

		//テクスチャ設定
		Param.Gacha.GachaMst dat = null;
		GP.Instance.getGachaData(SummonsManager.Instance.LastGachaID, out dat);
		StreamAsset assets = GP.Instance.getStreamAsset(dat.assetbundle_id);
		GameObject obj = assets.inst(ResourcesPath.ASB.GachaEffect(dat.sub_assetbundle_id));
		Libs.bindTransform(SceneBase.MenuRoot3D, obj.transform);

		//演出終了待ち準備
		AnimEventRecever recv = obj.GetComponent<AnimEventRecever>();
		// Any event from the effect's animation ends the wait; the message text is ignored.
		recv.OnEventCB = onAnimEvent;
		
		//召喚の前演出終了待ち
		is_playing_preanim_ = true;
		is_skip_ = false;

		yield return null;

		while(is_playing_preanim_)
		{
			// A mouse-up during the opening both ends the wait and marks a skip.
			if(Input.GetMouseButtonUp(0))
			{
				is_playing_preanim_ = false;
				is_skip_ = true;
			}
			yield return null;
		}
		
		Destroy(obj);

		// A skipped opening restores BGM volume at once and stops the SE, instead of waiting for
		// the SE in setBGMVolume.
		if(is_skip_)
		{
			StartCoroutine(Sound.Instance.setBGMVolumeFade(Sound.Instance.LastPlayingBGM,Sound.BGM_VOLUME_DEFAULT));
			Sound.Instance.stopSE(Sound.eSERoot.SE036);
			//ガチャ結果を見るstateへ（表示そのものはstateResultにいかないと出来ないので）
			SummonsManager.Instance.changeState((int)SummonsManager.eState.Result);
			//フェードアウトがない・・
			Singleton<StaticUI>.Instance.closeSkip();
			yield break;
		}
		StartCoroutine(setBGMVolume());
		is_card_product_ = true;
		StartCoroutine(skipRoutine());
		List<int> newCardList = new List<int>();
		// カード演出
		for(int i = 0; i < GP.Instance.LastGachaResult.Length; i++)
		{

			Param.Gacha.GachaResult result = GP.Instance.LastGachaResult[i];
			Param.Card.CardData card_data;
			// A card without data gets no panel and no play, and isn't recorded in newCardList.
			if(GP.Instance.getCardData(result.card_id, out card_data))
			{
				
				//カードパネル追加
				switch((Param.Common.eRare)card_data.rarity)
				{
				// R, HR and SR/LR grades, each with its 2 variant, pick the Rare, HRare and SRare
				// panel; other rarities show no panel but still play.
				case Param.Common.eRare.R:
				case Param.Common.eRare.R2:
					//ノーマル
					SummonsManager.Instance.setActivePanel((int)SummonsManager.ePanel.Product_Rare, true);
					break;
				case Param.Common.eRare.HR:
				case Param.Common.eRare.HR2:
					//ヒーロー
					SummonsManager.Instance.setActivePanel((int)SummonsManager.ePanel.Product_HRare, true);
					break;
				case Param.Common.eRare.SR:
				case Param.Common.eRare.SR2:
				case Param.Common.eRare.LR:
				case Param.Common.eRare.LR2:
					//挿絵
					SummonsManager.Instance.setActivePanel((int)SummonsManager.ePanel.Product_SRare, true);
					break;
				}

				//チュートリアル
				if(Tutorial.TutorialManager.getNowMainPhase() == Tutorial.eMainPhase.Phase5)
				{
					Tutorial.TutorialManager.clearTutorialMenu();
					
					Transform parent = Singleton<StaticUI>.Instance.transform.parent;
					
					//切り替え用gameobjectを用意
					GameObject panel = new GameObject();
					panel.transform.localPosition = Tutorial.TutorialManager.getTutorialMenuPos(Tutorial.eTutorialMenuPos.CardBig);
					Libs.bindTransform(parent, panel.transform);
					
					Tutorial.TutorialManager.clearTutorialMenu();
					Tutorial.TutorialManager.addTutorialMenu(Tutorial.eAnim.AnimTouch, panel.transform);
				}

				// A card already revealed in this draw isn't marked new again: two new copies of
				// the same card_id show as new only the first time.
				bool bNew = result.is_new && !newCardList.Contains(result.card_id);
				//演出終了待ち
				if(SummonsManager.Instance.Menu_Product == null)
				{
					// Without a Menu_Product component, the static play is used, hosted on this
					// state's transform.
					yield return StartCoroutine(Menu_Summons_Product.play(transform, result.card_id, bNew, false));
				}
				else
				{
					yield return StartCoroutine(SummonsManager.Instance.Menu_Product.play(result.card_id, bNew));
				}
				newCardList.Add(result.card_id);
				
				//カードパネル削除
				SummonsManager.Instance.setActivePanel((int)SummonsManager.ePanel.Product_Rare, false);
				SummonsManager.Instance.setActivePanel((int)SummonsManager.ePanel.Product_HRare, false);
				SummonsManager.Instance.setActivePanel((int)SummonsManager.ePanel.Product_SRare, false);
				// A skip takes effect only after the current card's play coroutine finishes.
				if(is_skip_)						break;
				yield return null;
			}
		}
		yield return null;

		is_card_product_ = false;
		Singleton<StaticUI>.Instance.closeSkip();
		//次のStateへ
		SummonsManager.Instance.changeState((int)SummonsManager.eState.Result);
	}
	
	private void onAnimEvent(string msg)
	{
		is_playing_preanim_ = false;
	}
	
	protected override void endAction()
	{
		// Hides the rarity panels in case the state is left mid-reveal.
		SummonsManager.Instance.setActivePanel((int)SummonsManager.ePanel.Product_Rare, false);
		SummonsManager.Instance.setActivePanel((int)SummonsManager.ePanel.Product_HRare, false);
		SummonsManager.Instance.setActivePanel((int)SummonsManager.ePanel.Product_SRare, false);

	}

	/// <summary>
	/// State間やりとり
	/// </summary>
	public override void onRecvMessage(StateMessage msg)
	{

	}

	/// <summary>
	/// スキップ処理
	/// </summary>
	private IEnumerator skipRoutine()
	{
		while(is_card_product_)
		{
			if(Input.GetMouseButtonUp(0))
			{
				Ray ray = SceneBase.MenuCamera.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				// Only a hit on the Default layer (mask 1 << 0) within 100000 units, on anything
				// other than Button_Close, counts as a skip.
				if(Physics.Raycast(ray, out hit, 100000, 1 << LayerMask.NameToLayer("Default")) && hit.transform.name != "Button_Close")
				{
					Menu_Summons_Product.skip();
					is_skip_ = true;
					yield break;
				}
			}
			yield return 0;
		}
	}
	private IEnumerator setBGMVolume()
	{
		// The BGM returns to default volume only after SE036 stops playing.
		while(Sound.Instance.isPlayingSE(Sound.eSERoot.SE036))
		{
			yield return 0;
		}
		StartCoroutine(Sound.Instance.setBGMVolumeFade(Sound.Instance.LastPlayingBGM,Sound.BGM_VOLUME_DEFAULT));
	}
}
