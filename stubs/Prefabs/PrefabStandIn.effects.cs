// Stand-in for the game's prefabs, which can't be had (see PrefabStandIn.cs): a skill effect's prefab plays its
// animation (a clip of half a second) as it is made, and the clip's events call its BattleSkillEffectInfo's onDamage
// and onHeal (the hit and the heal a skill waits on) as the clip ends, before the effect is taken away.
using UnityEngine;

public class SkillEffectAnimation : MonoBehaviour
{
	bool sent_;

	void Awake()
	{
		Animation anim = GetComponent<Animation>();
		anim.clip = (AnimationClip)Resources.Load("PrefabField/SkillEffectAnimation.clip", typeof(AnimationClip));
		anim.clip.length = 0.5f;
		anim.Play();
	}

	void Update()
	{
		if (!sent_ && !GetComponent<Animation>().isPlaying)
		{
			sent_ = true;
			SendMessage("onDamage", SendMessageOptions.DontRequireReceiver);
			SendMessage("onHeal", SendMessageOptions.DontRequireReceiver);
		}
	}
}
