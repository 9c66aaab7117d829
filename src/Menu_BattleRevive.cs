using UnityEngine;
using System.Collections;

/// <summary>
/// The revival effect after a continue: shows the player's numbers again, plays the panel's
/// tweens to their end and redraws the player's gauges, filled by the continue.
/// </summary>
public class Menu_BattleRevive : MonoBehaviour {

	public IEnumerator play(int[] numbers)
	{
		Transform t = transform;
		if(numbers != null)
		{
			for(int i = 0;i < numbers.Length;i++)
			{
				UILabel label = Libs.getChildComponent<UILabel>(t, "num_" + i.ToString("00"));
				if(label != null)
				{
					label.text = numbers[i].ToString();
				}
			}
		}
		NGUILibs.updateAllWidgetNGUI(t);

		UITweener[] tweens = GetComponentsInChildren<UITweener>(true);
		yield return StartCoroutine(NGUILibs.playTween(tweens, 0));
		Singleton<BattleManager>.Instance.continueHeal();
	}
}
