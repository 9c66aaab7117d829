/*
 * Shows the day's bonus effect text, or hides itself when no effect is given.
 */
using UnityEngine;
using Param;
using Day = Param.Day;
using Common = Param.Common;
public class Menu_DayEffect :MonoBehaviour {

	/* GameObject*/
	private UILabel label_;
	
	void Awake()
	{
		Transform trans = transform;
		label_ = Libs.getChildComponent<UILabel>(trans,"daily_bonus_Label");
		
	}
	public void setup(Day.DayEffect data)
	{
		if(data == null)
		{
			Libs.SetActive(gameObject,false);
			return;
		}
		Libs.SetActive(gameObject,true);
		label_.text = GP.Instance.getDayEffectMsg((Common.eDayEffect)data.effect);
	}
	
}
