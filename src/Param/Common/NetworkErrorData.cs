namespace Param.Common {

	/// BTL：共通：通信エラー情報
	public class NetworkErrorData : JsonParamBase
	{
        public int error_id;         //エラーID
		public int error_type;       //エラー種別 0:通知,1:リトライ可能,2:リトライ強制 3:復帰リトライ可能 4:復帰リトライ強制
		public int msg_id;           //エラーメッセージID
		public int btn1_msg_id;      //左ボタンメッセージID
		public int btn2_msg_id;      //右ボタンメッセージID
	}
}
namespace Param.Common {
	
	/// BTL：共通：通信タイムアウト情報
	public class NetworkTimeoutData : JsonParamBase
	{
		/// <summary>
		/// Holds what a resend needs: the API name and POST data, plus the scene to return to.
		/// </summary>
		public int scene_id;      //復帰時のシーンID
		public string api_name;   //APIネーム
		public string post;       //POSTデータ
		public int error_type;    //エラー種別 0:通知,1:リトライ可能,2:リトライ強制 3:復帰リトライ可能 4:復帰リトライ強制
		public int msg_id;        //エラーメッセージID
		public int btn1_msg_id;   //左ボタンメッセージID
		public int btn2_msg_id;   //右ボタンメッセージID
    }
}
