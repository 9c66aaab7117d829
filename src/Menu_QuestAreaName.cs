/*
 * Shows a quest area's name: play sets the child Label's text from the area's message id and
 * finishes in its first step.
 */
using UnityEngine;
using System.Collections;
using Param.Quest;

public class Menu_QuestAreaName : MonoBehaviour
{
	private enum eTween
	{
		In,
		Out,
		MAX,
	}

	// テキスト
	UILabel label_;

	UITweener[] tweens_;

	/// <summary>
	/// 初期化処理
	/// </summary>
	private void Awake()
	{
		var t = this.transform;
		this.label_ = Libs.getChildComponent<UILabel>(t, "Label");
	}

	public IEnumerator play(AreaData area)
	{
		this.label_.text = GP.getMsg(area.area_name_id);
		yield break;
	}
}
