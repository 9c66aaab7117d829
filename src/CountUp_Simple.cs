// ------------------------------
using System.Collections;
using UnityEngine;

// ------------------------------
/// <summary>
/// コルーチン使わないカウントアップ.
/// </summary>
public class CountUp_Simple : MonoBehaviour 
{
	// ------------------------------
	public delegate void	OnChangeCB( int count );

	// ------------------------------
	public OnChangeCB		ChangeCB;
	/// <summary>
	/// True while playInner is running; read it to wait for the count to finish.
	/// </summary>
	public bool				IsCount		{ get; private set; }

	// ------------------------------
	private Param			params_;

	// ------------------------------
	private class Param
	{
		public int	start;
		public int	end;
		public float one_count_time;
	}

	// ------------------------------
	void Awake()
	{
		IsCount	= false;
	}

	// -----------------------------
	/// <summary>
	/// カウントを進める.
	/// </summary>
	/// <param name="start">開始.</param>
	/// <param name="end">終了.</param>
	/// <param name="one_count_time">一コマの時間(秒).</param>
	public void play( int start, int end, float one_count_time )
	{
		params_ 					= new Param();
		params_.start				= start;
		params_.end					= end;
		params_.one_count_time		= one_count_time;

		// Restarting by name makes a second play replace a running count; params_ is already
		// replaced at this point.
		StopCoroutine( "playInner" );
		StartCoroutine( "playInner" );
	}

	// ------------------------------
	/// <summary>
	/// 進める処理.
	/// </summary>
	IEnumerator playInner()
	{
		IsCount	= true;

		// Equal start and end finish at once without calling ChangeCB.
		if( params_.start - params_.end == 0 )
		{
			IsCount = false;
			yield break;
		}

		int now			= params_.start;
		float exp_time	= 0.0f;

		// Step direction: +1 when counting up, -1 when counting down.
		int sign = (int)Mathf.Sign( params_.end - params_.start );

		while( now != params_.end )
		{
			exp_time += Time.deltaTime;
			// Leftover time is dropped on each step, so there is at most one step per frame; e.g.
			// 0 to 3 at 0.1s calls ChangeCB with 1, 2 and 3 about 0.1s apart.
			if( exp_time > params_.one_count_time )
			{
				exp_time	= 0.0f;
				now			+= sign;

				if( ChangeCB != null ) ChangeCB( now );
			}

			yield return null;
		}

		IsCount	= false;
	}

	// ------------------------------
	public void stop()
	{
		StopCoroutine( "playInner" );
		IsCount	= false;

		// Stopping reports the end value directly, as if the count had finished.
		if( ChangeCB != null ) ChangeCB( params_.end );
	}
}
