/*
 * Debug page for viewing and rewriting quest area progress in save data. OnExecute lets the user
 * pick an area id and a state, and three press rows each start a coroutine that edits save data
 * through ACSaveDataUtil and then uploads it. is_sending_ is set before a coroutine starts and
 * cleared only when it ends, so all input on this page is ignored while a request is running.
 * area_id_ and area_state_ are shared by drawing and execution, and area_state_ is reloaded
 * whenever the chosen area changes.
 */
using Param.Quest;
using System.Collections;

public class DebugMenuQuest : DebugMenuBase
{
	public string Name = "Quest";

	private enum Item
	{
		Area,
		AreaState,
		AreaSending,
		MoveArea10,
		MoveArea100,
		MoveArea1000,
		AllClearAreas,
		ComplateAreas,
		MAX
	}

	/// <summary>
	/// Starts at 0; once varyArea changes it, it stays within the bounds 1..99999999 given to Vary.
	/// </summary>
	private int area_id_;

	/// <summary>
	/// Shown as ACSaveData.Area.eAreaState, edited within 0..3 and written by sendingArea.
	/// </summary>
	private int area_state_;

	private bool is_sending_;

	private IEnumerator Start()
	{
		yield return StartCoroutine(Setup(8, Name));
	}

	public override void OnDraw()
	{
		if (!(GP.Instance == null))
		{
			// When the lookup yields null, the row shows None and the Send Area row is not drawn.
			AreaData area = null;
			GP.Instance.getAreaData(area_id_, out area);
			if (area != null)
			{
				DrawItem(0, "Area : " + area_id_ + ":" + GP.getMsg(area.area_name_id));
			}
			else
			{
				DrawItem(0, "Area : " + area_id_ + ":None");
			}
			DrawItem(1, "AreaState : " + (ACSaveData.Area.eAreaState)area_state_);
			DrawItem(3, "Move AreaID 10");
			DrawItem(4, "Move AreaID 100");
			DrawItem(5, "Move AreaID 1000");
			if (area != null)
			{
				DrawItem(2, "Send Area", eItemType.PressCenterButton);
			}
			DrawItem(6, "All Clear Area", eItemType.PressCenterButton);
			DrawItem(7, "Complate Areas", eItemType.PressCenterButton);
		}
	}

	/// <summary>
	/// Applies one row's step to area_id_ and, only when the id really changed, reloads area_state_
	/// from save data, or uses 0 for an area not in save data; e.g. a step of 100 upward from id 5
	/// gives 105, and that area's stored state is read.
	/// </summary>
	private void varyArea(Item item, int vary)
	{
		int num = area_id_;
		num = (int)Vary((int)item, area_id_, vary, 1, 99999999);
		// varyArea runs every frame, so without this check the state picked on row 1 would be
		// replaced by the stored one on every frame.
		if (num != area_id_)
		{
			area_id_ = num;
			if (ACSaveDataUtil.isExistsArea(area_id_))
			{
				area_state_ = ACSaveDataUtil.getArea(area_id_).area_state;
			}
			else
			{
				area_state_ = 0;
			}
		}
	}

	public override void OnExecute()
	{
		if (!is_sending_)
		{
			varyArea(Item.Area, 1);
			varyArea(Item.MoveArea10, 10);
			varyArea(Item.MoveArea100, 100);
			varyArea(Item.MoveArea1000, 1000);
			// Row 1 edits the state within 0..3; the edit lasts only until the area id changes
			// again.
			area_state_ = (int)Vary(1, area_state_, 1, 0, 3);
			// is_sending_ is raised before the coroutine starts, so later frames skip all input
			// until the coroutine clears it.
			if (IsPressCenterButton(2))
			{
				is_sending_ = true;
				StartCoroutine(sendingArea());
			}
			if (IsPressCenterButton(6))
			{
				is_sending_ = true;
				StartCoroutine(sendingAllClearAreas());
			}
			if (IsPressCenterButton(7))
			{
				is_sending_ = true;
				StartCoroutine(sendingComplateAreas());
			}
		}
	}

	private IEnumerator sendingArea()
	{
		// The state is written locally first so that sendSaveDataOnly uploads it.
		ACSaveDataUtil.setAreaState(area_id_, (ACSaveData.Area.eAreaState)area_state_);
		yield return StartCoroutine(NetworkUtility.sendSaveDataOnly());
		is_sending_ = false;
	}

	private IEnumerator sendingAllClearAreas()
	{
		// Every area known to GP is set to Hidden, followed by a single upload of the save data.
		foreach (AreaData area in GP.Instance.getAreaDataAll().Values)
		{
			ACSaveDataUtil.setAreaState(area.area_id, ACSaveData.Area.eAreaState.Hidden);
		}
		yield return StartCoroutine(NetworkUtility.sendSaveDataOnly());
		is_sending_ = false;
	}

	private IEnumerator sendingComplateAreas()
	{
		// Area 15000 is skipped even when it is open for the player's faction.
		int[] ignore_areas = new int[1]
		{
			15000
		};
		System.Collections.Generic.List<int> area_ids = new System.Collections.Generic.List<int>();
		System.Collections.Generic.List<int> area_states = new System.Collections.Generic.List<int>();
		System.Collections.Generic.List<int> point_ids = new System.Collections.Generic.List<int>();
		System.Collections.Generic.List<int> point_states = new System.Collections.Generic.List<int>();
		foreach (AreaData area in GP.Instance.getAreaDataAll().Values)
		{
			// Faction 2 needs is_open_b, 1 needs is_open_r and 3 needs is_open_g; any other
			// faction value keeps every area.
			if (GP.Instance.PlayerData.user_faction == 2 && !area.is_open_b)
			{
				continue;
			}
			if (GP.Instance.PlayerData.user_faction == 1 && !area.is_open_r)
			{
				continue;
			}
			if (GP.Instance.PlayerData.user_faction == 3 && !area.is_open_g)
			{
				continue;
			}
			bool is_ignore = false;
			int[] array = ignore_areas;
			foreach (int ignore_id in array)
			{
				if (area.area_id == ignore_id)
				{
					is_ignore = true;
					break;
				}
			}
			if (!is_ignore)
			{
				// Each kept area is set to Clear locally and queued with state 3, and each of its
				// points is queued with state 2; the point lists are flat, so an area with two
				// points adds one area entry and two point entries.
				ACSaveDataUtil.setAreaState(area.area_id, ACSaveData.Area.eAreaState.Clear);
				area_ids.Add(area.area_id);
				area_states.Add(3);
				foreach (int p in GP.Instance.getAreaPointAll(area.area_id))
				{
					point_ids.Add(p);
					point_states.Add(2);
					ACSaveDataUtil.setPointState(area.area_id, p, ACSaveData.Area.ePointState.Clear);
				}
			}
		}
		// The area-state request finishes before the save data upload starts.
		yield return StartCoroutine(NetworkUtility.sendAreaState(area_ids.ToArray(), area_states.ToArray(), point_ids.ToArray(), point_states.ToArray()));
		yield return StartCoroutine(NetworkUtility.sendSaveDataOnly());
		is_sending_ = false;
	}
}
