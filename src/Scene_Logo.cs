/*
 * Runs the logo scene. On load it shows the logo panel and activates the logo objects, disables
 * the shared UI and resets the battle setup. It then loads local save data and applies the saved
 * sound volumes. On execute it starts an access-token fetch without waiting, waits until one
 * second has passed or a tap is released, and moves to the Loading scene. On end it destroys the
 * logo objects.
 */
using System.Collections;
using UnityEngine;

public class Scene_Logo : SceneBase {
	private enum eLogo {
		Matrix = 0,
		Evbemex,

		MAX
	}

	/// <summary>
	/// Seconds the logos stay before switching on their own.
	/// </summary>
	private const float AUTO_SWITCH_TIME = 1.0f;

	private GameObject[] logos_;

	private float start_time_;
	
	public Scene_Logo () {
	}
	
	protected override IEnumerator load() {
		// ロゴの初期化
		GameObject panel = instantiateObject(loadObject("Prefabs/NGUI/Panel/Logo/Panel_logo", typeof(GameObject)));
		Transform root = panel.transform;
		// Logo objects are looked up under the child named "locator".
		Transform locator = root.FindChild("locator");
		
		
		logos_ = new GameObject[(int)eLogo.MAX];
		logos_[(int)eLogo.Evbemex] = Libs.getChildGameObject(locator, "Logo_EVBEMEX");
		
		for(int i=0; i<(int)eLogo.MAX; i++) {
			Libs.SetActive(logos_[i], true);
		}
		
		if (Singleton<StaticUI>.Instance != null) {
			Singleton<StaticUI>.Instance.disableUI();
		}
		
		//射出バトルのsetup情報を消去しておく
		BattleManager.BattleSetupParam = new BattleManager.SetupParam();
		
		//ローカルデータのロード
		GP.Instance.localLoad();
		
		//サウンドのボリューム
		Sound.Instance.setSEMasterVolume(GP.Instance.localSaveData.se_volume);
		Sound.Instance.setBGMMasterVolume(GP.Instance.localSaveData.bgm_volume);

		Main.IsTouchOK = true;

		yield return null;
	}

	protected override IEnumerator end() {
		if (logos_ != null) {
			foreach (GameObject itr in logos_) {
				Object.Destroy(itr);
			}
			logos_[(int)eLogo.Matrix] = null;
			logos_[(int)eLogo.Evbemex] = null;
			logos_ = null;
		}

		yield break;
	}

	protected override void start() {
	}

	protected override IEnumerator execute() {
		yield return null;

		bool is_debug_menu = false;
		bool is_log = false;

		//アクセストークン取得の開始
		StartCoroutine(
			NetworkUtility.getAccessToken("test", "test"));

		yield return null;


		start_time_ = Time.time;
		// Ends after AUTO_SWITCH_TIME seconds or on the first tap release, whichever comes first.
		while (Time.time - start_time_ < AUTO_SWITCH_TIME && !Input.GetMouseButtonUp(0)) {
			yield return null;
		}
		
		SceneBase.startNextScene(SceneBase.eScene.Loading, SceneBase.eFadeType.All);
	}
}
