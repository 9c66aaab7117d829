using UnityEngine;

/// <summary>
/// The card shown by the raid-boss bonus product: the crystal card detail on the raid-boss panel.
/// </summary>
public class Menu_Raidboss_CardDetail : Menu_Shop_CrystalCardDetail {
}
