/*
 * Runs the top state of the user-info screen: it fetches the player's info, shows the panels, and
 * lets the player edit a free message with the device keyboard before moving on to the Quest
 * scene. stateAction loads the data and wires the handlers, then routine_Idle waits on action_,
 * which onClick (main menu Next) and onMenuClick (the edit button) set. routine_Input returns to
 * routine_Idle after editing. The edited text is sent to the server only when it differs from what
 * was loaded.
 */
using UnityEngine;
using System.Collections;


public class UserInfoState_Top : StateBase
{
    enum eRoutine
    {
        Idle,
        Input,
        
        MAX
    }
    enum eAction
    {
        Idle,
        
        OK,
        Input,
    }
    
    eAction action_;
    /// <summary>
    /// The comment as loaded from the server; compared with afterMsg_ on OK to decide whether to
    /// send an update.
    /// </summary>
    string beforeMsg_;
    string afterMsg_;
    
    TouchScreenKeyboard keyboard_;
    
    public UserInfoState_Top() {}
    
    protected override IEnumerator stateAction()
    {
        Singleton<StaticUI>.Instance.Setup(StaticUI.Type.UserInfoTop);

        // UserInfoData get.
        int userID = -1; //Request userinfo by special user id.
        Param.User.UserInfo userInfo = null;
        var user = GP.Instance.PlayerData;
        
        do
        {
            FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
            // Repeated while the last error is flagged to stay; onUserInfoResponse stores the
            // parsed result in the manager's UserInfos.
            yield return StartCoroutine(NetworkUtility.getUserInfoData(userID.ToString(), onUserInfoResponse));
            FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
        }
        while (Main.IsLastNetworkErrorStay);
        if (Main.IsLastNetworkError)
        {
            yield break;
        }
        
        // Only the first entry is used; a null array or a null first entry stops the state before
        // any UI is set up or handlers are added.
        if(Singleton<UserInfoManager>.Instance.UserInfos != null) userInfo = Singleton<UserInfoManager>.Instance.UserInfos[0];
        if (userInfo == null)
        {
            yield break;
        }
        
        
        // UI setup.
        Singleton<StaticUI>.Instance.MainMenu.OnClick += onClick;
        Singleton<UserInfoManager>.Instance.setActivePanel((int)UserInfoManager.ePanel.Top, true);
        Singleton<UserInfoManager>.Instance.setActivePanel((int)UserInfoManager.ePanel.Back, true);
        
        // FreeMessage
        beforeMsg_ = userInfo.user_comment;
        afterMsg_ = beforeMsg_;
        
        Singleton<UserInfoManager>.Instance.Menu_Top.OnClick = onMenuClick;
        Singleton<UserInfoManager>.Instance.Menu_Top.setup(Menu_UserInfo_Top.eMode.Player, user, userInfo);

        runRoutine(eRoutine.Idle.ToString());
        yield break;
    }
    protected override void endAction()
    {
        // Removing onClick does nothing harmful even if stateAction exited before adding it, since
        // removing a delegate that is not present is a no-op.
        Singleton<StaticUI>.Instance.MainMenu.OnClick -= onClick;
        Singleton<UserInfoManager>.Instance.setActivePanel((int)UserInfoManager.ePanel.Back, false);
        Singleton<UserInfoManager>.Instance.setActivePanel((int)UserInfoManager.ePanel.Top, false);
    }
    
    public override void onRecvMessage(StateMessage msg)
    {
    }
    
    IEnumerator routine_Idle()
    {
        action_ = eAction.Idle;
        while (action_ == eAction.Idle) { yield return null; }
        
        switch (action_)
        {
            case eAction.OK:

                // String != compares contents, so an unchanged comment skips the network call.
                if (beforeMsg_ != afterMsg_)
                {
                    FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
                    yield return StartCoroutine(NetworkUtility.setUserComment(afterMsg_));
                    FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
                }
                
                SceneBase.startNextScene(SceneBase.eScene.Quest, SceneBase.eFadeType.All);
                break;
            case eAction.Input: runRoutine(eRoutine.Input.ToString()); break;
        }
        yield break;
    }
    IEnumerator routine_Input()
    {
        // Opens the keyboard prefilled with the current message, with autocorrection and multiline
        // on, then polls each frame until it closes.
        keyboard_ = TouchScreenKeyboard.Open(afterMsg_, TouchScreenKeyboardType.Default, true, true);
        
        while (keyboard_.active)
        {
            yield return 0;
        }
        
        UILabel label = Singleton<UserInfoManager>.Instance.Menu_Top.getMessageLabel();
        
        string str = keyboard_.text;
        string defaultText = GP.getMsg(GP.Instance.Common.default_freemessage_id);
        
        // Empty input falls back to the configured default message.
        if (Libs.isStringNone(str))
        {
            str = defaultText;
        }
        
        str = GP.Instance.stringToBadLanguage(str);
        // Caps the text at 255 characters: a 256-character string is cut to 255, while a
        // 255-character one is kept.
        if (str.Length >= 256) str = str.Substring(0, 255);
        
        label.text = str;
        
        // afterMsg_ is read back from the menu after the label is set, not taken from str
        // directly.
        afterMsg_ = Singleton<UserInfoManager>.Instance.Menu_Top.getFreeMessageProcessed();
        
        runRoutine(eRoutine.Idle.ToString());
        yield break;
    }
    
    void onUserInfoResponse(object response)
    {
        // The response is converted with ToString and parsed by ref into the manager's UserInfos
        // field.
        NetworkUtility.parceUserInfoData(response.ToString(), ref Singleton<UserInfoManager>.Instance.UserInfos);
    }
    
    /// <summary>
    /// Only the edit button is handled; other menu buttons leave action_ as it was.
    /// </summary>
    void onMenuClick(int select)
    {
        switch ((Menu_UserInfo_Top.eBtn)select)
        {
            case Menu_UserInfo_Top.eBtn.EditFreeMessage:
                action_ = eAction.Input;
                break;
        }
    }
    void onClick(int select)
    {
        switch ((Menu_Main.eBtn)select)
        {
            case Menu_Main.eBtn.Next:
                action_ = eAction.OK;
                break;
        }
    }
}
