using UnityEngine;

/// <summary>
/// The card list's big card panel; CardListManager only holds it.
/// </summary>
public class Menu_CardListCardBig : MonoBehaviour {
}
