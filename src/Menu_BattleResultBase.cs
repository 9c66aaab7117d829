using UnityEngine;
using System.Collections;

/// <summary>
/// Shared part of the battle result panels: the judge grade, the experience count-up with its
/// gauge, and the level-up popup.
/// </summary>
public class Menu_BattleResultBase : MonoBehaviour {

	/// <summary>
	/// Grades in the prefab's order, 01_marvelous to 06_nicetry.
	/// </summary>
	public enum eJudge
	{
		Marvelous = 1,
		Excellent,
		Great,
		Good,
		Fine,
		Nicetry,

		MAX,
	}

	/// <summary>
	/// Seconds the experience count-up takes.
	/// </summary>
	protected const float EXP_ADD_TIME = 1.0f;

	protected Gauge next_lvup_exp_gauge_;
	protected Menu_BattleResultLevelup level_up_;

	/// <summary>
	/// Plays the grade's appear tweens and animation; a null grade shows nothing.
	/// </summary>
	protected IEnumerator prodEvaluation(GameObject judge_obj)
	{
		if(judge_obj == null)
		{
			yield break;
		}
		Libs.SetActive(judge_obj, true);
		UITweener[] tweens = judge_obj.GetComponentsInChildren<UITweener>(true);
		yield return StartCoroutine(NGUILibs.playTween(tweens, 0));

		Animation anim = judge_obj.animation;
		if(anim != null && anim.clip != null)
		{
			anim.Play();
			while(anim.isPlaying)
			{
				yield return null;
			}
		}
	}

	/// <summary>
	/// Counts the label up to get_exp while the gauge fills from prev's progress to now's; each
	/// level gained fills the gauge once and shows the level-up popup.
	/// </summary>
	protected IEnumerator prodExpAdd(UILabel label, int get_exp, Param.User.User prev, Param.User.User now)
	{
		int lvup_num = Mathf.Max(now.user_level - prev.user_level, 0);
		float end_facter = MMath.facter(now.prev_exp, now.next_exp, now.user_exp);
		float time_per_pass = EXP_ADD_TIME / (lvup_num + 1);
		float start_time = Time.time;

		for(int i = 0;i <= lvup_num;i++)
		{
			float target = i < lvup_num ? 1f : end_facter;
			float from = next_lvup_exp_gauge_ != null && next_lvup_exp_gauge_.slider != null ? next_lvup_exp_gauge_.slider.sliderValue : 0f;
			float pass_start = Time.time;
			while(Time.time - pass_start < time_per_pass)
			{
				float t = (Time.time - pass_start) / time_per_pass;
				setGauge(Mathf.Lerp(from, target, t));
				setExpLabel(label, get_exp, (Time.time - start_time) / EXP_ADD_TIME);
				yield return null;
			}
			setGauge(target);

			if(i < lvup_num)
			{
				yield return StartCoroutine(prodLevelUp());
				setGauge(0f);
			}
		}
		setExpLabel(label, get_exp, 1f);
	}

	private IEnumerator prodLevelUp()
	{
		if(level_up_ == null)
		{
			yield break;
		}
		Sound.Instance.playSE(Sound.eSERoot.SE015);
		level_up_.gameObject.SetActive(true);
		UITweener[] tweens = level_up_.GetComponentsInChildren<UITweener>(true);
		yield return StartCoroutine(NGUILibs.playTween(tweens, 0));
	}

	private void setGauge(float value)
	{
		if(next_lvup_exp_gauge_ != null && next_lvup_exp_gauge_.slider != null)
		{
			next_lvup_exp_gauge_.slider.sliderValue = Mathf.Clamp01(value);
		}
	}

	private void setExpLabel(UILabel label, int get_exp, float rate)
	{
		if(label != null)
		{
			label.text = Mathf.FloorToInt(get_exp * Mathf.Clamp01(rate)).ToString();
		}
	}
}
