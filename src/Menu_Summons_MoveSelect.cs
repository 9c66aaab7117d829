using UnityEngine;

/// <summary>
/// The summons "move to top menu" panel; SummonsManager only holds it.
/// </summary>
public class Menu_Summons_MoveSelect : MonoBehaviour {
}
