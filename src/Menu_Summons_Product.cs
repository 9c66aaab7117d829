using UnityEngine;
using System.Collections;

/// <summary>
/// The reveal of one summoned card: the card appears with its animation, the "new" mark shows
/// for a first copy, and a tap goes on. skip() ends the reveal at once.
/// </summary>
public class Menu_Summons_Product : MonoBehaviour {

	private static bool is_skip_;

	/// <summary>
	/// Reveals a card without a product panel: a temporary one is made under parent.
	/// </summary>
	public static IEnumerator play(Transform parent, int card_id, bool is_new, bool is_wait_tap)
	{
		GameObject obj = new GameObject("Summons_Product");
		Libs.bindTransform(parent, obj.transform);
		Menu_Summons_Product product = obj.AddComponent<Menu_Summons_Product>();
		yield return product.StartCoroutine(product.reveal(card_id, is_new, is_wait_tap));
		Destroy(obj);
	}

	public static void skip()
	{
		is_skip_ = true;
	}

	public IEnumerator play(int card_id, bool is_new)
	{
		yield return StartCoroutine(reveal(card_id, is_new, true));
	}

	private IEnumerator reveal(int card_id, bool is_new, bool is_wait_tap)
	{
		is_skip_ = false;
		Transform t = transform;
		Transform locator = t.FindChild("card");
		if(locator == null)
		{
			locator = t;
		}
		BasicCard card = Card.create<BasicCard>(card_id, locator, ResourcesPath.eCardTexType.Large);
		Transform new_icon = t.FindChild("new");
		if(new_icon != null)
		{
			Libs.SetActive(new_icon.gameObject, is_new);
		}

		Animation anim = animation;
		if(anim != null && anim.clip != null)
		{
			anim.Play();
			while(anim.isPlaying && !is_skip_)
			{
				yield return null;
			}
		}
		// The tap that started the reveal is not taken as the one that ends it.
		yield return null;
		while(is_wait_tap && !is_skip_ && !Input.GetMouseButtonUp(0))
		{
			yield return null;
		}
		if(card != null)
		{
			Destroy(card.gameObject);
		}
	}
}
