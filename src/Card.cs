/*
 * Builds card objects from prefabs and fills them from card data. The static create methods pick a
 * prefab by card class and instantiate it under a parent; for BattleCard the card sits inside an
 * extra parts prefab. They then attach the component, bind the child widgets under "Rocater" and
 * call the virtual setup, which loads CardData, paints faction and rarity art and assigns the
 * texture. setTexture and OnEnable both refresh the status icons, and OnDestroy tears down the
 * parts object and drops the texture and data references. Widget binding must run before setup,
 * because setup writes into those widgets.
 */
using Param.Card;
using UnityEngine;


/// <summary>
/// カードクラス
/// </summary>
public class Card : MonoBehaviour
{
    #region フィールド
    //  カード内ウィジット
    private UISprite facter_icon_;
    private UISprite facter_frame_;
    private UISprite card_frame_;
    private GameObject new_icon_;
    #endregion

    #region プロパティ
    //カードデータ
    public CardData Data { get; protected set; }

    /// <summary>
    /// カードテクスチャ
    /// </summary>
    public UITexture Tex { get; protected set; }

    /// <summary>
    /// カード全体のマスターになるトランスフォーム(表示制御に使う)
    /// </summary>
    public Transform Rocater { get; protected set; }

    /// <summary>
    /// パーツのルートゲームオブジェクトのトランスフォームを保持しておく
    /// ※ここで参照できない場合は無視
    /// </summary>
    public Transform PartsRoot { get; protected set; }

    /// <summary>
    /// パーツをネストするトランスフォーム
    /// </summary>
    public Transform PartsTextures { get; private set; }

    /// <summary>
    /// テクスチャの種別
    /// </summary>
    public ResourcesPath.eCardTexType TexType { get; private set; }

    #endregion

    #region 関数
    /// <summary>
    /// カードを複製
    /// </summary>
    public virtual void copy(Card src)
    {
        // The card shares the source's CardData object and texture. setTexture then recomputes the
        // UVs from this card's own TexType together with the copied data.
        Data = src.Data;
        setTexture(src.Tex.mainTexture);
    }

    ///	カードを生成する
    public static T create<T>(int card_id, Transform parent, ResourcesPath.eCardTexType tex_type, object arg = null) where T : Card
    {
        T card = create_base<T>(card_id, parent, tex_type, arg);
        if (card == null)
        {
            return null;
        }

        // TexType is stored before setup, so setTexture, which runs inside setup, already sees it
        // when deciding whether to apply COMMON UVs.
        card.TexType = tex_type;

        // The card object is returned whatever setup returns. Callers can test Data for null to
        // see whether card data loaded.
        card.setup(card_id, tex_type);

        return card;
    }

    /// <summary>
    /// カード生成(任意のテクスチャ指定生成)
    /// </summary>
    /// <typeparam name="T">カードクラス</typeparam>
    /// <param name="card_id">カードID</param>
    /// <param name="parent">親</param>
    /// <param name="card_tex">使用テクスチャ</param>
    /// <param name="tex_type">テクスチャ種別: Common/Menu以外は未対応</param>
    /// <param name="arg">カード生成引数</param>
    public static T create<T>(int card_id, Transform parent,
        Texture card_tex, ResourcesPath.eCardTexType tex_type, object arg = null) where T : Card
    {
        T card = create_base<T>(card_id, parent, tex_type, arg);
        if (card == null)
        {
            return null;
        }

        // This overload's setup does not set TexType itself. This assignment is therefore the only
        // one on this path, and it must come before setup for the COMMON UV check to work.
        card.TexType = tex_type;

        card.setup(card_id, card_tex);

        return card;
    }

    /// <summary>
    /// カードパーツのトランスフォーム親を取得
    /// </summary>
    /// <param name="tex_type">種別</param>
    /// <param name="arg">引数</param>
    /// <param name="parent_name">カードルート部分から親の階層名</param>
    /// <returns>パーツのプレハブパス</returns>
    private static string getCardPartsPath<T>(ResourcesPath.eCardTexType tex_type, object arg, out string parent_name) where T : Card
    {
        // デフォルトで初期化
        parent_name = string.Empty;
        // Only BattleCard gets a parts prefab: "Prefabs/Scenes/Battle/BattleCard" with parent_name
        // "Rocater/textures". The type is compared exactly, so every other type, including
        // subclasses of BattleCard, gets an empty path, which create_base reads as no parts.
        System.Type type = typeof(T);
        // バトル用
        if (type == typeof(BattleCard))
        {
            parent_name = "Rocater/textures";
            return "Prefabs/Scenes/Battle/BattleCard";
        }

        // それ以外には現状なし
        return string.Empty;
    }

    /// <summary>
    /// カードのプレハブパス取得
    /// </summary>
    private static string getCardPath<T>(ResourcesPath.eCardTexType tex_type, object arg = null) where T : Card
    {
        // EditCard uses its own prefab. Any other type, compared exactly, takes the common card
        // prefab chosen by tex_type.
        System.Type type = typeof(T);
        // 編集画面
        if (type == typeof(EditCard))
        {
            return "Prefabs/Scenes/Card/EditCard";
        }

        return ResourcesPath.Prefabs.Common.Card(tex_type);
    }

    /// <summary>
    /// カード生成(ベース・プレファブには依存しない形で処理する)
    /// </summary>
    private static T create_base<T>(int card_id, Transform parent, ResourcesPath.eCardTexType tex_type, object arg = null) where T : Card
    {
        // ターゲットとなるカードのハンドル取得
        string card_path = getCardPath<T>(tex_type, arg);

        // カードパーツ情報を取得
        string parent_name = string.Empty;
        string pp_path = getCardPartsPath<T>(tex_type, arg, out parent_name);
        // A missing card prefab logs a warning and yields null before anything is instantiated.
        Object card_prefab = Resources.Load(card_path);
        if (card_prefab == null)
        {
            Debug.LogWarning("[error!] not found [" + card_path + "]");
            return null;
        }

        // プレハブからゲームオブジェクトを生成
        GameObject obj = Instantiate(card_prefab) as GameObject;

        // 拡張パーツを作る場合
        GameObject parts_obj = null;
        // 戻り値
        T ret = null;
        // With a parts path, the parts object is parented to parent, and the card prefab is nested
        // under the parts child named parent_name, or under the parts root when that child is
        // absent. The T component goes on the parts object. Without a parts path, the card object
        // goes straight under parent.
        if (pp_path != string.Empty)
        {
            parts_obj = Instantiate(Resources.Load(pp_path)) as GameObject;
            // パーツプレファブが正常にロードできたら以下を実行
            if (parts_obj != null)
            {
                Libs.bindTransform(parent, parts_obj.transform);

                // 親となるGameObjectを探す
                Transform target_go = parts_obj.transform.FindChild(parent_name);
                if (target_go == null)
                {
                    target_go = parts_obj.transform;
                }

                Libs.bindTransform(target_go, obj.transform);
                // Here ret sits on parts_obj, not on the card object, so PartsTextures records
                // where the card was nested.
                ret = Libs.attachComponent<T>(parts_obj);
                ret.PartsTextures = target_go;
            }
        }
        else
        {
            Libs.bindTransform(parent, obj.transform);
        }

        // ret is still null when there is no parts path or the parts prefab did not produce a
        // GameObject. In that case T is attached to the card object itself.
        if (ret == null)
        {
            ret = Libs.attachComponent<T>(obj);
        }

        if (parts_obj != null)
        {
            ret.PartsRoot = parts_obj.transform;
        }

        // Widgets are bound from the card prefab's "Rocater" child even when the component lives
        // on the parts object. This has to happen before setup uses them.
        ret.setupBase(obj.transform.FindChild("Rocater"));

        return ret;
    }

    /// <summary>
    /// カードの有効化(表示可)処理
    /// </summary>
    protected virtual void OnEnable()
    {
        // Status icons are refreshed each time the card becomes active, as well as on each
        // setTexture.
        updateStatusIcons();
    }

    /// <summary>
    /// カードの破棄処理
    /// </summary>
    protected virtual void OnDestroy()
    {
        // カードを破棄する際にパーツ部分も一緒に消す
        if (PartsRoot != null)
        {
            // For BattleCard the component lives on the parts object, so PartsRoot is its own
            // GameObject. Destroying it also removes the card object nested beneath it.
            Destroy(PartsRoot.gameObject);
            PartsRoot = null;
        }
        // 自クラスのメインテクスチャを削除
        if (Tex != null)
        {
            // Clearing mainTexture drops the widget's reference to the card texture. The texture
            // asset itself is not destroyed here.
            Tex.mainTexture = null;
            Tex = null;
        }
        Data = null;
    }

    /// <summary>
    /// カードのセットアップ
    /// </summary>
    private void setupBase(Transform rocater)
    {
        // ロケータ部分
        Rocater = rocater;
        // カードの情報
        Transform tf_parent = Rocater.FindChild("textures");

        // Widget paths are relative to Rocater, with the main texture at "textures/Image".
        Tex = Libs.getChildComponent<UITexture>(tf_parent, "Image");
        facter_icon_ = Libs.getChildComponent<UISprite>(Rocater, "fact/icon");
        facter_frame_ = Libs.getChildComponent<UISprite>(Rocater, "fact/frame");
        card_frame_ = Libs.getChildComponent<UISprite>(Rocater, "frame/frame");
        new_icon_ = Libs.getChildGameObject(Rocater, "status/new");
    }

    /// <summary>
    /// カードのセットアップ
    /// </summary>
    /// <param name="tex_type">カードテクスチャ種別</param>
    /// <returns>正常にセットアップが行われたら真</returns>
    public virtual bool setup(int card_id, ResourcesPath.eCardTexType tex_type)
    {
        // When the data load fails, this returns false before any widget or texture changes,
        // leaving any previously loaded Data in place.
        if (loadCardData(card_id) == false)
        {
            return false;
        }

        // The parameterless setupBase fills the faction icon, faction frame and rarity frame from
        // Data, which loadCardData has just set.
        setupBase();
        setTexture(GP.Instance.loadCardTexture(tex_type, card_id));
        // TexType is set after setTexture here, so on this path the COMMON UV check relies on the
        // value create already stored.
        TexType = tex_type;
        return true;
    }

    /// <summary>
    /// カードのセットアップ(任意のテクスチャで生成)
    /// </summary>
    /// <param name="card_id">カードID</param>
    /// <param name="tex">指定テクスチャ</param>
    /// <returns>正常にセットアップ可能だったら真</returns>
    public virtual bool setup(int card_id, Texture tex)
    {
        if (loadCardData(card_id) == false)
        {
            return false;
        }

        setupBase();
        setTexture(tex);
        return true;
    }

    private void setupBase()
    {
        // Data.faction is cast to Param.Common.eFaction, while rarity is passed to the frame
        // unchanged.
        GP.Instance.setFactionSpriteIcon((Param.Common.eFaction)Data.faction, facter_icon_);
        GP.Instance.setFactionSpriteFrame((Param.Common.eFaction)Data.faction, facter_frame_);
        GP.Instance.setCardFrame(Data.rarity, card_frame_);
    }

    /// <summary>
    /// カードの各種データを取得
    /// </summary>
    /// <returns>正常であれば真</returns>
    private bool loadCardData(int card_id)
    {
        CardData data = null;

        // データをロード
        if (GP.Instance.getCardData(card_id, out data) == false)
        {
            return false;
        }
        // 正常であればデータをキャッシュ
        Data = data;
        // Data is replaced only on success, so a failed lookup keeps the old card data.
        return true;
    }

    /// <summary>
    /// カードのテクスチャを更新する
    /// </summary>
    public void setTexture(Texture tex)
    {
        // メインテクスチャ指定
        Tex.mainTexture = tex;
        // アイコンを更新
        updateStatusIcons();
        // カードの共通テクスチャの場合だけ対応しておく。
        if (TexType == ResourcesPath.eCardTexType.COMMON)
        {
            // 共通データの場合はUV情報参照
            if (Data != null)
            {
                // UVs come from the card's draw data only for COMMON textures with Data loaded.
                // Otherwise Tex.uvRect keeps its current value.
                CardDrawData data = null;
                // パラメータが正常に取得できた場合のみ設定
                if (GP.Instance.getCardDrawData(Data.card_id, out data))
                {
                    // The draw data maps directly to x, y, width and height. For example, 0, 0.5,
                    // 0.25, 0.5 selects a region 0.25 wide and 0.5 high whose corner sits at (0,
                    // 0.5) in UV space.
                    Tex.uvRect = new Rect(data.card_uv_x, data.card_uv_y, data.card_uv_w, data.card_uv_h);
                }
            }
        }
    }
    #endregion

    #region 関数(protected)
    /// <summary>
    /// ステータスを表すアイコンを更新
    /// </summary>
    protected virtual void updateStatusIcons()
    {
        // レアリティによるフレームの表示切替
        if (facter_frame_ != null && Data != null)
        {
            // The faction frame shows only from rarity 5 up: rarity 4 hides it and rarity 5 shows
            // it. With no Data loaded, the frame is left as it is.
            Libs.SetActive(facter_frame_.gameObject, (Data != null && Data.rarity >= 5));
        }
        // New
        if (new_icon_ != null)
        {
            // This base version always hides the new marker; subclasses can override
            // updateStatusIcons.
            Libs.SetActive(new_icon_, false);
        }
    }
    #endregion
}
