/*
 * Turns raw message text from Message into MessageData and caches it by message ID. decode splits
 * the text into drawMsgData, the characters to show, and ctrlCodeObjs, the bracketed control codes
 * keyed by their start index in the raw text. allCharaNum keeps the raw length so that playback
 * can walk raw positions. updateUserCode runs at fetch time on a copy: it restores the stored
 * original, replaces user and color codes with text inserted into drawMsgData, and shifts the
 * remaining codes by the length gained.
 */
using System.Collections.Generic;
using UnityEngine;

public class MessageStore
{
	Dictionary<int,MessageSystem.MessageData> cacheMessage_ = null;

	public MessageStore()
	{	cacheMessage_ = new Dictionary<int, MessageSystem.MessageData>();	}
	~MessageStore()
	{	cacheMessage_ = null;		}

	/// <summary>
	/// メッセージデータの読み込み.
	/// </summary>
	public bool loadMessage(int msgID ,Message.eMessageResource messageType = Message.eMessageResource.MAX)
	{
		// すでに読み込んだ情報は使いまわしを行う.
		MessageSystem.MessageData outData_ = null;
		// A cached ID counts as loaded whatever messageType is given.
		if (cacheMessage_.TryGetValue(msgID, out outData_) == true)
		{	return true;	}

		// メッセージデータ取得.
		string decode_message = null;
		// MAX means no resource was named, so all resources are searched in order.
		if (messageType == Message.eMessageResource.MAX)
		{	decode_message = Message.getMessage(msgID);	}
		else
		{	decode_message = Message.getMessage(msgID,(int)messageType);	}
		if (decode_message == null)
		{	return false;	}
		else if(decode_message == Message.INVALID_MSG)
		{	return false;	}

		// メッセージ見解析.
		MessageSystem.MessageData newData = new MessageSystem.MessageData();
		if (this.decode(ref newData,ref decode_message) == false)
		{	return false;	}

		// 上で初期化しているとエラーが発生したのでここに入力.
		newData.allCharaNum = decode_message.Length;
		// orgData now points at the cached object itself, which is the state updateUserCode
		// restores from.
		newData.saveOrgData();
		cacheMessage_.Add(msgID,newData);

		return true;
	}

	/// <summary>
	/// メッセージを破棄する.
	/// </summary>
	/// <returns><c>true</c>, メッセージはキャッシュにあり破棄した, <c>false</c> メッセージがキャッシュなしで何もしない.</returns>
	/// <param name="msgID">メッセージID.</param>
	public bool unloadMessage(int msgID)
	{
		MessageSystem.MessageData outData_ = null;
		if (cacheMessage_.TryGetValue(msgID, out outData_) == true)
		{
			cacheMessage_.Remove(msgID);
			return true;
		}
		return false;
	}

	/// <summary>
	/// すべてのメッセージ情報の破棄.
	/// </summary>
	public void unloadMessageAll()
	{	cacheMessage_.Clear() ;		}

	/// <summary>
	/// メッセージ情報の取得.
	/// </summary>
	/// <returns><c>true</c>, メッセージ情報を取得, <c>false</c> 読み込んでいない ないものを取得しようとした.</returns>
	/// <param name="msgID">Message I.</param>
	public bool getMessage(int msgID ,out MessageSystem.MessageData message)
	{
		// 情報の取得.
		if (cacheMessage_.TryGetValue(msgID, out message) == true)
		{	return true;	}

		// 情報が見つからなければ一度読み込み.
		if (loadMessage(msgID) == true)
		{	return cacheMessage_.TryGetValue(msgID, out message);	}
		// Returns false when loading fails, leaving message null.
		return false;
	}

	/// <summary>
	/// ユーザーコードの変換処理.
	/// </summary>
	/// <param name="updateData">Update data.</param>
	public static void updateUserCode(ref MessageSystem.MessageData updateData)
	{
		if (updateData == null)
		{	return;	}

		// A message without codes has nothing to expand or shift and is left untouched.
		if (updateData.ctrlCodeObjs.Count <= 0)
		{	return;	}

		// Restores the unexpanded text and codes, so data that was expanded before starts again
		// from the original and gets no tags inserted twice.
		if (updateData.orgData != null)
		{	updateData.copy(updateData.orgData);	}

		// boostIndex is the drawMsgData position matching raw index i, and dataNumUp is the total
		// length added so far. Kept codes collect in atoDic under shifted keys and are added back
		// only after the loop, so the loop never meets them again.
		int boostIndex = 0;
		int dataNumUp = 0;
		Dictionary<int, MessageSystem.CtrlCodeObj> atoDic = new Dictionary<int, MessageSystem.CtrlCodeObj>();
		for(int i=0;i<updateData.allCharaNum;i++)
		{
			MessageSystem.CtrlCodeObj ctrl;
			if (updateData.ctrlCodeObjs.TryGetValue(i, out ctrl))
			{
				string changeText = string.Empty;

				switch(ctrl.type)
				{
				case MessageSystem.eCtrlCode.UserCode:
                    int msg_id = 0;
                    // A value that is not an integer looks up ID 0.
                    int.TryParse(ctrl.userCodeValue, out msg_id);
                    changeText = UserCtrlCodeStore.Instance.getUserCtrlCode(msg_id);
					break;
				case MessageSystem.eCtrlCode.ColorChange:
					{
						// Codes outside 0 to 7 get the same tag as 0.
						int colorCode = (int)ctrl.value;
						changeText = createColorTag(colorCode);
					}
					break;
				}

				// A code with no replacement text, which includes every type other than UserCode
				// and ColorChange, is kept and re-keyed by the growth so far. If two codes land on
				// one key, the first is kept.
				if (changeText == string.Empty)
				{
					updateData.ctrlCodeObjs.Remove(i);
					int atoIndex = i + dataNumUp;
					MessageSystem.CtrlCodeObj addClass;
					if (atoDic.TryGetValue(atoIndex, out addClass) == false)
					{	atoDic.Add(atoIndex,ctrl);	}
				}
				else
				{
					// For raw "A[C0]B", drawMsgData is "AB" and allCharaNum is 6. At i=1 the
					// 8-character tag goes in at boostIndex 1, giving "A[ffffff]B", and dataNumUp
					// grows by 8-4=4. allCharaNum ends at 10, which plays as 'A', the tag in one
					// step, then 'B'.
					updateData.drawMsgData = updateData.drawMsgData.Insert(boostIndex, changeText);
					int atoNum = changeText.Length - ctrl.skipCharaNum;
					boostIndex += changeText.Length;
					dataNumUp += atoNum;
					updateData.ctrlCodeObjs.Remove(i);
				}

				// Together with the loop increment, this moves i past the whole code.
				i += (ctrl.skipCharaNum - 1);	// skipCharaNumは、＋１なので-1
			}
			else
			{	boostIndex += 1;	}
		}
	
		foreach(KeyValuePair<int,MessageSystem.CtrlCodeObj> plus_ctrl in atoDic)
		{	updateData.ctrlCodeObjs.Add(plus_ctrl.Key,plus_ctrl.Value);	}
		updateData.allCharaNum += dataNumUp;
	}
	
	/// <summary>
	/// コードを元に色情報タグを作成する.
	/// </summary>
	/// <returns>The color tag.</returns>
	/// <param name="color_code">Color_code.</param>
	public static string createColorTag(int color_code)
	{
		switch(color_code)
		{
		case 0:
			return "[ffffff]";
		case 1:
			return "[dc143c]";
		case 2:
			return "[00ff00]";
		case 3:
			return "[ffff00]";
		case 4:
			return "[000000]";
		case 5:
			return "[0000ff]";
		case 6:
			return "[7f7f7f]";
		case 7:
			return "[800080]";
		}
		return "[ffffff]";
	}

	/// <summary>
	/// 最終呼び出し処理.
	/// </summary>
	/// <returns>The message decode.</returns>
	/// <param name="out_data">Out_data.</param>
	/// <param name="decode_message">Decode_message.</param>
	public bool messageDecode(ref MessageSystem.MessageData out_data, ref string decode_message)
	{
		// メッセージ見解析.
		if (this.decode(ref out_data,ref decode_message) == false)
		{	return false;	}
		
		// 上で初期化しているとエラーが発生したのでここに入力.
		out_data.allCharaNum = decode_message.Length;
		// Same parse as loadMessage, but the result goes back to the caller without being cached,
		// and its orgData points at out_data itself.
		out_data.saveOrgData();
		
		return true;
	}

	/// <summary>
	/// メッセージコード解析.
	/// </summary>
	/// <param name="outData">Out data.</param>
	/// <param name="orgMsg">Org message.</param>
	private	bool decode(ref MessageSystem.MessageData outData,ref string orgMsg)
	{
		int drawIndex = 0;
		int charaCount = 0;
		int allMessageNum = orgMsg.Length;
		while(drawIndex < allMessageNum)
		{
			// For "AB[N]C", 'A' and 'B' go to drawMsgData, the code at index 2 becomes NewLine
			// with value 0 and skipCharaNum 3, and then 'C' follows, so drawMsgData ends as "ABC".
			if (orgMsg[drawIndex] == '[')
			{
				int startIndex = drawIndex;
				drawIndex++;
				// The character after the letter is read so that CA and FA can be told apart from
				// C and F; for those two codes drawIndex is moved onto the 'A'.
				MessageSystem.eCtrlCode ctrl = this.convCtrlCode(orgMsg[drawIndex],orgMsg[drawIndex+1] ,ref drawIndex);
				if (ctrl == MessageSystem.eCtrlCode.Invalid)
				{	continue;	}
				drawIndex++;
				MessageSystem.CtrlCodeObj cObj = new MessageSystem.CtrlCodeObj();
				cObj.type = ctrl;
				string ctrlValue = this.decodeCtrlValue(ref orgMsg, ref drawIndex);
				if(ctrl == MessageSystem.eCtrlCode.UserCode)
				{	cObj.userCodeValue = ctrlValue;	}
				else
				{	cObj.value = float.Parse(ctrlValue);	}
				// The count covers the whole code from '[' through ']': "[W0.5]" gives 6 and
				// "[CA3]" gives 5.
				cObj.skipCharaNum = drawIndex - startIndex;
				outData.ctrlCodeObjs.Add(startIndex,cObj);
				charaCount++;
			}
			else
			{
				outData.drawMsgData += orgMsg[drawIndex];
				drawIndex++;
				charaCount++;
			}
		}
		return true;
	}

	MessageSystem.eCtrlCode convCtrlCode(char code,char code2, ref int decodeIndex)
	{
		if (code == 'N')
		{	return MessageSystem.eCtrlCode.NewLine;	}
		else if(code == '%')
		{	return MessageSystem.eCtrlCode.UserCode;	}
		else if (code == 'B')
		{	return MessageSystem.eCtrlCode.Clear;		}
		else if (code == 'P')
		{	return MessageSystem.eCtrlCode.NewPage;		}
		else if (code == 'W')
		{	return MessageSystem.eCtrlCode.Wait;		}
		else if (code == 'I')
		{	return MessageSystem.eCtrlCode.InputWait;	}
		else if (code == 'D')
		{	return MessageSystem.eCtrlCode.DrawMode;	}
		else if (code == 'C')
		{
			if (code2 == 'A')
			{
				decodeIndex++;	/*飛ばしフォーマット分進める.*/
				return MessageSystem.eCtrlCode.CharaChange;	
			}
			return MessageSystem.eCtrlCode.ColorChange;	
		}
		else if (code == 'F' && code2 == 'A') 
		{
			decodeIndex++;	/*飛ばしフォーマット分進める.*/
			return MessageSystem.eCtrlCode.FaceChange;	
		}
		return MessageSystem.eCtrlCode.Invalid;
	}

	string decodeCtrlValue(ref string orgMsg, ref int decodeIndex)
	{
		string ctrlValue = "0";
		int endCharaNum = orgMsg.Length;
		int startIndex = decodeIndex;
		// Stops at the first ']' or at the end of the text; in either case the index ends one
		// position past it.
		while(decodeIndex < endCharaNum && orgMsg[decodeIndex].ToString() != "]")
		{	decodeIndex++;	}
		int valueNum = (decodeIndex - startIndex);
		if (valueNum > 0)
		{	ctrlValue = orgMsg.Substring(startIndex,valueNum);	}
		decodeIndex++;
		return ctrlValue;
	}
}
