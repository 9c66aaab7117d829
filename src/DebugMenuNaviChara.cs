/*
 * Debug page for the navigation character. It builds an event ID from seven counters, plays or
 * stops that event, and switches the character's faction and face. OnExecute edits the counters
 * and get_id combines them. At most one button acts per frame, checked in the order Run,
 * CharaChange, FaceChange, Tap, Close.
 */
using UnityEngine;
using System.Collections;

public class DebugMenuNaviChara : DebugMenuBase
{
	private enum Item
	{
		Run,

		ID,
		ID_10,
		ID_100,
		ID_1000,
		ID_10000,
		ID_100000,
		ID_1000000,

		CharaChange,
		FaceChange,
		
		Tap,
		Close,
		
		MAX,
	};

	public string Name = "NaviChara";
	/// <summary>
	/// get_id multiplies each counter by its place value; a counter is not limited to one digit.
	/// </summary>
	private int id_ = 0;
	private int id_10_ = 0;
	private int id_100_ = 0;
	private int id_1000_ = 0;
	private int id_10000_ = 0;
	private int id_100000_ = 0;
	private int id_1000000_ = 0;

	private int chara_id_ = 0;
	private int face_id_ = 0;

	public DebugMenuNaviChara()
	{}

	IEnumerator Start()
	{
		id_=0;
		id_10_ = 0;
		id_100_ = 0;
		id_1000_ = 0;
		id_10000_ = 0;
		id_100000_ = 0;
		id_1000000_ = 0;
		chara_id_ = 0;
		face_id_ = 0;
		yield return StartCoroutine(Setup((int)Item.MAX, Name));
	}

	public override void OnDraw()
	{
		DrawItem((int)Item.Run, "再生するID:" +get_id(), eItemType.unchangible);

		DrawItem((int)Item.ID, "ID : " + id_);
		DrawItem((int)Item.ID_10, "10倍移動: " + id_10_);
		DrawItem((int)Item.ID_100, "100倍移動: " + id_100_);
		DrawItem((int)Item.ID_1000, "1000倍移動: " + id_1000_);
		DrawItem((int)Item.ID_10000, "10000倍移動: " + id_10000_);
		DrawItem((int)Item.ID_100000, "100000倍移動: " + id_100000_);
		DrawItem((int)Item.ID_1000000, "1000000倍移動: " + id_1000000_);

		DrawItem((int)Item.CharaChange, "ChangeCharaID : " + chara_id_);
		DrawItem((int)Item.FaceChange, "ChangeFaceID : " + face_id_);

		DrawItem((int)Item.Tap , "TAP" , eItemType.unchangible);
		DrawItem((int)Item.Close , "イベント停止" , eItemType.unchangible);
	}

	private int get_id()
	{
		// id_ of 3, id_10_ of 2 and id_1000_ of 1 give 3 + 20 + 1000 = 1023.
		return
			id_
			+ id_10_ * 10
			+ id_100_ * 100
			+ id_1000_ * 1000
			+ id_10000_ * 10000
			+ id_100000_ * 100000
			+ id_1000000_ * 1000000;
	}

	public override void OnExecute()
	{
		// The limits cap each weighted term at 4000000, for example 400 * 10000.
		id_ = (int)Vary((int)Item.ID, id_, 1, 0, 4000000);
		id_10_ = (int)Vary((int)Item.ID_10, id_10_, 1, 0, 400000);
		id_100_ = (int)Vary((int)Item.ID_100, id_100_, 1, 0, 40000);
		id_1000_ = (int)Vary((int)Item.ID_1000, id_1000_, 1, 0, 4000);
		id_10000_ = (int)Vary((int)Item.ID_10000, id_10000_, 1, 0, 400);
		id_100000_ = (int)Vary ((int)Item.ID_100000 , id_100000_ , 1,0 , 40);
		id_1000000_ = (int)Vary((int)Item.ID_1000000, id_1000000_, 1, 0, 4);

		// The row value 0..2 is shifted up by one when cast to eFaction below.
		chara_id_ = (int)Vary((int)Item.CharaChange, chara_id_, 1, 0, 2);
		face_id_ = (int)Vary((int)Item.FaceChange, face_id_, 1, 0, 4);

		if (IsPressCenterButton((int)Item.Run))
		{
			StartCoroutine(run());
		}
		else if (IsPressCenterButton((int)Item.CharaChange))
		{
			// Started on CoroutinePlayer's instance, so the coroutine runs on that object instead
			// of this menu.
			CoroutinePlayer.Instance.StartCoroutine(
				Singleton<StaticUI>.Instance.NaviChara.drawNaviChara((Param.Common.eFaction)(1+chara_id_)));
		}
		else if (IsPressCenterButton((int)Item.FaceChange))
		{
			CoroutinePlayer.Instance.StartCoroutine(
				Singleton<StaticUI>.Instance.NaviChara.changeCharaFace(
					(Menu_NaviChara.eNaviCharaFace)face_id_));
		}
		else if (IsPressCenterButton((int)Item.Tap))
		{
			Singleton<StaticUI>.Instance.NaviChara.debugOnTap();
		}
		else if (IsPressCenterButton((int)Item.Close))
		{
			Singleton<StaticUI>.Instance.NaviChara.stopNaviCharaEvent();
		}
	}

	private IEnumerator run()
	{
		// Waits on StaticUI's event coroutine, so run finishes only when that event does.
		yield return StartCoroutine(Singleton<StaticUI>.Instance.
			playNaviCharaEvent(get_id()));
	}
}
