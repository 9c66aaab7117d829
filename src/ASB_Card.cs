/*
 * On Start, creates a small-texture BasicCard for CardID under this transform and turns off the
 * card's collider if it has one.
 */
using UnityEngine;

[AddComponentMenu("Game/ASB/ASB Card")]
public class ASB_Card : ASB_CardParts {
	void Start()
	{
		Card card = Card.create<BasicCard>(CardID, transform, ResourcesPath.eCardTexType.Small , null);
		if( card.collider != null )
		{
			card.collider.enabled = false;
		}
	}
}
