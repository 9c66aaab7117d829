using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The combine effect: the materials ("material_00"...) merge into the base ("base"), whose
/// limit level rises from prev_limit_lv to new_limit_lv.
/// </summary>
public class Menu_CardCombineProduct : MonoBehaviour {

	/// <summary>
	/// Coroutine. Material i goes under the child "material_" + two digits (index 3 goes under
	/// "material_03"), so the prefab needs one such child per material. The cards are destroyed
	/// only after every tween has finished.
	/// </summary>
	public IEnumerator play(int card_id, int[] material_card_ids, int lv, int prev_limit_lv, int new_limit_lv)
	{
		Transform t = transform;
		List<BasicCard> cards = new List<BasicCard>();
		cards.Add(Card.create<BasicCard>(card_id, Libs.getChildGameObject(t, "base").transform, ResourcesPath.eCardTexType.Middle));
		for(int i = 0;i < material_card_ids.Length;i++)
		{
			cards.Add(Card.create<BasicCard>(material_card_ids[i], Libs.getChildGameObject(t, "material_" + i.ToString("00")).transform, ResourcesPath.eCardTexType.Small));
		}
		setLabel(t, "lv_value", lv.ToString());
		setLabel(t, "prev_limit_value", prev_limit_lv.ToString());
		setLabel(t, "limit_value", new_limit_lv.ToString());
		NGUILibs.updateAllWidgetNGUI(t);

		Sound.Instance.playSE(Sound.eSERoot.SE015);
		UITweener[] tweens = GetComponentsInChildren<UITweener>(true);
		yield return StartCoroutine(NGUILibs.playTween(tweens, 0));

		foreach(BasicCard itr in cards)
		{
			// Skips entries that are null or already destroyed, using Unity's overloaded null
			// check.
			if(itr != null)
			{
				Destroy(itr.gameObject);
			}
		}
	}

	private static void setLabel(Transform root, string name, string text)
	{
		UILabel label = Libs.getChildComponent<UILabel>(root, name);
		if(label != null)
		{
			label.text = text;
		}
	}
}
