namespace Param.Common {

	/// リザルトに使用される評価テーブル
	public class ResultEvaluation : JsonParamBase
	{
		public int   result_id;         //結果ID
		public int   turn;              //試合ターン数
		public float exp_facter;        //経験値係数
		public float powerup_pt_facter; //パワポ係数
	}
}
