/*
 * One row of a hit-and-blow table, keyed by id, hit and blow.
 */
namespace Param.Common {

	/// Hit&blow テーブル
	public class BattleHBDamageFacter : JsonParamBase
	{
		public int	 id;
		public int   hit;
		public int   blow;
		public float hit_facter;
		public float blow_facter;
    }
}
