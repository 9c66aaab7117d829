/*
 * Shows one coliseum value, chosen by Type, through a SpriteNum and/or UILabel on the same object.
 * Awake fills it once. Update refreshes only OpenTime and RestTime each frame while coliseum info
 * exists, since only those values depend on the clock. setParam marks "nothing to write" with two
 * sentinels: -65535 for numbers and an empty string for text. A number goes to both the sprite and
 * the label, while a string goes only to the label and is written last. CheckWinning writes no
 * text and only switches the object on or off.
 */
using UnityEngine;
using Param.Common;
using Param.User;
using Param.Card;

[AddComponentMenu("Game/ASB/ASB Coliseum Param")]

/// <summary>
/// 奘攞僷乕僣SB
/// </summary>
public class ASB_ColiseumParam : ColiseumPartsBase
{
	#region 楍嫎
	public enum eType {
		OpenTime,	// 奐嵦崻娫
		TicketNum,	// 僠働僢僩惈
		RestTime,	// 巆傝崻娫
		CheckWinning,	// 楢徻怓
	}
	#endregion
	
	#region Serialize栤戣
	public eType Type;
	#endregion
	
	#region Serialize夋憸
	#endregion
	
	#region Serialize僥僉僗僩
	#endregion
	
	#region 昤夋梡夋憸
	#endregion
	
	#region 僾儕僼僃僋僶夋憸
	#endregion
	
	#region 夋憸
	#endregion
	
	#region 惂屼梡愭摴偲怣崋
	private SpriteNum	TargetSpr;
	private UILabel		TargetLab;
	#endregion
	
	#region MonoBehaviour儊僜僢僪
	/// <summary>
	/// 弶戦峴偺嶌惉
	/// </summary>
	protected override void Awake()
	{
		// 尋媶梡
		base.Awake();
		
		TargetSpr = GetComponent<SpriteNum>();
		TargetLab = GetComponent<UILabel>();
		setParam(Type);
	}
	
	/// <summary>
	/// XV
	/// </summary>
	void Update()
	{
		// With no current coliseum, no per-frame refresh is done.
		if (GP.Instance.NowColiseumInfo == null) return;
		switch (Type) {
		case eType.OpenTime:
		case eType.RestTime:
			setParam(Type);
			break;
		}
	}
	#endregion
	
	#region 僷乕僣攝抲
	/// <summary>
	/// 僷乕僣攝抲
	/// </summary>
	private void setParam(eType type)
	{
		// 偳偺夋柺偵崲偖偺偐傒傞
		if (GP.Instance.NowColiseumInfo == null || Data == null) {
			return;
		}
		
		// 搑拞愭摴偺曄悢
		string param_str = string.Empty;
		int param_num = -65535;
		System.TimeSpan time;
		switch (type) {
		// 奐嵦崻娫
		case eType.OpenTime:
			param_str = GP.Instance.createOpenTimeString(
				GP.Instance.NowColiseumInfo.coliseum_open_time,
				GP.Instance.NowColiseumInfo.coliseum_close_time);
			break;
		// 僠働僢僩惈
		case eType.TicketNum:
			param_num = GP.Instance.getColiseumTicketNum((eTicketType)Data.ticket_type);
			break;
		// 巆傝崻娫
		case eType.RestTime:
			// Each part is clamped at zero, so a close time already passed shows 0 days, "00"
			// hours and "00" minutes. For 1 day 5 h 3 min, the codes become 1, "05" and "03", and
			// they are stored before GP.getMsg(1900002) is read.
			time = GP.Instance.getServerEventRestTime(GP.Instance.NowColiseumInfo.coliseum_close_time);
			UserCtrlCodeStore.Instance.setUserCtrlCode(0, Mathf.Max(time.Days, 0));
			UserCtrlCodeStore.Instance.setUserCtrlCode(1, Mathf.Max(time.Hours, 0).ToString("00"));
			UserCtrlCodeStore.Instance.setUserCtrlCode(2, Mathf.Max(time.Minutes, 0).ToString("00"));
			param_str = GP.getMsg(1900002);
			break;
		// 楢徻怓惂屼
		case eType.CheckWinning:
			// The object is active only for a win streak of 2 or more. param_num and param_str
			// keep their sentinels, so no text is written.
			Libs.SetActive(gameObject,
				GP.Instance.NowColiseumInfo.getNowWinningStreak((Param.Common.eColiseumType)ColiseumTypeID) > 1);
			break;
		}
		
		// 僥僉僗僩偺曄峏
		if (param_num != -65535) {
			if (TargetSpr != null) TargetSpr.setNum(param_num);
			if (TargetLab != null) TargetLab.text = param_num.ToString();
		}
		if (param_str != string.Empty) {
			if (TargetLab != null) TargetLab.text = param_str;
		}
	}
	#endregion
	
}
