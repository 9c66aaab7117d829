using UnityEngine;

/// <summary>
/// One got card shown big with its name; "BTN_ResultEnd" closes, "BTN_ResultSell" sells it and
/// "BTN_ResultDetail" opens its details, each reported through OnClickCB.
/// </summary>
public class Menu_Summons_ResultDetail : MonoBehaviour {

	/// <summary>
	/// OnClickCB receives these as ints: end 0, sell 1, detail 2. Reordering them changes what
	/// callers get.
	/// </summary>
	public enum eBtn
	{
		end,
		sell,
		detail,

		/// <summary>
		/// A count of the buttons, not a button.
		/// </summary>
		MAX,
	}

	public Libs.SelectCB OnClickCB;

	private BasicCard card_;

	private void Awake()
	{
		Transform t = transform;
		NGUILibs.registerButtonMsgNGUI(Libs.getChildGameObject(t, "BTN_ResultEnd"), gameObject, "onClickEnd", UIButtonMessage.Trigger.OnClick);
		NGUILibs.registerButtonMsgNGUI(Libs.getChildGameObject(t, "BTN_ResultSell"), gameObject, "onClickSell", UIButtonMessage.Trigger.OnClick);
		NGUILibs.registerButtonMsgNGUI(Libs.getChildGameObject(t, "BTN_ResultDetail"), gameObject, "onClickDetail", UIButtonMessage.Trigger.OnClick);
	}

	public void setup(Param.Gacha.GachaResult result)
	{
		// The old card goes before the null check, so setup(null) removes it. The name and rarity
		// labels keep their old text.
		if(card_ != null)
		{
			Destroy(card_.gameObject);
			card_ = null;
		}
		if(result == null)
		{
			return;
		}
		Transform t = transform;
		// The card is built under the "card" child with the large texture.
		card_ = Card.create<BasicCard>(result.card_id, Libs.getChildGameObject(t, "card").transform, ResourcesPath.eCardTexType.Large);
		UILabel name = Libs.getChildComponent<UILabel>(t, "card_name");
		if(name != null)
		{
			name.text = GP.getCardName(result.card_id);
		}
		UILabel rarity = Libs.getChildComponent<UILabel>(t, "rarity");
		if(rarity != null)
		{
			rarity.text = GP.Instance.getCardRarityText(result.card_id);
		}
		NGUILibs.updateAllWidgetNGUI(t);
	}

	private void onClickEnd(GameObject obj)
	{
		onClick(eBtn.end);
	}

	private void onClickSell(GameObject obj)
	{
		onClick(eBtn.sell);
	}

	private void onClickDetail(GameObject obj)
	{
		onClick(eBtn.detail);
	}

	private void onClick(eBtn btn)
	{
		if(OnClickCB != null)
		{
			OnClickCB((int)btn);
		}
	}
}
