using UnityEngine;
using System.Collections;

/// <summary>
/// The matching screen shown while an opponent is searched: a message line, with tweens of group
/// 0 to open and group 1 to close.
/// </summary>
public class Menu_Matching_Connecting : MonoBehaviour {

	public void setMsg(int msg_id)
	{
		UILabel label = Libs.getChildComponent<UILabel>(transform, "msg");
		if(label != null)
		{
			label.text = GP.getMsg(msg_id);
		}
	}

	public IEnumerator playStart()
	{
		UITweener[] tweens = GetComponentsInChildren<UITweener>(true);
		yield return StartCoroutine(NGUILibs.playTween(tweens, 0));
	}

	public IEnumerator playEnd()
	{
		UITweener[] tweens = GetComponentsInChildren<UITweener>(true);
		yield return StartCoroutine(NGUILibs.playTween(tweens, 1));
	}
}
