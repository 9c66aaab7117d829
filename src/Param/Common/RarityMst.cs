/*
 * Pairs a rarity value with its limit_level, as a rarity master row.
 */
namespace Param.Common {
	/// レアリティマスター
	public class RarityMst : JsonParamBase
	{
		public int rarity;
		public int limit_level;
	}
}
