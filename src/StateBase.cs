using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// A state component whose work runs in its stateAction coroutine. startAction starts it only while
/// the GameObject is active. pause and resume toggle the GameObject, and resume restarts
/// stateAction from the beginning if it had been started and isActionEnd_ is still false.
/// sendMessage goes through StateSystem to other states, while sendOutMessage calls the callbacks
/// registered by the screen that holds this state.
/// </summary>
public abstract class StateBase : RoutineBase {
    
    #region アクション
    protected bool isActionEnd_;
    /// <summary>
    /// Remembered so resume can restart the action, because Unity stops a GameObject's coroutines
    /// when the object is deactivated.
    /// </summary>
    private bool actionStarted_;

    protected abstract IEnumerator stateAction();

    public bool isActionEnd()
    {
        return isActionEnd_;
    }

    public void startAction()
    {
        if (base.gameObject != null)
        {
            if (Libs.GetActive(base.gameObject))
            {
                base.StartCoroutine("stateAction");
                actionStarted_ = true;
            }
        }
    }
  
    public void stopAction()
    {
        if (base.gameObject != null)
        {
            if (base.gameObject != null)
            {
                if (Libs.GetActive(base.gameObject))
                {
                    base.StopCoroutine("stateAction");
                    actionStarted_ = false;
                }
            }
        }
    }

    protected virtual void endAction() { }

    #endregion

    protected List<OutStateMsgCB> outCB_;

    public delegate void OutStateMsgCB(StateMessage recvMsg);

    protected void Awake()
	{
        outCB_ = new List<OutStateMsgCB>();
	}
	
	protected void OnDestroy()
	{
		// endAction runs only in play mode. The callback list is set to null afterwards, and
		// registerOutMsgCB creates a new one if it is called later.
		if(Application.isPlaying) {
			this.endAction();
		}
	
		outCB_.Clear();
		outCB_ = null;
	}
	

    public virtual void onRecvMessage(StateMessage msg) { }
    //オブジェクトの外部にメッセージを送信 画面　<>　パーツ間通信
    public void unregistOutMsgCBAll() 
	{
		if(outCB_ == null) {
			return;
		}
		
		outCB_.Clear(); 
	}
    public void registerOutMsgCB(OutStateMsgCB cb) { if (outCB_ == null) outCB_ = new List<OutStateMsgCB>(); outCB_.Add(cb); }
    //ステートシステムを通して全オブジェクトにメッセージを送信 パーツ　<> パーツ間通信
    protected void sendMessage(StateMessage msg) {StateSystem.Instance.sendMessage(msg,this); }
    //StateSystemの管轄から離れ、組み込まれている画面に対して状態を変化することを促す
    protected void sendOutMessage(StateMessage msg)
    {
        foreach (var itr in outCB_)
        {
            // Null entries in the callback list are skipped.
            if (itr != null) itr(msg);
        }
	}
	public void pause() { Libs.SetActiveSelf(base.gameObject, false); }
    /// <summary>
    /// The paused state is read before reactivating. A state that was never paused, or whose action
    /// has ended, is not restarted.
    /// </summary>
    public void resume() { bool wasPaused = isPause(); Libs.SetActiveSelf(base.gameObject, true); if (wasPaused && actionStarted_ && !isActionEnd_) startAction(); }
    public bool isPause(){ return !Libs.GetActive(base.gameObject); }	
}
