/*
 * Caches every UIWidget under this object, inactive ones included, and switches all of them on or
 * off together.
 */
using UnityEngine;

public class NGUIWidgetEnableCB : MonoBehaviour {

    public UIWidget[] widgets_;

    public void initWidgets()
    {
        widgets_ = this.GetComponentsInChildren<UIWidget>(true);
    }

    void Awake()
    {
        initWidgets();
    }
    public void onEnableCB(bool isEnable)
    {
        if (widgets_ == null)
        {
            return;
        }
        foreach (UIWidget widget in widgets_)
        {
            widget.enabled = isEnable;
        }
    }
}
