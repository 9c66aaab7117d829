/*
 * Fades a tint on this GameObject between clear and FadeColor by driving either a child
 * UITexture's color or the renderer's shared material color. Awake calls setupFadeObject, which
 * picks the target and hides the object. startFadeIn and startFadeOut set State and run startFade
 * on CoroutinePlayer.Instance. startFade stores the alpha range and start time in fields, then
 * runs updateFade, which moves the color from startColor_ toward FadeColor each frame. fadedFade
 * and clearFade jump straight to full tint or full transparency.
 */
using UnityEngine;
using System.Collections;

public class Fade : MonoBehaviour {
	public enum eState {
		Non,
		FadeIn,
		FadeOut,
		// Older names some callers still use for the values above.
		None = Non,
	}

	[HideInInspector]
	public bool		IsUseUITexture;
	
	public float	FadeTime			= 0.3f;
	public Color	FadeColor			= Color.black;
	
	eState			state_;

	GameObject 	fadeObject_  			= null;
	Material  	fadeMaterial_			= null;
	UITexture  	tex_;
	Color		startColor_;
	float		fromAlpha_				= 0;
	float		toAlpha_;
	float		fadeDuration_;
	float		startTime_				= 0;
	bool		bFade_ 					= false;
	
	[HideInInspector]
	public eState State {
		get {
			return state_;
		}
	}
	
	// Use this for initialization
	void Awake()
	{
		state_ = eState.Non;
		
		setupFadeObject();
	}
	
	void OnEnable()
	{
		if(fadeObject_ != null)
			NGUILibs.updateAllWidgetNGUI(fadeObject_.transform);
	}
	
	void Start() {
		if(fadeObject_ != null)
			NGUILibs.updateAllWidgetNGUI(fadeObject_.transform);
	}
	
	void setupFadeObject() {
		// Runs only while the object or material is missing; updateFade calls it again if the
		// material is still null.
		if(fadeObject_ == null || fadeMaterial_ == null) {
			fadeObject_ = this.gameObject;
			if(fadeObject_) {
				IsUseUITexture = false;
				
				UITexture uiTex = fadeObject_.GetComponentInChildren<UITexture>();
				if(uiTex) {
					fadeMaterial_ = uiTex.material;
					tex_ = uiTex;
					NGUILibs.updateAllWidgetNGUI(this.transform);
					IsUseUITexture = true;
					startColor_ = tex_.color;
				}
				else if(fadeObject_.renderer) {
					fadeMaterial_ = fadeObject_.renderer.sharedMaterial;
					startColor_		= fadeMaterial_.color;
				}
				
				Libs.SetActive(fadeObject_, false);
			}
			else {
			}
		}
	}
	
	public IEnumerator startFade(float from, float to, float duration) {
		// Stopping by name affects only coroutines started by name on this component, which is why
		// updateFade is started by name below.
		StopCoroutine("updateFade");

		fromAlpha_ = from;
		toAlpha_ = to;
		fadeDuration_ = duration;
		startTime_ = Time.time;
		bFade_	= true;
		
		Libs.SetActive(fadeObject_, true);

		yield return StartCoroutine("updateFade");

		// A fade ending at zero alpha hides the object again; a fade to full tint leaves it shown.
		if(to <= 0 && fadeObject_ != null) {
			Libs.SetActive(fadeObject_, false);
		}
	}
	
	public void fadedFade()
	{
		bFade_ = false;
		StopCoroutine("updateFade");
		if(IsUseUITexture)
		{
			if(tex_)
				tex_.color = FadeColor;
		}
		else {
			if(fadeMaterial_)
				fadeMaterial_.color = FadeColor;
		}
		
		if(fadeObject_)
		{
			Libs.SetActive(fadeObject_, true);
			NGUILibs.updateAllWidgetNGUI(fadeObject_.transform);
		}
	}
	
	public void clearFade() {
		bFade_ = false;
		StopCoroutine("updateFade");
		if(IsUseUITexture) {
			if(tex_) {
				// Only alpha is cleared; the color channels stay as they were.
				Color col = tex_.color;
				col.a = 0;
				tex_.color = col;
			}
		}
		else {
			if(fadeMaterial_) {
				Color col = fadeMaterial_.color;
				col.a = 0;
				fadeMaterial_.color = col;
			}
		}

		if(fadeObject_) {
			Libs.SetActive(fadeObject_, false);
			NGUILibs.updateAllWidgetNGUI(fadeObject_.transform);
		}
	}
	
	public IEnumerator startFadeIn()
	{
		state_ = eState.FadeIn;
		
		if(!Libs.GetActive(this.gameObject))
			Libs.SetActive(this.gameObject, true);
		
		// The outer coroutine runs on CoroutinePlayer.Instance, but startFade starts updateFade on
		// this component, so this object is activated first.
		yield return CoroutinePlayer.Instance.StartCoroutine(startFade(1.0f, 0.0f, FadeTime));
	}
	
	public IEnumerator startFadeOut()
	{
		state_ = eState.FadeOut;
		
		if(!Libs.GetActive(this.gameObject))
			Libs.SetActive(this.gameObject, true);
		
		yield return CoroutinePlayer.Instance.StartCoroutine(startFade(0.0f, 1.0f, FadeTime));
	}
	
	public bool isFade()
	{
		return bFade_;
	}
	
	IEnumerator updateFade()
	{
		if(fadeMaterial_ == null)
			setupFadeObject();
		
		if(fadeObject_) {
			Libs.SetActive(fadeObject_, true);
			NGUILibs.updateAllWidgetNGUI(fadeObject_.transform);
		}
		
		bFade_ = true;
		
		Color col 		= startColor_;
		Color now 		= col;
		if(IsUseUITexture) {
			// Ends at once when the color already equals the target.
			if(tex_.color == MMath.lerpColor(col, FadeColor, toAlpha_)) {
				bFade_ = false;
				yield break;
			}
		}
		else {
			if(fadeMaterial_.color == MMath.lerpColor(col, FadeColor, toAlpha_)) {
				bFade_ = false;
				yield break;
			}
		}
		
		while(Time.time - startTime_ < fadeDuration_) {
			// Example: fading from 0 to 1 over 0.3 seconds, at 0.15 seconds t is 0.5, giving a
			// color halfway to FadeColor.
			float t = Mathf.Lerp(fromAlpha_, toAlpha_, (Time.time - startTime_) / fadeDuration_);
			now = MMath.lerpColor(col, FadeColor, t);
			if(IsUseUITexture) {
				tex_.color = now;
				tex_.OnUpdate();
			}
			else {
				fadeMaterial_.color = now;
			}
			
			yield return null;
		}
		
		// The loop exits before t reaches the target, so the final color is set exactly here.
		now = MMath.lerpColor(col, FadeColor, toAlpha_);
		if(IsUseUITexture)
			tex_.color = now;
		else
			fadeMaterial_.color = now;
		
		bFade_ = false;
		
		yield break;
	}
}
