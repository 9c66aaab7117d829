/*
 * Card-wide coefficients for computing sell, growth and limit-over prices.
 */
namespace Param.Common{
	///
	/// カード共通データ
	///
	public class CardCommonData : JsonParamBase
	{
	  public float sell_price_coefficient;	  //売却値段に必要な計算係数
		public float glow_price_coefficient;	//強化値段に必要な計算係数
		public float limit_over_price_coefficient;	//限界突破値段に必要な計算係数
	}

}
