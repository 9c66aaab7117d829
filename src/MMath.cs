/*
 * Static numeric helpers for wrapping, interpolation, ratios, rounding to decimal digits and
 * random vectors, each independent of the others.
 */
using UnityEngine;


// 四則演算などの計算をする関数
public class MMath
{
	// ループ用関数
	public static int loop( int now , int max , int min ) {
		// For example, loop(5, 4, 0) takes 5 % 4 = 1, then adds 0 and 1 to give 2.
		return (now % ( max - min ))+ min +1;
	}

	// 割合楽々計算
	public static float facter( float start , float end , float now ) {
		now -= start;
		end -= start;
		
		// Returns 0 when now equals start or when start equals end, which also avoids dividing by
		// zero; for example, facter(10, 20, 15) is 0.5.
		if( now == 0 || end == 0 ){
			return 0;
		}
		return now / end;
	}
	
	public static float fmod( float x , float y ) {
		// The int cast truncates toward zero, so the result takes the sign of x: fmod(-7, 3) is -7
		// - 3 * -2 = -1.
		return x - y * (int)(x/y);
	}

	public static double fmod( double x , double y ) {
		return x - y * (int)(x/y);
	}

	// 2値の平均値を求める
	public static int	average(int min, int max){
		return (min + max)/2;
	}
	
	public static float lerp(float s,float e,float t){
		return s*(1-t)+e*t;
	}
	
	public static Color lerpColor( Color start , Color end , float t ){
		Color ret = Color.clear;
		ret.r = Mathf.Lerp( start.r , end.r , t );
		ret.g = Mathf.Lerp( start.g , end.g , t );
		ret.b = Mathf.Lerp( start.b , end.b , t );
		ret.a = Mathf.Lerp( start.a , end.a , t );
		return ret;
	}
	
	public static Vector3 lerpVector3( Vector3 start , Vector3 end , float t ) {
		Vector3	ret = Vector3.zero;
		
		// A negative t extrapolates with the unclamped lerp, while Mathf.Lerp clamps any other t
		// to at most 1.
		if( t < 0 ) {
			ret.x = lerp( start.x , end.x , t );
			ret.y = lerp( start.y , end.y , t );
			ret.z = lerp( start.z , end.z , t );
		}else{
			ret.x = Mathf.Lerp( start.x , end.x , t );
			ret.y = Mathf.Lerp( start.y , end.y , t );
			ret.z = Mathf.Lerp( start.z , end.z , t );
		}
		
		return ret;
	}
	
	public static Rect lerpRect( Rect start , Rect end , float t ) {
		return new Rect( lerp( start.x , end.x , t ), lerp( start.y , end.y , t ) , lerp( start.width , end.width , t ) , lerp( start.height , end.height , t ) );
	}
	
	public static Vector3 getRandomVector3_ZeroZ( float min , float max ) {
		return new Vector3( Random.Range( min , max ) , Random.Range( min , max ) , 0 );
	}

	public static long two2Ten(int twoVal) {
		long ret = 0;
		for(int i = 0; i < 16; ++i) {
			// Each set bit i among the low 16 adds 10^i, writing the binary digits out as a
			// decimal number, so 5 gives 101.
			ret += ((twoVal&(1<<(i&31)))!=0) ? (long)System.Math.Pow(10, i) : 0;
		}
		return ret;
	}
	public static float dev(float l, float r) {
		if(l==0 || r==0) {
			return 0;
		}
		return (float)l/(float)r;
	}
	public static Vector3 mul(Vector3 a, Vector3 b) {
		return new Vector3(a.x*b.x, a.y*b.y, a.z*b.z);
	}

	public static float Ceil(float value, int digit) {
		float pow = Mathf.Pow(10, (float)digit);
		// For example, Ceil(1.231, 2) rounds 123.1 up to 124, then divides back to give 1.24.
		float tmp = Mathf.Ceil(value * pow);   //切り上げ
		tmp /= pow;
		return tmp;
	}

	public static float Floor(float value, int digit) {

		float pow = Mathf.Pow(10, (float)digit);
		float tmp = Mathf.Floor(value*pow);
		tmp /= pow;
		return tmp;
	}
}
