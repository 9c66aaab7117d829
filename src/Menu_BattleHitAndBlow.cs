/*
 * Shows a guess result. setup writes the blow and hit counts and the guessed numbers into labels
 * found in Awake, plays the hit and blow tweens, and starts playSE alongside. It returns half a
 * second after the blow tween disables itself. playSE plays the same sound halfway through the hit
 * tween, and again one blow duration after the hit tween ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Menu_BattleHitAndBlow : MonoBehaviour {
	private UITweener blow_tween_;
	private UITweener hit_tween_;
	private UILabel   blow_num_;
	private UILabel   hit_num_;

	private List<UILabel> numbers_;

	private void Awake()
	{
		Transform t    = transform;
		Transform root = t.FindChild("hitandblow");

		blow_num_ = Libs.getChildComponent<UILabel>(root,"blow_num");
		hit_num_  = Libs.getChildComponent<UILabel>(root,"hit_num");

		Transform numbers = t.FindChild("num");
		numbers_ = new List<UILabel>();
		// Labels are found as select_number_1, select_number_2 and so on until one is missing, so
		// the prefab sets their count.
		int idx = 1;
		if(numbers != null)
		{
			while(true)
			{
				UILabel num = Libs.getChildComponent<UILabel>(numbers,"select_number_" + idx);
				if(num == null)
				{
					break;
				}
				numbers_.Add(num);
				idx++;
			}
		}

		blow_tween_ = Libs.getChildComponent<UITweener>(root,"blow_num");
		hit_tween_  = Libs.getChildComponent<UITweener>(root,"hit_num");

		blow_tween_.enabled = false;
		hit_tween_.enabled  = false;
	}

	public IEnumerator setup(int blow,int hit,int[] numbers)
	{
		blow_num_.text = blow.ToString();
		hit_num_.text  = hit.ToString();

		for(int i = 0;i < numbers_.Count;i++)
		{
			// numbers needs at least as many entries as labels found in Awake, or indexing throws.
			int now = numbers[i];
			numbers_[i].text = now.ToString();
		}

		hit_tween_.enabled = true;
		hit_tween_.Play(true);

		blow_tween_.enabled = true;
		blow_tween_.Play(true);

		StartCoroutine(playSE());

		while(blow_tween_.enabled)
		{
			yield return null;
		}

		yield return new WaitForSeconds(0.5f);
	}

	private IEnumerator playSE()
	{
		yield return new WaitForSeconds(hit_tween_.delay);
		yield return new WaitForSeconds(hit_tween_.duration/2);
		Sound.Instance.playSE(Sound.eSERoot.SE031);

		while(hit_tween_.enabled)
		{
			yield return null;
		}

		yield return new WaitForSeconds(blow_tween_.duration);
		Sound.Instance.playSE(Sound.eSERoot.SE031);
	}
}
