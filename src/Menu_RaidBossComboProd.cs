using UnityEngine;
using System.Collections;

/// <summary>
/// The raid-boss combo count shown at the start of a turn.
/// </summary>
public class Menu_RaidBossComboProd : MonoBehaviour {

	public IEnumerator play(int combo_num)
	{
		Transform t = transform;
		UILabel num = Libs.getChildComponent<UILabel>(t, "combo_num");
		if(num != null)
		{
			num.text = combo_num.ToString();
		}
		UILabel facter = Libs.getChildComponent<UILabel>(t, "combo_facter");
		if(facter != null)
		{
			// "0.0#" keeps one or two decimals: a factor of 2 shows "x2.0" and 1.25 shows "x1.25".
			facter.text = "x" + GP.Instance.calcRaidBossComboAtkFacter(combo_num).ToString("0.0#");
		}
		NGUILibs.updateAllWidgetNGUI(t);

		// true also collects tweens on inactive children.
		UITweener[] tweens = GetComponentsInChildren<UITweener>(true);
		yield return StartCoroutine(NGUILibs.playTween(tweens, 0));
	}
}
