using UnityEngine;

//
// FPS計測
//
public class GameInfo_FPS : GameInfoBase
{
	public	float updateInterval	= 0.5F;
	private float accum   = 0; // FPS accumulated over the interval
	private int   frames  = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval

	Color	last_color_ = Color.white;
	string	last_info_	= string.Empty;
	/// <summary>
	/// Stays empty until the first updateInterval has passed.
	/// </summary>
	public override string getInfo() {
		return last_info_;
	}
	public override Color getNowColor() {
		return last_color_;
	}
	
	void Awake()
	{
	}
	
	// Use this for initialization
	void Start()
	{
		// Keeps the counter across scene loads.
		DontDestroyOnLoad(transform.gameObject);
		
		timeleft = updateInterval;
	}
	
	void Update()
	{
		timeleft -= Time.deltaTime;
		// Adds the per-frame rate scaled by timeScale. For example, 30 frames of 1/60 s give accum
		// = 1800, so fps = 60. It reads 0 while timeScale is 0.
		accum	+= Time.timeScale/Time.deltaTime;
		++frames;
		
		if( timeleft <= 0.0 )
		{
			float fps = accum/frames;
			last_info_ = string.Format("FPS : {0:F2}\n", fps);
			if( fps < 10 ) {
				last_color_ =  Color.red;
			} else if( fps < 30 ) {
				last_color_ =  Color.yellow;
			} else {
				last_color_ =  Color.white;
			}
			timeleft = updateInterval;
			accum = 0f;
			frames = 0;
		}
	}
}
