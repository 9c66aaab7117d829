/*
 * Carries the integer api_result for the item-code API namespace.
 */
namespace Param.ExCode
{
	///
	/// Result
	///
	public class Result : JsonParamBase
	{
		public int api_result;
	}
}
