using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The player's hand in battle: one point per hand slot ("card_000", "card_001"...), each with a
/// stick point the drawn card rests on.
/// </summary>
public class Menu_BattleThisDeck : MonoBehaviour {

	/// <summary>
	/// The card's UIDragObject, whose drag updates can be held off.
	/// </summary>
	public class CardDragObject
	{
		public UIDragObject obj;

		public CardDragObject(UIDragObject drag)
		{
			obj = drag;
		}

		public bool IsUpdateDisable
		{
			get { return !obj.enabled; }
			set { obj.enabled = !value; }
		}
	}

	public class CardPoint
	{
		public int index;
		public Transform point;
		public UIDragObjectStickPoint stick;
		public BattleCard card;
		public BattleCardDrag card_drag;
		public CardDragObject drag;
		public UIButtonScale scale;
		// No bind component sits on the hand cards here; callers skip it while null.
		public Behaviour bind;
		public bool is_drawing_card;
	}

	private List<CardPoint> cards_ = new List<CardPoint>();
	public List<CardPoint> Cards
	{
		get{ return cards_; }
	}

	/// <summary>
	/// The point filled by the last drawCard; null when the hand was full.
	/// </summary>
	public CardPoint LastDrawCard { get; private set; }

	public bool IsSorting { get; private set; }

	public void setup(List<GameObject> points)
	{
		cards_ = new List<CardPoint>();
		for(int i = 0;i < points.Count;i++)
		{
			CardPoint point = new CardPoint();
			point.index = i;
			point.point = points[i].transform;
			point.stick = Libs.attachComponent<UIDragObjectStickPoint>(Libs.getChildGameObject(point.point, "stick"));
			point.stick.Targets.Clear();
			cards_.Add(point);
		}
		LastDrawCard = null;
		IsSorting = false;
	}

	public CardPoint getPoint(int index)
	{
		foreach(CardPoint itr in cards_)
		{
			if(itr.index == index)
			{
				return itr;
			}
		}
		return null;
	}

	public CardPoint getPoint(BattleCard.Info info)
	{
		foreach(CardPoint itr in cards_)
		{
			if(itr.card != null && itr.card.NowInfo == info)
			{
				return itr;
			}
		}
		return null;
	}

	/// <summary>
	/// Puts a new card for info on the first free point. LastDrawCard is set before the first
	/// yield, so a caller starting this coroutine can read it at once.
	/// </summary>
	public IEnumerator drawCard(BattleCard.Info info, float time, bool is_slidein, bool is_play_se)
	{
		CardPoint point = null;
		foreach(CardPoint itr in cards_)
		{
			if(itr.card == null)
			{
				point = itr;
				break;
			}
		}
		LastDrawCard = point;
		if(point == null)
		{
			yield break;
		}

		BattleCard card = createCard(info, point.point);
		point.card = card;
		point.is_drawing_card = true;
		point.card_drag = Libs.attachComponent<BattleCardDrag>(card.gameObject);
		point.card_drag.rocater = card.Rocater;
		point.card_drag.scale_rocater = card.Rocater;
		point.drag = new CardDragObject(Libs.attachComponent<UIDragObject>(card.gameObject));
		point.scale = card.GetComponent<UIButtonScale>();

		foreach(CardPoint itr in cards_)
		{
			itr.stick.Targets.Add(card.gameObject);
		}

		if(is_play_se)
		{
			Sound.Instance.playSE(Sound.eSERoot.SE029);
		}

		if(is_slidein)
		{
			float anim_time = card.playAnim(true, BattleCard.eAnim.Draw);
			yield return new WaitForSeconds(Mathf.Max(anim_time, time));
		}
		point.is_drawing_card = false;
	}

	/// <summary>
	/// Packs the remaining cards onto the lowest slots, keeping their order. Each CardPoint stays
	/// with its card (callers hold them) and takes over the slot (index, point, stick) it moves to.
	/// </summary>
	public IEnumerator sortCard()
	{
		IsSorting = true;
		List<CardPoint> order = new List<CardPoint>();
		foreach(CardPoint itr in cards_)
		{
			if(itr.card != null)
			{
				order.Add(itr);
			}
		}
		foreach(CardPoint itr in cards_)
		{
			if(itr.card == null)
			{
				order.Add(itr);
			}
		}

		// Slots in index order, as the points hold them now.
		List<CardPoint> slots = new List<CardPoint>(cards_);
		slots.Sort((a, b) => a.index - b.index);
		int[] indexes = new int[slots.Count];
		Transform[] points = new Transform[slots.Count];
		UIDragObjectStickPoint[] sticks = new UIDragObjectStickPoint[slots.Count];
		for(int i = 0;i < slots.Count;i++)
		{
			indexes[i] = slots[i].index;
			points[i] = slots[i].point;
			sticks[i] = slots[i].stick;
		}

		List<CardPoint> moved = new List<CardPoint>();
		for(int i = 0;i < order.Count;i++)
		{
			CardPoint itr = order[i];
			if(itr.point != points[i] && itr.card != null)
			{
				moved.Add(itr);
			}
			itr.index = indexes[i];
			itr.point = points[i];
			itr.stick = sticks[i];
		}
		cards_ = order;

		foreach(CardPoint itr in moved)
		{
			Libs.bindTransform(itr.point, itr.card.transform);
			yield return StartCoroutine(itr.stick.stick(itr.card.gameObject, itr.stick.MoveTime));
		}
		IsSorting = false;
	}

	public void deleteCardInstance(BattleCard.Info info)
	{
		CardPoint point = getPoint(info);
		if(point == null)
		{
			return;
		}
		GameObject obj = point.card.gameObject;
		foreach(CardPoint itr in cards_)
		{
			itr.stick.Targets.Remove(obj);
		}
		Destroy(obj);
		point.card = null;
		point.card_drag = null;
		point.drag = null;
		point.scale = null;
		point.is_drawing_card = false;
	}

	private BattleCard createCard(BattleCard.Info info, Transform parent)
	{
		BattleCard card;
		Texture tex;
		if(Singleton<BattleManager>.Instance.CardTextures != null && Singleton<BattleManager>.Instance.CardTextures.TryGetValue(info.card_id, out tex))
		{
			card = Card.create<BattleCard>(info.card_id, parent, tex, ResourcesPath.eCardTexType.Small);
		}
		else
		{
			card = Card.create<BattleCard>(info.card_id, parent, ResourcesPath.eCardTexType.Small);
		}
		card.setInfo(info);
		return card;
	}
}
