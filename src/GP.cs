using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's own hub of data and rules ("global parameter"): master tables, the player's data as
/// the server last sent it, the local save, messages and the loading state. One object made on
/// first use, kept across scenes. The members are split by area into GP.*.cs.
///
/// Data it reads (src/Resources, through ResourceManager.loadText, blocks read with
/// JsonParamBase.parce_basic: {"block":{"num_results":N,"entry":[...]}}):
///   Data/J_msg_*            the message files (Message.cs format)
///   Data/network_error      blocks network_error (NetworkErrorData), network_timeout (NetworkTimeoutData)
///   Data/navichara_event    block navichara_event (NaviCharaEventData)
///   Master/&lt;block&gt;          one master table per file, the block named as the file (see MASTER_BLOCKS)
/// Response blocks it reads from the server are named where each parser is.
/// </summary>
public partial class GP : MonoBehaviour
{
	private static GP instance_ = null;

	/// <summary>
	/// The live GP; made (on an object kept across scenes) the first time it is asked for.
	/// </summary>
	public static GP Instance
	{
		get
		{
			if (instance_ == null)
			{
				instance_ = UnityEngine.Object.FindObjectOfType(typeof(GP)) as GP;
				if (instance_ == null)
				{
					GameObject obj = new GameObject("GP");
					UnityEngine.Object.DontDestroyOnLoad(obj);
					instance_ = obj.AddComponent<GP>();
				}
			}
			return instance_;
		}
	}

	void OnDestroy()
	{
		if (instance_ == this)
		{	instance_ = null;	}
	}

	//--------------------------------------------------------------------------------
	// Debug switches (debug menus)
	//--------------------------------------------------------------------------------
	public enum eDebugFlag
	{
		IsOverwriteLeaderSkill,
		IsForceEnemyNumber890,
		ForceBattleDrop,
		ForceLeaderDrop,
		IsSkillFullOpen,
		IsOverrideCompRate,
		IsOverrideDateTime,
		MAX
	}

	private static bool[] debug_flags_ = new bool[(int)eDebugFlag.MAX];

	public static bool isDebugFlag(eDebugFlag flag)	{	return debug_flags_[(int)flag];	}
	public static void onDebugFlag(eDebugFlag flag)	{	debug_flags_[(int)flag] = true;	}
	public static void offDebugFlag(eDebugFlag flag)	{	debug_flags_[(int)flag] = false;	}

	public static int Debug_ForceLoginBonusDay = 0;
	public static int Debug_ForceLeaderSkillID = 1;
	public static BattleManager.eOrder Debug_AttackOrder = (BattleManager.eOrder)0;
	public static int Debug_CompRate_R = 0;
	public static int Debug_CompRate_G = 0;
	public static int Debug_CompRate_B = 0;
	public static int Debug_Year = 2016;
	public static int Debug_Month = 1;
	public static int Debug_Day = 1;
	public static int Debug_Hour = 0;
	public static int Debug_Minute = 0;

	// Raid boss appearance shown on the quest map, and the first world map visit of a session.
	public static bool IsRaidbossPop = false;
	public static int IsRaidbossKind = 0;
	public static bool isFirstWorldMapFlg = false;

	/// <summary>
	/// The server-synced save blocks (user block and one block per area).
	/// </summary>
	public static ACSaveData AC = new ACSaveData();

	//--------------------------------------------------------------------------------
	// Messages
	//--------------------------------------------------------------------------------
	private static MessageStore msg_store_ = null;

	/// <summary>
	/// The text of a message id, user codes ([%n]) and colours filled in and [N] made a line
	/// break; other control codes are dropped. An id no message file holds gives "".
	/// </summary>
	public static string getMsg(int msg_id)
	{
		if (msg_store_ == null)
		{	msg_store_ = new MessageStore();	}

		MessageSystem.MessageData org = null;
		msg_store_.getMessage(msg_id, out org);
		if (org == null)
		{	return string.Empty;	}

		MessageSystem.MessageData data = new MessageSystem.MessageData();
		data.copy(org);
		MessageStore.updateUserCode(ref data);

		// Raw positions holding a control code are skipped by its length; every other position
		// draws the next character of drawMsgData.
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		int draw_idx = 0;
		for (int i = 0; i < data.allCharaNum; i++)
		{
			MessageSystem.CtrlCodeObj ctrl;
			if (data.ctrlCodeObjs.TryGetValue(i, out ctrl))
			{
				if (ctrl.type == MessageSystem.eCtrlCode.NewLine)
				{	sb.Append('\n');	}
				i += ctrl.skipCharaNum - 1;
				continue;
			}
			if (draw_idx < data.drawMsgData.Length)
			{	sb.Append(data.drawMsgData[draw_idx++]);	}
		}
		while (draw_idx < data.drawMsgData.Length)
		{	sb.Append(data.drawMsgData[draw_idx++]);	}
		return sb.ToString();
	}

	/// <summary>
	/// Forgets the parsed messages, so the next getMsg reads the message files again.
	/// </summary>
	private static void clearMsgCache()
	{
		if (msg_store_ != null)
		{	msg_store_.unloadMessageAll();	}
	}

	public static string getAppVersionMsg()
	{
		return "ver." + AppliConstants.VERSION;
	}

	public static string getCardName(int card_id)
	{
		Param.Card.CardData data = null;
		if (Instance.getCardData(card_id, out data) == false)
		{	return string.Empty;	}
		return getMsg(data.name_msg_id);
	}

	private string[] msg_resources_ = new string[(int)Message.eMessageResource.MAX];

	/// <summary>
	/// Message.GetMessageResourceFuncCB: the message text read by loadingLocalMessageResource, or
	/// "" to let Message read its own resource.
	/// </summary>
	public string getMessageResource(Message.eMessageResource res)
	{
		int idx = (int)res;
		if (idx < 0 || idx >= msg_resources_.Length || msg_resources_[idx] == null)
		{	return string.Empty;	}
		return msg_resources_[idx];
	}

	/// <summary>
	/// Reads the six message files (downloaded copy or the shipped one).
	/// </summary>
	public void loadingLocalMessageResource()
	{
		for (int i = 0; i < (int)Message.eMessageResource.MAX; i++)
		{
			string name = Message.getMessageResourceName((Message.eMessageResource)i);
			msg_resources_[i] = ResourceManager.loadText("Data/" + name);
		}
		clearMsgCache();
	}

	//--------------------------------------------------------------------------------
	// Network error and timeout tables
	//--------------------------------------------------------------------------------
	public const string ERROR_TABLE_PATH = "Data/network_error";
	private Dictionary<int, Param.Common.NetworkErrorData> network_errors_ = new Dictionary<int, Param.Common.NetworkErrorData>();
	private List<Param.Common.NetworkTimeoutData> network_timeouts_ = new List<Param.Common.NetworkTimeoutData>();

	public void loadingLocalErrorTable()
	{
		network_errors_.Clear();
		network_timeouts_.Clear();
		string text = ResourceManager.loadText(ERROR_TABLE_PATH);
		if (text == null)
		{
			Debug.LogWarning("[GP] no error table : " + ERROR_TABLE_PATH);
			return;
		}
		Param.Common.NetworkErrorData[] errors = null;
		if (JsonParamBase.parce_basic(out errors, text, "network_error", false))
		{
			foreach (Param.Common.NetworkErrorData itr in errors)
			{	network_errors_[itr.error_id] = itr;	}
		}
		Param.Common.NetworkTimeoutData[] timeouts = null;
		if (JsonParamBase.parce_basic(out timeouts, text, "network_timeout", false))
		{	network_timeouts_.AddRange(timeouts);	}
	}

	public bool getNetworkErrorData(int error_id, out Param.Common.NetworkErrorData data)
	{
		return network_errors_.TryGetValue(error_id, out data);
	}

	/// <summary>
	/// The timeout rows of a scene, followed by the rows for every scene (scene_id -1).
	/// </summary>
	public List<Param.Common.NetworkTimeoutData> getNowSceneTimeoutList(int scene_id)
	{
		List<Param.Common.NetworkTimeoutData> ret = new List<Param.Common.NetworkTimeoutData>();
		foreach (Param.Common.NetworkTimeoutData itr in network_timeouts_)
		{
			if (itr.scene_id == scene_id)
			{	ret.Add(itr);	}
		}
		foreach (Param.Common.NetworkTimeoutData itr in network_timeouts_)
		{
			if (itr.scene_id == -1 && scene_id != -1)
			{	ret.Add(itr);	}
		}
		return ret;
	}

	/// <summary>
	/// The first row for every scene (scene_id -1), or a back-to-title row when the table has none.
	/// </summary>
	public Param.Common.NetworkTimeoutData getDefaultTimeoutData()
	{
		foreach (Param.Common.NetworkTimeoutData itr in network_timeouts_)
		{
			if (itr.scene_id == -1)
			{	return itr;	}
		}
		Param.Common.NetworkTimeoutData ret = new Param.Common.NetworkTimeoutData();
		ret.scene_id = -1;
		ret.api_name = string.Empty;
		ret.post = string.Empty;
		ret.error_type = 4;
		ret.msg_id = 4;
		ret.btn1_msg_id = 300;
		return ret;
	}

	//--------------------------------------------------------------------------------
	// Navi character events
	//--------------------------------------------------------------------------------
	public const string NAVICHARA_EVENT_PATH = "Data/navichara_event";
	private Dictionary<int, Param.NaviChara.NaviCharaEventData> navi_events_ = new Dictionary<int, Param.NaviChara.NaviCharaEventData>();

	public void loadingLocalNaviCharaEvent()
	{
		navi_events_.Clear();
		string text = ResourceManager.loadText(NAVICHARA_EVENT_PATH);
		Param.NaviChara.NaviCharaEventData[] dats = null;
		if (text != null && JsonParamBase.parce_basic(out dats, text, "navichara_event", false))
		{
			foreach (Param.NaviChara.NaviCharaEventData itr in dats)
			{	navi_events_[itr.event_id] = itr;	}
		}
	}

	/// <summary>
	/// The event's row, or null when the table has no such id.
	/// </summary>
	public Param.NaviChara.NaviCharaEventData getNavicharaEvent(int event_id)
	{
		Param.NaviChara.NaviCharaEventData ret = null;
		navi_events_.TryGetValue(event_id, out ret);
		return ret;
	}

	//--------------------------------------------------------------------------------
	// Local save: LocalSaveData packed (MsgPack, as MemoryUtil does) and gzipped into one file of
	// the data folder.
	//--------------------------------------------------------------------------------
	public const string LOCAL_SAVE_FILE = "localsave.dat";

	private LocalSaveData local_save_data_ = null;
	public LocalSaveData localSaveData
	{
		get
		{
			if (local_save_data_ == null)
			{	local_save_data_ = createLocalSaveData();	}
			return local_save_data_;
		}
		set { local_save_data_ = value; }
	}

	public static string LocalSavePath
	{
		get { return Path.Combine(Application.persistentDataPath, LOCAL_SAVE_FILE); }
	}

	private static LocalSaveData createLocalSaveData()
	{
		LocalSaveData ret = new LocalSaveData();
		ret.version = LocalSaveData.DATA_VERSION;
		ret.prev_resource_version = -1;
		return ret;
	}

	/// <summary>
	/// Reads the save file; a missing, unreadable or older-version file gives a fresh save.
	/// </summary>
	public void localLoad()
	{
		LocalSaveData loaded = null;
		string path = LocalSavePath;
		if (File.Exists(path))
		{
			try
			{
				byte[] bytes = GZip.decompress(File.ReadAllBytes(path));
				loaded = MemoryUtil.ToData(typeof(LocalSaveData), bytes) as LocalSaveData;
			}
			catch (Exception e)
			{	Debug.LogWarning("[GP] local save unreadable : " + e.Message);	}
		}
		if (loaded == null || loaded.version != LocalSaveData.DATA_VERSION)
		{	loaded = createLocalSaveData();	}
		localSaveData = loaded;
	}

	public void localSave()
	{
		LocalSaveData save = localSaveData;
		save.version = LocalSaveData.DATA_VERSION;
		byte[] bytes = MemoryUtil.ToByte(save);
		if (bytes == null)
		{
			Debug.LogWarning("[GP] local save failed");
			return;
		}
		try
		{
			string path = LocalSavePath;
			string dir = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
			{	Directory.CreateDirectory(dir);	}
			File.WriteAllBytes(path, GZip.compress(bytes));
		}
		catch (Exception e)
		{	Debug.LogWarning("[GP] local save failed : " + e.Message);	}
	}

	public void clearLocalSaveData()
	{
		localSaveData = createLocalSaveData();
	}

	public void debugResetACSaveData()
	{
		AC.clear();
	}

	//--------------------------------------------------------------------------------
	// Loading state
	//--------------------------------------------------------------------------------
	private bool is_now_network_connect_ = false;
	private bool is_now_transit_scene_ = false;
	private bool is_connecting_shown_by_scene_ = false;

	/// <summary> True while downloadResources or loadAllBasicResources runs. </summary>
	public bool IsNowLoading { get; private set; }
	/// <summary> True while downloadResources runs. </summary>
	public bool IsNowDownloading { get; private set; }
	/// <summary> 0 to 1 over the running load. </summary>
	public float GameLoadingProgress { get; private set; }

	/// <summary>
	/// WWWManager.NowLoadingCB: a request starts (true) or ends (false); the connecting overlay
	/// follows it.
	/// </summary>
	public void setNowLoadingNetworkConnect(bool is_loading)
	{
		if (is_now_network_connect_ == is_loading)
		{	return;	}
		is_now_network_connect_ = is_loading;
		if (FadeSystem.IsInstance == false || is_now_transit_scene_)
		{	return;	}
		// An overlay the scene showed itself stays when the request ends.
		if (is_loading)
		{
			is_connecting_shown_by_scene_ = FadeSystem.Instance.isShow(FadeSystem.eType.Connecting);
			FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
		}
		else if (is_connecting_shown_by_scene_ == false)
		{	FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);	}
	}

	/// <summary>
	/// SceneBase.NowLoadingCB: a scene change starts (true) or ends (false).
	/// </summary>
	public void setNowLoadingTransitScene(bool is_loading)
	{
		is_now_transit_scene_ = is_loading;
	}

	/// <summary>
	/// Downloads the changed resource files (ResourceManager), with the progress in
	/// GameLoadingProgress.
	/// </summary>
	public IEnumerator downloadResources()
	{
		IsNowLoading = true;
		IsNowDownloading = true;
		GameLoadingProgress = 0.0f;

		bool is_end = false;
		StartCoroutine(runAndMark(ResourceManager.Instance.downloadAll(false), () => { is_end = true; }));
		while (is_end == false)
		{
			GameLoadingProgress = Mathf.Clamp01(ResourceManager.ProgressRate);
			yield return null;
		}

		// Downloaded files may hold new messages and tables.
		loadingLocalMessageResource();
		loadingLocalErrorTable();
		loadingLocalNaviCharaEvent();

		GameLoadingProgress = 1.0f;
		IsNowDownloading = false;
		IsNowLoading = false;
	}

	private IEnumerator runAndMark(IEnumerator routine, Action on_end)
	{
		yield return StartCoroutine(routine);
		on_end();
	}

	/// <summary>
	/// Loads every master table, then starts the game on the server (game_start, which also
	/// fills the player's data).
	/// </summary>
	public IEnumerator loadAllBasicResources()
	{
		IsNowLoading = true;
		GameLoadingProgress = 0.0f;

		int num = MASTER_BLOCKS.Length;
		for (int i = 0; i < num; i++)
		{
			loadMasterTable(MASTER_BLOCKS[i]);
			GameLoadingProgress = (float)(i + 1) / (float)(num + 1);
			if (i % 8 == 7)
			{	yield return null;	}
		}
		yield return null;

		yield return StartCoroutine(NetworkUtility.sendGameStart(0));

		GameLoadingProgress = 1.0f;
		IsNowLoading = false;
	}
}
