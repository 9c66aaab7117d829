/*
 * Manages the user-info screen, with two panels and one state, Top. It also holds the UserInfos
 * array, which the Top state fills from the server response.
 */
using UnityEngine;

public class UserInfoManager : SceneManagerBase<UserInfoManager>
{
    public enum eState
    {
        Top,

        MAX,
    }

    public enum ePanel
    {
        Top,
        Back,

        MAX,
    };

    public Menu_UserInfo_Top Menu_Top { get; private set; }

    
    void Awake()
    {
        // The MAX members serve as counts (2 panels, 1 state), so new members must be added before
        // MAX.
        setupBase((int)ePanel.MAX, (int)eState.MAX);
        setStateType((int)eState.Top, typeof(UserInfoState_Top));
    }
    public override void end()
    {
        base.end();
    }

    public Param.User.UserInfo[] UserInfos;

    public System.Collections.IEnumerator setup()
    {
        changeState((int)eState.Top);
        yield break;
    }

    protected override void attachPanelComponent(int panel, bool isActive, GameObject panelObj)
    {
        switch ((ePanel)panel)
        {
            case ePanel.Top: Menu_Top = Libs.attachComponent<Menu_UserInfo_Top>(panelObj); break;
        }
    }
}
