/*
 * Writes one value from the current player's data, chosen by Type, to a UILabel and/or SpriteNum
 * on the same object. The value is read once in Awake, so later player changes show only if
 * setParam is called again.
 */
using UnityEngine;

[AddComponentMenu("Game/ASB/ASB Player Parameter")]
public class ASB_PlayerParam : ASBPartsBase {
	public enum eType
	{
		MP,
		GrowthPoint,
		PlayerName,
		Jewel,
		HaveCardNum,
	}

	public ASB_PlayerParam.eType Type;

	private UILabel TargetLab;

	private SpriteNum TargetSpr;

	void Awake()
	{
		TargetLab = GetComponent<UILabel>();

		TargetSpr = GetComponent<SpriteNum>();

		setParam(Type);
	}

	protected void setParam(ASB_PlayerParam.eType type)
	{
		// -65535 means no number was chosen; numeric cases write the same value to the label and
		// the sprite number.
		int num = -65535;

		switch(type)
		{
			case eType.GrowthPoint:				num = GP.Instance.PlayerData.growth_point; break;
			case eType.MP:						num = GP.Instance.PlayerData.user_mp; break;
			// The name goes straight to the label and never reaches the sprite number.
			case eType.PlayerName:
			{
				if(TargetLab != null){ TargetLab.text = GP.Instance.PlayerData.user_name; }
			}break;
			case eType.Jewel:					num = GP.Instance.PlayerData.jewel;		break;
			// The card count is the length of the user_cards array.
			case eType.HaveCardNum:				num = GP.Instance.PlayerData.user_cards.Length;	break;
		}

		if(num != -65535)
		{
			if(TargetLab != null){ TargetLab.text = num.ToString(); }
			if(TargetSpr != null){ TargetSpr.setNum(num); }
		}
	}
}
