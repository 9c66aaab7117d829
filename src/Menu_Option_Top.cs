/*
 * Links the BGM and SE sliders to the local save data and the sound volumes. Slider moves apply
 * right away, and the save file is written once the mouse button is released after a change. Awake
 * finds the sliders, and setup must be called to load the values and hook the callbacks; until
 * then Update does nothing.
 */
using UnityEngine;

public class Menu_Option_Top : MonoBehaviour {
	private enum eSound
	{
		Invalid = 0,
		BGM,
		SE,
		MAX,
	}
	private UISlider[] sliders_;
	private bool bSetup_;
	/// <summary>
	/// Bit flags of the channels changed since the last save, with BGM as 1 and SE as 2; 0
	/// (Invalid) means nothing changed.
	/// </summary>
	private int updateState_;
	// Use this for initialization
	void Awake ()
	{
		sliders_ = new UISlider[(int)eSound.MAX];
		updateState_ = 0;
		Transform baseTrans = transform;
		Transform windowTrans = baseTrans.FindChild("window");
		sliders_[(int)eSound.BGM] = Libs.getChildComponent<UISlider>(windowTrans ,"01_BGM/Slider");
		sliders_[(int)eSound.SE] = Libs.getChildComponent<UISlider>(windowTrans ,"02_SE/Slider");
	}
	
	public void setup()
	{
		// Slot 0 (Invalid) never gets a slider and falls to the default case, so it is not
		// touched.
		for ( int i = 0; i < (int)eSound.MAX; i++ )
		{
			eSound type = (eSound)i;
			UISlider slider = sliders_[i];
			switch ( type)
			{
			case eSound.BGM:
				slider.sliderValue = GP.Instance.localSaveData.bgm_volume;
				slider.onValueChange = onValueChangeBGMCB;
				break;
			case eSound.SE:
				slider.sliderValue = GP.Instance.localSaveData.se_volume;
				slider.onValueChange = onValueChangeSECB;
				break;
			default: break;
			}
		}
		
		bSetup_ = true;
	}
	
	// Update is called once per frame
	void Update () {
		if ( !bSetup_ ){ return; }
		if ( Input.GetMouseButtonUp(0) == true )
		{
			// For example, moving both sliders sets the flags to 3, and a single release writes
			// one save and clears the flags.
			if ( updateState_ != (int)eSound.Invalid )
			{
				GP.Instance.localSave();
				updateState_ = 0;
			}
		}
	}
	
	private void onValueChangeBGMCB( float val )
	{
		// Equal values are ignored, so repeated callbacks with the same value neither set a flag
		// nor trigger a save.
		if ( GP.Instance.localSaveData.bgm_volume != val )
		{
			updateState_ |= (int)eSound.BGM;
			GP.Instance.localSaveData.bgm_volume = val;
			Sound.Instance.setBGMMasterVolume(val);
		}
	}
	
	private void onValueChangeSECB( float val )
	{
		if ( GP.Instance.localSaveData.se_volume != val )
		{
			updateState_ |= (int)eSound.SE;
			GP.Instance.localSaveData.se_volume = val;
			Sound.Instance.setSEMasterVolume(val);
		}
	}
}
