/*
 * Plays background music and sound effects by clip name from one shared instance. Awake copies the
 * inspector lists into dictionaries keyed by name, then adds two BGM AudioSources and a pool of
 * ten SE sources to this object. Each play call looks up a Data entry and multiplies its volume by
 * the master volume. stopBGM fades the current BGM source out and switches to the other one, so
 * the next playBGM starts on the second source while the first is still fading. The enum overloads
 * pass the enum member name as the clip name, and skill SEs loaded from asset bundles are
 * registered at runtime.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;


public class Sound : MonoBehaviour {
	#region Data class
	/// <summary>
	/// A per-clip entry whose volume is a multiplier that every play path combines with the
	/// matching master volume, so 0.5 here with a master of 0.8 gives 0.4.
	/// </summary>
	[System.Serializable]
	public class Data
	{
		public AudioClip clip;
		public float volume = 1.0f;

		public Data() { this.volume = 1.0f; }
		public Data( AudioClip clip)
		{
			this.clip = clip;
			this.volume = 1.0f;
		}
	}
	#endregion

	#region Enum
	/// <summary>
	/// Member names must equal BGM clip names, because the enum playBGM overloads look clips up by
	/// ToString(); getBGMData instead uses the numeric value as an index into bgm_clip.
	/// </summary>
	public enum eBGMRoot
	{
		BGM001 = 0,
		BGM002,
		BGM003,
		BGM004,
		BGM005,
		BGM006,
		BGM007,
		BGM008,
		BGM009,
		BGM010,
		BGM011,
		Max
	};
	/// <summary>
	/// Aliases whose values are eSERoot values, so playSE(eSE) can cast straight to eSERoot; OK
	/// casts to SE003 and plays the clip named "SE003".
	/// </summary>
	public enum eSE
	{
		OK				= (int)eSERoot.SE003,
		Cancel			= (int)eSERoot.SE002,
		Error			= (int)eSERoot.Invalid,
		Btl_Attack		= (int)eSERoot.SE019,
		Show_Window		= (int)eSERoot.SE004,
		Hidden_Window	= (int)eSERoot.SE005,
		/// <summary>
		/// Cast to eSERoot this is not a defined member, so ToString gives "-1", and playSE plays
		/// nothing unless a clip has that name.
		/// </summary>
		Invalid			= -1,
	};
	/// <summary>
	/// Member names are the SE clip names that the enum overloads look up; Invalid is 0, so
	/// eSE.Error resolves to the name "Invalid".
	/// </summary>
	public enum eSERoot {
		Invalid = 0,
		SE001,
		SE002,
		SE003,
		SE004,
		SE005,
		SE006,
		SE007,
		SE008,
		SE009,
		SE010,
		SE011,
		SE012,
		SE013,
		SE014,
		SE015,
		SE016,
		SE017,
		SE018,
		SE019,
		SE020,
		SE021,
		SE022,
		SE023,
		SE024,
		SE025,
		SE026,
		SE027,
		SE028,
		SE029,
		SE030,
		SE031,
		SE032,
		SE033,
		SE034,
		SE035,
		SE036,
		SE037,
		SE038,
		SE039,
		SE040,
		SE041,
		SE042,
		SE043,
		SE044,
		SE045,
		SE046,
		SE047,
		SE048,
		SE049,
		SE050,
		SE051,
		SE052,
		SE053,
		SE054,
		SE055,
		SE056,
		SE057,
		SE058,
		Max,
	};
	#endregion

	#region Const variables
	/// <summary>
	/// Two BGM sources let one fade out while the other starts.
	/// </summary>
	private const int BGM_SOURCE_NUM = 2;
	/// <summary>
	/// Size of the SE pool; when every source is busy, the next SE takes over the source that
	/// started longest ago.
	/// </summary>
	private const int SE_SOURCE_NUM = 10;
	/// <summary>
	/// Seconds for every BGM fade, both the fade-out in stopBGMCoroutine and setBGMVolumeFade.
	/// </summary>
	private const float BGM_FADE_TIME = 1.0f;
	#endregion

	#region Public
	/// <summary>
	/// Inspector lists; setupAllDictionary copies them into dictionaries keyed by each clip's name
	/// and skips entries that have no clip.
	/// </summary>
	public List<Data> bgm_clip;
	public List<Data> se_clip;
	#endregion

	#region Private
	Dictionary<string, Data> bgm_clip_inner;
	Dictionary<string, Data> se_clip_inner;

	private AudioSource[] bgm_audio = new AudioSource[BGM_SOURCE_NUM];
	private AudioSource[] se_audio = new AudioSource[SE_SOURCE_NUM];
	/// <summary>
	/// Parallel to se_audio: the Time.time at which each slot was last handed out, used to pick the
	/// oldest one when none is idle.
	/// </summary>
	private float[] se_start_time = new float[SE_SOURCE_NUM];
	/// <summary>
	/// Which of the two BGM sources is current; stopBGM advances it.
	/// </summary>
	private int bgm_audio_index = 0;
	/// <summary>
	/// Per-source handle of a running fade-out, kept so playBGM can cancel it before it reuses that
	/// source.
	/// </summary>
	private Coroutine[] bgm_fade_coroutine = new Coroutine[BGM_SOURCE_NUM];
	private static Sound instance;
	#endregion

	#region Serialized variables
	[SerializeField]
	public float SEMasterVolume = 1.0f;
	[SerializeField]
	public float BGMMasterVolume = 1.0f;
	#endregion

	#region 定数.
	/** デフォ */
	public static float BGM_VOLUME_DEFAULT = 1.0f;
	/** バトル→VS用に下げる */
	public static float BGM_VOLUME_BATTLE_TO_VS = 0.3f;
	/** バトル終了→リザルト */
	public static float BGM_VOLUME_BATTLEEND_TO_RESULT = 0.3f;
	/** 召喚専用 */
	public static float BGM_VOLUME_SUMMON = 0.3f;

	#endregion
	
	public string LastPlayingBGM { get; private set; }

	/// <summary>スタティックインスタンスを参照する</summary>
	public static Sound Instance
	{
		get{return instance;}
	}
    /// <summary>
    /// Asset bundle ids that loadSkillSE and unloadSkillSE scan for skill SE packs.
    /// </summary>
    private const int SE_PACK_START_ID = 80000;
    private const int SE_PACK_END_ID = 80099;

	// ------------------------------------------------
	// MonoBehavior methods
	// ------------------------------------------------

	void Awake()
	{
		// Clamped only here; the setters store whatever value they are given.
		SEMasterVolume = Mathf.Clamp01( SEMasterVolume);
		BGMMasterVolume = Mathf.Clamp01(BGMMasterVolume);
		// Runs before the duplicate check, so a second instance also builds its dictionaries
		// before it removes itself.
		setupAllDictionary();

		//  既に存在チェック
		if(instance == null) {
			instance = this;
		} else {
			// Destroy(this) removes only this component and leaves its GameObject in place.
			Destroy(this);
			return;
		}

		//--------------------------------------------
		// 1st  : 初期化
		// 2nd  : BGMとSEの生成
		//--------------------------------------------

		// BGM & SE
		for( int i = 0; i < bgm_audio.Length; ++i)
		{
			// The sources are added to this GameObject, so they share its lifetime and position.
			bgm_audio[i] = gameObject.AddComponent<AudioSource>();
		}
		for( int i = 0; i < se_audio.Length; ++i)
		{
			se_audio[i] = gameObject.AddComponent<AudioSource>();
			se_audio[i].playOnAwake = false;
		}
	}

	void Start() {
	}

	void OnApplicationQuit() {
	}

	// Dictionary作成.
	public void setupAllDictionary() {
		// Rebuilds both dictionaries from the lists, dropping entries added only through
		// addSEDictionary or addBGMDictionary; Dictionary.Add throws if two entries share a clip
		// name.
		se_clip_inner = new Dictionary<string, Sound.Data>();
		foreach( Sound.Data d in se_clip)
		{
			if (d.clip == null) {
				continue;
			}
			se_clip_inner.Add( d.clip.name, d);
		}
		bgm_clip_inner = new Dictionary<string, Sound.Data>();
		foreach( Sound.Data d in bgm_clip)
		{
			if (d.clip == null) {
				continue;
			}
			bgm_clip_inner.Add( d.clip.name, d);
		}
	}
	public void addSEDictionary(string key, Data value) {
		addDictionary(ref se_clip_inner, key, value);
	}
	public void addBGMDictionary(string key, Data value) {
		addDictionary(ref bgm_clip_inner, key, value);
	}
	/// <summary>
	/// Creates the dictionary through ref when it is null; for a key that already exists the first
	/// registration is kept and value is ignored.
	/// </summary>
	private void addDictionary(ref Dictionary<string, Data> dict, string key, Data value) {
		if (dict == null) {
			dict = new Dictionary<string, Data>();
		}
		if(!dict.ContainsKey(key)) {
			dict.Add(key, value);
		}
	}

	public void removeBGMDictionary(string key) {
		removeDictionary(ref bgm_clip_inner, key);
	}

	public void removeSEDictionary(string key) {
		removeDictionary(ref se_clip_inner, key);
	}
	/// <summary>
	/// A null dictionary or an absent key is a no-op.
	/// </summary>
	private void removeDictionary(ref Dictionary<string, Data> dict, string key) {
		if (dict == null) {
			return;
		}

		if (dict.ContainsKey(key)) {
			dict.Remove(key);
		}
	}

	void Update() {
		// Reapplies the volume only on frames where the master changed, as BGMMasterVolume times
		// the Data volume of LastPlayingBGM; SE volumes are set only when an SE starts, so a new
		// SE master volume affects later SEs only.
		if(prev_master_bgm_vol_!=BGMMasterVolume){
			if(isPlayingBGM()){
				bgm_audio[bgm_audio_index].volume = BGMMasterVolume*bgm_clip_inner[LastPlayingBGM].volume;
			}
		}
		prev_master_bgm_vol_=BGMMasterVolume;
	}

	/// <summary>
	/// Takes effect on the current BGM at the next Update.
	/// </summary>
	public void setBGMMasterVolume( float volume){
		this.BGMMasterVolume = volume;
	}
	public void setSEMasterVolume( float volume){
		this.SEMasterVolume = volume;
	}
	
	// いじくってないセットを探す
	private AudioSource getUnusedAudioSourceSE()
	{
		// Returns the first idle source, otherwise the one started earliest, and in both cases
		// stamps its slot with the current time.
		AudioSource[] audios = se_audio;
		
		AudioSource ret = null;
		
		if( ret == null)
		{
			for( int i = 0; i < audios.Length; ++i)
			{
				//  未設定状態
				if(!audios[i].isPlaying ){
					ret = audios[i];
					
					se_start_time[i] = Time.time;
					break;
				}
			}
		}
		if( ret == null)
		{
			// Only start times strictly below now count, so if every slot was stamped this frame
			// the index stays 0; with times [3.0, 1.5, 2.0, ...] slot 1 is taken.
			float min = Time.time;
			int index = 0;
			for( int i = 0; i < audios.Length; ++i)
			{
				if( se_start_time[i] < min)
				{
					min = se_start_time[i];
					index = i;
				}
			}
			ret = audios[index];
			se_start_time[index] = Time.time;
		}
		return ret;
	}

	// --------------------------------------------------
	// SE関連
	// --------------------------------------------------
	public void playSEIndex(int idx, bool bLoop) {
		// idx is a position in the SE dictionary, so it must lie between 0 and Count minus 1.
		if (se_clip_inner.Count <= idx || idx < 0) {
			return;
		}

		var d_data = getSEIndex(idx);
		if (d_data == null) {
			return;
		}

		playSEInner(d_data, bLoop);
	}
	public Data getSEIndex (int idx) {
		// Walks the keys in enumeration order and returns the entry at position idx, or null if
		// idx is past the end.
		int cnt = 0;
		foreach (string name in se_clip_inner.Keys) {
			if (cnt == idx) {
				return se_clip_inner[name];
			}
			cnt++;
		}
		return null;
	}

	public void playSE( string name, bool bLoop)
	{
		// A name with no registered entry is ignored silently.
		if(!se_clip_inner.ContainsKey(name)){
			return;
		}
		
		Data d_data = null;
		if(!se_clip_inner.TryGetValue( name, out d_data)){
			return;
		}

		playSEInner(d_data, bLoop);
	}

	public void stopSE( string name) {
		if(!se_clip_inner.ContainsKey(name)){
			return;
		}
		
		Data d_data = null;
		if(!se_clip_inner.TryGetValue( name, out d_data)){
			return;
		}

		// Stops every pool source that is playing this clip and clears its clip, so
		// isPlayingSE(name) no longer matches it.
		AudioClip clip_se = d_data.clip;

		for(int i = 0; i < se_audio.Length; ++i)
		{
			AudioSource audio = se_audio[i];
			if(audio.isPlaying &&
				audio.clip == clip_se)
			{
				audio.Stop();
				audio.clip = null;
			}
		}
	}

	/// <summary>
	/// Stops all playing SE sources, looping ones included, and clears their clips.
	/// </summary>
	public void stopSE()
	{
		for( int i = 0; i < se_audio.Length; ++i)
		{
			AudioSource audio = se_audio[i];
			if(audio.isPlaying)
			{
				audio.Stop();
				audio.clip = null;
			}
		}
	}

	// --------------------------------------------------
	// BGM関連
	// --------------------------------------------------
	/// <summary>BGMの再生（音量はフェードインなし）</summary>
	/// <return>return float 再生時間</return>
	public float playBGM( string name, bool bLoop)
	{
		// A volume factor of 1 means the Data volume times BGMMasterVolume.
		return playBGM( name, bLoop, 1.0F);
	}

	public float playBGM( string name, bool bLoop, float volume)
	{
		// If music is playing, this starts its fade-out and moves bgm_audio_index, so the source
		// chosen below is the other one.
		stopBGM();
		
		Data d_data = null;
		if(!bgm_clip_inner.TryGetValue( name, out d_data)){
			return 0.0F;
		}

		LastPlayingBGM = name;
		// 次に再生すべきソースを選出
		AudioSource source = bgm_audio[ bgm_audio_index];
		// This source may still have a fade-out pending from an earlier stopBGM; without
		// cancelling it, the coroutine would null the clip and stop the new track once
		// BGM_FADE_TIME passes.
		if (bgm_fade_coroutine[ bgm_audio_index] != null) {
			StopCoroutine( bgm_fade_coroutine[ bgm_audio_index]);
			bgm_fade_coroutine[ bgm_audio_index] = null;
		}
		// Also stops that fade's named iTween so it does not keep lowering the volume set below.
		iTween.StopByName( gameObject, "BGMFade" + source.GetInstanceID());
		source.time = 0.0f;
		
		// データ登録
		source.clip = d_data.clip;
		// Example: a Data volume of 0.8, a master of 0.5 and a volume of 1 give 0.4.
		source.volume = getBGMVolume(name, volume);
		source.loop = bLoop;
	
		//音楽の再生
		source.Play();
		
		// The length in seconds of the whole clip, not of the remaining play time.
		return source.clip.length;		
	}

	/// <summary>
	/// Returns -1 for an unknown name, which setBGMVolume and setBGMVolumeFade treat as do nothing.
	/// </summary>
	public float getBGMVolume( string name, float volume)
	{
		Data d_data = null;
		if(!bgm_clip_inner.TryGetValue( name, out d_data)){
			return -1.0f;
		}

		return d_data.volume * BGMMasterVolume * volume;
	}

	/// <summary>
	/// Coroutine that tweens the current BGM source to the computed volume and yields for
	/// BGM_FADE_TIME, so a caller can yield on it to wait for the fade.
	/// </summary>
	public IEnumerator setBGMVolumeFade( string name, float volume)
	{
		float v = getBGMVolume( name, volume);
		if(v < 0.0f) {
			yield break;
		}

		iTween.AudioTo( gameObject, iTween.Hash( "audiosource", bgm_audio[ bgm_audio_index], "volume", v, "time", BGM_FADE_TIME));
		yield return new WaitForSeconds(BGM_FADE_TIME);
		
	}
	
	public void setBGMVolume( string bgm_name, float volume)
	{
		float v = getBGMVolume(bgm_name, volume);
		if(v < 0.0f){
			return;
		}

		bgm_audio[bgm_audio_index].volume = v;
	}

	public AudioClip getPlayBGM() {
		return bgm_audio[bgm_audio_index].clip;
	}

	/// <summary>
	/// Play after Pause resumes the current source from the paused position.
	/// </summary>
	public void pauseBGM( bool b_pause) {
		if(b_pause) {
			bgm_audio[bgm_audio_index].Pause();
		}else{
			bgm_audio[bgm_audio_index].Play();
		}
	}

	/// <summary>
	/// Does nothing when the current source has no clip.
	/// </summary>
	public void stopBGM() {
		if(isPlayingBGM()) {
			
			// 次に再生すべきソースを選出
			bgm_fade_coroutine[ bgm_audio_index] = StartCoroutine( stopBGMCoroutine( bgm_audio[ bgm_audio_index]));
			// With two sources the index alternates 0, 1, 0. A source handed to stopBGMCoroutine
			// is stopped and its clip cleared once BGM_FADE_TIME has passed, unless playBGM
			// starts on it first, which cancels the fade.
			bgm_audio_index = ( bgm_audio_index + 1) % bgm_audio.Length;
		}
	}
	/// <summary>
	/// The tween name includes the source's instance id so that playBGM can stop exactly this
	/// source's fade.
	/// </summary>
	IEnumerator stopBGMCoroutine(AudioSource source)
	{
		iTween.AudioTo(gameObject, iTween.Hash("name", "BGMFade" + source.GetInstanceID(), "audiosource", source, "volume", 0, "time", BGM_FADE_TIME));
		yield return new WaitForSeconds(BGM_FADE_TIME);
		// Clearing the clip after the fade is what makes isPlayingBGM false for this source.
		source.clip = null;
		source.Stop();

	}

	/// <summary>BGM再生位置取得</summary>
	public float timeBGM() {
		return bgm_audio[bgm_audio_index].time;
	}

	/// <summary>BGM再生位置設定</summary>
	public void setBGMTime( float time) {
		bgm_audio[bgm_audio_index].time = time;
	}

	// --------------------------------------------------
	// 再生状態取得
	// --------------------------------------------------
	
	/// <summary>SEの再生状態の取得</summary>
	/// <return>if 1つ以上のSEが再生中->true, それ以外->false</return>
	public bool isPlayingSE()
	{
		for( int i = 0; i < se_audio.Length; ++i)
		{
			if( se_audio[i].isPlaying) {
				return true;
			}
		}
		return false;
	}

	public bool isPlayingSE( string name) {
		
		// name must be registered, because the indexer throws for an unknown key.
		AudioClip clip_se = se_clip_inner[name].clip;

		AudioSource audio;
		
		for( int i = 0; i < se_audio.Length; ++i)
		{
			audio = se_audio[i];
			if((audio.clip == clip_se) && audio.isPlaying) {
				return true;
			}
		}
		
		return false;
	}

	public bool isPlayingBGM() {
		// Counts as playing whenever the current source has a clip, so a paused track still
		// reports true.
		AudioClip clip_bgm = bgm_audio[bgm_audio_index].clip;
		if (clip_bgm != null) {
			return true;
		}
		return false;
	}
	public bool isPlayingBGM( string name) {
		AudioClip clip_bgm = getPlayBGM();
		if (clip_bgm == null) {
			return false;
		}
		// Compares the clip's own name, not the dictionary key, so it matches only when the two
		// are the same, as they are for entries from bgm_clip.
		return (clip_bgm.name == name);
	}
	
	/// <summary>
	/// Stops the source first, because getUnusedAudioSourceSE may hand back a source that is still
	/// playing an older SE.
	/// </summary>
	private void playSEInner(Data dat, bool bLoop){
		AudioSource audio = getUnusedAudioSourceSE();
		
		if(audio == null) {
			return;
		}
		
		//--------------------
		// 情報を設定して再生
		//--------------------
		audio.Stop();
		
		audio.clip = dat.clip;
		audio.loop = bLoop;
		audio.volume = SEMasterVolume * dat.volume;
		audio.Play();
	}

	/// <summary>
	/// BGM state saved across an app pause; a BGMAudioIndex of -1 means there is nothing to resume.
	/// </summary>
	private class PauseData {
		public float BGMTime;
		public int BGMAudioIndex = -1;
	}
	PauseData pause_data = new PauseData();
	/// <summary>
	/// The last master volume Update saw; it starts at 1.
	/// </summary>
	float prev_master_bgm_vol_ = 1.0f;
	private void OnApplicationPause(bool pause) {
		if (pause) {
			AudioClip clip = getPlayBGM();

			this.pause_data.BGMAudioIndex = -1;
			if (clip != null) {
				this.pause_data.BGMAudioIndex = bgm_audio_index;
				// The time is read before Stop, which rewinds the source.
				this.pause_data.BGMTime = this.bgm_audio[this.pause_data.BGMAudioIndex].time;
				this.bgm_audio[this.pause_data.BGMAudioIndex].Stop();

				// この中で音を止めたり削除したりしても内部データは解放されないので
				// 音楽が作る内部データをメモリから解放するにはGC処理を自分で実行しよう
				Libs.LightGC();
			}
		}
		else {
			if (this.pause_data.BGMAudioIndex != -1) {
				this.bgm_audio[this.pause_data.BGMAudioIndex].time = this.pause_data.BGMTime;
				// Resumes on the same source at the saved position.
				this.bgm_audio[this.pause_data.BGMAudioIndex].Play();
				this.pause_data.BGMAudioIndex = -1;
			}
		}
	}
	/// <summary>スキル番号渡して名前を取得</summary>
	public static string getSkillSEName(int se_id) {
		// se_id is zero-padded to four digits, so 12 gives "SKILL_SE0012".
		return "SKILL_SE" + se_id.ToString("0000");
	}

	public IEnumerator loadSkillSE(List<int> skill_list) {
		if (skill_list == null) {
			yield break;
		}

		// Tries each id from SE_PACK_START_ID up to but not including SE_PACK_END_ID, and loads
		// only those whose bundle exists.
		for (int ast_id = SE_PACK_START_ID; ast_id < SE_PACK_END_ID; ast_id++) {
			string path = ResourcesPath.ASB.AssetBundle((int)ast_id);

			if (ResourceManager.isExistsAssetBundle(path)) {

				// Waits for the pack to finish loading before its assets are read.
				yield return StartCoroutine(GP.Instance.loadingStreamAssets((int)ast_id, typeof(AudioClip)));

				StreamAsset ast = GP.Instance.getStreamAsset((int)ast_id);
				if (ast == null) {
					continue;
				}

				// Each skill id whose clip is in this pack is appended to se_clip and registered
				// under its SKILL_SE name, so playSE(name) can play it.
				foreach (int se_id in skill_list) {
					string se_name = getSkillSEName(se_id);

					AudioClip audio_clip = ast.get(se_name) as AudioClip;

					if (audio_clip == null) {
						continue;
					}

					Data new_data = new Data();

					new_data.clip = audio_clip;
					new_data.volume = 1.0f;

					// リストと辞書に登録しておいて再生する仕様にしよう
					se_clip.Add(new_data);

					addSEDictionary(se_name, new_data);
				}
			}
		}

	}

	/// <summary>
	/// Unloads every pack in the id range, then removes the listed skill names from the SE
	/// dictionary.
	/// </summary>
	public IEnumerator unloadSkillSE(List<int> skill_list) {
		for (int ast_id = SE_PACK_START_ID; ast_id < SE_PACK_END_ID; ast_id++) {
			// アンロードすると共に外部登録したSE辞書を解除
			yield return StartCoroutine(GP.Instance.clearStreamAsset((int)ast_id));
		}

		if (skill_list != null) {
			foreach (int se_id in skill_list) {
				string se_name = getSkillSEName(se_id);
				removeSEDictionary(se_name);
			}
		}
	}


	// ここからはEnum版です

	// --------------------------------------------------
	// SE関連
	// --------------------------------------------------
	public void playSE(eSE num)
	{
		// eSE values are eSERoot values, so the cast picks the aliased SE; this overload always
		// plays without looping.
		Sound.eSERoot se = (Sound.eSERoot)num;
		playSE( se, false );
	}
	public void playSE(eSERoot num)
	{
		playSE(num, false);
	}
	/// <summary>loopするSEを鳴すとき用</summary>
	public void playLoopSE(eSERoot num) {
		playSE(num, true);
	}
	public void playSE(eSERoot num, bool bLoop)
	{
		// The enum member name is the dictionary key.
		playSE( num.ToString() , bLoop );
	}

	/// <summary>SEの再生状態の取得</summary>
	/// <return>if 1つ以上のSEが再生中->true, それ以外->false</return>
	public bool isPlayingSE(eSERoot num)
	{
		return isPlayingSE( num.ToString() );
	}
	public void stopSE(eSERoot se) {
		stopSE (se.ToString());
	}

	// --------------------------------------------------
	// BGM関連
	// --------------------------------------------------
	/// <summary>BGMの再生（音量はフェードインなし）</summary>
	/// <return>return float 再生時間</return>
	public float playBGM(eBGMRoot num, bool b_loop)
	{
		return playBGM( num.ToString(), b_loop, 1.0F);
	}

	public float playBGM(eBGMRoot num, bool b_loop, float volume)
	{
		return playBGM( num.ToString(), b_loop, volume);
	}

	public Data getBGMData( eBGMRoot bgm) {
		if (bgm_clip == null) {
			return null;
		}

		// Returns null for a negative value or one past the end of bgm_clip; the list position,
		// not the clip name, decides which entry comes back.
		if ((int)bgm >= (int)bgm_clip.Count || bgm < 0 ) {
			return null;
		}
		return bgm_clip[(int)bgm];
	}

	public bool isPlayingBGM(eBGMRoot bgm) {
		return isPlayingBGM( bgm.ToString());
	}
}
