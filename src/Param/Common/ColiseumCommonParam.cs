/*
 * Holds the one shared coliseum parameter, coliseum_battle_start_time, as an integer.
 */
namespace Param.Common {

	/// コロシアム共通パラメータ
	public class ColiseumCommonParam : JsonParamBase
	{
        public int coliseum_battle_start_time;
    }

}
