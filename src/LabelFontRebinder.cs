/*
 * Keeps a list of child UILabels, inactive ones included, and on Awake gives any label with no
 * font the static FontPrefab, which must therefore be set before this object wakes.
 */
using UnityEngine;
using System.Collections.Generic;

public class LabelFontRebinder : MonoBehaviour
{
	public static UIFont FontPrefab;
	public List< UILabel > labels_;
	
	// リストを取得する
	public void loadLabels() {
		labels_ = new List<UILabel>();
		UILabel[] labels = gameObject.GetComponentsInChildren<UILabel>(true);
		
		if (labels != null) {
			foreach (UILabel label in labels) {
				labels_.Add(label);
			}
		}
		hideFlags = HideFlags.NotEditable;
	}

	void Awake()
	{
		rebind();
	}

	public void rebind()
	{
		if (labels_ != null) {
			foreach (UILabel l in labels_) {
				if (l.font == null) {
					l.font = FontPrefab;
				}
			}
		}
	}
}
