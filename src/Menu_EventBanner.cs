/*
 * Rotates event banners. addTexture stores textures paired with banner data looked up by id, setup
 * supplies the prefab, and play starts the playBase coroutine. Every SwapSec seconds, playBase
 * instantiates the next banner, plays its entry tween and the previous banner's exit tween, then
 * destroys the old one. getNextData walks the stored list in a cycle, and stop halts the loop and
 * destroys both live banner objects. A click on any banner calls OnClickCB, and Now gives the data
 * of the banner on display.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// イベントバナー
/// </summary>
public class Menu_EventBanner : MonoBehaviour {

    public float SwapSec = 2.0f; // バナー回転間隔
    public Libs.CB OnClickCB = null;

    //--------------------------------------
    // 内部クラス

    // データ格納
    class Data {
        public Param.Common.BannerData dat;
        public Texture tex;
    }

    class Banner {
        public Param.Common.BannerData dat;
        public GameObject obj;
        public UITweener[] tweens;
        public UITexture tex;

        /// <summary>
        /// All tweens start disabled, so nothing animates until play drives them by group id
        /// through NGUILibs.playTween; 0 is used for entry and 1 for exit.
        /// </summary>
        public void setup(GameObject o, Data dat) {
            obj = o;
            this.dat = dat.dat;
            tex = Libs.getChildComponent<UITexture>(obj.transform, "Texture");
            tex.mainTexture = dat.tex;
            tweens = obj.GetComponents<UITweener>();
            foreach (var tween in tweens) {
                tween.enabled = false;
            }
        }

        public IEnumerator play(MonoBehaviour root, int tween_id) {
            yield return root.StartCoroutine(NGUILibs.playTween(tweens, tween_id));
        }
    }

    // プロパティ

    public bool IsPlaying { get; private set; }

    public Param.Common.BannerData Now {
        get {
            // Null before the first swap and after stop.
            return (now_ != null) ? now_.dat : null;
        }
    }

    // --------------------------------------
    // 内部変数

    List<Data> datas_;
    GameObject banner_prefab_;
    Banner now_;
    Banner prev_;
    /// <summary>
    /// Index of the entry getNextData returns next, kept between 0 and Count-1.
    /// </summary>
    int now_tex_cnt_;

    // --------------------------------------
    // 内部関数

    /// <summary>
    /// インスタンス生成
    /// </summary>
    Banner createNew(Data dat) {
        if (dat == null) {
            return null;
        }

        var new_one = new Banner();
        new_one.setup((GameObject)Instantiate(banner_prefab_), dat);
        // Click messages from every banner go to this object's onClick, so one handler serves all
        // of them.
        NGUILibs.registerButtonMsgNGUI(new_one.obj, gameObject, "onClick", UIButtonMessage.Trigger.OnClick);

        Libs.bindTransform(transform, new_one.obj.transform);

        return new_one;
    }

    // --------------------------------------

    void Awake() {
        datas_ = new List<Data>();
        now_tex_cnt_ = 0;
    }

    void OnEnable() {
        // Unity stops coroutines when the object is deactivated, so a banner left in prev_
        // mid-transition is dropped here, and playBase restarts if playback was on.
        if (prev_ != null) {
            Destroy(prev_.obj);
            prev_ = null;
        }
        if (IsPlaying) {
            StartCoroutine("playBase");
        }
    }

    /// <summary>
    /// 対象バナーが登録済みかどうか
    /// </summary>
    public bool isExistsBanner(int id) {
        foreach (var i in datas_) {
            if (i.dat.banner_id == id) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// テクスチャ追加
    /// </summary>
    public void addTexture(Texture tex, int id) {
        if (tex == null) {
            return;
        }
        var d = new Data();
        if (!GP.Instance.getEventBannerData(id, out d.dat)) {
            return;
        }
        if (isExistsBanner(id)) {
            return;
        }
        d.tex = tex;

        datas_.Add(d);
        // Points the cursor at the newest entry so it is shown next. For example, with three
        // entries, adding a fourth sets 3, and later calls wrap to 0.
        now_tex_cnt_ = datas_.Count - 1;
    }

    public void setup(GameObject banner_prefab) {
        banner_prefab_ = banner_prefab;
    }

    public void play() {
        if (!IsPlaying) {
            if (now_ != null) {
                Destroy(now_.obj);
            }
            // When the object is inactive, IsPlaying stays false, so OnEnable will not start
            // playback later.
            if (!gameObject.activeSelf) {
                return;
            }
            // Started by name so that stop can end it with StopCoroutine("playBase").
            StartCoroutine("playBase");
            IsPlaying = true;
        }
    }

    public void stop() {
        StopCoroutine("playBase");
        IsPlaying = false;
        if (now_ != null) {
            Destroy(now_.obj);
        }
        now_ = null;
        if (prev_ != null) {
            Destroy(prev_.obj);
        }
        prev_ = null;
    }

    Data getNextData() {
        if (datas_.Count <= 0) {
            return null;
        }
        var ret = datas_[now_tex_cnt_];
        ++now_tex_cnt_;
        // For example, with 3 entries and the cursor at 2, this returns entry 2 and sets the
        // cursor to 0.
        now_tex_cnt_ = now_tex_cnt_ % datas_.Count;
        return ret;
    }

    // 再生
    IEnumerator playBase() {
        Data now_tex = null;
        var start = System.DateTime.Now;
        while (true) {
            var now = System.DateTime.Now;
            // Wall-clock DateTime is used, so Time.timeScale does not affect the interval.
            var now_exp_sec = (now - start).TotalMilliseconds * 0.001f;
            // スワップ
            if (now_exp_sec > SwapSec || now_ == null) {
                var tex = getNextData();
                // Keeps the banner already on display from being recreated when getNextData
                // returns the same entry again.
                if ((tex != null) && (now_tex != tex)) {
                    var swap = createNew(tex);
                    StartCoroutine(swap.play(this, 0)); // 次のバナー開始
                    prev_ = now_;
                    now_ = swap;
                    if (prev_ != null) {
                        yield return StartCoroutine(prev_.play(this, 1)); // 前のバナー終了待ち
                        // stop() may have run during the wait and cleared prev_, hence the second
                        // check.
                        if (prev_ != null) {
                            Destroy(prev_.obj);
                            prev_ = null;
                        }
                    }
                }
                now_tex = tex;
                start = now;
            }
            // With zero or one entry there is nothing to rotate, so the loop ends after its first
            // pass.
            if (datas_.Count <= 1) {
                yield break; // 次のバナーがない
            }
            yield return null;
        }
    }

    // クリック
    void onClick(GameObject o) {
        OnClickCB();
    }
}
