/*
 * Downloads the server's resource files in packs, stores each one re-encrypted in the documents
 * folder, and reads them back as text, bytes, textures or AssetBundles. downloadFileList builds a
 * filename map and a list of ordered packs, and calcNowDownloadFiles marks the files already on
 * disk. downloadAll then starts one coroutine per unfinished pack. Each coroutine asks for a
 * signed URL and hands it to a SaveThread worker, which cuts the pack body into files and passes
 * each to saveFile. Progress lives in static fields that the workers update and Update smooths for
 * display. Every load call needs the file list to exist first.
 */
using System;
using System.Net;
using System.Threading;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

public class ResourceManager : MonoBehaviour {
	/// <summary>
	/// Seconds added to the time estimates for each full group of SUM_FILE_NUM files.
	/// </summary>
	private const float		CONNECT_TIME			= 0.2f;		// 接続時間
	/// <summary>
	/// Divisor for the bits of a download in calcDownloadTimeWifi, so 10,000,000 bytes estimate
	/// 10e6 / 2e6 * 1.5 * 8 = 60 seconds before the per-file term.
	/// </summary>
	private const float		DOWNLOAD_TIME_WIFI		= 2.0F * 1000 * 1000;
	private const float		DOWNLOAD_TIME_3G		= 1.0F * 1000 * 1000;
	private const float		FILE_UNPACK_TIME_FACTER	= 1.5f;										// 解凍とファイル書き込み時間
	private const int		ONE_PACK_SIZE			= 3000 * 1024;								// スレッド1つあたりの平均データ長
	private const int		ONE_PACK_SIZE_MAX		= 4000 * 1024;								// スレッド1つあたりの最大データ長
	private const int		SUM_FILE_NUM			= 200;										// ファイルを保存するのにかかる時間
	/// <summary>
	/// Coroutines yield one frame every this many entries, so large lists are processed over
	/// several frames.
	/// </summary>
	private const int		CALC_DOWNLOAD_FILES_YIELD_COUNT = 500;
	private const int		GENERATE_DOWNLOAD_FILE_INFO_YEALD_COUNT = 300;
	/// <summary>
	/// Fraction of the gauge that Update adds per second of frame time, which is 0.015 per minute.
	/// </summary>
	private const float		LOCAL_GAUGE_SPEED		= 0.00025f;

	/// <summary>
	/// Key in each list entry that holds that file's own AES key.
	/// </summary>
	private const string	AES_COLMN				= "key1";
	/// <summary>
	/// Prefix for texture meta sheet names: createAssetBundleTexMetaParamSheetName(3) gives
	/// "last_remove_asb_tex_params3.txt".
	/// </summary>
	private const string	LAST_REMOVE_TEX_PARAMS_NAME = "last_remove_asb_tex_params";
	/// <summary>
	/// Separators of the serialized texture meta format "name,wrap|name,wrap".
	/// </summary>
	private const string	FILE_SEPARATER			= "|";
	private const string	PARAM_SEPARATER			= ",";

	/// <summary>
	/// Filled by loadLocal with the UTF-8 decoding of the loaded file; each call overwrites it, so
	/// read it right after the load.
	/// </summary>
	public static string data;		// テキスト形式でファイルデータが欲しいときはこっち(NomalCore.cs参照)
	public static byte[] bin;		// テキスト形式以外でファイルデータが欲しいときはこっち(NomalCore.cs参照)
	// load成功かどうか
	public static bool result
	{
		// Set by loadLocal and load; a failed lookup or a failed hash check leaves it false.
		get;
		private set;
	}
	/// <summary>
	/// Packs built by downloadFileList, in the order their names first appear in pack_list;
	/// downloadAll walks this list.
	/// </summary>
	private List<DownloadPack> now_packs_ = null;
	/// <summary>
	/// After downloadFileList this keeps only files that belong to at least one pack.
	/// </summary>
	private Dictionary<string /*filename*/, DownloadFile> file_list_sorted_array_ = null;
	/// <summary>
	/// Passed to WWWManager.data_version only once downloadAll has finished every pack.
	/// </summary>
	private static int						data_version		= 0;
	/// <summary>
	/// Set in Start from SaveLoad.DocumentPath; create_filepath and saveFile build paths from it,
	/// so Start must run before any download or load.
	/// </summary>
	private static string					DocumentsPath;

	// DL数を集計する 0~1
	private static float					local_progress_rate_ = 0.0f;
	/// <summary>
	/// local_* is a display gauge advanced in Update; real_* counts files that saveFile has
	/// finished on worker threads.
	/// </summary>
	private static int						local_progress_num_ = 0;
	private static float					real_progress_rate_ = 0.0f;
	private static int						real_progress_num_ = 0;

	// DL済みファイル数
	public static int NowDownloadCount									// Network通信中から見れる
	{
		get {
			// Taking the larger value keeps the shown count from ever falling below the files
			// actually saved.
			return Mathf.Max(real_progress_num_, local_progress_num_);
		}
	}
	// DL済みファイル割合
	public static float ProgressRate										// Network通信中から見れる
	{
		get {
			return Mathf.Max(real_progress_rate_, local_progress_rate_);
		}
	}
	// 総ファイル数
	public static int NowDownloadTotalCount									// Network通信中から見れる
	{
		// Set to the size of the reserve list when downloadFileList(true) runs.
		get;
		private set;
	}
	// 総DLサイズ
	public static float NowDownloadByte										// Network通信中から見れる
	{
		get;
		private set;
	}
	// 最終的にダウンロードしたいサイズ
	public static float NowDownloadAllByte
	{
		// Sum of the size fields of the reserved files; onComplateDownloadOne clamps
		// NowDownloadByte to it.
		get;
		private set;
	}
	// DL中か
	public bool IsDownloadNow {
		// True only while downloadAll is running; Update moves the gauge only then.
		get;
		private set;
	}

	// 予約ファイルリスト
	public List<DownloadFile> NowDownloadFiles
	{
		get {
			// Null between downloads, because downloadAll clears and nulls the list when it ends.
			return download_list_reserve_;
		}
	}

	// ダウンロードリストファイルがあるか
	public bool isExistsDownloadList()
	{
		// True once downloadFileList has kept at least one file that belongs to a pack.
		return file_list_sorted_array_ != null && file_list_sorted_array_.Count > 0;
	}

	// 所要時間を検算
	public static TimeSpan calcDownloadTimeWifi( int filesize, int filecount )
	{
		/// wifiとLTEでどのくらい時間がかかるか
		float sec = ( float )filesize / DOWNLOAD_TIME_WIFI * FILE_UNPACK_TIME_FACTER * 8.0f;		// wifi
		// filecount / SUM_FILE_NUM is integer division, so 450 files add 2 * 0.2 = 0.4 seconds and
		// 199 files add nothing.
		sec += filecount / SUM_FILE_NUM * CONNECT_TIME;

	    Debug.Log("wifi --- " + filesize + ":" + filecount + ":" + sec);
		// The seconds are rounded up, so 60.1 becomes 61.
		return new TimeSpan( 0, 0, Mathf.CeilToInt(sec) );
	}
	public static TimeSpan calcDownloadTime3G( int filesize, int filecount )
	{
		// Uses half the Wi-Fi rate, so the same size gives twice the transfer time.
		float sec = ( float )filesize / DOWNLOAD_TIME_3G * FILE_UNPACK_TIME_FACTER * 8.0f;			// LTE
		sec += filecount / SUM_FILE_NUM * CONNECT_TIME;

	    Debug.Log("3G --- " + filesize + ":" + filecount + ":" + sec);
		return new TimeSpan( 0, 0, Mathf.CeilToInt(sec) );
	}

	/// <summary>
	/// Forces every counter to its total so both gauges show completion.
	/// </summary>
	public void setEndProgress()
	{
		real_progress_rate_ = 1.0f;
		local_progress_rate_ = 1.0f;
		real_progress_num_ = NowDownloadTotalCount;
		local_progress_num_ = NowDownloadTotalCount;
		NowDownloadByte = NowDownloadAllByte;
	}

	/// <summary>
	/// Resets both gauges and the byte count; downloadAll calls this first.
	/// </summary>
	public void setStartProgress()
	{
		real_progress_rate_ = 0.0f;
		local_progress_rate_ = 0.0f;
		real_progress_num_ = 0;
		local_progress_num_ = 0;
		NowDownloadByte = 0;
	}

	// 終了時にスレッドがあればとめる
	void OnDestroy()
	{
		stopThreads();
	}
	void OnApplicationQuit()
	{
		stopThreads();
	}
	/// <summary>
	/// Aborts every worker thread still held in the pool and empties the pool.
	/// </summary>
	private void stopThreads()
	{
		if( save_thread_pool_ != null ) {
			foreach( var itr in save_thread_pool_ ) {
				itr.Abort();
			}
			save_thread_pool_.Clear();
		}
	}

	// singleton用
	private static int SAVE_THREAD_NUM_MAX = 2;
	private static ResourceManager g_Inst = null;
	public static ResourceManager Instance
	{
		get
		{
			if( g_Inst == null ) {
				// Finds the first ResourceManager in the scene on first use and caches it; this
				// stays null if the scene has none.
				g_Inst = GameObject.FindObjectOfType( typeof( ResourceManager ) ) as ResourceManager;
			}
			return g_Inst;
		}
	}

	// ダウンロードデータ補助構造
	public class DownloadFile
	{
		public JsonDic											dic;
		public string											filename;		// サポート要求用に抜き出してる
		public int												size;			// サポート要求用に抜き出してる
		public string											hash;			// サポート要求用に抜き出してる
		/// <summary>
		/// ckf_size is this file's byte length inside the pack body, and SaveThread moves its
		/// offset by this amount; size is the length kept after decoding.
		/// </summary>
		public int												ckf_size;		// サポート要求用に抜き出してる
		public string											update_time;	// サポート要求用に抜き出してる
		public string											aes_key;		// サポート要求用に抜き出してる
		public bool												is_done = false;
		public bool												is_skip = false;
		public bool												is_exists_pack = false;
		private Dictionary<string /*pack_name*/, int /*order*/> pack_order;

		public DownloadFile( JsonDic org )
		{
			dic			= org;
			filename	= org.getString( "filename", true );
			size		= org.getInt( "size" );
			hash		= org.getString( "hash", true );
			ckf_size	= org.getInt( "ckf_size" );
			aes_key		= org.getString( AES_COLMN, true );
			update_time	= org.getString( "update_time", true );
			// The separators are removed so the time can be appended to the md5-based local file
			// name in create_filename.
			update_time = update_time.Replace( "-", string.Empty );
			update_time = update_time.Replace( ":", string.Empty );
			update_time = update_time.Replace( " ", string.Empty );

            is_done = false;
            is_skip = false;
            is_exists_pack = false;
            pack_order = new Dictionary<string, int>();
        }

		// パックの並べかた
		public void addPackOrder( string pack_name, int order )
		{
			// When a pack name is added twice, the first order stays and the second is only
			// logged.
			if( pack_order == null ) {
				return;
			}
			if( pack_order.ContainsKey( pack_name ) ) {
				Debug.Log( "already key! : " + pack_name );
				return;
			}
			pack_order.Add( pack_name, order );
		}
		/// <summary>
		/// Returns -1 for a pack this file was never added to, so such files sort ahead of ordered
		/// ones.
		/// </summary>
		public int getPackOrder( string pack_name )
		{
			if( pack_order == null ) {
				return -1;
			}
			int ret_order = 0;
			if( !pack_order.TryGetValue( pack_name, out ret_order ) ) {
				return -1;
			}
			return ret_order;
		}
	};

	// パック管理用構造
	private class DownloadPack
	{
		/// <summary>
		/// A pack moves from Non to Loading when addSaveThread starts it, and to Done when its
		/// coroutine ends or when every file in it is already local.
		/// </summary>
		public enum eState
		{
			Non = 0,
			Loading = 1,
			Done = 2,
		};
		public eState							state = eState.Non;
		public string							pack_name;
		public List<DownloadFile>				files = new List<DownloadFile>();
	};

	// 指定したリソース名からの取得用
	private class URLData : JsonParamBase
	{
		public string		resource_name;
		public string		signed_url;
	}

	// サブスレッド内で動作するためネットワーク通信とかは出来ないので注意
	private class SaveThread
	{
		/// <summary>
		/// Runs on a worker thread. save_stack is the pack's own file list, so the is_skip flags
		/// set here are read by threadCheckCoroutine after the thread ends.
		/// </summary>
		public List< DownloadFile > save_stack;
		public string signed_url;
		public string pack_name;

		public Byte[] response;
		public byte[] now_file_buf;

		// サブスレッド用
		public void run()
		{
			// A null response after the transfer marks failure and leaves every file unsaved for
			// the retry.
			response = null;

			// package等のリソースデータ自体をostream形式でシリアライズする
			now_file_buf = null;
			HttpWebRequest req = null;
			HttpWebResponse res = null;
			Stream st_w = null;
			MemoryStream mem_w = null;
			try {
				Uri request_url = new Uri( signed_url, UriKind.RelativeOrAbsolute );
				req = ( HttpWebRequest )WebRequest.Create( request_url );
				res = ( HttpWebResponse )req.GetResponse();		// ここでTimeoutする

				st_w = res.GetResponseStream();
				now_file_buf = new byte[10240];
				mem_w = new MemoryStream();
				// Copies the body in 10240-byte chunks into memory until Read returns 0.
				while( true ) {
					int ret_size = st_w.Read( now_file_buf, 0, 10240 );
					if( ret_size <= 0 ) {
						break;
					}
					mem_w.Write( now_file_buf, 0, ret_size );
				}
				mem_w.Dispose();
				mem_w.Close();
				st_w.Dispose();
				st_w.Close();
				// MemoryStream.ToArray still returns the buffer after Close and Dispose, so the
				// bytes are collected here.
				response = mem_w.ToArray();

				now_file_buf	= null;
				mem_w			= null;
				st_w			= null;
				res.Close();
				req				= null;
				res				= null;
			}
			catch( Exception e ) {
				Debug.LogWarning( "[failed download!] " + signed_url + ":" + e );
				response = null;
			}
			#region DisableThreadStopError
			// Releases whatever the try block left open when an exception cut it short; on success
			// these are already null.
			if( mem_w != null ) {
				mem_w.Dispose();
				mem_w.Close();
				mem_w = null;
			}
			if( st_w != null ) {
				st_w.Dispose();
				st_w.Close();
				st_w = null;
			}
			if( req != null ) {
				req.Abort();
				req = null;
			}
			if( res != null ) {
				res.Close();
				res = null;
			}
			now_file_buf	= null;
			#endregion

			// どこかで失敗してたら再取得を促す
			if( response == null ) {
				return;
			}

			// デコンプレス
			int file_num = save_stack.Count;
			int now_index = 0;
			int now_offset = 0;
			while( now_index < file_num ) {
				DownloadFile itr = null;
				int start_offset = 0;
				try {
					itr = save_stack[now_index];
					now_index ++;
					start_offset = now_offset;
					// The offset moves before the copy, so a file that throws does not shift where
					// the following files are read from.
					now_offset += itr.ckf_size;

					// Files already on disk still use up their slice but are not saved again.
					if( itr.is_skip == false ) {
						now_file_buf = new byte[ itr.ckf_size ];
						Array.Copy( response, start_offset, now_file_buf, 0, itr.ckf_size );
						ResourceManager.saveFile( itr, now_file_buf );
						now_file_buf = null;
					}
					// Reached only when the copy and saveFile both succeed; an exception leaves
					// is_skip false, so the pack is downloaded again.
					itr.is_skip = true;
				}
				catch( Exception e ) {
					Debug.LogWarning("[error]download thread error! : " 
									+ "\npack-name\t\t: " + pack_name
									+ "\nfile-name\t\t: " + itr.filename
									+ "\norder\t\t\t: " + itr.getPackOrder( pack_name )
                                    + "\nresponse-length\t: " + response.Length
									+ "\nnow-offset\t\t: " + start_offset
									+ "\nfile-cfk-size\t: " + itr.ckf_size
									+ "\n" + e
					);
				}
				Thread.Sleep( 1 );
			}

			response = null;
			now_file_buf = null;
		}
	}

	// 画像情報群のメタ構造体
	public class TexMetaParam
	{
		/// <summary>
		/// Field order of one serialized meta entry; MAX is the number of fields.
		/// </summary>
		public enum eAlain
		{
			FileName = 0,
			WRAP,

			MAX
		};
		public string filename;
		public int wrap;
	};

	// 現在ダウンロード中のファイルリスト
	private List<string> now_downloading_packs_ = null;

	// 現在使用しているAssetBundleとその素材
	public static AssetBundle LastAssetBundle { get; private set; }
	/// <summary>
	/// Holds only textures built from downloaded files, keyed by calcFileName of the requested
	/// path.
	/// </summary>
	private static Dictionary< string /*filename*/, Texture2D > cache_texs_ = null;
	/// <summary>
	/// Wrap modes keyed by file name without extension, filled by loadingTexMetaParams.
	/// </summary>
	private static Dictionary< string /*filename*/, TexMetaParam > texture_rebind_datas_ = null;
	private static string[] check_tex_extentions = new string[]{ ".png", ".PNG", ".jpg", ".JPG", ".jpeg", ".JPEG" };
	/// <summary>
	/// The empty entry lets loadText also try the bare name with no extension.
	/// </summary>
	private static string[] check_byte_extentions = new string[]{ ".txt", ".TXT", ".bytes", string.Empty };

	void Start() {
		DocumentsPath = SaveLoad.DocumentPath;

		SAVE_THREAD_NUM_MAX = Mathf.Max( 1, SystemInfo.processorCount - 1 );
	}

	/// <summary>
	/// Brings the display gauge up to the real one, then keeps it creeping so a long pack still
	/// shows movement. It is capped at 0.99, so only setEndProgress shows 1.0.
	/// </summary>
	void Update() {
		if( IsDownloadNow == false ) {
			return;
		}
		if( real_progress_rate_ > local_progress_rate_ ) {
			local_progress_rate_ = real_progress_rate_;
		}
		if( real_progress_num_ > local_progress_num_ ) {
			local_progress_num_ = real_progress_num_;
		}
		local_progress_rate_ += Time.deltaTime * LOCAL_GAUGE_SPEED;
		if( local_progress_rate_ >= 1.0f ) {
			local_progress_rate_ = 0.99f;
		}
		// This replaces the count catch-up just above: with 400 files and a rate of 0.5 the shown
		// count is 200.
		local_progress_num_ = (int)Mathf.Lerp( 0, NowDownloadTotalCount, local_progress_rate_ );
	}

	// サーバからリストファイルを取得する
	string last_sort_pack_name_ = string.Empty;
	/// <summary>
	/// Expects download_list and pack_list objects, each with num_results and entry. On a network
	/// error it stops and keeps the earlier map.
	/// </summary>
	public IEnumerator downloadFileList( bool isCreateReserveList )
	{
		WWWManager.Instance.initRequest();
		WWWManager.Instance.sendRequest( URL.DOWNLOAD_LIST, false );
		while( Main.IsDoneNetwork == false ) {
			yield return null;
		}
		if( Main.IsLastNetworkError ) {
			yield break;
		}

		JsonDic recvText = new JsonDic( WWWManager.Instance.getResponseBody() );
		JsonDic file_list = recvText.getJsonDic( "download_list" );
		data_version = recvText.getInt( "data_version" );

		file_list_sorted_array_ = new Dictionary<string, DownloadFile>();
		int num_files = file_list.getInt( "num_results" );
		var array = file_list.getJsonList( "entry" );
		// Loops num_results times rather than over the entry count; a repeated filename makes
		// Dictionary.Add throw and ends the coroutine.
		for( int i = 0; i < num_files; i ++ ) {
			var file = new DownloadFile( array.getJsonDic( i ) );
			file_list_sorted_array_.Add( file.filename, file );

			// Yields at i = 0, 300, 600 and so on.
			if( i % GENERATE_DOWNLOAD_FILE_INFO_YEALD_COUNT == 0 ) {
				yield return null;
			}
		}
		var packs = new Dictionary< string, DownloadPack >();

		// パックリスト型を見る
		file_list = recvText.getJsonDic( "pack_list" );
		num_files = file_list.getInt( "num_results" );
		array = file_list.getJsonList( "entry" );
		for( int i = 0; i < num_files; i ++ ) {
			var dic = array.getJsonDic(i);
			string filename = dic.getString( "filename", true );
			string packname = dic.getString( "packname", true );
			int pack_order = dic.getInt( "pack_order" );

			DownloadPack pack = null;
			// A pack is created the first time its name appears, even if none of its files are in
			// download_list.
			if( ! packs.TryGetValue( packname, out pack) ) {
				pack = new DownloadPack();
				pack.pack_name = packname;
				packs.Add( packname, pack );
			}

			DownloadFile file = null;
			// Pack entries naming files that are not in download_list are skipped.
			if( file_list_sorted_array_.TryGetValue( filename, out file ) ) {
				file.addPackOrder( packname, pack_order );
				pack.files.Add( file );
				pack.state = DownloadPack.eState.Non;
				file.is_exists_pack = true;
			}
			if( i % GENERATE_DOWNLOAD_FILE_INFO_YEALD_COUNT == 0 ) {
				yield return null;
			}
		}

		#region パックリストに存在しないファイルを削除
		// The keys are copied first, because removing entries while enumerating Keys throws.
		List< string > keys = new List<string>();
		foreach( var itr in file_list_sorted_array_.Keys ) {
			keys.Add( itr );
		}
		foreach( var itr in keys ) {
			if( ! file_list_sorted_array_[ itr ].is_exists_pack ) {
				file_list_sorted_array_.Remove( itr );
			}
		}
		#endregion

		
		#region パック内のファイルの並べかたの整理&サポート要求に向けた不要ファイル容量の剥奪。
		// last_sort_pack_name_ must be set before Sort, because sortFileOrder uses it to read each
		// file's order in this pack. This order has to match the pack body, since SaveThread
		// slices it in sequence.
		foreach( var itr in packs.Values ) {
			last_sort_pack_name_ = itr.pack_name;
			itr.files.Sort( sortFileOrder );
			int now_offset = 0;
			foreach( var ffitr in itr.files ) {
				now_offset += ffitr.ckf_size;
			}
		}
		#endregion

		#region DL用ソートデータリストの生成
		now_packs_ = new List<DownloadPack>();
		foreach( var itr in packs.Values ) {
			now_packs_.Add( itr );
		}
		#endregion

		// The reserve list is set to null so calcNowDownloadFiles rebuilds it instead of returning
		// at once.
		if( isCreateReserveList ) {
			if( download_list_reserve_ != null ) {
				download_list_reserve_.Clear();
			}
			download_list_reserve_ = null;
			yield return StartCoroutine( calcNowDownloadFiles() );

			NowDownloadAllByte = 0;
			NowDownloadTotalCount = 0;
			foreach( var itr in download_list_reserve_ ) {
				NowDownloadAllByte += itr.size;
			}
			NowDownloadTotalCount = download_list_reserve_.Count;
		}
	}

	// DL予約ファイルリストの作成
	private static List<DownloadFile> download_list_reserve_ = null;		// 実際にDLするためのリスト
	/// <summary>
	/// If a reserve list already exists, it is kept without being checked again against the disk.
	/// </summary>
	public IEnumerator calcNowDownloadFiles()
	{
		if( isExistsDownloadList() == false ) {
			download_list_reserve_ = new List<DownloadFile>();	// an empty list: nothing to download
			yield break;
		}
		if( download_list_reserve_ != null ) {
			yield break;
		}

		int file_count = 0;
		download_list_reserve_ = new List<DownloadFile>();
		foreach( var itr in file_list_sorted_array_.Values ) {
			// A file counts as local when its md5-plus-update_time path exists, so a changed
			// update_time makes it count as missing.
			if( isExistsLocal( itr ) ) {
				itr.is_skip = true;
			}else{
				download_list_reserve_.Add( itr );
				itr.is_skip = false;
			}

			file_count ++;
			if( file_count % CALC_DOWNLOAD_FILES_YIELD_COUNT == 0 ) {
				yield return null;
			}
		}
	}

	// 進捗を集計するためのコールバック
	private static void onStartDownloadOne( int count ) {
	}
	/// <summary>
	/// Called from worker threads through saveFile. With 4 reserved files the third completion sets
	/// the rate to 0.75; the clamps keep the values within the totals.
	/// </summary>
	private static void onComplateDownloadOne( DownloadFile file )
	{
		NowDownloadByte += file.size;
		real_progress_num_ ++;

		// 無駄なフレームのDL済みファイル数は保存されていないので改善
		NowDownloadByte = Mathf.Min( NowDownloadByte, NowDownloadAllByte );
		real_progress_num_ = Mathf.Min( NowDownloadTotalCount, real_progress_num_ );
		real_progress_rate_ = (float)real_progress_num_ / (float)NowDownloadTotalCount;
	}

	/// <summary>
	/// A refresh of the list happens when is_download_list is true or when no list exists yet.
	/// </summary>
	public IEnumerator downloadAll( bool is_download_list )
	{
		setStartProgress();

		if( is_download_list || ( is_download_list == false && isExistsDownloadList() == false ) ) {
			yield return StartCoroutine( downloadFileList( true ) );
		}

		if( isExistsDownloadList() == false ) {
			setEndProgress();
			yield break;
		}

		// ダウンロード候補のリスト作成し終わるまでまつ
		if( download_list_reserve_ == null ) {
			yield return StartCoroutine( calcNowDownloadFiles() );
		}
		IsDownloadNow = true;

		{
			// Packs whose files are all local start as Done, and so does a pack with no files.
			foreach( var itr in now_packs_ ) {
				bool is_skip_now = true;
				foreach( var file in itr.files ) {
					if( file.is_skip == false ) {
						is_skip_now = false;
						break;
					}
				}
				if( is_skip_now ) {
					itr.state = DownloadPack.eState.Done;
				}
			}
		}
		List<DownloadPack> packs = now_packs_;
		int pack_num = packs.Count;
		if( save_thread_pool_ == null ) {
			save_thread_pool_ = new List<Thread>();
		}
		// Each pass starts coroutines for Non packs. A coroutine adds its thread to the pool only
		// after its signed URL arrives, so the pool checks here do not count coroutines started in
		// the same pass.
		while( pack_num > 0 ) {
			for( int i = 0; i < pack_num; i ++ ) {
				var itr = packs[ i ];
				if( itr.state == DownloadPack.eState.Non ) {
					addSaveThread( ref itr, pack_num );
				}
				if( save_thread_pool_.Count >= SAVE_THREAD_NUM_MAX ) {
					break;
				}
				if( save_thread_pool_.Count >= pack_num ) {
					break;
				}
			}

			// うまっていたら待つ
			while( save_thread_pool_.Count >= SAVE_THREAD_NUM_MAX ) {
				yield return null;
			}

			// ネットワークを占有するので、ほかのスレッドが終了するまでストップ
			while( save_thread_pool_.Count >= pack_num ) {
				yield return null;
			}

			// The loop ends only when every pack has reached Done.
			bool is_exists_loading = false;
			foreach( var itr in packs ) {
				if( itr.state != DownloadPack.eState.Done ) {
					is_exists_loading = true;
				}
			}

			if( is_exists_loading == false ) {
				break;
			}
			yield return null;
		}

		yield return null;
		// The new version is stored only after all packs are Done, then the reserve list is
		// dropped so the next run builds it again.
		WWWManager.data_version = data_version;
		setEndProgress();
		download_list_reserve_.Clear();
		download_list_reserve_ = null;
		IsDownloadNow = false;
	}

	// 保存用スレッド
	private static List<Thread> save_thread_pool_ = null;
	/// <summary>
	/// Returns without doing anything while the pool is full; otherwise it marks the pack Loading
	/// and starts its coroutine.
	/// </summary>
	private void addSaveThread( ref DownloadPack pack, int now_all_pack_num )
	{
		if( save_thread_pool_ == null ) {
			save_thread_pool_ = new List<Thread>();
		}
		if( save_thread_pool_.Count >= SAVE_THREAD_NUM_MAX ) {
			return;
		}

		if( save_thread_pool_.Count >= now_all_pack_num ) {
			return;
		}
		pack.state = DownloadPack.eState.Loading;
		StartCoroutine( threadCheckCoroutine( pack ) );
	}

	/// <summary>
	/// Repeats signed URL, worker download and check until every file in the pack has is_skip true;
	/// there is no retry limit. Each retry asks for a new signed URL.
	/// </summary>
	IEnumerator threadCheckCoroutine( DownloadPack pack )
	{
		pack.state = DownloadPack.eState.Loading;
		SaveThread thread = new SaveThread();
		if( now_downloading_packs_ == null ) {
			now_downloading_packs_ = new List<string>();
		}
		if( now_downloading_packs_.Contains( pack.pack_name ) ) {
			yield break;
		}
		now_downloading_packs_.Add( pack.pack_name );
		while( true ) {

			// 認証リソース取得(レスポンスが非常に遅くスレッド不可能なため半同期処理方式)
			while( Main.IsDoneNetwork == false ) {
				yield return null;
			}
			WWWManager.Instance.initRequest();
			WWWManager.Instance.addPostParameter( "resource_name", pack.pack_name );
			if( URL.IsDevelopServer ) {
				WWWManager.Instance.addPostParameter( "ignore", "null" );
			}
			WWWManager.Instance.sendRequest( URL.GET_SIGNED_URL, false );
			while( Main.IsDoneNetwork == false ) {
				yield return null;
			}
			URLData[] url_data = null;
			string signed_url_response = WWWManager.Instance.getResponseBody();
			if( JsonParamBase.parce_basic<URLData>( out url_data, signed_url_response, "signed_url", false ) == false ) {
				Debug.LogWarning( "[failed!] get signed url : " + pack.pack_name );
				continue;
			}

			// ダウンロード実行中はサブスレッドで動かす
			Thread t = null;
			try {
				// Only the first parsed entry's URL is used.
				thread.signed_url = url_data[0].signed_url;
				thread.save_stack = pack.files;
				thread.pack_name = pack.pack_name;
				t = new Thread( new ThreadStart( thread.run ) );
				save_thread_pool_.Add( t );
				t.Start();
			}
			catch( Exception e ) {
				Debug.LogWarning( "thread except : " + e );
			}

			yield return null;

			// Yields each frame until the worker ends; the thread stays in the pool until then,
			// which holds back downloadAll.
			while( t.IsAlive ) {
				yield return null;
			}
			t.Abort();
			save_thread_pool_.Remove( t );

			bool is_continue = false;
			foreach( var itr in thread.save_stack ) {
				if( itr.is_skip == false ) {
					is_continue = true;
					break;
				}
			}
			Libs.VeryLightGC();
			if( is_continue ) {
				continue;
			}
			break;
		}

		// Clears the guard and marks the pack Done, which downloadAll counts toward its end.
		now_downloading_packs_.Remove( pack.pack_name );
		pack.state = DownloadPack.eState.Done;
		thread = null;
	}

	// データのロード系
	public bool isExistsLocal( string filename ) {
		if( isExistsDownloadList() == false ) {
			return false;
		}
		DownloadFile findfile = null;
		if( ! file_list_sorted_array_.TryGetValue( filename, out findfile ) ) {
			return false;
		}

		return isExistsLocal( findfile );
	}
	private bool isExistsLocal( DownloadFile file ) {
		return File.Exists( create_filepath( file ) );
	}

	/// <summary>
	/// Returns false without clearing data, bin or result when there is no list; otherwise it
	/// clears them before the lookup.
	/// </summary>
	public bool loadLocal( string filename ) {
		if( !isExistsDownloadList() ) {
			return false;
		}

		result			= false;
		data			= null;
		bin			= null;

		DownloadFile load_file = null;
		if( !file_list_sorted_array_.TryGetValue( filename, out load_file ) ) {
			return false;
		}

		bin = null;
		if( !_load( load_file, out data, out bin ) ) {
			return false;
		}
		result = true;
		return true;
	}

	/// <summary>
	/// Fetches the list first if it is missing, then loads. The outcome is in result, data and bin.
	/// </summary>
	public IEnumerator load( string filename )
	{
		result = false;
		data = null;
		bin = null;

		// もしファイルデータが無い場合
		if( ! isExistsDownloadList() ) {
			yield return StartCoroutine( downloadFileList( true ) );
		}
		if( ! isExistsDownloadList() ) {
			yield break;
		}

		// ロード
		if( loadLocal( filename ) ) {
			result = true;
			yield break;
		}

		// ロード失敗
		result = false;
	}

	/// <summary>
	/// Decrypts the stored file, resizes it to exactly size bytes, then requires the md5 of those
	/// bytes to equal the listed hash.
	/// </summary>
	private bool _load( DownloadFile file, out string dat, out byte[] bytes ) {
		dat			= null;
		bytes		= null;

		string path = create_filepath( file );
		if( !File.Exists( path ) ) {
			return false;
		}

		bytes = Aes.Decrypt2( path, file.aes_key );
		if( bytes == null ) {
			return false;
		}

		// A positive size cuts a longer buffer or pads a shorter one with zeros: 1024 decrypted
		// bytes with size 1000 keep the first 1000.
		int chop_size = file.size;
		if( chop_size > 0 ) {
			Array.Resize( ref bytes, chop_size );
		}
		dat = Encoding.UTF8.GetString( bytes );
		if( dat == null ) {
			return false;
		}

		// チェック
		string hash = WWWManager.md5( bytes );
		if( hash != file.hash ) {
			string error = "ResourceManager::_load() : hash error.\n";
			error += "file[filename] : " + file.filename + "\n";
			error += "file[hash]     : " + file.hash + "\n";
			error += "new hash       : " + hash + "\n";
			Debug.LogWarning( error );
			return false;
		}

		return true;
	}

	/// <summary>
	/// Runs on the worker thread. Any exception goes up to SaveThread.run's catch, so the file
	/// stays unsaved and its pack is retried.
	/// </summary>
	private static void saveFile( DownloadFile file, byte[] now_data ) {
		if( now_data == null ) {
			throw new Exception( "[download]unknown file!!" + file.filename );
		}
		file.is_done = false;

		onStartDownloadOne( 1 );

		byte[] save_data = now_data;
		Aes.bUseAes = true;
		var file_data = Aes.Decrypt( save_data, file.aes_key );
		if( file_data == null ) {
			throw new Exception( "failed decrypt! : " + file.filename );
		}

		// Files whose name does not contain "unity3d" are gunzipped after decryption; AssetBundles
		// are only decrypted.
		if( file.filename.IndexOf( "unity3d" ) < 0 ) {
			var d = file_data;
			file_data = GZip.decompress( d );
			if( file_data == null ) {
				throw new Exception( "failed decompress gzip! : " + file.filename );
			}
		}
				
		int chop_size = file.size;
		if( chop_size > 0 ) {
			Array.Resize( ref file_data, chop_size );
		}
		string test_tex = Encoding.UTF8.GetString( file_data );

		#region 当たり判定しとこ()
		if( test_tex != null ) {
			// A hash mismatch throws before anything is deleted or written, so the older local
			// copy is kept.
			string test_hash2 = WWWManager.md5( file_data );
			if( test_hash2 != string.Empty && test_hash2 != file.hash ) {
				string error2 = "ResourceManager::_download() : hash error.\n";
				error2 += "file[filename] : " + file.filename + "\n";
				error2 += "file[hash]     : " + file.hash + "\n";
				error2 += "new hash       : " + test_hash2 + "\n";
				throw new Exception( error2 );
			}
		}
		#endregion

		// Deletes every file whose name starts with md5(filename), which removes copies with
		// another update_time before the new one is written.
		DirectoryInfo di = new DirectoryInfo( DocumentsPath );
		FileInfo[] res = di.GetFiles( WWWManager.md5( file.filename ) + "*" );
		if( res.Length > 0 ) {
			foreach( var itr in res )
			{
				if( File.Exists( itr.FullName ) ) {
					File.Delete( itr.FullName );
				}
			}
		}

		if( file_data != null ) {
			string save_path = create_filepath( file );
			// Writes the decoded bytes encrypted with the same key to the path that _load decrypts
			// with Decrypt2.
			Aes.Encrypt2( file_data, save_path, file.aes_key, false );
		}else {
			throw new Exception( "not bytes exception!" );
		}
		// Counted as done only after the write succeeds.
		onComplateDownloadOne( file );
		file.is_done = true;
	}



	// AssetBundleの解放
	public static void clearAssetBundle( bool is_delete_all ) {
		if( LastAssetBundle != null ) {
			LastAssetBundle.Unload( is_delete_all );
			LastAssetBundle = null;
		}
	}
	public static void clearAssetBundleAll() {
	}

	public static bool isExistsAssetBundle( string path )
	{
		return isExistsFile( createAssetBundlePath( path ) );
	}
	public static bool isExistsFile( string path )
	{
		return Instance.isExistsLocal( path );
	}

	// AssetBundleのロード
	public static IEnumerator loadAssetBundle( string path ) {
		clearAssetBundle( false );

		if( LastAssetBundle == null ) {
			var file_name = createAssetBundlePath( path );
			if( Instance.loadLocal( file_name ) ) {
				var req = AssetBundle.CreateFromMemory( bin );
				while( req.isDone == false ) {
					yield return null;
				}
				LastAssetBundle = req.assetBundle;
			}
		}
	}


	// リソースデータの生成
	// ファイルパスからファイル名を作る
	private static string createAssetBundlePath( string path ) {
		// Keeps only the part after the last slash: "ui/title" becomes "title.unity3d".
		int last_slash = path.LastIndexOf( "/" );
		if( last_slash >= 0 ) {
			path = path.Substring( last_slash + 1 );
		}
		return path + ".unity3d";
	}
	/// <summary>
	/// Tries Resources first, then local files: "data/foo" tries "foo.txt", "foo.TXT", "foo.bytes"
	/// and then "foo". The result is the static data.
	/// </summary>
	public static string loadText( string path ) {
		TextAsset asset = Resources.Load( path, typeof( TextAsset ) ) as TextAsset;
		if( asset != null ) {
			return asset.text;
		}else {
			// local
			if( asset == null ) {
				string file_name = calcFileName( path );
				for( int i = 0; i < check_byte_extentions.Length; i ++ ) {
					string path_extention = file_name + check_byte_extentions[ i ];
					if( Instance.loadLocal( path_extention ) ) {
						return data;
					}
				}
			}

		}
		return null;
	}
	public static Texture2D loadTextureAtlas( string path )
	{
		// Looks under "GUI/" in Resources first, then falls back to loadTexture with the plain
		// path.
		Texture2D tex = Resources.Load( "GUI/" + path, typeof( Texture2D ) ) as Texture2D;
		if( tex == null ) {
			return loadTexture( path );
		}else{
			return tex;
		}
	}
	/// <summary>
	/// Only drops the references; the textures themselves are not destroyed here.
	/// </summary>
	public static void clearTextureCache()
	{
		if( cache_texs_ == null ) {
			return;
		}
		var key_array = new List<string>();
		foreach( var itr in cache_texs_.Keys ) {
			key_array.Add( itr );
		}
		foreach( var itr in key_array ) {
			cache_texs_[ itr ] = null;
			cache_texs_.Remove( itr );
		}
		cache_texs_.Clear();
		cache_texs_ = null;
	}
	/// <summary>
	/// A cached entry wins even when Resources has a texture. Textures from Resources get meta
	/// applied but are not cached. If no source is found it returns null and caches nothing.
	/// </summary>
	public static Texture2D loadTexture( string path ) {
		if( path == null ) {
			return null;
		}
		Texture2D tex = null;

		tex = Resources.Load( path, typeof( Texture2D ) ) as Texture2D;

		// cache参照
		string cache_key = calcFileName( path );
		if( cache_texs_ == null ) {
			cache_texs_ = new Dictionary<string, Texture2D>();
		}
		Texture2D cache_tex = null;
		if( cache_texs_.TryGetValue( cache_key, out cache_tex ) ) {
			return cache_tex;
		}

		if( tex == null ) {
			for( int i = 0; i < check_tex_extentions.Length; i ++ ) {
				string file_name = cache_key + check_tex_extentions[ i ];
				if( Instance.loadLocal( file_name ) ) {
					// If LoadImage fails, the texture becomes a 1x1 white texture, and it is still
					// cached.
					tex = new Texture2D( 1, 1, TextureFormat.ARGB32, false );
					tex.name = file_name;
					if( !tex.LoadImage( bin ) ) {
						tex.SetPixel( 0, 0, Color.white );
					}
					applyTexMetaParam( tex, cache_key );
					cache_texs_.Add( cache_key, tex );
					break;
				}
			}
		}
		else {
			applyTexMetaParam( tex, cache_key );
		}

		return tex;
	}
	#region ---- AssetBundleのメタ情報ロードサポート
	// metaデータのシリアライズ
	private static string serializeTexMetaParam( Texture2D tex, string filename ) {
		string ret_val = string.Empty;

		// 画像の名前
		for( int attr = 0; attr < (int)TexMetaParam.eAlain.MAX; attr ++ ) {
			string now_data = string.Empty;
			switch( (TexMetaParam.eAlain)attr ) {
			case TexMetaParam.eAlain.FileName:
				now_data += ResourceManager.calcFileName( filename );
				break;

			case TexMetaParam.eAlain.WRAP:
				now_data += ( (int)tex.wrapMode ).ToString();
				break;

			}
			now_data += PARAM_SEPARATER;		// param区切り

			ret_val += now_data;
		}

		// 最終echar削除
		ret_val = ret_val.Substring( 0, ret_val.Length - 1 );
		return ret_val;
	}
	/// <summary>
	/// Pairs the lists by index, so filename needs at least tex.Count entries: the result looks
	/// like "a.png,0|b.png,1".
	/// </summary>
	public static string serializeTexMetaParams( List< Texture2D > tex, List< string > filename )
	{
		if( tex.Count <= 0 ) {
			return string.Empty;
		}

		string ret_text = string.Empty;
		for( int i = 0; i < tex.Count; i ++ ) {
			ret_text += serializeTexMetaParam( tex[i], filename[i] ) + FILE_SEPARATER;
		}

		// 最終echar削除
		ret_text = ret_text.Substring( 0, ret_text.Length - 1 );
		return ret_text;
	}
	public static string createAssetBundleTexMetaParamSheetName( int id ) {
		return LAST_REMOVE_TEX_PARAMS_NAME + id.ToString() + ".txt";
	}

	// セーブデータの適応
	public static void loadingTexMetaParamsOfAssetBundle( int id )
	{
		string param_list = ResourceManager.loadText( createAssetBundleTexMetaParamSheetName( id ) );
		loadingTexMetaParams( param_list );
	}
	/// <summary>
	/// RemoveEmptyEntries skips empty segments such as in "a,0||b,1". When a filename repeats, the
	/// first entry stays.
	/// </summary>
	public static void loadingTexMetaParams( string param_list ) {
		if( param_list == null ) {
			return;
		}

		// deserializeする。
		if( texture_rebind_datas_ == null ) {
			texture_rebind_datas_ = new Dictionary<string, TexMetaParam>();
		}

		var atlas_count_string_array = param_list.Split( FILE_SEPARATER.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries );
		foreach( var atlas_count_line in atlas_count_string_array ) {
			TexMetaParam now_param = deserializeTexMetaParam( atlas_count_line );
			if( ! texture_rebind_datas_.ContainsKey( now_param.filename ) ) {
				texture_rebind_datas_.Add( now_param.filename, now_param );
			}
		}
	}
	/// <summary>
	/// "icon.png,1" gives filename "icon" and wrap 1. A missing or non-numeric wrap leaves wrap at
	/// 0.
	/// </summary>
	private static TexMetaParam deserializeTexMetaParam( string dat ) {
		var ret_val = new TexMetaParam();

		// 画像の名前
		string now_line = dat;
		for( int attr = 0; attr < (int)TexMetaParam.eAlain.MAX; attr ++ ) {

			// データのセパレータを取る
			int split = now_line.IndexOf( PARAM_SEPARATER ); 
			int cut_num = split;
			if( split < 0 ) {
				cut_num = now_line.Length;
			}

			string now_data = now_line.Substring( 0, cut_num );
			if( split >= 0 ) {
				now_line = now_line.Substring( cut_num + 1 );
			}

			switch( (TexMetaParam.eAlain)attr ) {
			case TexMetaParam.eAlain.FileName:
				ret_val.filename = ResourceManager.calcFileNameNonExt( now_data );
				break;

			case TexMetaParam.eAlain.WRAP:
				int.TryParse( now_data, out ret_val.wrap );
				break;

			}
		}

		return ret_val;
	}

	// AssetBundle用の固有メタをかける
	private static void applyTexMetaParam( Texture2D tex, string filename ) {
		TexMetaParam find_param = null;
		if( texture_rebind_datas_ == null ) {
			return;
		}
		if( ! texture_rebind_datas_.TryGetValue( filename, out find_param ) ) {
			return;
		}
		tex.wrapMode = (TextureWrapMode)find_param.wrap;
	}
	#endregion

	// ファイルパスからファイル名のみを生成
	private static string calcFileName( string path ) {
		int last_slash = path.LastIndexOf( "/" );
		if( last_slash >= 0 ) {
			path = path.Substring( last_slash + 1 );
		}
		last_slash = path.LastIndexOf( @"\" );
		if( last_slash >= 0 ) {
			path = path.Substring( last_slash + 1 );
		}
		string ret_val = path;
		int unity3d_ext = ret_val.IndexOf( "___" );
		if( unity3d_ext > 0 ) {
			ret_val = ret_val.Substring( 0, unity3d_ext );
		}
		return ret_val;
	}
	/// <summary>
	/// Also drops the last extension: "a/icon.png" gives "icon".
	/// </summary>
	private static string calcFileNameNonExt( string path ) {
		string ret_val = calcFileName( path );
		int ext = ret_val.LastIndexOf( "." );
		if( ext >= 0 ) {
			ret_val = ret_val.Substring( 0, ext );
		}
		return ret_val;
	}





	// ダウンロードファイルリストで使う変換本体
	private int sortFileOrder(DownloadFile a, DownloadFile b) {
		return a.getPackOrder( last_sort_pack_name_ ) - b.getPackOrder( last_sort_pack_name_ );
	}

	// 指定したリソースファイル名からファイルの位置を計算する
	private static string create_filepath( DownloadFile file ) {
		return DocumentsPath + "/" + create_filename( file );
	}
	private static string create_filename( DownloadFile file ) {
		return WWWManager.md5(file.filename) + file.update_time;
	}
}
