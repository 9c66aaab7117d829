using UnityEngine;
using System.Collections;

/// <summary>
/// Shows the numbers a skill reveals (the enemy's digits to the player, "?" marks to the enemy).
/// </summary>
public class Menu_BattleNumAdvice : MonoBehaviour {

	/// <summary>
	/// Values double as tween groups and as indexes of the "player"/"enemy" roots.
	/// </summary>
	public enum eAnim
	{
		Player,
		Enemy,

		MAX,
	}

	public bool IsPlaying { get; private set; }

	public IEnumerator play(string[] nums, eAnim anim)
	{
		IsPlaying = true;
		Transform t = transform;
		GameObject[] roots = new GameObject[(int)eAnim.MAX];
		roots[(int)eAnim.Player] = Libs.getChildGameObject(t, "player");
		roots[(int)eAnim.Enemy] = Libs.getChildGameObject(t, "enemy");
		for(int i = 0;i < (int)eAnim.MAX;i++)
		{
			Libs.SetActive(roots[i], i == (int)anim);
		}

		Transform root = roots[(int)anim].transform;
		for(int i = 0;i < nums.Length;i++)
		{
			UILabel label = Libs.getChildComponent<UILabel>(root, "num_" + i.ToString("00"));
			if(label != null)
			{
				// Slots the skill left empty show nothing.
				label.text = nums[i] != null ? nums[i] : string.Empty;
			}
		}
		NGUILibs.updateAllWidgetNGUI(t);

		UITweener[] tweens = root.GetComponentsInChildren<UITweener>(true);
		yield return StartCoroutine(NGUILibs.playTween(tweens, (int)anim));

		Libs.SetActive(roots[(int)anim], false);
		IsPlaying = false;
	}
}
