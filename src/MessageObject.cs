/*
 * Plays one message on the UILabel of its GameObject, revealing it one position at a time in a
 * coroutine. allCharaNum counts positions in the unparsed text. A position holding a control code
 * acts on that code and skips its length; any other position appends the next character of
 * drawMsgData, and a '[' in drawMsgData is copied through to the matching ']' in one step. Outside
 * code steers playback through the skip and pause flags, and is told of line, page, input,
 * character and face events and of the end through MessageCB callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 1つの会話の塊.
/// </summary>
public class MessageObject
	: MonoBehaviour
{
	private UILabel spriteText_ = null;
	private MessageSystem.MessageData msgData_ = null;

	private MessageSystem.MessageCB endCB_ = null;
	private MessageSystem.MessageCB inputWaitCB_ = null;
	private MessageSystem.MessageCB newLineCB_ = null;
	private MessageSystem.MessageCB newPageCB_ = null;
	private MessageSystem.MessageCB charaChangeCB_ = null;
    private MessageSystem.MessageCB faceChangeCB_ = null;

	private bool isPlay_ = false;
	private bool isSkip_ = false;
	private bool isPause_ = false;
	private string drawText_ = string.Empty;
	private List<string> prevMessageList_ = null;

	// Use this for initialization
	void Awake()
	{
		spriteText_ = this.GetComponent<UILabel>();
		prevMessageList_ = new List<string>();

		endCB_ = null;
		inputWaitCB_ = null;
		msgData_ = null;

		isSkip_ = false;
		isPlay_ = false;
		isPause_ = false;
	}

	/// <summary>
	/// メッセージオブジェクトの更新処理.
	/// </summary>
	public void setMessageData(MessageSystem.MessageData data)
	{
		// Ignored while playing, so the running coroutine keeps reading the same data.
		if (isPlay_)
		{	return;	}
		msgData_ = data;
	}
	/// <summary>
	/// メッセージオブジェクトの更新処理.
	/// </summary>
	public void setMessageData(int msgID)
	{
		MessageSystem.MessageData data = MessageSystem.Instance.getMessage(msgID);
		setMessageData(data);
	}
	/// <summary>
	/// 書式情報を解析せずにテキストをセットする.
	/// </summary>
	public void setMessageData(string msg)
	{
		MessageSystem.MessageData data = new MessageSystem.MessageData();
		// No control codes are parsed, so each character is one position; a '[' in msg is still
		// copied through to the next ']' in a single step during playback.
		data.allCharaNum = msg.Length;
		data.drawMsgData = msg;
		setMessageData(data);
	}

	/// <summary>
	/// 処理初期化.
	/// </summary>
	public void reset()
	{
		drawText_ = string.Empty;
		// Also empties the history that Clear codes restore from.
		prevMessageList_.Clear();
		updateDrawString();
	}

	/// <summary>
	/// メッセージ再生開始.
	/// </summary>
	public void play(MessageSystem.eDrawMode mode)
	{
		// Started by name so that StopCoroutine with the same name can stop it; a replay starts
		// from the first position and appends to the current drawText_ without resetting it.
		if (isPlay_)
		{	StopCoroutine("playInner");	}

		StartCoroutine("playInner",mode);
	}

	/// <summary>
	/// 再生中かチェック.
	/// </summary>
	/// <returns><c>true</c>, 再生中, <c>false</c> 再生していない.</returns>
	public bool isPlay()
	{	return isPlay_;	}

	/// <summary>
	/// 再生停止.
	/// </summary>
	public void stop()
	{
		if (isPlay_ == true)
		{
			// Neither calls the end callback nor records the text in the history.
			StopCoroutine("playInner");
			isPlay_ = false;
		}
	}

	/// <summary>
	/// スキップしてすべて描画するか.
	/// </summary>
	/// <param name="isSkip">If set to <c>true</c> is skip.</param>
	public void setSkipFlag(bool isSkip)
	{	isSkip_ = isSkip;	}

	/// <summary>
	/// ポーズフラグのセット.
	/// </summary>
	public void setPauseFlag(bool isPause)
	{	isPause_ = isPause;	}

	/// <summary>
	/// 現在表示テキスト情報を取得.
	/// </summary>
	/// <returns>The draw string.</returns>
	public string getDrawString()
	{	return drawText_;	}

	/// <summary>
	/// ポーズ中かどうか.
	/// </summary>
	/// <returns><c>true</c>, if pause was gotten, <c>false</c> otherwise.</returns>
	public bool getPause()
	{	return isPause_;	}

	/// <summary>
	/// 表示情報を反映.
	/// </summary>
	public void updateDrawString()
	{
		if (spriteText_ == null)
		{	return;	}

		spriteText_.text = drawText_;
	}

	/// <summary>
	/// 再生終了.
	/// </summary>
	public void setEndCB(MessageSystem.MessageCB endCB)
	{
		endCB_ = endCB;
	}

	/// <summary>
	/// 改行待ち処理.
	/// </summary>
	public void setInputWaitCB(MessageSystem.MessageCB inputWaitCB)
	{	inputWaitCB_ = inputWaitCB;		}

	/// <summary>
	/// 改行.
	/// </summary>
	public void setNewLineCB(MessageSystem.MessageCB newLineCB)
	{	newLineCB_ = newLineCB;	}

	/// <summary>
	/// ぺージ切り替え.
	/// </summary>
	public void setNewPageCB(MessageSystem.MessageCB newPageCB)
	{	newPageCB_ = newPageCB;	}
	
	/// <summary>
	/// CharaChange.
	/// </summary>
	public void setCharaChangeCB(MessageSystem.MessageCB CharaChangeCB)
	{	charaChangeCB_ = CharaChangeCB;	}

    /// <summary>
    /// FaceChange.
    /// </summary>
    public void setFaceChangeCB(MessageSystem.MessageCB faceChangeCB)
    { faceChangeCB_ = faceChangeCB; }

    /// <summary>
    /// フォントサイズ指定.
    /// </summary>
    public void setFontSize(float size)
	{	spriteText_.transform.localScale = new Vector3(size,size,1.0f);	}

	/// <summary>
	/// 復帰スペース量のセット.
	/// </summary>
	public void setNewLineSpace(float space)
	{
	}

	/// <summary>
	/// 表示セット.
	/// </summary>
	public void setShow(bool isShow)
	{
		if (spriteText_ != null)
		{	Libs.SetActive(spriteText_.gameObject, isShow);	}
	}

	/// <summary>
	/// 以前表示していた状態にテキストを書き換える.
	/// </summary>
	public void rollbackMessage()
	{
		string before = string.Empty;
		// The history gains one entry at the end of each completed playback, so a Clear code
		// restores the text shown when the last playback finished, or empty text when there is
		// none.
		if (prevMessageList_.Count > 0)
		{
			before = prevMessageList_[prevMessageList_.Count - 1];
			prevMessageList_.Remove(before);
		}
		// Only the field changes; the label shows it on the next updateDrawString call.
		drawText_  = before;
	}


	/// <summary>
	/// 再生処理.
	/// </summary>
	private IEnumerator playInner(MessageSystem.eDrawMode mode)
	{
		isPlay_ = true;

		if (msgData_ == null)
		{
			isPlay_ = false;
			yield break;
		}

		int nowDrawIndex = 0;
		// Both speeds are read once, so speed changes made during playback apply from the next
		// play. With values 1.0 and 0.025, ADV mode waits 0.025 s after each drawn character.
		float nowSpeedFacter = MessageSystem.Instance.AllMsgSpeedFacter;
		float advSpeed  = nowSpeedFacter * MessageSystem.Instance.AdvDrawSpeed;
		// 実際に1文字ずつ描画する処理.
		for (int i = 0; i < msgData_.allCharaNum; i++)
		{
			// ポーズ中の処理.
			while(this.isPause_)
			{	yield return null;	}

			MessageSystem.CtrlCodeObj ctrlCode = new MessageSystem.CtrlCodeObj();
			// 制御文字チェック.
			if (msgData_.ctrlCodeObjs.TryGetValue(i, out ctrlCode))
			{
				int optSkipCharNum = 0;
				switch(ctrlCode.type)
				{
				case MessageSystem.eCtrlCode.Clear:
					rollbackMessage();
					break;
				case MessageSystem.eCtrlCode.Wait:
					if (isSkip_ == false)
					{
						// Wait values are seconds scaled by the speed factor: [W0.5] at factor 2
						// waits 1 s. Skip mode drops the wait entirely.
						yield return new WaitForSeconds(ctrlCode.value * nowSpeedFacter);
					}
					break;
				case MessageSystem.eCtrlCode.InputWait:
					if (inputWaitCB_ != null)
					{
						// The callback is expected to set the pause flag, and playback holds here
						// until the flag is cleared; if the flag is never set, playback runs on at
						// once.
						inputWaitCB_(this);
						while(isPause_)
						{	yield return null;	}
					}
					break;
				case MessageSystem.eCtrlCode.NewLine:
					drawText_ += "\n";
					if (newLineCB_ != null)
					{	newLineCB_(this);	}
					break;
				case MessageSystem.eCtrlCode.NewPage:
					drawText_ = string.Empty;
					if (newPageCB_ != null)
					{	newPageCB_(this);	}
					break;
				case MessageSystem.eCtrlCode.CharaChange:
					if (charaChangeCB_ != null)
					{
						charaChangeCB_(this);
						while(isPause_)
						{	yield return null;	}
					}
					break;
                case MessageSystem.eCtrlCode.FaceChange:
                    if (faceChangeCB_ != null)
                    {
                        faceChangeCB_(this);
                        while (isPause_)
                        {
                            yield return null;
                        }
                    }
                    break;
                }
				// skipCharaNum spans the whole code, and the loop adds one more. For "AB[N]C" the
				// code at position 2 has skipCharaNum 3, so i becomes 4 and then 5, and 'C' is
				// drawn next. continue also skips the ADV delay, so codes take no per-character
				// time.
				i += (ctrlCode.skipCharaNum + optSkipCharNum) - 1;
				continue;
			}
			else // 描画文字.
			{
				// 書式情報開始.
				if (nowDrawIndex < msgData_.drawMsgData.Length)
				{
					// A format tag, such as a color tag inserted by updateUserCode, is copied
					// whole. For "[ffffff]" the inner loop copies 8 characters and adds 8 to i,
					// and i-- plus the loop increment leave i 8 past its start, which matches the
					// 8 positions that updateUserCode added. The tag gets no label update and no
					// delay.
					if (msgData_.drawMsgData[nowDrawIndex] == '[')
					{
						while(nowDrawIndex < msgData_.drawMsgData.Length)
						{
							i++;
							if (msgData_.drawMsgData[nowDrawIndex] == ']')
							{
								if (nowDrawIndex < msgData_.drawMsgData.Length)
								{	drawText_ += msgData_.drawMsgData[nowDrawIndex++];	 }
								break;
							}
							else
							{
								if (nowDrawIndex < msgData_.drawMsgData.Length)
								{	drawText_ += msgData_.drawMsgData[nowDrawIndex++];	 }
							}
						}
						i--;
						continue;
					}
				}

				if (nowDrawIndex < msgData_.drawMsgData.Length)
				{
					drawText_ += msgData_.drawMsgData[nowDrawIndex];
					nowDrawIndex++;
				}
				// The label is refreshed only here, so newline, page and clear effects become
				// visible with the next drawn character.
				updateDrawString();
			}

			if ((mode == MessageSystem.eDrawMode.ADV) && isSkip_ == false)
			{	yield return new WaitForSeconds(advSpeed);	}
		}


		// Recorded before isPlay_ is cleared and endCB_ is called, so a callback that starts
		// another playback already has this text as its Clear target.
		prevMessageList_.Add(drawText_);

		// Cleared before the callback so that the callback can call setMessageData or play again.
		isPlay_ = false;
		if (endCB_ != null)
		{	endCB_(this);	}
		yield break;
	}

}
