/*
 * Drives the main menu overlay: a caller first hands in the part roots through setParts, then
 * calls setup, which looks up buttons, labels, gauges and icons by child name and routes each
 * found button's click to onClick. After that, enableMenu and disableMenu choose which parts are
 * visible, update fills labels, gauges and badges from a user record, and smaller setters change
 * single buttons or labels. Arrays indexed by the enums hold the looked-up buttons, labels, gauges
 * and icons, so an enum value's position is also its slot. A click is turned back into an eBtn
 * integer and raised through OnClick, which callers may copy, clear or replace.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// setParts must be called for each part before setup runs, since setup and getBtnObject read
/// parts_ without null checks.
/// </summary>
public class Menu_Main : MonoBehaviour {
    /// <summary>
    /// Indexes notice_icons_, and MAX sizes that array. In setup each value is bound to the
    /// "notice" child of one button, and the two raid boss values to siblings of the ViewInfo
    /// button.
    /// </summary>
    public enum eNotice {
        PresentBox,
        Card,
        Summons,
        User,
        Other,
        PvP,
        Raidboss,
        RaidbossRescue,
        MAX,
    }
    /// <summary>
    /// Chooses which background sprite setUnderButtonSprite applies.
    /// </summary>
    public enum eUnderBtnType {
        Blue,
        Red,
    }
    /// <summary>
    /// Indexes labels_. A value whose child is not found keeps a null slot, and setLabel then does
    /// nothing for it.
    /// </summary>
    public enum eLabel {
        mp_now,
        mp_max,
        mpheal_time,
        mpheal_caption,
        time,
        jewel,
        name,
        exp_next,
        exp_par,
        have_unit,
        simple_under_button_ok,
        simple_under_button_ng,
        simple_under_button_next,
        MAX
    }
    /// <summary>
    /// Indexes parts_, filled by setParts. enableMenu and disableMenu show or hide these roots as
    /// whole units.
    /// </summary>
    public enum eParts {
        TopFrame,
        MenuBar,
        CommonUnderButtonUI,
        RaidBossTop, 
        MAX
    }
    /// <summary>
    /// Slots of bottom_menus_, the three children that setup finds directly under the
    /// CommonUnderButtonUI part.
    /// </summary>
    private enum eBottomMenu {
        Button1,
        Button2,
        Ticket,
        MAX
    }
    /// <summary>
    /// Which menu button carries each daily bonus icon: quest on Quest, card on Card, battle on
    /// PvP.
    /// </summary>
    private enum eDayEffect {
        quest,
        card,
        battle,
        MAX,
    }
    /// <summary>
    /// Order matters: each value's integer is its slot in buttons_ and active_object_ and also the
    /// number onClick passes to OnClick, so inserting a value shifts what listeners receive.
    /// Example: a press on the single bottom button raises 13, which is both Next and lobby.
    /// </summary>
    public enum eBtn {
        Card,
        Summons,
        User,
        Quest,
        PvP,
        Other,
        Coliseum,
        Present,
        Jewel,
        NaviChara,
        Lobi,
        OK,
        NG,
        Next,
        RaidBoss_CheckBossRecode,
        RaidBoss_ViewInfo,
        RaidBoss_GotoArea,
        RaidBoss_GotoWorld,
        MAX,
        // The back button, under the name some callers use.
        lobby = Next,
    }
    /// <summary>
    /// Slots of gauges_ for the exp and mp bars in the top frame.
    /// </summary>
    private enum eGauge {
        exp,
        mp,
        MAX,
    }
    /// <summary>
    /// Layouts for enableMenu. Each call hides every part and then shows a set that depends on the
    /// mode. A mode with no case, such as MAX, leaves everything hidden.
    /// </summary>
    public enum eMode
    {
        Normal,
        SimpleButton1,
        SimpleButton2,
        SimpleButton3,
        SimpleButton4,
        RaidBoss_World,
        RaidBoss_Area,
        MAX
    }

    private UILabel[] labels_;

    /// <summary>
    /// Holds every UIButton component on one button object. buttons[0] stands for the object
    /// whenever it is shown, hidden or matched against a click. buttons stays null when
    /// getBtnObject found nothing.
    /// </summary>
    private class Button {
        public UIButton[] buttons = null;
    }
    private Button[] buttons_ = null;

    private Gauge[] gauges_ = null;

    /// <summary>
    /// Badge controllers attached in setup, one per eNotice value.
    /// </summary>
    private Menu_NoticeIcon[] notice_icons_;
    private Menu_DayEffect[] day_effects_;

    private Transform[] parts_ = null;

    /// <summary>
    /// Highlight effects indexed by eBtn. setup fills only Quest and PvP; every other slot stays
    /// null and is skipped.
    /// </summary>
    private GameObject[] active_object_ = null;

    private SpriteNum level_;
    private UISprite faction_;
    private Transform[] bottom_menus_ = null;
    private Menu_RaidBoss_Top raid_boss_top_ = null;

    /// <summary>
    /// Raised from onClick with the eBtn integer of the pressed button. When it has no listener,
    /// clicks are dropped.
    /// </summary>
    public event Libs.SelectCB OnClick;

    /// <summary>
    /// Holds default(eMode), which is Normal, until enableMenu or disableMenu assigns it.
    /// </summary>
    public Menu_Main.eMode NowMode {get; private set;}

    /// <summary>
    /// Creates parts_ on the first call, so parts may be set in any order. A later call for the
    /// same part replaces the earlier root.
    /// </summary>
    public void setParts( Menu_Main.eParts parts, Transform t )
    {
        if ( parts_ == null )
        {
            parts_ = new Transform[ (int)eParts.MAX ];
        }

        parts_[ (int)parts ] = t;
    }

    /// <summary>
    /// Resolves a button object by a fixed child name under the part that holds it. It reads
    /// bottom_menus_, so it works only after setup has filled that array. A value with no case,
    /// such as MAX, yields null. NG and Next both look for "BTN_Cancel", but NG looks under the
    /// two-button bar and Next under the one-button bar.
    /// </summary>
    public GameObject getBtnObject( Menu_Main.eBtn btn )
    {
        Transform top = parts_[ (int)eParts.TopFrame ];
        Transform menu = parts_[ (int)eParts.MenuBar ];
        Transform bottom = bottom_menus_[ (int)eBottomMenu.Button1 ];
        Transform bottom2 = bottom_menus_[ (int)eBottomMenu.Button2 ];
        Transform raid_boss = parts_[ (int)eParts.RaidBossTop ];
        GameObject go = null;

        switch( btn )
        {
        case eBtn.Card:         go = Libs.getChildGameObject( menu, "BTN_Card" );           break;
        case eBtn.Summons:      go = Libs.getChildGameObject( menu, "BTN_Summons" );        break;
        case eBtn.User:         go = Libs.getChildGameObject( menu, "BTN_User" );           break;
        case eBtn.Quest:        go = Libs.getChildGameObject( menu, "BTN_Quest" );          break;
        case eBtn.PvP:          go = Libs.getChildGameObject( menu, "BTN_PvP" );            break;
        case eBtn.Other:        go = Libs.getChildGameObject( menu, "BTN_Other" );          break;
        case eBtn.Coliseum:     go = Libs.getChildGameObject( menu, "BTN_Coliseum" );       break;
        case eBtn.Lobi:         go = Libs.getChildGameObject( menu, "BTN_Lobi" );           break;

        case eBtn.Present:      go = Libs.getChildGameObject( top, "BTN_present" );         break;
        case eBtn.Jewel:        go = Libs.getChildGameObject( top, "BTN_jewel" );           break;
        case eBtn.NaviChara:    go = Libs.getChildGameObject( top, "BTN_navichar" );        break;

        case eBtn.OK:           go = Libs.getChildGameObject( bottom2, "BTN_OK" );          break;
        case eBtn.NG:           go = Libs.getChildGameObject( bottom2, "BTN_Cancel" );      break;
        case eBtn.Next:         go = Libs.getChildGameObject( bottom, "BTN_Cancel" );       break;

        case eBtn.RaidBoss_CheckBossRecode:     go = Libs.getChildGameObject( raid_boss, "Button" );         break;
        case eBtn.RaidBoss_ViewInfo:            go = Libs.getChildGameObject( raid_boss, "window" );         break;
        // GotoWorld maps to "switch_01" and GotoArea to "switch_00", the reverse of their order in
        // eBtn.
        case eBtn.RaidBoss_GotoWorld:           go = Libs.getChildGameObject( raid_boss, "switch_01" );       break;
        case eBtn.RaidBoss_GotoArea:            go = Libs.getChildGameObject( raid_boss, "switch_00" );       break;
        }

        return go;
    }

    /// <summary>
    /// The bottom bars are resolved before the button loop because getBtnObject reads them. Later
    /// steps take buttons[0] of Quest, Card, PvP, Present, User, Summons, Other and
    /// RaidBoss_ViewInfo directly, so each of those objects must exist in the scene.
    /// </summary>
    public void setup() {
        /* ラベルの登録 */
        labels_ = new UILabel[(int)eLabel.MAX];

        /* 下部メニューの登録 */
        bottom_menus_ = new Transform[(int)eBottomMenu.MAX];
        // FindChild searches only the direct children of the under-button part.
        bottom_menus_[ (int)eBottomMenu.Button1 ] = parts_[ (int)eParts.CommonUnderButtonUI ].FindChild( "Bottom_1Button" );
        bottom_menus_[ (int)eBottomMenu.Button2 ] = parts_[ (int)eParts.CommonUnderButtonUI ].FindChild( "Bottom_2Buttons" );
        bottom_menus_[ (int)eBottomMenu.Ticket ] = parts_[ (int)eParts.CommonUnderButtonUI ].FindChild( "ticket" );

        /* ボタンの作成 */
        buttons_ = new Button[(int)eBtn.MAX];
        // Every slot gets a Button instance even when no object is found, so later code can test
        // .buttons without first checking the slot.
        for( int i=0; i<(int)eBtn.MAX; ++i )
        {
            GameObject btn_go = getBtnObject( (eBtn)i );

            buttons_[i] = new Button();
            if ( btn_go != null ) {
                buttons_[i].buttons = btn_go.GetComponents<UIButton>();
            }
        }

        Transform top = parts_[ (int)eParts.TopFrame ];
        Transform menu = parts_[ (int)eParts.MenuBar ];
        Transform bottom = bottom_menus_[ (int)eBottomMenu.Button1 ];
        Transform bottom2 = bottom_menus_[ (int)eBottomMenu.Button2 ];
        Transform raid_boss = parts_[ (int)eParts.RaidBossTop ];

        labels_[ (int)eLabel.time ] = Libs.getChildComponent<UILabel>( top, "time" );
        labels_[ (int)eLabel.jewel ] = Libs.getChildComponent<UILabel>( top, "jewel" );
        labels_[ (int)eLabel.mp_now ] = Libs.getChildComponent<UILabel>( top, "mp_now" );
        labels_[ (int)eLabel.mp_max ] = Libs.getChildComponent<UILabel>( top, "mp_max" );
        labels_[ (int)eLabel.mpheal_time ] = Libs.getChildComponent<UILabel>( top, "mpheal_time" );
        labels_[ (int)eLabel.mpheal_caption ] = Libs.getChildComponent<UILabel>( top, "mpheal_caption" );
        labels_[ (int)eLabel.name ] = Libs.getChildComponent<UILabel>( top, "name" );
        labels_[ (int)eLabel.exp_next ] = Libs.getChildComponent<UILabel>( top, "exp_next" );
        // eLabel.exp_par reads the child named "nextexp".
        labels_[ (int)eLabel.exp_par ] = Libs.getChildComponent<UILabel>( top, "nextexp" );
        // A slash path reaches the label nested inside the Card button.
        labels_[ (int)eLabel.have_unit ] = Libs.getChildComponent<UILabel>( menu, "BTN_Card/unit/Label" );

        // These labels use the same lookup names as the OK, NG and Next buttons, under the same
        // bars.
        labels_[ (int)eLabel.simple_under_button_ok ] = Libs.getChildComponent<UILabel>( bottom2, "BTN_OK" );
        labels_[ (int)eLabel.simple_under_button_ng ] = Libs.getChildComponent<UILabel>( bottom2, "BTN_Cancel" );
        labels_[ (int)eLabel.simple_under_button_next ] = Libs.getChildComponent<UILabel>( bottom, "BTN_Cancel" );


        day_effects_ = new Menu_DayEffect[(int)eDayEffect.MAX];
        // Each daily bonus icon is the "daily_bonus" child of its button's object, and
        // attachComponent puts the controller on that child.
        day_effects_[ (int)eDayEffect.quest ] = Libs.attachComponent<Menu_DayEffect>( buttons_[ (int)eBtn.Quest ].buttons[0].transform.FindChild( "daily_bonus" ).gameObject );
        day_effects_[ (int)eDayEffect.card ] = Libs.attachComponent<Menu_DayEffect>( buttons_[ (int)eBtn.Card ].buttons[0].transform.FindChild( "daily_bonus" ).gameObject );
        day_effects_[ (int)eDayEffect.battle ] = Libs.attachComponent<Menu_DayEffect>( buttons_[ (int)eBtn.PvP ].buttons[0].transform.FindChild( "daily_bonus" ).gameObject );

        notice_icons_ = new Menu_NoticeIcon[(int)eNotice.MAX]; 
        notice_icons_[ (int)eNotice.PresentBox ] = Libs.attachComponent<Menu_NoticeIcon>( buttons_[ (int)eBtn.Present ].buttons[0].transform.FindChild( "notice" ).gameObject );
        notice_icons_[ (int)eNotice.Card ] = Libs.attachComponent<Menu_NoticeIcon>( buttons_[ (int)eBtn.Card ].buttons[0].transform.FindChild( "notice" ).gameObject );
        notice_icons_[ (int)eNotice.User ] = Libs.attachComponent<Menu_NoticeIcon>( buttons_[ (int)eBtn.User ].buttons[0].transform.FindChild( "notice" ).gameObject );
        notice_icons_[ (int)eNotice.Summons ] = Libs.attachComponent<Menu_NoticeIcon>( buttons_[ (int)eBtn.Summons ].buttons[0].transform.FindChild( "notice" ).gameObject );
        notice_icons_[ (int)eNotice.Other ] = Libs.attachComponent<Menu_NoticeIcon>( buttons_[ (int)eBtn.Other ].buttons[0].transform.FindChild( "notice" ).gameObject );
        notice_icons_[ (int)eNotice.PvP ] = Libs.attachComponent<Menu_NoticeIcon>( buttons_[ (int)eBtn.PvP ].buttons[0].transform.FindChild( "notice" ).gameObject );
        // The raid boss badges are looked up from the ViewInfo button's parent, so they are
        // siblings of that button, not its children.
        notice_icons_[ (int)eNotice.Raidboss ] = Libs.attachComponent<Menu_NoticeIcon>( buttons_[ (int)eBtn.RaidBoss_ViewInfo ].buttons[0].transform.parent.FindChild( "notice" ).gameObject );
        notice_icons_[ (int)eNotice.RaidbossRescue ] = Libs.attachComponent<Menu_NoticeIcon>( buttons_[ (int)eBtn.RaidBoss_ViewInfo ].buttons[0].transform.parent.FindChild( "notice2" ).gameObject );

        gauges_ = new Gauge[(int)eGauge.MAX];
        gauges_[ (int)eGauge.exp ] = Libs.attachComponent<Gauge>( Libs.getChildGameObject( top, "exp_bar" ) );
        gauges_[ (int)eGauge.mp ] = Libs.attachComponent<Gauge>( Libs.getChildGameObject( top, "mp_bar" ) );

        // Sized by eBtn so setActiveButtonEffect can index it with any button.
        active_object_ = new GameObject[ (int)eBtn.MAX ];
        active_object_[ (int)eBtn.Quest ] = Libs.getChildGameObject( buttons_[ (int)eBtn.Quest ].buttons[0].transform, "active_eff" );
        active_object_[ (int)eBtn.PvP ] = Libs.getChildGameObject( buttons_[ (int)eBtn.PvP ].buttons[0].transform, "active_eff" );

        level_ = Libs.getChildComponent<SpriteNum>( top, "lv" );
        faction_ = Libs.getChildComponent<UISprite>( top, "factor" );

        // The controller that setRaidBossInfo forwards to.
        raid_boss_top_ = Libs.attachComponent<Menu_RaidBoss_Top>( raid_boss.gameObject );

        // Every highlight starts off; setActiveButtonEffect turns one on later.
        foreach( var go in active_object_ ) {
            if ( go == null ) {
                continue;
            }

            Libs.SetActive( go, false );
        }


        for( int i=0;i<(int)eBtn.MAX; ++i ) {
            if ( buttons_[i].buttons == null ) {
                continue;
            }
            // Clicks are routed by method name, so this string has to match the private onClick
            // method below.
            NGUILibs.registerButtonAllMsgNGUI(buttons_[i].buttons,this.gameObject,"onClick",UIButtonMessage.Trigger.OnClick);
        }
    }

    /// <summary>
    /// Needs setup first, because raid_boss_top_ is attached there.
    /// </summary>
    public void setRaidBossInfo( int point, int rank, bool is_rescue )
    {
        raid_boss_top_.setup( point, rank, is_rescue );
    }

    /// <summary>
    /// Shows the badge before setting its number. update hides every badge at its start, so its
    /// calls to this method re-show only the badges with a current count.
    /// </summary>
    public void setNumNoticeIcon( int num, Menu_Main.eNotice notice_id )
    {
        Libs.SetActive( notice_icons_[ (int)notice_id ].gameObject, true );
        notice_icons_[ (int)notice_id ].setNum( num );
    }
    /// <summary>
    /// Works like setNumNoticeIcon but calls setExclamation instead of setNum.
    /// </summary>
    public void setExclamationNoticeIcon( Menu_Main.eNotice notice_id )
    {
        Libs.SetActive( notice_icons_[ (int)notice_id ].gameObject, true );
        notice_icons_[ (int)notice_id ].setExclamation();
    }

    /// <summary>
    /// Clears every highlight, skipping slots for buttons that have no effect object.
    /// </summary>
    public void disableButtonEffect()
    {
        foreach( var go in active_object_ ) {
            if ( go == null ) {
                continue;
            }

            Libs.SetActive( go, false );
        }
    }

    /// <summary>
    /// Leaves at most one highlight on: all are cleared first, then the requested one is shown if
    /// that button has an effect object. A button without one, such as Card, ends with every effect
    /// off.
    /// </summary>
    public void setActiveButtonEffect( eBtn btn )
    {
        disableButtonEffect();

        if ( active_object_[ (int)btn ] == null ) {
            return;
        }
        
        Libs.SetActive( active_object_[ (int)btn ], true );
    }


    /// <summary>
    /// Returns at once when the mode is unchanged, so repeated calls leave visibility as it is.
    /// Otherwise it hides each part that was set, shows what the mode needs, refreshes widgets and
    /// records the mode. The two raid boss modes mirror each other: the world view shows the area
    /// switch, the area view shows the world switch and the record button, and both hide the info
    /// window button.
    /// </summary>
    public void enableMenu( Menu_Main.eMode mode )
    {
        if ( NowMode == mode )
            return;

        for(int i=0;i<(int)eParts.MAX;++i)
        {
            if ( parts_[i] == null ) {
                continue;
            }

            Libs.SetActive( parts_[i].gameObject, false );
        }

        switch ( mode )
        {
            case Menu_Main.eMode.Normal:
                Libs.SetActive( parts_[ (int)eParts.TopFrame ].gameObject, true );
                Libs.SetActive( parts_[ (int)eParts.MenuBar ].gameObject, true );
                Libs.SetActive( bottom_menus_[ (int)eBottomMenu.Ticket ].gameObject, true );
                break;

            case Menu_Main.eMode.RaidBoss_World:
                Libs.SetActive( parts_[ (int)eParts.TopFrame ].gameObject, true );
                Libs.SetActive( parts_[ (int)eParts.MenuBar ].gameObject, true );
                Libs.SetActive( parts_[ (int)eParts.RaidBossTop ].gameObject, true );

                Libs.SetActive( buttons_[ (int)eBtn.RaidBoss_GotoArea ].buttons[0].gameObject, true );
                Libs.SetActive( buttons_[ (int)eBtn.RaidBoss_GotoWorld ].buttons[0].gameObject, false );

                Libs.SetActive( buttons_[ (int)eBtn.RaidBoss_CheckBossRecode ].buttons[0].gameObject, false );
                Libs.SetActive( buttons_[ (int)eBtn.RaidBoss_ViewInfo ].buttons[0].gameObject, false );
                break;

            case Menu_Main.eMode.RaidBoss_Area:
                Libs.SetActive( parts_[ (int)eParts.TopFrame ].gameObject, true );
                Libs.SetActive( parts_[ (int)eParts.MenuBar ].gameObject, true );
                Libs.SetActive( parts_[ (int)eParts.RaidBossTop ].gameObject, true );

                Libs.SetActive( buttons_[ (int)eBtn.RaidBoss_GotoArea ].buttons[0].gameObject, false );
                Libs.SetActive( buttons_[ (int)eBtn.RaidBoss_GotoWorld ].buttons[0].gameObject, true );

                Libs.SetActive( buttons_[ (int)eBtn.RaidBoss_CheckBossRecode ].buttons[0].gameObject, true );
                Libs.SetActive( buttons_[ (int)eBtn.RaidBoss_ViewInfo ].buttons[0].gameObject, false );
                break;


            // The SimpleButton modes show the under-button part: 1 and 3 use the single-button
            // bar, 2 and 4 the two-button bar, and 3 and 4 also keep the top frame.
            case Menu_Main.eMode.SimpleButton1:
                Libs.SetActive( parts_[ (int)eParts.CommonUnderButtonUI ].gameObject, true );
                Libs.SetActive( bottom_menus_[ (int)eBottomMenu.Button1 ].gameObject, true );
                Libs.SetActive( bottom_menus_[ (int)eBottomMenu.Button2 ].gameObject, false );
                Libs.SetActive( bottom_menus_[ (int)eBottomMenu.Ticket ].gameObject, false );
                break;
            
            case Menu_Main.eMode.SimpleButton2:
                Libs.SetActive( parts_[ (int)eParts.CommonUnderButtonUI ].gameObject, true );
                Libs.SetActive( bottom_menus_[ (int)eBottomMenu.Button1 ].gameObject, false );
                Libs.SetActive( bottom_menus_[ (int)eBottomMenu.Button2 ].gameObject, true );
                Libs.SetActive( bottom_menus_[ (int)eBottomMenu.Ticket ].gameObject, false );
                break;
            
            case Menu_Main.eMode.SimpleButton3:
                Libs.SetActive( parts_[ (int)eParts.TopFrame ].gameObject, true );
                Libs.SetActive( parts_[ (int)eParts.CommonUnderButtonUI ].gameObject, true );
                Libs.SetActive( bottom_menus_[ (int)eBottomMenu.Button1 ].gameObject, true );
                Libs.SetActive( bottom_menus_[ (int)eBottomMenu.Button2 ].gameObject, false );
                Libs.SetActive( bottom_menus_[ (int)eBottomMenu.Ticket ].gameObject, false );
                break;
            
            case Menu_Main.eMode.SimpleButton4:
                Libs.SetActive( parts_[ (int)eParts.TopFrame ].gameObject, true );
                Libs.SetActive( parts_[ (int)eParts.CommonUnderButtonUI ].gameObject, true );
                Libs.SetActive( bottom_menus_[ (int)eBottomMenu.Button1 ].gameObject, false );
                Libs.SetActive( bottom_menus_[ (int)eBottomMenu.Button2 ].gameObject, true );
                Libs.SetActive( bottom_menus_[ (int)eBottomMenu.Ticket ].gameObject, false );
                break;
        }

        // Runs after every SetActive call above, so widgets are refreshed in their final
        // visibility.
        for(int i=0;i<(int)eParts.MAX;++i)
        {
            NGUILibs.updateAllWidgetNGUI( parts_[i] );
        }
        
        NowMode = mode;
    }

    /// <summary>
    /// Sets NowMode to MAX, so the next enableMenu call with any other mode is not skipped by its
    /// unchanged-mode check.
    /// </summary>
    public void disableMenu()
    {
        for(int i=0;i<(int)eParts.MAX;++i)
        {
            if ( parts_[i] == null ) {
                continue;
            }

            Libs.SetActive( parts_[i].gameObject, false );
            NGUILibs.updateAllWidgetNGUI( parts_[i] );
        }

        NowMode = Menu_Main.eMode.MAX;
    }

    // ボタンを有効か無効にする。
    public void setActiveButton( Menu_Main.eBtn btn, bool is_enable )
    {
        // A button that setup did not find has null buttons and is skipped by the second check.
        if ( buttons_[ (int)btn ] == null ) {
            return;
        }
        if ( buttons_[ (int)btn ].buttons == null ) {
            return;
        }

        GameObject go = buttons_[ (int)btn ].buttons[0].gameObject;
        // Returning when the state already matches avoids a widget refresh when nothing changes.
        if ( Libs.GetActive( go ) == is_enable ) {
            return;
        }

        Libs.SetActive( go, is_enable );
        NGUILibs.updateAllWidgetNGUI( go.transform );
    }

    /// <summary>
    /// Covers every eBtn value below MAX; buttons that were not found are skipped inside
    /// setActiveButton.
    /// </summary>
    public void setActiveButtonAll( bool is_enable )
    {
        for( int i=0; i<(int)eBtn.MAX; ++i ) {
            setActiveButton( (eBtn)i, is_enable );
        }
    }

    // ボタンを反応を有効か無効にする。
    public void setEnableButton( Menu_Main.eBtn btn, bool is_enable )
    {
        if ( buttons_[ (int)btn ] == null ) {
            return;
        }
        if ( buttons_[ (int)btn ].buttons == null ) {
            return;
        }
        
        // Sets isEnabled on every UIButton component of the object, so all of them stop or start
        // reacting together while the object stays shown.
        foreach (UIButton ui_btn in buttons_[ (int)btn ].buttons )
        {
            ui_btn.isEnabled = is_enable;
        }
    }

    public void setEnableButtonAll( bool is_enable )
    {
        for( int i=0; i<(int)eBtn.MAX; ++i ) {
            setEnableButton( (eBtn)i, is_enable );
        }
    }

    /// <summary>
    /// Expects the button to have been found. It writes the message to the first UILabel on the
    /// button object or its children, and leaves the text unchanged when there is none.
    /// </summary>
    public void setUnderButtonMsg( eBtn btn, int msg_id )
    {
        UILabel label = buttons_[ (int)btn ].buttons[0].GetComponentInChildren<UILabel>();
        if ( label != null )
        {
            label.text = GP.getMsg( msg_id );
        }
    }

    /// <summary>
    /// Swaps the sprite on the child named "Background"; nothing changes if that child or its
    /// sprite is missing.
    /// </summary>
    public void setUnderButtonSprite( eBtn btn, eUnderBtnType type )
    {
        Transform transform = buttons_[ (int)btn ].buttons[0].transform;
        UISprite sprite = Libs.getChildComponent<UISprite>( transform, "Background" );
        if ( sprite != null )
        {
            switch( type )
            {
                case eUnderBtnType.Blue: sprite.spriteName = "quest_mainbutton"; break;
                case eUnderBtnType.Red:  sprite.spriteName = "quest_mainbutton_r"; break;
            }
        }
    }

    /// <summary>
    /// Skips labels that setup did not find.
    /// </summary>
    public void setLabel( eLabel label, string text )
    {
        if ( labels_[ (int)label ] == null ) {
            return;
        }

        labels_[ (int)label ].text = text;
        labels_[ (int)label ].Update();
    }
    /// <summary>
    /// Clears every badge first and then re-shows only those with a current count, so a count that
    /// has dropped to zero leaves its badge hidden. It reads buttons, gauges, the level and the
    /// faction objects without checks, so it must run after setup.
    /// </summary>
    public void update( Param.User.User user )
    {
        for(int i=0;i<(int)eNotice.MAX;++i)
        {
            if ( notice_icons_[i] != null ) {
                Libs.SetActive( notice_icons_[i].gameObject, false );
            }
        }
        
        // The jewel display is capped: 12345 shows as 9999, while 500 shows as 500.
        int j = user.jewel >= 9999 ? 9999 : user.jewel;
        setLabel( eLabel.jewel, j.ToString() );
        setLabel( eLabel.time, string.Empty );
        setLabel( eLabel.name, user.user_name );

        // Store slots 0 and 1 are set just before the unit label's message is fetched. Slot 0 is
        // reassigned further down before each later lookup, so a lookup sees only the value set
        // just before it.
        int temp = user.user_cards.Length;
        UserCtrlCodeStore.Instance.setUserCtrlCode(0, temp);

        int max_num = 100;
        UserCtrlCodeStore.Instance.setUserCtrlCode(1, max_num);
        setLabel( eLabel.have_unit, GP.getMsg(1000036) );

        float mp_par = MMath.facter( 0.0f, user.max_mp, user.user_mp );
        float next_par = 0.0f;


        setLabel( eLabel.mp_now, user.user_mp.ToString() );

        // When the user's exp has passed next_exp the difference is negative: next_exp 1000 and
        // user_exp 1200 give -200. In that case progress stays 0 and a separate message is used.
        bool is_none_last = (user.next_exp - user.user_exp) < 0;
        if ( is_none_last )
        {
            next_par = 0.0f;
            setLabel( eLabel.exp_next, GP.getMsg( 1310100 ) );
        }
        else
        {
            // MMath.facter receives prev_exp, next_exp and user_exp, and its result drives both
            // the exp gauge and the percent label.
            next_par = MMath.facter( user.prev_exp, user.next_exp, user.user_exp );

            UserCtrlCodeStore.Instance.setUserCtrlCode(0, user.next_exp - user.user_exp);
            setLabel( eLabel.exp_next, GP.getMsg( 1000005 ) );
        }

        // Converted to a whole percent by truncation, so 0.456 becomes 45. This replaces the
        // remaining-exp value placed in slot 0 above.
        UserCtrlCodeStore.Instance.setUserCtrlCode(0, (int)(next_par*100));
        setLabel( eLabel.exp_par, GP.getMsg( 1000002 ) );
        setLabel( eLabel.mpheal_time, string.Empty );
        setLabel( eLabel.mpheal_caption, string.Empty );

        // The mission count uses the User badge. A count of zero leaves that badge hidden from the
        // clear above.
        int mission_notice = GP.Instance.getMissionAchieveCount();
        if ( mission_notice > 0 )
        {
            setNumNoticeIcon( mission_notice, eNotice.User );
        }

        // The gauge coroutines run on this component, so deactivating its GameObject stops them.
        StartCoroutine( gauges_[ (int)eGauge.exp ].play( next_par, 0.0f ) );
        StartCoroutine( gauges_[ (int)eGauge.mp ].play( mp_par, 0.0f ) );

        // プレゼントの通知。
        if ( user.user_present != null && user.user_present.Length > 0 && Tutorial.TutorialManager.isEnd() ) {
            Libs.SetActive( buttons_[ (int)eBtn.Present ].buttons[0].gameObject, true );

            setNumNoticeIcon( user.user_present.Length, eNotice.PresentBox );
        } else {
            Libs.SetActive( buttons_[ (int)eBtn.Present ].buttons[0].gameObject, false );
        }


        // インフォボタンの出現
        if ( GP.Instance.IsExistsRaidBossArea && Tutorial.TutorialManager.isEnd() ) {
            // enableMenu activates the area switch only in the world layout, so its state tells
            // which raid boss view is on screen.
            bool is_world_show = Libs.GetActive( buttons_[ (int)eBtn.RaidBoss_GotoArea ].buttons[0].gameObject );

            // The record button is shown only outside the world view.
            Libs.SetActive( buttons_[ (int)eBtn.RaidBoss_CheckBossRecode ].buttons[0].gameObject, !is_world_show );
            Libs.SetActive( notice_icons_[ (int)eNotice.Raidboss ].gameObject, false );

            // レイドボスの討伐通知
            if ( GP.Instance.getRaidbossRescueCount() > 0 ) {
                if ( is_world_show ) {
                    setNumNoticeIcon( GP.Instance.getRaidbossRescueCount(), Menu_Main.eNotice.Raidboss );
                } else {
                    setNumNoticeIcon( GP.Instance.getRaidbossRescueCount(), Menu_Main.eNotice.RaidbossRescue );
                }
            }
        } else {
            // Without a raid boss area, or before the tutorial ends, every raid boss button and
            // the Raidboss badge are hidden, whatever enableMenu showed.
            Libs.SetActive( buttons_[ (int)eBtn.RaidBoss_GotoArea ].buttons[0].gameObject, false );
            Libs.SetActive( buttons_[ (int)eBtn.RaidBoss_GotoWorld ].buttons[0].gameObject, false );
            Libs.SetActive( buttons_[ (int)eBtn.RaidBoss_CheckBossRecode ].buttons[0].gameObject, false );
            Libs.SetActive( buttons_[ (int)eBtn.RaidBoss_ViewInfo ].buttons[0].gameObject, false );
            Libs.SetActive( notice_icons_[ (int)eNotice.Raidboss ].gameObject, false );
        }


        level_.setNum( user.user_level );
        GP.Instance.setMenuFactionSpriteIcon( (Param.Common.eFaction)user.user_faction, faction_ );

        // コロシアム関連
        int total_ticket_num = 0;
        // Tickets are counted only for leagues whose data exists. Leag_1 data with 2 tickets and
        // no Leag_SP1 data give a PvP badge of 2; a total of 0 leaves the badge hidden.
        if ( GP.Instance.getColiseumData( Param.Common.eColiseumType.Leag_1 ) != null ) {
            total_ticket_num += GP.Instance.getColiseumTicketNum( Param.Common.eTicketType.Leag_1 );
        }
        if ( GP.Instance.getColiseumData( Param.Common.eColiseumType.Leag_SP1 ) != null ) {
            total_ticket_num += GP.Instance.getColiseumTicketNum( Param.Common.eTicketType.Leag_SP1 );
        }
        if ( total_ticket_num > 0 ) {
            setNumNoticeIcon( total_ticket_num, Menu_Main.eNotice.PvP );
        }

        // Refreshes every widget under this menu after all the changes above.
        NGUILibs.updateAllWidgetNGUI( this.transform );
    }

    /// <summary>
    /// Hides all three icons, then calls setup on an icon for each active effect. The card and
    /// quest icons can match more than one effect, and each match calls setup again on the same
    /// icon, so the active effect checked last is the one passed last.
    /// </summary>
    public void updateDayEffectIcon()
    {
        foreach( var s in day_effects_ )
        {
            Libs.SetActive( s.gameObject, false );
        }

        if ( GP.Instance.isDayEffect( Param.Common.eDayEffect.Combine ) ) {
            day_effects_[ (int)eDayEffect.card ].setup( GP.Instance.getDayEffect( Param.Common.eDayEffect.Combine ) );
        }
        if ( GP.Instance.isDayEffect( Param.Common.eDayEffect.Powerup ) ) {
            day_effects_[ (int)eDayEffect.card ].setup( GP.Instance.getDayEffect( Param.Common.eDayEffect.Powerup ) );
        }

        if ( GP.Instance.isDayEffect( Param.Common.eDayEffect.DropCard ) ) {
            day_effects_[ (int)eDayEffect.quest ].setup( GP.Instance.getDayEffect( Param.Common.eDayEffect.DropCard ) );
        }
        if ( GP.Instance.isDayEffect( Param.Common.eDayEffect.DropLeaderCard ) ) {
            day_effects_[ (int)eDayEffect.quest ].setup( GP.Instance.getDayEffect( Param.Common.eDayEffect.DropLeaderCard ) );
        }
        if ( GP.Instance.isDayEffect( Param.Common.eDayEffect.QuestEther ) ) {
            day_effects_[ (int)eDayEffect.quest ].setup( GP.Instance.getDayEffect( Param.Common.eDayEffect.QuestEther ) );
        }
        if ( GP.Instance.isDayEffect( Param.Common.eDayEffect.QuestExp ) ) {
            day_effects_[ (int)eDayEffect.quest ].setup( GP.Instance.getDayEffect( Param.Common.eDayEffect.QuestExp ) );
        }

        if ( GP.Instance.isDayEffect( Param.Common.eDayEffect.FreeBattleEther ) ) {
            day_effects_[ (int)eDayEffect.battle ].setup( GP.Instance.getDayEffect( Param.Common.eDayEffect.FreeBattleEther ) );
        }
        if ( GP.Instance.isDayEffect( Param.Common.eDayEffect.FreeBattleExp ) ) {
            day_effects_[ (int)eDayEffect.battle ].setup( GP.Instance.getDayEffect( Param.Common.eDayEffect.FreeBattleExp ) );
        }
    }

    /// <summary>
    /// Hours have no padding and minutes have two digits, so 9 and 5 give "9:05". Unlike setLabel,
    /// there is no null check.
    /// </summary>
    public void updateGameTime( int hour, int minute )
    {
        labels_[ (int)eLabel.time ].text = hour.ToString( "0" ) + ":" + minute.ToString( "00" );
    }
    /// <summary>
    /// Puts a value derived from minute into store slot 0 just before the message lookups for both
    /// labels.
    /// </summary>
    public void updateHealTime( long minute, long second, long max_time )
    {
        UserCtrlCodeStore.Instance.setUserCtrlCode(0, Mathf.Min(minute));
        labels_[ (int)eLabel.mpheal_time ].text = GP.getMsg( 100004 );
        labels_[ (int)eLabel.mpheal_caption ].text = GP.getMsg( 1000001 );
    }
    /// <summary>
    /// Empties the countdown label and sets the caption from a different message.
    /// </summary>
    public void fullHealMP()
    {
        labels_[ (int)eLabel.mpheal_time ].text = string.Empty;
        labels_[ (int)eLabel.mpheal_caption ].text = GP.getMsg( 1000004 );
    }

    // ボタンを直接押したときに、このクラスのイベント名（関数）を反応できるようにするためのメソッド定義
    private void onClick( GameObject obj )
    {
        if ( OnClick == null ) {
            return;
        }

        for( int i=0; i<(int)eBtn.MAX; ++i )
        {
            if ( buttons_[ i ].buttons == null ) {
                continue;
            }

            if ( buttons_[ i ].buttons[0].gameObject == obj ) {
                OnClick.Invoke( i );
                break;
            }
        }
    }

    // OnClickの中身をコピーして渡す。
    public void copySelectCB( ref Libs.SelectCB cb )
    {
        cb = OnClick;
    }

    // OnClickの中身を削除する。
    public void removeSelectCB()
    {
        OnClick = null;
    }

    // OnClickの中身をcbに差し替える
    public void rebindSelectCB( Libs.SelectCB cb )
    {
        OnClick = cb;
    }
}
