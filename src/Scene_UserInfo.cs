/*
 * Builds a user-info manager object on load, registers its two panel prefabs, waits for its setup
 * coroutine, and tears it down on end.
 */
using UnityEngine;

public class Scene_UserInfo : SceneBase
{
    public Scene_UserInfo() { }

    protected override System.Collections.IEnumerator load()
    {
        GameObject obj = new GameObject("userinfo_mng");
        Libs.attachComponent<UserInfoManager>(obj);
        // Panels are registered before setup because setup enters the Top state, which activates
        // both panels and uses Menu_Top.
        Singleton<UserInfoManager>.Instance.setPanel((int)UserInfoManager.ePanel.Top, Resources.Load("Prefabs/NGUI/Panel/user/panel_userinfo_top") as GameObject);
        Singleton<UserInfoManager>.Instance.setPanel((int)UserInfoManager.ePanel.Back, Resources.Load("Prefabs/NGUI/Panel/user/Panel_userinfo_Back") as GameObject);
        yield return StartCoroutine(Singleton<UserInfoManager>.Instance.setup());
        yield return null;
    }
    protected override System.Collections.IEnumerator end()
    {
        // When no manager instance exists, end does nothing; otherwise the manager's own end runs
        // before its GameObject is destroyed.
        if (Singleton<UserInfoManager>.Instance != null)
        {
            Singleton<UserInfoManager>.Instance.end();
            GameObject.Destroy(Singleton<UserInfoManager>.Instance.gameObject);
        }
        yield return null;
    }

    protected override void start()
    {
    }

    protected override System.Collections.IEnumerator execute()
    {
        yield break;
    }
}
