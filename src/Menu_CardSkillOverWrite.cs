using UnityEngine;

/// <summary>
/// The card menu's skill overwrite panel; CardManager only holds it.
/// </summary>
public class Menu_CardSkillOverWrite : MonoBehaviour {
}
