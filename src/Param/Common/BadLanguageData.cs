/*
 * Holds one bad_launguage string used as data for language restriction checks.
 */
namespace Param.Common{
	///
	/// 禁則事項に必要なデータ
	///
	public class BadLanguageData : JsonParamBase
	{
		public string bad_launguage;
	}
}
