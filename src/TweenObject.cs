using UnityEngine;
using System.Collections;

public class TweenObject : MonoBehaviour {
	public delegate void ValueToCB(float v);
	public delegate void EndCB();
	public ValueToCB ValueCB;
	public EndCB TweenEndCB;

	public static IEnumerator tweenValueTo(GameObject target, ValueToCB cb, EndCB end_cb, float time, iTween.EaseType ease_type = iTween.EaseType.linear) {
		var tween = target.AddComponent<TweenObject>();
		tween.ValueCB = cb;
		tween.TweenEndCB = end_cb;
		yield return CoroutinePlayer.Instance.StartCoroutine(tween.tweenValueTo(target, time, ease_type));
	}
	IEnumerator tweenValueTo(GameObject target, float time, iTween.EaseType ease_type) {
		var table = createCommonTable(time, ease_type);
		table.Add("from", 0);
		table.Add("to", 1);
		// iTween calls these methods by name on the target, which is why this component is added
		// to the target itself.
		table.Add("onupdate", "onValue");
		iTween.ValueTo(target, table);
		// Waits while any iTween remains on the target, so another tween on the same object also
		// delays removal.
		while(target.GetComponent<iTween>() != null) {
			yield return null;
		}
		Destroy(this);
		yield break;
	}

	Hashtable createCommonTable(float time, iTween.EaseType ease_type) {
		var table = new Hashtable();
		table.Add("time", time);
		table.Add("easetype", ease_type);
		table.Add("ignoretimescale", false);
		table.Add("oncomplete", "onEnd");
		return table;
	}

	void onValue(float val) {
		if(ValueCB != null) {
			ValueCB(val);
		}
	}
	void onEnd() {
		if(TweenEndCB != null) {
			TweenEndCB();
		}
	}
}
