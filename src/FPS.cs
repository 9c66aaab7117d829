/*
 * Averages the frame rate over each updateInterval and writes it, colour-coded, to the GUIText on
 * the same object.
 */
using UnityEngine;

public class FPS : MonoBehaviour
{
	public float updateInterval	= 0.5F;
	private float accum   = 0; // FPS accumulated over the interval
	private int   frames  = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval
	
	void Awake()
	{
	}
	
	// Use this for initialization
	void Start()
	{
		// Without a GUIText the component disables itself, so Update never runs.
		if( !GetComponent<GUIText>() )
		{
			Debug.Log("UtilityFramesPerSecond needs a GUIText component!");
			enabled = false;
			return;
		}
		DontDestroyOnLoad(transform.gameObject);
		
		timeleft = updateInterval;
	}
	
	void Update()
	{
		timeleft -= Time.deltaTime;
		// Sums the per-frame rates, so 30 frames at 60 fps with a time scale of 1 add up to 1800,
		// average 60 and show in green.
		accum	+= Time.timeScale/Time.deltaTime;
		++frames;
		
		if( timeleft <= 0.0 )
		{
			var fps = accum/frames;
			var format = System.String.Format("{0:F2} FPS\n", fps);
			guiText.text = format;
			
			if( fps < 10 )
				guiText.material.color = Color.red;
			else
			if( fps < 30 )
				guiText.material.color = Color.yellow;
			else
				guiText.material.color = Color.green;
			
			timeleft = updateInterval;
			accum = 0f;
			frames = 0;
		}
	}
}
