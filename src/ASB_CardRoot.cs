/*
 * In Awake, copies its CardID to every ASB_CardParts on this object and below it, inactive ones
 * included, before their Start runs.
 */
using UnityEngine;

[AddComponentMenu("Game/ASB/ASB Card Root")]
public class ASB_CardRoot : ASB_CardParts {

	void Awake()
	{
		Transform tr = transform;

		ASB_CardParts[] parts = tr.GetComponentsInChildren<ASB_CardParts>(true);
		if(parts != null)
		{
			foreach(ASB_CardParts itr in parts)
			{
				itr.CardID = CardID;
			}
		}
	}

}
