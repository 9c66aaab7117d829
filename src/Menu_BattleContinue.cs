/*
 * Shows one of two battle-continue confirmation pages and lets a coroutine wait for the player's
 * answer. Awake caches both pages. openPage hides all pages and shows the requested one. It then
 * wires that page's OK and cancel buttons to onClickOK and onClickNG, writes the user's jewel
 * count if the page has that label, and yields each frame until a click moves DialogAction off
 * Idle. Callers read DialogAction once the coroutine ends.
 */
using UnityEngine;
using System.Collections;
using Param.User;

public class Menu_BattleContinue : MonoBehaviour {
	public enum eAction
	{
		Idle,
		OK,
		NG,
		
		MAX,
	}

	public enum ePage
	{
		Page1,
		Page2,
		
		MAX,
	}

	/// <summary>
	/// Indexed by ePage and filled in Awake, so openPage must not run before Awake.
	/// </summary>
	private GameObject[] pages_;

	private void Awake()
	{
		Transform t = transform;
		
		pages_ = new GameObject[(int)ePage.MAX];
		pages_[0] = Libs.getChildGameObject(t, "page_1");
		pages_[1] = Libs.getChildGameObject(t, "page_2");
	}

	public eAction DialogAction
	{
		get;
		private set;
	}

	public IEnumerator openPage(ePage page,User user)
	{
		for(int i = 0;i < (int)ePage.MAX;i++)
		{
			Libs.SetActive(pages_[i],false);
		}
		Libs.SetActive(pages_[(int)page],true);

		UIButton ok = Libs.getChildComponent<UIButton>(pages_[(int)page].transform,"Button_ok");
		UIButton ng = Libs.getChildComponent<UIButton>(pages_[(int)page].transform,"Button_cancel");
		
		// The handlers are named only by string, so renaming onClickOK or onClickNG disconnects
		// the buttons.
		NGUILibs.registerButtonMsgNGUI(ok.gameObject,gameObject,"onClickOK",UIButtonMessage.Trigger.OnClick);
		NGUILibs.registerButtonMsgNGUI(ng.gameObject,gameObject,"onClickNG",UIButtonMessage.Trigger.OnClick);

		// Reset before waiting; without it, a result left from a previous opening would end the
		// loop at once.
		DialogAction = eAction.Idle;
		UILabel have_juwel_num = Libs.getChildComponent<UILabel>(pages_[(int)page].transform,"have_juwel_num"); 
		if(have_juwel_num != null)
		{
			have_juwel_num.text = user.jewel.ToString();
		}
		
		NGUILibs.updateAllWidgetNGUI(transform);
		
		while(DialogAction == eAction.Idle)
		{
			yield return null;
		}

		yield break;
	}

	private void onClickOK(GameObject obj)
	{
		DialogAction = eAction.OK;
	}

	private void onClickNG(GameObject obj)
	{
		DialogAction = eAction.NG;
	}
}
