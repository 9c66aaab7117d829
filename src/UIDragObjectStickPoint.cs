using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A point dragged objects (cards) are stuck to: stick slides one onto the point over a time.
/// Targets lists the objects it takes, each of which can be turned off and on.
/// </summary>
public class UIDragObjectStickPoint : MonoBehaviour
{
	/// <summary>
	/// Asked before an object is stuck to sp; false refuses it.
	/// </summary>
	public delegate bool OnStick(GameObject obj, bool is_stick, UIDragObjectStickPoint sp);
	public OnStick OnStickCB;

	public List<GameObject> Targets = new List<GameObject>();
	public float MoveTime = 0.2f;

	private List<GameObject> disabled_targets_ = new List<GameObject>();

	/// <summary>
	/// Turns the point off or on for one of its targets.
	/// </summary>
	public void setTargetEnable(GameObject obj, bool enable)
	{
		disabled_targets_.Remove(obj);
		if (!enable)
		{
			disabled_targets_.Add(obj);
		}
	}

	/// <summary>
	/// Coroutine: unless OnStickCB refuses, slides obj from where it is onto this point in time
	/// seconds (game time), ending exactly on it.
	/// </summary>
	public IEnumerator stick(GameObject obj, float time)
	{
		if (OnStickCB != null && !OnStickCB(obj, true, this))
		{
			yield break;
		}
		Transform t = obj.transform;
		Vector3 from = t.position;
		float elapsed = 0f;
		while (elapsed < time)
		{
			t.position = Vector3.Lerp(from, transform.position, elapsed / time);
			yield return null;
			elapsed += Time.deltaTime;
		}
		t.position = transform.position;
	}
}
