/*
 * Base class for coliseum UI parts. In Awake it finds the nearest ColiseumPartsRoot up the
 * transform chain, copies that root's ColiseumTypeID, and registers an onClick button message on
 * itself. It then loads the coliseum data for that ID into Data for subclasses. Subclasses call
 * base.Awake before reading Data.
 */
using UnityEngine;
using Param.User;

public class ColiseumPartsBase : ASBPartsBase {
	#region 楍嫎
	#endregion
	
	#region 儊儞僶乕戻悢
	#endregion
	
	#region Serialize栤戣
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
	protected ColiseumPartsRoot	root_;
	
	// 僥乕僽儖僨乕僞
	protected	Param.Coliseum.ColiseumData	Data;	// 奘攞僨乕僞
	/// <summary>
	/// Starts at -1 and can be set from code, so a part without a root still works when this is
	/// already positive.
	/// </summary>
	[HideInInspector]
	public int ColiseumTypeID = -1;
	#endregion
	
	
	#region MonoBehaviour儊僜僢僪
	/// <summary>
	/// 弶戦峴偺嶌惉
	/// </summary>
	protected virtual void Awake()
	{
		root_ = getRoot();
		
		// 僶僢僠儊僢僙乕僕偺搊榐
		NGUILibs.registerButtonMsgNGUI(gameObject, gameObject, "onClick", UIButtonMessage.Trigger.OnClick);
		
		// 僣僔乕僀僲乕僣抣偺庢摼
		if (root_ != null) {
			ColiseumTypeID = root_.ColiseumTypeID;
		}
		
		// The component destroys itself only when there is no root and no positive ID was preset.
		if (ColiseumTypeID <= 0 && root_ == null) {
			Debug.LogWarning("not found root!");
			Destroy(this);
			return;
		}
		
		// 僨乕僞偺庢摼
		// 搶
		Data = GP.Instance.getColiseumData((Param.Common.eColiseumType)ColiseumTypeID);
	}
	#endregion
	
	/// <summary>
	/// 甀偺攝抲傪擣幆傒傞
	/// </summary>
	public ColiseumPartsRoot getRoot()
	{
		return getRootInner(transform);
	}
	
	/// <summary>
	/// Checks the current transform first, then walks up through the parents, and returns null at
	/// the scene root.
	/// </summary>
	private ColiseumPartsRoot getRootInner(Transform now)
	{
		ColiseumPartsRoot root = now.GetComponent<ColiseumPartsRoot>();
		if (root != null) return root;
		if (now == now.root) return null;
		
		return getRootInner(now.parent);
	}
	
}
