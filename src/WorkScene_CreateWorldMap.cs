/*
 * Plays the Quest_prod_first root animation once when this component starts.
 */
using UnityEngine;
using System.Collections;

public class WorkScene_CreateWorldMap : MonoBehaviour {

	// Use this for initialization
	private System.Collections.IEnumerator Start () 
	{
		yield return StartCoroutine( SceneBase.playRootAnim( SceneBase.eRootAnim.Quest_prod_first ) ) ;
	}
}
