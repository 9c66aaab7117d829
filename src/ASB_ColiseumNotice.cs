/*
 * Shows a ticket-count notice for a coliseum after the base class has loaded its data. Awake finds
 * a child label named "num" and a child object named "exclamation", then calls setParam once.
 * setParam shows the whole object only when the ticket count is above zero, writes the count into
 * the label, and hides the exclamation child. Nothing changes when the current coliseum info or
 * Data is null.
 */
using UnityEngine;
using Param.Common;
using Param.User;
using Param.Card;

[AddComponentMenu("Game/ASB/ASB Coliseum Notice")]

/// <summary>
/// 奘攞僷乕僣SB
/// </summary>
public class ASB_ColiseumNotice : ColiseumPartsBase
{
	#region 楍嫎
	public enum eType {
		TicketNum,	// 僠働僢僩惈
	}
	#endregion
	
	#region 儊儞僶乕戻悢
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
	private UILabel		TargetLab;
	private GameObject	icon_;
	#endregion
	
	#region MonoBehaviour儊僜僢僪
	/// <summary>
	/// 弶戦峴偺嶌惉
	/// </summary>
	protected override void Awake()
	{
		#region Serialize栤戣偺弶婜壔
		#endregion
		
		#region Serialize梡僐儞億乕僱儞僩偺庢摼
		#endregion
		
		#region 僐儞億乕僱儞僩偺庢摼
		#endregion
		
		
		
		// 尋媶梡
		base.Awake();
		
		Transform _tform = base.transform;
		TargetLab = Libs.getChildComponent<UILabel>(_tform, "num");
		icon_ = Libs.getChildGameObject(_tform, "exclamation");
		setParam(Type);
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
		int param_num = -65535;
		// param_num keeps -65535 unless a case sets it, and that value tells later steps that
		// nothing was read.
		switch (type) {
		// 僠働僢僩惈
		case eType.TicketNum:
			param_num = GP.Instance.getColiseumTicketNum((eTicketType)Data.ticket_type);
			break;
		}
		
		// 僥僉僗僩偺曄峏
		gameObject.SetActive(param_num > 0);
		if (param_num != -65535 && TargetLab != null) {
			TargetLab.gameObject.SetActive(true);
			TargetLab.text = param_num.ToString();
		}
		icon_.gameObject.SetActive(false);
	}
	#endregion
	
}
