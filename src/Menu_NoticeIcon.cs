/*
 * Shows a notification badge with either a number or an exclamation mark, never both. Awake finds
 * both children by name and hides them, and then setNum or setExclamation shows one and hides the
 * other.
 */
using UnityEngine;

public class Menu_NoticeIcon : MonoBehaviour
{
    private UILabel     num_;               // 通知用数字
    private GameObject  exclamation_icon_;  // ！マークアイコン

    private void Awake()
    {
        Transform basetr = transform;

        exclamation_icon_ = basetr.FindChild( "exclamation" ).gameObject;
        num_ = basetr.getChildComponent<UILabel>( "num" );


        // Both parts start hidden, so the badge shows nothing until setNum or setExclamation is
        // called.
        if( exclamation_icon_ != null ) {
            Libs.SetActive( exclamation_icon_.gameObject, false );
        }
        if( num_ != null ) {
            Libs.SetActive( num_.gameObject, false );
        }
    }

    /// <summary>
    /// 通知の数字セット
    /// </summary>
    /// <param name="num">通知用の数</param>
    public void setNum( int num )
    {
        if( num_ != null ) {
            Libs.SetActive( num_.gameObject, true );
            // Any int, including 0, is written as text and shown.
            num_.text = num.ToString();
        }

        if( exclamation_icon_ != null ) {
            Libs.SetActive( exclamation_icon_, false );
        }
    }

    /// <summary>
    /// 通知の数字は消して、！マークを表示するようにする
    /// </summary>
    public void setExclamation()
    {
        if( exclamation_icon_ != null ) {
            Libs.SetActive( exclamation_icon_, true );
        }

        if( num_ != null ) {
            Libs.SetActive( num_.gameObject, false );
        }
    }
}
