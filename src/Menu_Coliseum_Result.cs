using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The coliseum result: win or lose, one line per point got ("point_00"...), the points of this
/// battle and the total; "BTN_ColiseumResultOK" reports through OnClickCB.
/// </summary>
public class Menu_Coliseum_Result : MonoBehaviour {

	public class PointData
	{
		public string MainText;
		public string PointText;
	}

	public class ResultData
	{
		public bool IsWin;
		public int ResultTotalPoint;
		public int TotalPoint;
		public List<PointData> PointDataList;
	}

	/// <summary>
	/// Seconds between two point lines.
	/// </summary>
	private const float LINE_WAIT = 0.2f;

	public Libs.SelectCB OnClickCB;

	private ResultData data_;
	private List<GameObject> lines_ = new List<GameObject>();

	private void Awake()
	{
		NGUILibs.registerButtonMsgNGUI(Libs.getChildGameObject(transform, "BTN_ColiseumResultOK"), gameObject, "onClickOK", UIButtonMessage.Trigger.OnClick);
	}

	public void setup(ResultData data)
	{
		data_ = data;
		Transform t = transform;
		Libs.SetActive(Libs.getChildGameObject(t, "win"), data.IsWin);
		Libs.SetActive(Libs.getChildGameObject(t, "lose"), !data.IsWin);
		lines_.Clear();
		int num = data.PointDataList != null ? data.PointDataList.Count : 0;
		for(int i = 0;i < num;i++)
		{
			GameObject line = Libs.getChildGameObject(t, "points/point_" + i.ToString("00"));
			setLabel(line.transform, "text", data.PointDataList[i].MainText);
			setLabel(line.transform, "point", data.PointDataList[i].PointText);
			Libs.SetActive(line, false);
			lines_.Add(line);
		}
		setLabel(t, "result_point", string.Empty);
		setLabel(t, "total_point", string.Empty);
		NGUILibs.updateAllWidgetNGUI(t);
	}

	/// <summary>
	/// Shows the point lines one after the other, then the sums.
	/// </summary>
	public IEnumerator play()
	{
		Transform t = transform;
		foreach(GameObject itr in lines_)
		{
			Libs.SetActive(itr, true);
			Sound.Instance.playSE(Sound.eSERoot.SE001);
			yield return new WaitForSeconds(LINE_WAIT);
		}
		setLabel(t, "result_point", data_.ResultTotalPoint.ToString());
		setLabel(t, "total_point", data_.TotalPoint.ToString());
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

	private void onClickOK(GameObject obj)
	{
		if(OnClickCB != null)
		{
			OnClickCB(0);
		}
	}
}
