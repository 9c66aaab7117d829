/*
 * Plays a skill cut-in. play finds the background, the name and text labels and the texture under
 * this object, fills them with the Cutin texture for card_id, enables every tweener under the
 * background, and yields until the background's own tweener disables itself.
 */
using UnityEngine;
using System.Collections;

public class Menu_BattleCutin : MonoBehaviour {
	private UILabel name_;
	private UILabel text_;
	private UITexture tex_;

	private UITweener[] tweens_;
	private UITweener end_trigger_;

	public IEnumerator play(string name,string cutin_msg,int card_id)
	{
		Transform t = transform;
		Transform root = t.FindChild("skillbg");
		Transform locator = t.FindChild("locator");

		tex_  = Libs.getChildComponent<UITexture>(locator,"Texture");
		name_ = Libs.getChildComponent<UILabel>(root,"skill_name");
		text_ = Libs.getChildComponent<UILabel>(root,"skill_text");

		tweens_ = root.GetComponentsInChildren<UITweener>(true);

		// Only this tweener decides when play returns; other tweens under skillbg may still be
		// running.
		end_trigger_ = root.GetComponent<UITweener>();

		Texture tex = GP.Instance.loadCardTexture(ResourcesPath.eCardTexType.Cutin,card_id);
		tex_.mainTexture = tex;
		name_.text		 = name;
		text_.text		 = cutin_msg;

		foreach(UITweener itr in tweens_)
		{
			itr.enabled		 = true;
		}

		yield return null;
		
		while(end_trigger_.enabled)
		{
			yield return null;
		}
		yield break;
	}
}
