/*
 * Maps an opponent's remaining card count to a drop factor.
 */
namespace Param.Common {

	/// バトル相手の残カード枚数
	public class ResultGetcardNum : JsonParamBase
	{
		public int   card_num;		//相手の残り手札数
		public float drop_facter;	//ドロップ係数
	}
}
