/*
 * Loads the credit scene. load creates a host object, attaches CreditManager, registers the two
 * panel prefabs and runs the manager's setup, which enters the Top state. end calls the manager's
 * end and destroys its object, while start and execute do nothing.
 */
using UnityEngine;
using System.Collections;

public class Scene_Credit : SceneBase
{
    //========================================================
    // Load.
    //========================================================
    protected override IEnumerator load() {
        GameObject obj = new GameObject("credit_mng");
        Libs.attachComponent<CreditManager>(obj);
        // Panels are registered before setup, because the state setup enters activates Back and
        // Top at once.
        Singleton<CreditManager>.Instance.setPanel((int)CreditManager.ePanel.Back,
			Resources.Load("Prefabs/NGUI/Panel/credit/Panel_credit_Back") as GameObject);
		Singleton<CreditManager>.Instance.setPanel((int)CreditManager.ePanel.Top,
			Resources.Load("Prefabs/NGUI/Panel/credit/Panel_credit_Top") as GameObject);
        yield return StartCoroutine(Singleton<CreditManager>.Instance.setup());
        yield return null;
    }

    //========================================================
    // End.
    //========================================================
    protected override IEnumerator end() {
        // Guarded by a null check, and the manager's own end runs before its GameObject is
        // destroyed.
        if (Singleton<CreditManager>.Instance != null) {
            Singleton<CreditManager>.Instance.end();
            GameObject.Destroy(Singleton<CreditManager>.Instance.gameObject);
        }
        yield return null;
    }

    //========================================================
    // Start.
    //========================================================
	protected override void start() {}

    //========================================================
    // Execute.
    //========================================================
	protected override IEnumerator execute() {
        yield break;
	}
}
// EOF
