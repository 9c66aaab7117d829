using UnityEngine;

/// <summary>
/// The card menu's same-card change panel; CardManager only holds it.
/// </summary>
public class Menu_CardSameChange : MonoBehaviour {
}
