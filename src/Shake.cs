using UnityEngine;

/// <summary>
/// Shakes its object (the battle HP bar and frame hold one; nothing starts it).
/// </summary>
public class Shake : MonoBehaviour
{
}
