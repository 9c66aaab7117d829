/*
 * Carries the single integer api_result returned by an API call.
 */
namespace Param.Common{
	///
	/// Result
	///
	public class APIResult : JsonParamBase
	{
		public int api_result;
	}

}
