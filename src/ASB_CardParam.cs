/*
 * Shows one stat of the card given by CardID, chosen by Type, on a UILabel, SpriteNum or
 * ArrangementObject on the same object. Start loads the level-1 card data, derives data at the
 * rarity's limit level and at level 100, caches whichever target components exist, then calls
 * setParam once. Numeric stats go to both the label and the sprite number, text goes only to the
 * label, and Rarity only sets the arrangement's object count.
 */
using UnityEngine;

[AddComponentMenu("Game/ASB/ASB Card Parameter")]
public class ASB_CardParam : ASB_CardParts {
	public enum eType
	{
		Name,
		Rarity,

		ATK_Lv1,
		ATK_LvMax,
		ATK_LvMaxFull,
		HP_Lv1,
		HP_LvMax,
		HP_LvMaxFull,

		Skill_Leader_Name,
		Skill_Leader_Info,

		Skill_Action_Name,
		Skill_Action_info,

		ArtistName,
		Cost,

		RarityText,
	}

	/// <summary>
	/// Selects which stat setParam writes; read once in Start.
	/// </summary>
	public ASB_CardParam.eType Type;

	private UILabel TargetLab;
	private SpriteNum TargetSpr;
	private ArrangementObject TargetArrangment;

	private Param.Card.CardData Lv1Data;
	private Param.Card.CardData LvMaxData;
	private Param.Card.CardData LvMaxFullData;

	void Start()
	{
		GP.Instance.getCardData(CardID , out Lv1Data );
		// An unknown CardID logs a warning and leaves Lv1Data null, which later makes setParam
		// return without touching any target.
		if( Lv1Data == null )
		{
			Debug.LogWarning("[data error!]Unknown Card ID Setting  : " + CardID + " __ " + gameObject);
			return;
		}

		Param.Common.RarityMst rare_data = null;
		GP.Instance.getRarity(Lv1Data.rarity , out rare_data);

		// LvMax uses the limit_level of the card's rarity, while LvMaxFull is always calculated at
		// a fixed level of 100.
		LvMaxData = GP.Instance.calcCardParam(CardID, rare_data.limit_level, null);
		LvMaxFullData = GP.Instance.calcCardParam(CardID, 100, null);

		TargetLab = GetComponent<UILabel>();
		TargetSpr = GetComponent<SpriteNum>();
		TargetArrangment = GetComponent<ArrangementObject>();

		setParam(Type);
	}

	protected void setParam(ASB_CardParam.eType type)
	{
		if( Lv1Data == null )
		{
			return;
		}

		string text = string.Empty;
		// -65535 marks that no number was chosen, so only the cases that assign num write a number
		// to the targets.
		int num = -65535;

		// Skill names and infos are read from this temporary card at level 100, not from any card
		// the player owns.
		Param.User.UserCard temp_card = new Param.User.UserCard();
		temp_card.card_id = CardID;
		temp_card.lv = 100;

		switch(type)
		{
			case eType.Name:					text = GP.getMsg(Lv1Data.name_msg_id);		break;
			case eType.Rarity:
			{
				// Rarity sets neither num nor text, so nothing else is written for it.
				if(TargetArrangment != null)
				{
					TargetArrangment.setObjectNum(Lv1Data.rarity);
				}
			}break;
			case eType.ATK_Lv1:					num = Lv1Data.atk;		break;
			case eType.ATK_LvMax:				num = LvMaxData.atk;	break;
			case eType.ATK_LvMaxFull:			num = LvMaxFullData.atk;break;
			case eType.HP_Lv1:					num = Lv1Data.hp;		break;
			case eType.HP_LvMax:				num = LvMaxData.hp;		break;
			case eType.HP_LvMaxFull:			num = LvMaxFullData.hp;	break;
			case eType.Skill_Leader_Name:		text = GP.Instance.getLeaderSkillNameOfDrawLv(temp_card);	break;
			case eType.Skill_Leader_Info:		text = GP.Instance.getLeaderSkillInfo(temp_card);	break;
			case eType.Skill_Action_Name:		text = GP.Instance.getActionSkillNameOfDrawLv(temp_card);	break;
			case eType.Skill_Action_info:		text = GP.Instance.getActionSkillInfo(temp_card);	break;
			case eType.ArtistName:				text = GP.getMsg(Lv1Data.artist_msg_id);					break;
			case eType.Cost:					num = Lv1Data.cost;											break;
			case eType.RarityText:				text = GP.Instance.getCardRarityText(CardID);				break;
		}

		if(num != -65535)
		{
			if(TargetLab != null){ TargetLab.text = num.ToString(); }
			if(TargetSpr != null){ TargetSpr.setNum(num); }
		}

		// An empty text result leaves the label as it was.
		if(text != string.Empty && TargetLab != null)
		{
			TargetLab.text = text;
		}
	}
}
