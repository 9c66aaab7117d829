using UnityEngine;

/// <summary>
/// The level-up popup of the battle result; the result panels show and hide its object.
/// </summary>
public class Menu_BattleResultLevelup : MonoBehaviour {
}
