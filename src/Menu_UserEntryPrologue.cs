/*
 * Shows a sequence of text pages in one label. setup stores the pages and shows the first one. The
 * play coroutine then fades the page in and advances one page per click, fading out and back in
 * between pages. A click whose ray hits a collider on the Default layer stops the sequence at
 * once, while clicking past the last page fades out and calls OnActionEndCB. The skip button
 * reports through OnClickCB with index 0. Awake must run before setup or play, since it collects
 * the label, tweens and touch icon.
 */
using UnityEngine;
using System.Collections;

public class Menu_UserEntryPrologue : MonoBehaviour
{
    enum eTween
    {
        AlphaIn,
        AlphaOut,

    }

    public enum eBtn
    {
        Skip,

        MAX,
    };

    public Libs.SelectCB OnClickCB;
    public Libs.CB OnActionEndCB;

    void Awake()
    {
        Transform myTra = transform;
        label_ = Libs.getChildComponent<UILabel>(myTra, "Label");
        button_ = Libs.getChildComponent<UIButton>(myTra, "skip");

        // Passing true also collects tweeners on inactive children, so tweens on objects that
        // start disabled are still found.
        tweens_ = label_.GetComponentsInChildren<UITweener>(true);
        touch_icon_ = Libs.getChildGameObject(myTra, "touch");

        NGUILibs.registerButtonMsgNGUI(button_.gameObject, gameObject, "onClickCB", UIButtonMessage.Trigger.OnClick);
    }

    public void setup(string[] texts)
    {
        // The field is cleared first, so a null or empty array leaves play returning at once
        // instead of replaying the previous pages.
        texts_ = null;
        if (texts == null)
        {
            Debug.LogWarning("Invalid Text");
            return;
        }

        if (texts.Length <= 0)
        {
            Debug.LogWarning("Invalid Text");
            return;
        }

        texts_ = texts;
        setText(texts_[0]);

    }

    public IEnumerator play()
    {
        if (texts_ == null)
        {
            Debug.LogWarning("Invalid Text");
            yield break;
        }

        int cnt = 0;
        setText(texts_[cnt]);
        yield return StartCoroutine(NGUILibs.playTween(tweens_, (int)eTween.AlphaIn));
        while (true)
        {
            Libs.SetActive(touch_icon_, true);
            // The touch icon is shown only while a click is awaited and is hidden before each page
            // change.
            yield return StartCoroutine(Libs.clickCoroutine());
            Ray ray = SceneBase.MenuCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            // A hit breaks out with cnt still below the page count, so the closing fade and
            // OnActionEndCB are both skipped.
            if (Physics.Raycast(ray, out hit, 100000.0f, 1 << LayerMask.NameToLayer("Default")))
            {
                break;
            }

            ++cnt;
            // With 3 pages, the third click makes cnt 3 and leaves the loop while the last page is
            // still on screen, which the fade-out below then hides.
            if (cnt >= texts_.Length)
            {
                break;
            }

            Libs.SetActive(touch_icon_, false);
            yield return StartCoroutine(changeText(texts_[cnt]));
            yield return 0;
        }

        Libs.SetActive(touch_icon_, false);

        if (cnt >= texts_.Length)
        {
            yield return StartCoroutine(NGUILibs.playTween(tweens_, (int)eTween.AlphaOut));
            OnActionEndCB();
        }
        
    }

    /// <summary>
    /// The text is swapped between the fade-out and the fade-in, so the new page never appears at
    /// full alpha before fading.
    /// </summary>
    IEnumerator changeText(string text)
    {
        yield return StartCoroutine(NGUILibs.playTween(tweens_, (int)eTween.AlphaOut));
        setText(text);
        yield return StartCoroutine(NGUILibs.playTween(tweens_, (int)eTween.AlphaIn));
    }

    void setText(string text)
    {
        label_.text = text;
    }

    void onClickCB(GameObject obj)
    {
        if (obj == button_.gameObject)
            OnClickCB(0);
    }

    string[] texts_;

    UILabel label_;
    UITweener[] tweens_;
    UIButton button_;
    GameObject touch_icon_;

}
