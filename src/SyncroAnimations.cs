/*
 * Keeps a static list of live instances so that syncroAll can restart every registered tween and
 * rewind every animation state together, putting them in phase. Instances join in Awake and when
 * they become visible, and leave when they become invisible or are destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class SyncroAnimations : MonoBehaviour {

	public AnimationState AnimState;
	public UITweener Tween;

	static private List<SyncroAnimations> stacks_ = new List<SyncroAnimations>();

	void Awake ()
	{
		if (AnimState == null && animation != null && animation.clip != null) {
			AnimState = animation[animation.clip.name];
		}

		if (Tween == null) {
			Tween = GetComponent<UITweener>();
		}

		if (!stacks_.Contains(this)) {
			stacks_.Add(this);
		}
	}

	void OnDestroy() {
		stacks_.Remove(this);
	}

	void OnBecameVisible()
	{
		if (!stacks_.Contains(this)) {
			stacks_.Add(this);
		}
	}

	void OnBecameInvisible ()
	{
		stacks_.Remove(this);
	}

	public static void syncroAll() {
		for (int i_max = stacks_.Count, i = 0; i < i_max; i++) {
			SyncroAnimations sa = stacks_[i];

			if (sa != null) {
				stacks_[i].syncro();
			}
			else {
				// Destroyed objects compare equal to null; removing in place and stepping i back
				// keeps the next entry from being skipped.
				stacks_.RemoveAt(i--);
				i_max--;
			}
		}
	}

	public void syncro() {
		if (Tween != null) {
			Tween.Reset();
			Tween.Play(true);
		}
		if (AnimState != null) {
			AnimState.time = 0.0f;
		}
	}
}
