using UnityEngine;

/// <summary>
/// The rival before a coliseum battle: name, level, rank and points, a giant-killing mark, the
/// rival's deck, and the countdown to the battle ("remain").
/// </summary>
public class Menu_Coliseum_RivalInfo : MonoBehaviour {

	public class RivalInfo
	{
		public Param.Coliseum.ColiseumUserData ColiseumUserData;
		public bool IsGiantKilling;
		public Param.User.User Player;
	}

	public Menu_RestTime Menu_RestTime { get; private set; }

	private GameObject deck_item_;

	private void Awake()
	{
		// Looked up in Awake so Menu_RestTime is available before setup runs.
		Menu_RestTime = Libs.getChildComponent<Menu_RestTime>(transform, "remain");
	}

	public void setup(RivalInfo info)
	{
		Transform t = transform;
		// info and info.Player must not be null. ColiseumUserData may be null, and then rank and
		// point keep their earlier text.
		setLabel(t, "user_name", info.Player.user_name);
		setLabel(t, "user_level", info.Player.user_level.ToString());
		if(info.ColiseumUserData != null)
		{
			setLabel(t, "rank", info.ColiseumUserData.ranking.ToString());
			setLabel(t, "point", info.ColiseumUserData.total_point.ToString());
		}
		Libs.SetActive(Libs.getChildGameObject(t, "giant_killing"), info.IsGiantKilling);

		if(deck_item_ != null)
		{
			Destroy(deck_item_);
		}
		// A new deck item is made on each setup and the old one destroyed.
		deck_item_ = Instantiate(Resources.Load(ResourcesPath.UI.Card.DeckItem_Enemy)) as GameObject;
		Libs.bindTransform(Libs.getChildGameObject(t, "deck").transform, deck_item_.transform);
		Menu_CardDeckListItem item = deck_item_.attachComponent<Menu_CardDeckListItem>();
		// Shows the rival's first deck, index 0, with no button message and no favourite taps.
		item.setup(info.Player, 0, item.gameObject, false, false);
		UIButton btn = item.GetComponent<UIButton>();
		if(btn != null)
		{
			// Also turns off the item's UIButton so the rival deck does not react to taps.
			btn.enabled = false;
		}
		NGUILibs.updateAllWidgetNGUI(t);
	}

	private static void setLabel(Transform root, string name, string text)
	{
		UILabel label = Libs.getChildComponent<UILabel>(root, name);
		if(label != null)
		{
			label.text = text;
		}
	}
}
