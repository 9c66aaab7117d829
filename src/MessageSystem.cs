using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// 会話表示システム.
/// </summary>
public class MessageSystem 
	: MonoBehaviour
{
	private static MessageSystem g_Inst;

	public static string MessageSystemPath = string.Empty ;
	public static MessageSystem Instance
	{
		get
		{
			if(g_Inst == null)
			{
				// An existing instance in the scene wins over loading the prefab from
				// MessageSystemPath.
				g_Inst = GameObject.FindObjectOfType(typeof(MessageSystem)) as MessageSystem;
				if (g_Inst == null)
				{
					GameObject baseObject = Resources.Load(MessageSystemPath) as GameObject;
					// The component lives on a scene instance of the loaded prefab.
					GameObject instObject = GameObject.Instantiate(baseObject) as GameObject;
					g_Inst = instObject.GetComponent<MessageSystem>();
				}
				
				// Marks the found or loaded object to survive scene loads.
				DontDestroyOnLoad(g_Inst);
			}
			return g_Inst;
		}
	}


	/// <summary> 会話データ.  </summary>
	private static MessageStore store_ = null;

	/// <summary>	生成されたメッセージオブジェクト  </summary>
	private List<MessageObject> msgObjList_ = new List<MessageObject>();

	[System.SerializableAttribute]
	public class MessageData
	{
		public string drawMsgData = string.Empty;			/// 描画用テキスト.
		public Dictionary<int,CtrlCodeObj> ctrlCodeObjs;	/// 制御コード.
		public int allCharaNum;								/// 全体の文字数.
		public MessageData	orgData = null;					/// 元の情報.

		public MessageData()
		{
			drawMsgData = string.Empty;
			ctrlCodeObjs = new Dictionary<int, CtrlCodeObj>();
			allCharaNum = 0;
		}
		/// <summary>
		/// 元のデータを保存しておく.
		/// </summary>
		public void saveOrgData()
		{		orgData = this;		}
		
		/// <summary>
		/// データのコピー.
		/// </summary>
		/// <param name="src">Source.</param>
		public void copy( MessageData src )
		{
			drawMsgData = src.drawMsgData;
			// A new dictionary so updateUserCode can edit codes without touching the cached
			// original.
			ctrlCodeObjs = new Dictionary<int, CtrlCodeObj>( src.ctrlCodeObjs );
			allCharaNum = src.allCharaNum;
			orgData = src.orgData;
		}
	}

	public enum eDrawMode
	{
		ADV 	,	/// ゆっくり表示.
		All	,	/// 一気に表示.
	}

	public enum eCtrlCode
	{
		Invalid 	= 0,
		NewLine		,
		NewPage		,
		Clear		,
		Wait		,
		UserCode	,
		DrawMode	,
		InputWait	,
		ColorChange	,
		CharaChange	,
		FaceChange	,
	}

	/// <summary>
	/// 制御コード情報.
	/// </summary>
	public struct CtrlCodeObj
	{
		public eCtrlCode	type;
		public string	userCodeValue;
		public float	value;
		/// <summary>
		/// Raw characters from "[" to "]" inclusive.
		/// </summary>
		public int	skipCharaNum;
	}

	public float AllMsgSpeedFacter = 1.0f;
	public float AdvDrawSpeed = 0.025f;

	public delegate void MessageCB( MessageObject endMsgObj );//描画終了システム側に知らせるCB

	/// <summary>
	/// Awake処理.
	/// </summary>
	void Awake()
	{
		if (store_ == null)
		{	store_ = new MessageStore();	}
	}

    /// <summary>
    /// 破棄処理.
    /// </summary>
    void OnDestroy()
    {   store_ = null;  }

	/// <summary>
	/// メッセージの 事前読み込み処理.
	/// </summary>
	public void loadMessage(int msgID,Message.eMessageResource messageType)
	{
		store_.loadMessage(msgID,messageType);
	}
	
	/// <summary>
	/// メッセージの 事前読み込み処理.
	/// </summary>
	public void loadMessage(int msgID)
	{
		store_.loadMessage(msgID, Message.eMessageResource.MAX);
	}

	/// <summary>
	/// 読み込んだメッセージをすべて破棄する.
	/// </summary>
	public void unloadMessageAll()
	{
		if (store_ != null)
		{	store_.unloadMessageAll();	}
	}

	/// <summary>
	/// メッセージの  IDからMessageDataを取得する.
	/// </summary>
	/// <returns>Message data.</returns>
	/// <param name="msgID">Message ID.</param>
	public MessageData getMessage(int msgID)
	{
		if (store_ == null)
		{	store_ = new MessageStore();	}

		MessageData messageData = null;
		store_.getMessage(msgID, out messageData);
		// Null when the ID is not found in any resource.
		if (messageData == null)
		{	return null;	}

		MessageData outData = new MessageData();
		outData.copy(messageData);

		// User text and colours are substituted on each request, so user codes reflect their
		// current values.
		MessageStore.updateUserCode(ref outData);
		return outData;
	}

	/// <summary>
	/// メッセージ情報を破棄する.
	/// </summary>
	/// <param name="msgID">Message I.</param>
	public void unloadMessage(int msgID)
	{	store_.unloadMessage(msgID);	}


	/// <summary>
	/// メッセージオブジェクトの作成処理.
	/// </summary>
	public MessageObject createMessage()
	{
		GameObject newObject = new GameObject("MsgObject");
		MessageObject message = newObject.GetComponent<MessageObject>();
		if (message == null)
		{	message = newObject.AddComponent<MessageObject>();	}
		
		initObject(ref message);
		
		msgObjList_.Add(message);
		return message;		//初期化処理後のオブジェクトを返す.
	}

	/// <summary>
	/// メッセージオブジェクトの破棄.
	/// </summary>
	public void deleteMessage(ref MessageObject deleteObj)
	{
		if (msgObjList_.Remove(deleteObj))
		{	GameObject.Destroy(deleteObj.gameObject);	}
	}

	/// <summary>
	/// 表示スピードを変更する.
	/// </summary>
	/// <param name="speed">Speed.</param>
	public void setMessageSpeedFacter(float speed)
	{	AllMsgSpeedFacter = speed;	}

	/// <summary>
	/// 最終呼び出し処理.
	/// </summary>
	/// <param name="out_data">Out_data.</param>
	/// <param name="decode_message">Decode_message.</param>
	public void messageDecode(ref MessageData out_data, ref string decode_message)
	{
		// メッセージ見解析.
		if (store_ != null)
		{	store_.messageDecode(ref out_data,ref decode_message);	}
	}


	/// <summary>
	/// 初期化処理.
	/// </summary>
	private void initObject(ref MessageObject initObj)
	{
	}
}
