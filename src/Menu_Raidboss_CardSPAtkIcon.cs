using UnityEngine;

/// <summary>
/// The raid-boss special-attack mark on a card: shown when the card's attack is raised against
/// the raid boss now out.
/// </summary>
public class Menu_Raidboss_CardSPAtkIcon
{
	/// <summary>
	/// The mark's object (the card's "special" child); null before setup.
	/// </summary>
	public GameObject Icon { get; private set; }

	private float facter_ = 1f;

	/// <summary>
	/// Looks the card's factor up in the raid-boss data.
	/// </summary>
	public void setup(Transform root, int card_id)
	{
		setup(root, card_id, GP.Instance.getRaidbossSPAttackCardFacter(card_id));
	}

	/// <summary>
	/// Uses the factor the battle already applied to the card.
	/// </summary>
	public void setup(Transform root, int card_id, float atk_facter)
	{
		Icon = root != null ? root.gameObject : null;
		facter_ = atk_facter;
		if(Icon != null)
		{
			UILabel label = Libs.getChildComponent<UILabel>(root, "num");
			if(label != null)
			{
				label.text = "x" + facter_.ToString("0.0#");
			}
		}
		update();
	}

	/// <summary>
	/// Shows or hides the mark again, e.g. after the card was re-enabled.
	/// </summary>
	public void update()
	{
		Libs.SetActive(Icon, facter_ > 1f);
	}
}
