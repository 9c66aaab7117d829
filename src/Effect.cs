/*
 * A fixed pool of effect objects. Data loads a prefab from Resources and creates the requested
 * number of inactive instances under a parent. Play takes the first unused instance, places it at
 * the parent's or root's position plus an offset, plays its animation until it stops, then hides
 * and unbinds it. When all instances are busy the effect is skipped. Destroy removes every
 * instance and drops the prefab.
 */
using UnityEngine;
using System.Collections;

public class Effect {

	public class Instance
	{
		public GameObject obj;

		public Animation[] anims;

		public bool is_use;
	}

	public class Data
	{
		public Object prefab;

		public Instance[] instance;

		public readonly int request_instance_num;

		public Data(Transform parent, string path, int request_instance_num)
		{
			prefab = Resources.Load(path);
			this.request_instance_num = request_instance_num;

			instance = new Instance[request_instance_num];

			for(int i = 0;i < request_instance_num;i++)
			{
				instance[i] = new Instance();
				instance[i].is_use = false;
				instance[i].obj = Object.Instantiate(prefab) as GameObject;
				instance[i].anims = instance[i].obj.GetComponentsInChildren<Animation>(true);
				Libs.SetActive(instance[i].obj , false);
				Libs.bindTransform(parent , instance[i].obj.transform);
			}
		}
	}

	public static IEnumerator Play(Transform root, Transform parent, Vector3 offset, Data effect, bool is_3D)
	{
		Instance inst = null;

		foreach(var itr in effect.instance)
		{
			if(!itr.is_use)
			{
				inst = itr;
				break;
			}
		}

		////////空いてるエフェクトが無かったので演出カット
		if(inst == null)
		{
			yield break;
		}

		Transform t = inst.obj.transform;

		// The instance is bound to parent's parent, not parent itself; with no parent it is bound
		// to null and positioned from root.
		Libs.bindTransform(parent != null ? parent.parent : null , t);

		if(parent == null)
		{
			t.position = root.position + offset;
		}
		else
		{
			t.position = parent.position + offset;
		}

		inst.is_use = true;
		Libs.SetActive(inst.obj , true);


		inst.obj.animation.Play();

		// One frame passes before isPlaying is polled.
		yield return null;

		while(inst.obj.animation.isPlaying){yield return null;}


		inst.is_use = false;
		Libs.SetActive(inst.obj , false);

		Libs.bindTransform(null , t);
	}

	public static void Destroy(Data effect)
	{
		foreach(var itr in effect.instance)
		{
			Object.Destroy(itr.obj);
			itr.obj = null;
		}

		effect.prefab = null;
	}
}
