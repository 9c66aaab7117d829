using UnityEngine;
using System.Collections;

/// <summary>
/// Base of the panels that slide in and out: the panel's tweens of group 0 play the way in,
/// those of group 1 the way out.
/// </summary>
public abstract class Menu_InOutAnim : MonoBehaviour {

	public enum eInOutAnim
	{
		In,
		Out,
	}

	public bool IsPlayingInoutAnim { get; private set; }

	public IEnumerator playInOutAnim(eInOutAnim anim)
	{
		IsPlayingInoutAnim = true;
		UITweener[] tweens = GetComponentsInChildren<UITweener>(true);
		yield return StartCoroutine(NGUILibs.playTween(tweens, (int)anim));
		IsPlayingInoutAnim = false;
	}
}
