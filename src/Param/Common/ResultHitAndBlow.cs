/*
 * Maps a hit and blow pair to one drop factor.
 */
namespace Param.Common {

	/// Hit&blow
	public class ResultHitAndBlow : JsonParamBase
	{
		public int   hit;
		public int   blow;
		public float drop_facter;	//ドロップ係数
	}
}
