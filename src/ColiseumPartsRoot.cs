/*
 * Holds the coliseum type ID that child parts copy during Awake.
 */
using UnityEngine;

public class ColiseumPartsRoot : MonoBehaviour {
	
	public int ColiseumTypeID;
	
}
