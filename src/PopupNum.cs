/*
 * Plays a short popup that moves a displayed object by Velocity and fades its color to zero alpha
 * over PlayTime. play uses the first assigned display in the order Label, Sprite, SpriteOne, and
 * otherwise only moves Prefab. Each path runs the shared play(string), which drives an iTween
 * value from 0 to 1 and has iTween call the named lerp method on every update. Afterwards the
 * object can destroy itself, and Prefab is hidden.
 */
using UnityEngine;
using System.Collections;

public class PopupNum : MonoBehaviour
{
    public bool IsAwakePlay;
    public bool IsAutoDestroy;
    public float PlayTime;
    public Vector3 Velocity;
    public iTween.EaseType EaseType;
    public UILabel Label;
    public SpriteNum Sprite;
    public UISprite SpriteOne;
    public GameObject Prefab;
    private Color startColor;
    private Vector3 startPos;
    private Color endColor;
    private Vector3 endPos;
    private Transform tr;

    /// <summary>
    /// Color.clear means the widget's current color is taken when playing. Once captured it is kept
    /// for later runs, so clear itself cannot serve as a start color.
    /// </summary>
    public Color StartColor = Color.clear;

	// Use this for initialization
	void Start () {
        // 勝手に再生
        if(IsAwakePlay){
            StartCoroutine(play());
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public IEnumerator play()
    {
        if (Label != null)
        {
            yield return StartCoroutine(playLabel());
        }
        else if( Sprite != null )
        {
            yield return StartCoroutine(playSprite());
        }
        else if( SpriteOne != null)
        {
            yield return StartCoroutine(playSpriteOne());
        }
        else
        {
            yield return StartCoroutine(play("lerpBasic"));
        }

        if(IsAutoDestroy){
            // Destroy takes effect at the end of the frame, so Prefab is still hidden below.
            Destroy(gameObject);
        }
        if( Prefab != null ){
            Libs.SetActive( Prefab, false );
        }
    }

    // NumPopのときは数値を再設定する
    public void setNum(int num)
    {
        if (Label != null)
        {
            Label.text = num.ToString();
        }
        else if( Sprite != null )
        {
            Sprite.setNum( num );
        }
    }

    // NumPopのときは数値を再設定する
    public void setText(string text)
    {
        if (Label != null)
        {
            Label.text = text;
        }
        // Not an else branch: both displays are updated when both are assigned, and text that is
        // not an integer shows 0 on the sprite.
        if( Sprite != null )
        {
            int num = 0;
            int.TryParse( text, out num );
            Sprite.setNum( num );
        }
    }

    /// <summary>
    /// Replaces Prefab with the label's object, so that object is what moves and is hidden at the
    /// end.
    /// </summary>
    private IEnumerator playLabel()
    {
        // UISpriteベースのフォント
        Prefab = Label.gameObject;

        if (StartColor == Color.clear)
        {
            StartColor = Label.color;
        }
        yield return StartCoroutine(play("lerpLabel"));
        Label.color = endColor;
    }

    private IEnumerator playSprite()
    {
        Prefab = Sprite.gameObject;

        if (StartColor == Color.clear)
        {
            StartColor = Sprite.VertexColor;
        }
        yield return StartCoroutine( play("lerpSprite") );
        Sprite.VertexColor = endColor;
    }

    private IEnumerator playSpriteOne()
    {
        Prefab = SpriteOne.gameObject;

        if (StartColor == Color.clear)
        {
            StartColor = SpriteOne.color;
        }
        yield return StartCoroutine(play("lerpSpriteOne"));
        SpriteOne.color = endColor;
    }

	private IEnumerator play( string lerpFuncName ){
        if( Prefab == null ){
            yield break;
        }

        Libs.SetActive( Prefab, true );

        startColor = StartColor;
        startPos = Prefab.transform.localPosition;
        // The end color keeps the start RGB with alpha 0. The end position is offset from wherever
        // Prefab is now, so a replay without resetting the position starts from the previous end
        // point.
        endColor = startColor;
        endColor.a = 0;
        endPos = startPos + Velocity;
        tr = Prefab.transform;

        // 補間再生
        Hashtable hash = new Hashtable();
        hash.Add("time", PlayTime);
        hash.Add("easetype", EaseType);
        // iTween calls this method by name on gameObject with each value from 0 to 1, so it must
        // exist on this GameObject.
        hash.Add("onupdate", lerpFuncName);
        hash.Add("from", 0f);
        hash.Add("to", 1f);

        // iTween adds a component to gameObject for the tween and removes it when done, which the
        // loop below polls; any other iTween on the same object also keeps it waiting.
        iTween.ValueTo(gameObject, hash);

        // 再生が終わるまで待つ
        while (gameObject.GetComponent<iTween>() != null)
        {
            yield return null;
        }

        // 最終点を出す
        tr.localPosition = endPos;
	}

    private void lerpSprite(float t)
    {
        Sprite.setColor(MMath.lerpColor(startColor, endColor, t));
        tr.localPosition = MMath.lerpVector3(startPos, endPos, t);
    }
    private void lerpLabel(float t)
    {
        Label.color = MMath.lerpColor(startColor, endColor, t);
        tr.localPosition = MMath.lerpVector3(startPos, endPos, t);
    }
    private void lerpSpriteOne(float t)
    {
        SpriteOne.color = MMath.lerpColor(startColor, endColor, t);
        tr.localPosition = MMath.lerpVector3(startPos, endPos, t);
    }
    private void lerpBasic(float t)
    {
        tr.localPosition = MMath.lerpVector3(startPos, endPos, t);
    }
}
