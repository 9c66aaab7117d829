/*
 * Sets a card up through the base class, then assigns its texture from GP.Instance.loadCardTexture
 * and turns off its collider. When card data has loaded, it also binds a special-attack icon under
 * "Rocater/special", which disableSPATK can hide later.
 */
using UnityEngine;
using Param.Card;

public class BasicCard : Card
{
    private Menu_Raidboss_CardSPAtkIcon sp_atk_icon_;

    public override bool setup(int card_id, ResourcesPath.eCardTexType tex_type)
    {
        base.setup(card_id, tex_type);
        setTexture(GP.Instance.loadCardTexture(tex_type, card_id));
        collider.enabled = false;

        sp_atk_icon_ = new Menu_Raidboss_CardSPAtkIcon();
        if (Data != null)
        {
            sp_atk_icon_.setup(transform.FindChild("Rocater/special"), Data.card_id);
        }

        return true;
    }

    public void disableSPATK()
    {
        if (sp_atk_icon_ != null)
        {
            Libs.SetActive(sp_atk_icon_.Icon, false);
        }
    }
}
