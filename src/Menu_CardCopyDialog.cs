using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Copies one deck over another: one button per other deck ("BTN_Copy_" + deck type) copies the
/// source deck into that deck of the user data and reports the target through OnClickCopyCB;
/// "BTN_CopyReturn" and "BTN_CopyClose" report through OnClickCB.
/// </summary>
public class Menu_CardCopyDialog : MonoBehaviour {

	/// <summary>
	/// Values reported through OnClickCB: Return 0, Close 1. OnClickCopyCB reports the target deck
	/// type instead.
	/// </summary>
	public enum eBtn
	{
		Return,
		Close,

		MAX,
	}

	/// <summary>
	/// Button names come from these enum names, e.g. "BTN_Copy_ColiseumSP". A type with no such
	/// button is skipped.
	/// </summary>
	private static readonly Param.Common.eDeckType[] DECK_TYPES = new Param.Common.eDeckType[]
	{
		Param.Common.eDeckType.Quest,
		Param.Common.eDeckType.Coliseum,
		Param.Common.eDeckType.ColiseumSP,
		Param.Common.eDeckType.FreeBattle,
	};

	public Libs.SelectCB OnClickCB;
	public Libs.SelectCB OnClickCopyCB;

	private Param.User.User user_;
	private Param.Common.eDeckType src_;
	private Dictionary<GameObject, Param.Common.eDeckType> copy_buttons_ = new Dictionary<GameObject, Param.Common.eDeckType>();

	public void setup(Param.User.User user, Param.Common.eDeckType src)
	{
		user_ = user;
		src_ = src;
		Transform t = transform;
		NGUILibs.registerButtonMsgNGUI(Libs.getChildGameObject(t, "BTN_CopyReturn"), gameObject, "onClickReturn", UIButtonMessage.Trigger.OnClick);
		NGUILibs.registerButtonMsgNGUI(Libs.getChildGameObject(t, "BTN_CopyClose"), gameObject, "onClickClose", UIButtonMessage.Trigger.OnClick);

		copy_buttons_.Clear();
		foreach(Param.Common.eDeckType itr in DECK_TYPES)
		{
			GameObject btn = Libs.getChildGameObject(t, "BTN_Copy_" + itr.ToString());
			if(btn == null)
			{
				continue;
			}
			// A target is offered only if it differs from the source and the user holds that deck.
			// Other buttons are hidden.
			bool is_enable = itr != src && user.getDeck((int)itr) != null;
			Libs.SetActive(btn, is_enable);
			if(is_enable)
			{
				// Lets the single onClickCopy handler tell from the sender which deck it targets.
				copy_buttons_.Add(btn, itr);
				NGUILibs.registerButtonMsgNGUI(btn, gameObject, "onClickCopy", UIButtonMessage.Trigger.OnClick);
			}
		}
		NGUILibs.updateAllWidgetNGUI(t);
	}

	private void onClickReturn(GameObject obj)
	{
		onClick(eBtn.Return);
	}

	private void onClickClose(GameObject obj)
	{
		onClick(eBtn.Close);
	}

	private void onClick(eBtn btn)
	{
		if(OnClickCB != null)
		{
			OnClickCB((int)btn);
		}
	}

	private void onClickCopy(GameObject obj)
	{
		Param.Common.eDeckType dst;
		// A sender that is not a registered copy button is ignored.
		if(!copy_buttons_.TryGetValue(obj, out dst))
		{
			return;
		}
		Param.User.UserDeck from = user_.getDeck((int)src_);
		Param.User.UserDeck to = user_.getDeck((int)dst);
		if(from != null && to != null)
		{
			// Copies the leader and as many member ids as both arrays hold. With 5 target slots
			// and 4 source slots, only the first 4 are overwritten. This edits the user data in
			// place.
			to.user_deck_leader_card_id = from.user_deck_leader_card_id;
			for(int i = 0;i < to.user_deck_card.Length && i < from.user_deck_card.Length;i++)
			{
				to.user_deck_card[i].user_card_id = from.user_deck_card[i].user_card_id;
			}
		}
		// Called even when either deck was missing and nothing was copied.
		if(OnClickCopyCB != null)
		{
			OnClickCopyCB((int)dst);
		}
	}
}
