/*
 * Shows a native web view over the menu, framed by NGUI close and back buttons and a title label.
 * open is a coroutine that wires the buttons, creates a WebViewObject, and sizes it from static
 * margins scaled to the screen. It then loads the URL and polls every frame to refresh the back
 * button and the title. The loop, and with it isOpen, ends only when close destroys the web view,
 * which the close button triggers through onClickCB.
 */
using UnityEngine;
using System.Collections;

public class Menu_WebView : MonoBehaviour
{
    /// <summary>
    /// Margins in UI units, indexed by eMargin and shared by every instance; only Top is non-zero
    /// by default.
    /// </summary>
    static int[]	margins_	= { 76, 0, 0, 0 };

    public enum eMargin
    {
        Top = 0,
        Bottom,
        Left,
        Right,
        Max,
    };
    /// <summary>
    /// A change affects only later calls to open, because calcMargine reads these values only when
    /// a view opens.
    /// </summary>
    public static void setMargine( eMargin type, int value )
    {
        margins_[(int)type] = value;
    }
    public static int getMargine( eMargin type )
    {
        return margins_[(int)type];
    }

    private WebViewObject   webView_;
    private UIButton[]      buttons_;
    private UILabel         label_;
    private bool            bOpen_;

    enum eButton
    {
        Close,
        Back,

        MAX,
    };

    void setup()
    {
        Transform trCtrl = transform;
        NGUIUtilScalableUIRoot.OffsetUIY( trCtrl, true );

        this.buttons_ = new UIButton[(int)eButton.MAX];
        this.buttons_[(int)eButton.Close] = trCtrl.getChildComponent<UIButton>( "BTN_close" );
        this.buttons_[(int)eButton.Back] = trCtrl.getChildComponent<UIButton>( "BTN_return" );
        // Every button sends onClickCB, which tells them apart by comparing GameObjects.
        NGUILibs.registerButtonAllMsgNGUI( this.buttons_, gameObject, "onClickCB", UIButtonMessage.Trigger.OnClick );

		this.label_	= trCtrl.getChildComponent<UILabel>( "Label" );
    }

    public IEnumerator open( string url )
    {
        // Set before anything else, so isOpen reports true for the whole time the coroutine runs.
        this.bOpen_ = true;
        this.setup();

        setTitle( string.Empty );
        // Back starts hidden and is shown only while the page can go back.
        setButtonActive( eButton.Back, false );

        this.webView_ = new GameObject( "WebViewObject" ).AddComponent<WebViewObject>();
        this.webView_.Init( null );


        int[]	margins	= new int[4];
        this.calcMargine( ref margins );

        this.webView_.LoadURL( url );
        this.webView_.SetVisibility( true );
        // The local array follows eMargin order (Top, Bottom, Left, Right) and is passed as left,
        // top, right, bottom.
        this.webView_.SetMargins( margins[2], margins[0], margins[3], margins[1] );


        switch( Application.platform ) {
        case RuntimePlatform.OSXEditor:
        case RuntimePlatform.OSXPlayer:
        case RuntimePlatform.IPhonePlayer:
            // On Apple platforms a window.Unity.call function is added on page load. It passes a
            // message by briefly inserting an iframe whose src is "unity:" plus the message.
            this.webView_.EvaluateJS(
                @"window.addEventListener('load', function() {" +
                @"	window.Unity = {" +
                @"		call:function(msg) {" +
                @"			var iframe = document.createElement('IFRAME');" +
                @"			iframe.setAttribute('src', 'unity:' + msg);" +
                @"			document.documentElement.appendChild(iframe);" +
                @"			iframe.parentNode.removeChild(iframe);" +
                @"			iframe = null;" +
                @"		}" +
                @"	}}, false);");
            break;
        }

        // On every platform, each click on the loaded page calls Unity.call with "clicked".
        this.webView_.EvaluateJS(
            @"window.addEventListener('load', function() {" +
            @"	window.addEventListener('click', function() {" +
            @"		Unity.call('clicked');" +
            @"	}, false);" +
            @"}, false);");

        // Runs once per frame until close sets webView_ to null.
        while( this.webView_ != null ) {
            WebViewObject.eResult result = this.webView_.GetResult();

            switch( result ) {
            case WebViewObject.eResult.Cancel:
                // ユーザーがUIを非表示にした
                break;
            case WebViewObject.eResult.Failed:
                // 表示失敗
                break;
            default:
                {
                    // Outside the cancel and failure results, the back button follows IsGoBack and
                    // the title follows the page title each frame.
                    this.setButtonActive( eButton.Back, this.webView_.IsGoBack() );
                    this.setTitle( this.webView_.GetTitle() );
                }
                break;
            }

            yield return 0;
        }


        this.bOpen_ = false;
        yield break;
    }

    public bool isOpen()
    {
        return this.bOpen_;
    }

    public void close()
    {
        // Destroying the view's GameObject and clearing the field is what ends the polling loop in
        // open.
        if( this.webView_ != null ) {
            Destroy( this.webView_.gameObject );
            this.webView_ = null;
        }
    }

    void back()
    {
        if( this.webView_ != null ) {
            this.webView_.GoBack();
        }
    }

    void setTitle( string title )
    {
		if( this.label_	== null )	{ return; }
        this.label_.text = title;
    }

    void setButtonActive( eButton btn, bool bActive )
    {
        if( this.buttons_[(int)btn] == null )   { return; }
        this.buttons_[(int)btn].gameObject.SetActive( bActive );
    }

    void onClickCB( GameObject obj )
    {
        if( this.buttons_ == null )   { return; }

        // Finds which button sent the click by comparing GameObjects; missing buttons are skipped.
        for( int i=0; i<(int)eButton.MAX; i++ ) {
            if( this.buttons_[i] == null )  continue;
            if( this.buttons_[i].gameObject != obj )  continue;

            switch( (eButton)i ) {
            case eButton.Close:
                this.close();
                break;
			case eButton.Back:
				this.back();
				break;
            }
        }
    }



	private void calcMargine( ref int[]	margins )
	{
		// Scales the base margins by the ratio of screen size to UI design size. If a Y offset
		// exists, it is added twice to the design height first. Example: a 1080x1920 screen with a
		// 720x1280 design and no offset gives a ratio of 1.5, so the top margin of 76 becomes 114.
		Vector2	a		= new Vector2( Screen.width, Screen.height );
		Vector2	b		= new Vector2( NGUIUtilScalableUIRoot.manualWidth, NGUIUtilScalableUIRoot.manualHeight );
		float	offsetY	= NGUIUtilScalableUIRoot.GetOffsetY( true ).y;
		if(offsetY > 0)
		{
			b.y += offsetY * 2;
		}
		Vector2	c		= new Vector2( a.x/b.x, a.y/b.y );
		margins[0] = (int)(margins_[0]*c.y);
		margins[1] = (int)(margins_[1]*c.y);
		margins[2] = (int)(margins_[2]*c.x);
		margins[3] = (int)(margins_[3]*c.x);
	}
}
