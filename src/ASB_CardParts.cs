/*
 * Base for card display parts; CardID selects which card they show.
 */
using UnityEngine;

public class ASB_CardParts : ASBPartsBase
{
	public int CardID;
}
