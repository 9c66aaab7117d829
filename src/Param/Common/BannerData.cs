/*
 * One banner: its id, an image file URL and a destination URL.
 */
namespace Param.Common {

    ///< --------- バナーデータ ---------
    public class BannerData : JsonParamBase
    {
        public int banner_id;           //バナーID
        public string file_url;         //ファイルURL
        public string url;              //遷移先URL
    }
}
