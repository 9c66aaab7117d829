using UnityEngine;

/// <summary>
/// The battle result's "go to select" panel; BattleResultManager only holds it.
/// </summary>
public class Menu_BattleResultGotoSelect : MonoBehaviour {
}
