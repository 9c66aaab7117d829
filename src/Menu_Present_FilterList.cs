/*
 * Runs a filter pop-up with six filter buttons, each with a check mark, and a close button. All
 * seven are routed to onClick. open records the current filter, shows its check mark and plays the
 * window tweens. Choosing a filter moves the check mark and reports the new index through CB.
 * Closing reports the filter currently selected. close plays the tweens with the other argument.
 */
using UnityEngine;
using System.Collections;

public class Menu_Present_FilterList : MonoBehaviour 
{
	/// <summary>
	/// Index of the close button in buttons_. The filter buttons take indexes 0–5, which are also
	/// used as ePresentFilter values.
	/// </summary>
	private const int CLOSE_BTN_INDEX = 6;

	public Libs.SelectCB CB;
	
	private UIButton[] buttons_;
	private UITweener[] tweens_;
	private GameObject[] check_mark_;
	
	private Menu_Present_Top.ePresentFilter select_filter;
	
	//-------------------------------------------------------------
	/// 初期化
	void Awake()
	{
		Transform baseTransform = transform;
		Transform listTransform = baseTransform.FindChild("window/filterselect/filterlist");
		
		// Seven slots: six filters plus the close button at CLOSE_BTN_INDEX.
		buttons_ = new UIButton[7];
		buttons_[0] = Libs.getChildComponent<UIButton>(listTransform,"BTN_filter1");
		buttons_[1] = Libs.getChildComponent<UIButton>(listTransform,"BTN_filter2");
		buttons_[2] = Libs.getChildComponent<UIButton>(listTransform,"BTN_filter3");
		buttons_[3] = Libs.getChildComponent<UIButton>(listTransform,"BTN_filter4");
		buttons_[4] = Libs.getChildComponent<UIButton>(listTransform,"BTN_filter5");
		buttons_[5] = Libs.getChildComponent<UIButton>(listTransform,"BTN_filter6");
		buttons_[CLOSE_BTN_INDEX] = Libs.getChildComponent<UIButton>(baseTransform,"window/filterselect/BTN_close");
		NGUILibs.registerButtonAllMsgNGUI( buttons_, this.gameObject, "onClick", UIButtonMessage.Trigger.OnClick );
		
		check_mark_ = new GameObject[6];
		check_mark_[0] = Libs.getChildGameObject(listTransform,"BTN_filter1/checkmark");
		check_mark_[1] = Libs.getChildGameObject(listTransform,"BTN_filter2/checkmark");
		check_mark_[2] = Libs.getChildGameObject(listTransform,"BTN_filter3/checkmark");
		check_mark_[3] = Libs.getChildGameObject(listTransform,"BTN_filter4/checkmark");
		check_mark_[4] = Libs.getChildGameObject(listTransform,"BTN_filter5/checkmark");
		check_mark_[5] = Libs.getChildGameObject(listTransform,"BTN_filter6/checkmark");
		
		// Includes inactive children, so tweens on hidden parts of the window are also collected.
		tweens_ = baseTransform.FindChild("window").GetComponentsInChildren<UITweener>(true);
	}

	public IEnumerator open( Menu_Present_Top.ePresentFilter open_filter )
	{
		select_filter = open_filter;

		if ( tweens_ == null ) { yield break; }
		
		// The filter value indexes check_mark_ directly, so it must be between 0 and 5.
		check_mark_[(int)select_filter].SetActive(true);
		yield return StartCoroutine( NGUILibs.playTween( tweens_, 0 ) );
	}
	
	public IEnumerator close()
	{
		if ( tweens_ == null ) { yield break; }
		yield return StartCoroutine( NGUILibs.playTween( tweens_, 1 ) );
	}
	
	private void onClick( GameObject obj )
	{
		if ( buttons_ == null ){ return; }

		for ( int i = 0; i < (int)buttons_.Length; i++ )
		{
			if ( buttons_[i] == null ){ continue; }
			
			if ( buttons_[i].gameObject == obj )
			{
				if ( i == CLOSE_BTN_INDEX )
				{
					if ( CB != null )
					{
						// Closing passes back the filter in effect, so the callback receives a
						// filter index for both closing and selecting.
						CB.Invoke( (int)select_filter );
					}
				}
				else
				{
					// Clears the previous mark before setting the new one, so only one mark is
					// shown among those set here. The button index becomes the new filter value.
					check_mark_[(int)select_filter].SetActive(false);
					check_mark_[i].SetActive(true);
					select_filter = (Menu_Present_Top.ePresentFilter)i;
					if ( CB != null )
					{
						CB.Invoke( i );
					}
				}
				return;
			}
		}
	}
}
