using UnityEngine;

/// <summary>
/// The item shown by the raid-boss bonus product: the crystal item detail on the raid-boss panel.
/// </summary>
public class Menu_Raidboss_ItemDetail : Menu_Shop_CrystalItemDetail {
}
