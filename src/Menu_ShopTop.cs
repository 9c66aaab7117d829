using UnityEngine;

/// <summary>
/// Empty top-level shop component; Start and Update do nothing.
/// </summary>
public class Menu_ShopTop : MonoBehaviour
{
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
