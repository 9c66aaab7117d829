/*
 * Gives a drop factor and a leader card drop share for each turn.
 */
namespace Param.Common {

	/// turn毎のドロップ係数
	public class ResultTurn : JsonParamBase
	{
		public int   turn;
		public float drop_facter;			//ドロップ係数
		public float drop_leadercard;		//リーダーカードDropアイテムの割合
	}
}
