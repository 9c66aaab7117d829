using UnityEngine;
using System.Collections;

/// <summary>
/// A countdown in seconds shown on a label; the callback runs when it reaches zero.
/// </summary>
public class Menu_RestTime : MonoBehaviour {

	private int seconds_;
	private Libs.CB on_time_up_;
	private UILabel label_;

	public void setup(int seconds, Libs.CB on_time_up)
	{
		seconds_ = seconds;
		on_time_up_ = on_time_up;
		label_ = GetComponent<UILabel>();
		if(label_ == null)
		{
			label_ = Libs.getChildComponent<UILabel>(transform, "num");
		}
		updateLabel(seconds_);
	}

	public void start()
	{
		// Stopped by name first so a second start restarts the count instead of running two, each
		// calling back. Stopping by name needs the string start below.
		StopCoroutine("countDown");
		StartCoroutine("countDown");
	}

	private IEnumerator countDown()
	{
		float end_time = Time.time + seconds_;
		while(Time.time < end_time)
		{
			// Rounded up: 2.3 s left shows 3, so 0 shows only at the end.
			updateLabel(Mathf.CeilToInt(end_time - Time.time));
			yield return null;
		}
		updateLabel(0);
		if(on_time_up_ != null)
		{
			on_time_up_();
		}
	}

	private void updateLabel(int rest)
	{
		if(label_ != null)
		{
			label_.text = rest.ToString();
		}
	}
}
