/*
 * Runs PvP matchmaking and turn exchange by polling a server through NetworkUtility and reading
 * the replies from GP. One endless pooling coroutine, started once by Init, advances a timer for
 * each PoolingInfo slot and, when a slot's interval elapses, awaits that slot's poll (matching
 * status or battle update). The three *MatchingStart coroutines fill
 * BattleManager.BattleSetupParam, send an enter request, then poll until the status reaches
 * WaitBattle, taking the opponent from GP's battle data. MatchingBattleStart then waits for
 * Battling, and the battle-update methods exchange turns numbered by ThisBattleUpdateCount. Every
 * outcome becomes a ResponseResult that is queued and dispatched at once to OnCallBack
 * subscribers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MatchingSystem : Singleton<MatchingSystem>
{
    /// <summary>
    /// Each value indexes both poolingInfos_ and poolingFuncs_, so this order must match the
    /// delegate array built in Awake (MatchingUpdate → poolingMatching, BattleUpdate →
    /// poolingBattleUpdate); MAX is the slot count, 2.
    /// </summary>
    private enum ePooling
    {
        MatchingUpdate,
        BattleUpdate,
        MAX,
    }

    public enum eNetworkState
    {
        Idle,
        Error,
    }

    /// <summary>
    /// 戻り値種別
    /// </summary>
    public enum eReturnType
    {
        /// <summary>
        /// Idle is 0, so a ResponseResult whose returnType was never set reads as Idle.
        /// </summary>
        Idle = 0,

        Success,
        Cancel,
        Error,
    };

    /// <summary>
    /// Slot of GP's battle update arrays that carries the opponent's turn; BattleCtrl_NetworkPlayer
    /// waits on IsBattleUpdate[1] before BattleManager reads it.
    /// </summary>
    public enum ePlayerID
    {
        Ally = 1,
    }

    /// <summary>
    /// One queued outcome for OnCallBack. Error results carry the code in returnValue and the text
    /// in description, and results from matching polls also carry the received matchingData;
    /// description starts empty rather than null.
    /// </summary>
    public class ResponseResult
    {
        public eReturnType returnType;
        public int returnValue;
        public string description;
        public Param.Matching.MatchingUpdateData matchingData;
        public ResponseResult() { description = String.Empty; }
    }

    public delegate void CallBack(ResponseResult result);
    public event CallBack OnCallBack;

    /// <summary>
    /// Both intervals are read from GP on every access, so StartPooling uses whatever value is
    /// current when it arms a slot.
    /// </summary>
    public static float BATTLE_UPDATE_TIMING_TIME { get { return GP.Instance.BattleCommon.battle_update_timing; } }
    public static float MATCHING_TIMING_TIME { get { return GP.Instance.BattleCommon.matching_update_timing; } }

    /// <summary>
    /// Written only by onNetworkCB: every delivered result sets Idle, and only an Error result
    /// leaves it at Error.
    /// </summary>
    public eNetworkState NetworkState { get; private set; }
    /// <summary>
    /// Cleared by each matching start before polling begins, and set by poolingMatching when a poll
    /// sees the matching status change.
    /// </summary>
    public bool IsUpdateState { get; private set; }

    /// <summary>
    /// Wall-clock time of the last StartPooling or observed state change. LastStateTimeGame is the
    /// frame-time counter that is reset at the same points and advanced in LateUpdate.
    /// </summary>
    public System.DateTime LastStateTime { get; private set; }
    public float LastStateTimeGame { get; private set; }
    /// <summary>
    /// Polls completed since the last StartPooling, status change or battle data arrival.
    /// forceMatchingTimeout jumps it to AppliConstants.MATCHING_TIMEOUT_COUNT, and
    /// MatchingBattleStart waits for it to be above zero.
    /// </summary>
    public int NowUpdateCount { get; private set; }
    /// <summary>
    /// Sequence number sent with battle updates. MatchingBattleStart sets 3 when it finishes and
    /// BattleStart sets 1. Polls send it unchanged, and SendBattleUpdateData advances it by one
    /// after a successful send.
    /// </summary>
    public int ThisBattleUpdateCount { get; private set; }
    public bool IsNowMathing { get; private set; }  // マッチング中かどうか
    /// <summary>
    /// Static and set by whichever matching start ran last; every later matching, battle-start and
    /// battle-update send passes it.
    /// </summary>
    private static NetworkUtility.eMatchingType NowMathingType;

    private ePooling pooling_;
    private PoolingInfo[] poolingInfos_;

    private delegate IEnumerator PoolingFunc(PoolingInfo info);
    private PoolingFunc[] poolingFuncs_;

    /// <summary>
    /// The previous poll's matching data, compared with each new reply to detect status changes. It
    /// is created in Awake so the first comparison has an object to read.
    /// </summary>
    private Param.Matching.MatchingUpdateData currentData_;

    /// <summary>
    /// Results waiting for dispatch; the HandleResponse* methods fill it and LateUpdate empties it.
    /// </summary>
    private List<ResponseResult> responseList_;

    private int error_code_;
    private string error_discription_;

    /// <summary>
    /// Set by MatchingCancel and cleared only by matchingCancelInner; only the three matching-start
    /// loops check it.
    /// </summary>
    private bool is_cancel_;

    /// <summary>
    /// Keeps Init from starting a second pooling coroutine.
    /// </summary>
    private bool is_inited_;

    /// <summary>
    /// True while a polling battle-update send is in flight. SendBattleUpdateData waits on it so
    /// that its own send does not overlap a poll's.
    /// </summary>
    private bool is_pooling_now_;

    /// <summary>
    /// The slot and delegate arrays must exist before Init, because Init starts the pooling
    /// coroutine that reads them.
    /// </summary>
    void Awake()
    {
        currentData_ = new Param.Matching.MatchingUpdateData();
        poolingInfos_ = new PoolingInfo[(int)ePooling.MAX];
        for (int i = 0; i < poolingInfos_.Length; ++i)
        {
            poolingInfos_[i] = new PoolingInfo();
        }
        poolingFuncs_ = new PoolingFunc[2] { poolingMatching, poolingBattleUpdate };
        responseList_ = new List<ResponseResult>();
        // onNetworkCB is subscribed first, so it runs before any handler added later.
        OnCallBack += onNetworkCB;
        Init();
    }

    /// <summary>
    /// Term sets OnCallBack to null, which drops every subscriber and not just onNetworkCB, before
    /// the base teardown.
    /// </summary>
    protected override void OnDestroy()
    {
        Term();
        OnCallBack -= onNetworkCB;
        base.OnDestroy();
    }

    /// <summary>
    /// Delivers queued results to OnCallBack in queue order, then empties the queue. The
    /// HandleResponse* methods also call this directly, so a result reaches subscribers within the
    /// same call that creates it. Each such direct call also adds one Time.deltaTime to
    /// LastStateTimeGame.
    /// </summary>
    void LateUpdate()
    {
        if (responseList_.Count > 0)
        {
            foreach (var result in responseList_)
            {
                if (OnCallBack != null)
                {
                    OnCallBack(result);
                }
            }
            responseList_.Clear();
        }
        LastStateTimeGame += Time.deltaTime;
    }

    /// <summary>
    /// Idempotent: after the first call it returns at once.
    /// </summary>
    public void Init()
    {
        if (is_inited_) {
            return;
        }
        is_inited_ = true;
        // Started by name so that Term's StopCoroutine("pooling") can stop it; Unity stops a
        // coroutine by string only if it was started with the string overload.
        StartCoroutine("pooling");
        responseList_.Clear();
    }

    public void Term()
    {
        StopCoroutine("pooling");
        StopPoolingAll();
        OnCallBack = null;
    }

    /// <summary>
    /// Sets the poll count to the timeout threshold. Polling continues, and the next status change
    /// or StartPooling resets the count to zero.
    /// </summary>
    public void forceMatchingTimeout()
    {
        NowUpdateCount = AppliConstants.MATCHING_TIMEOUT_COUNT;
    }

    /// <summary>
    /// Coliseum matchmaking: prepares the battle setup, sends the enter packet with the user's
    /// coliseum data, waits for the request, then polls matching status until WaitBattle.
    /// Cancellation is checked every frame in both waits. A request error ends the coroutine with
    /// an Error result, and missing battle data queues an error and cancels. On success a Success
    /// result is queued.
    /// </summary>
    public IEnumerator ColiseumMatchingStart(Param.User.User this_user, int last_select_deck_id, int coliseum_id, int coliseum_type) 
    {
        // バトルのセットアップパラメータ
        BattleManager.BattleSetupParam = new BattleManager.SetupParam();
        BattleManager.BattleSetupParam.mode = BattleManager.eMode.ColiseumPvP;
        BattleManager.BattleSetupParam.player = GP.Instance.PlayerData;
        BattleManager.BattleSetupParam.quest_data = null;
        BattleManager.BattleSetupParam.user_deck_type = last_select_deck_id;
        BattleManager.BattleSetupParam.last_coliseum_type = coliseum_type;
        // The hb_table_id comes from the selected coliseum type's data; the friend and free modes
        // use fixed ids instead.
        BattleManager.BattleSetupParam.hb_table_id = GP.Instance.getColiseumData((Param.Common.eColiseumType)coliseum_type).hit_and_blow_facter_id;
        NowUpdateCount = 0;
        NowMathingType = NetworkUtility.eMatchingType.Coliseum;
        IsNowMathing = true;
        GP.Instance.resetMatchingData();

        bool is_end_loop = false;

        // 送信用オブジェクトをシリアライズに合わせて生成
        Param.Matching.MatchingUserData user_data = Param.Matching.MatchingUserData.serializeUserData(this_user, last_select_deck_id, GP.Instance.NowColiseumInfo.getUserData((Param.Common.eColiseumType)coliseum_type));
        Param.Matching.MatchingEnterPacket enter_packet = new Param.Matching.MatchingEnterPacket();
        enter_packet.coliseum_id = coliseum_id;
        enter_packet.coliseum_type = coliseum_type;
        enter_packet.user_data = user_data;

        StartCoroutine(NetworkUtility.sendMatchingEnter(enter_packet));
        // Waits one frame after starting the send before checking WWWManager.isDone.
        yield return null;

        while (!WWWManager.Instance.isDone())
        {
            if (is_cancel_)
            {
                matchingCancelInner();
                yield break;
            }
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            HandleResponseError(WWWManager.Instance.getError(), WWWManager.Instance.getMessage());
            yield break;
        }

        IsUpdateState = false;
        StartPooling(ePooling.MatchingUpdate);
        is_end_loop = false;
        while (!is_end_loop)
        {
            if (is_cancel_)
            {
                matchingCancelInner();
                yield break;
            }

            // Statuses other than the three handled, such as Idle before the first reply, just
            // wait another frame. In SearchEnemy or WaitUserData, deserializeUserData runs every
            // frame but fills enemy_user only once. It fails only while GP has no battle update
            // data, and that failure aborts matching.
            switch (NowMatchingState)
            {
                case Param.Matching.eMatchingStatus.SearchEnemy:
                case Param.Matching.eMatchingStatus.WaitUserData:
                    if (!deserializeUserData()) {
                        HandleResponseError(WWWManager.Instance.getError(), WWWManager.Instance.getMessage());
                        matchingCancelInner();
                        yield break;
                    }
                    break;

                // バトル開始
                case Param.Matching.eMatchingStatus.WaitBattle:
                    is_end_loop = true;
                    // Polling stops here so that no further status replies arrive after
                    // WaitBattle.
                    StopPoolingAll();
                    break;
            }

            yield return null;
        }

        StopPoolingAll();
        // Repeated after the loop because WaitBattle may be the first status seen, in which case
        // enemy_user has not been filled yet.
        if (!deserializeUserData()) {
            HandleResponseError(WWWManager.Instance.getError(), WWWManager.Instance.getMessage());
            matchingCancelInner();
            yield break;
        }
        // HandleResponse dispatches immediately, so subscribers run while IsNowMathing is still
        // true; the flag is cleared only afterwards.
        HandleResponse(eReturnType.Success);
        IsNowMathing = false;
    }

    /// <summary>
    /// Friend-battle matchmaking. It follows the same flow as the coliseum version, but the user
    /// data is built without coliseum data, the enter request names the friend's user id, and the
    /// battle uses a fixed hb_table_id and no background name.
    /// </summary>
    public IEnumerator FriendBattleMatchingStart(Param.User.User this_user, int last_select_deck_id, int friend_user_id)
    {
        // バトルのセットアップパラメータ
        BattleManager.BattleSetupParam = new BattleManager.SetupParam();
        BattleManager.BattleSetupParam.mode = BattleManager.eMode.FriendBattlePvP;
        BattleManager.BattleSetupParam.player = GP.Instance.PlayerData;
        BattleManager.BattleSetupParam.quest_data = null;
        BattleManager.BattleSetupParam.user_deck_type = last_select_deck_id;
        BattleManager.BattleSetupParam.is_last_friend_battle_oneside = false;
        BattleManager.BattleSetupParam.hb_table_id = 900001;
        BattleManager.BattleSetupParam.bg_name = null;

        NowUpdateCount = 0;
        GP.Instance.resetMatchingData();
        NowMathingType = NetworkUtility.eMatchingType.FriendBattle;
        IsNowMathing = true;

        bool is_end_loop = false;

        // 送信用オブジェクトをシリアライズに合わせて生成
        Param.Matching.MatchingUserData user_data = Param.Matching.MatchingUserData.serializeUserData(this_user, last_select_deck_id, null);
        Param.Matching.MatchingUserData enter_packet = new Param.Matching.MatchingUserData();
        enter_packet = user_data;

        StartCoroutine(NetworkUtility.sendFriendBattleMatchingEnter(friend_user_id, enter_packet));
        yield return null;

        while (!WWWManager.Instance.isDone())
        {
            if (is_cancel_)
            {
                matchingCancelInner();
                yield break;
            }
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            HandleResponseError(WWWManager.Instance.getError(), WWWManager.Instance.getMessage());
            yield break;
        }

        IsUpdateState = false;
        StartPooling(ePooling.MatchingUpdate);
        is_end_loop = false;
        while (!is_end_loop)
        {
            if (is_cancel_)
            {
                matchingCancelInner();
                yield break;
            }

            switch (NowMatchingState)
            {
                case Param.Matching.eMatchingStatus.SearchEnemy:
                case Param.Matching.eMatchingStatus.WaitUserData:
                    if (!deserializeUserData())
                    {
                        HandleResponseError(WWWManager.Instance.getError(), WWWManager.Instance.getMessage());
                        matchingCancelInner();
                        yield break;
                    }
                    break;

                // バトル開始
                case Param.Matching.eMatchingStatus.WaitBattle:
                    is_end_loop = true;
                    StopPoolingAll();
                    break;
            }

            yield return null;
        }

        StopPoolingAll();
        if (!deserializeUserData())
        {
            HandleResponseError(WWWManager.Instance.getError(), WWWManager.Instance.getMessage());
            matchingCancelInner();
            yield break;
        }
        HandleResponse(eReturnType.Success);
        IsNowMathing = false;
    }

    /// <summary>
    /// Free-battle matchmaking. It follows the same flow as the coliseum version, with no coliseum
    /// data, a fixed hb_table_id, and the state timers reset at the start.
    /// </summary>
    public IEnumerator FreeBattleMatchingStart(Param.User.User this_user, int last_select_deck_id)
    {
        // バトルのセットアップパラメータ
        BattleManager.BattleSetupParam = new BattleManager.SetupParam();
        BattleManager.BattleSetupParam.mode = BattleManager.eMode.FreeBattlePvP;
        BattleManager.BattleSetupParam.player = GP.Instance.PlayerData;
        BattleManager.BattleSetupParam.quest_data = null;
        BattleManager.BattleSetupParam.user_deck_type = last_select_deck_id;
        BattleManager.BattleSetupParam.hb_table_id = 900000;
        NowUpdateCount = 0;
        LastStateTime = System.DateTime.Now;
        LastStateTimeGame = 0.0f;
        GP.Instance.resetMatchingData();
        NowMathingType = NetworkUtility.eMatchingType.FreeBattle;
        IsNowMathing = true;

        bool is_end_loop = false;

        // 送信用オブジェクトをシリアライズに合わせて生成
        Param.Matching.MatchingUserData user_data = Param.Matching.MatchingUserData.serializeUserData(this_user, last_select_deck_id, null);
        Param.Matching.MatchingUserData enter_packet = new Param.Matching.MatchingUserData();
        enter_packet = user_data;

        StartCoroutine(NetworkUtility.sendFreeBattleMatchingEnter(enter_packet));
        yield return null;

        while (!WWWManager.Instance.isDone())
        {
            if (is_cancel_)
            {
                matchingCancelInner();
                yield break;
            }
            yield return null;
        }

        if (Main.IsLastNetworkError)
        {
            HandleResponseError(WWWManager.Instance.getError(), WWWManager.Instance.getMessage());
            yield break;
        }

        IsUpdateState = false;
        StartPooling(ePooling.MatchingUpdate);
        // deserializeUserData reads the opponent only while enemy_user is null, so enemy_user is
        // set to null here before any polling reply is examined.
        BattleManager.BattleSetupParam.enemy_user = null;
        is_end_loop = false;
        while (!is_end_loop)
        {
            if (is_cancel_)
            {
                matchingCancelInner();
                yield break;
            }

            switch (NowMatchingState)
            {
                case Param.Matching.eMatchingStatus.SearchEnemy:
                case Param.Matching.eMatchingStatus.WaitUserData:
                    if (!deserializeUserData())
                    {
                        HandleResponseError(WWWManager.Instance.getError(), WWWManager.Instance.getMessage());
                        matchingCancelInner();
                        yield break;
                    }
                    break;

                // バトル開始
                case Param.Matching.eMatchingStatus.WaitBattle:
                    is_end_loop = true;
                    StopPoolingAll();
                    break;
            }

            yield return null;
        }

        StopPoolingAll();
        if (!deserializeUserData())
        {
            HandleResponseError(WWWManager.Instance.getError(), WWWManager.Instance.getMessage());
            matchingCancelInner();
            yield break;
        }
        HandleResponse(eReturnType.Success);
        IsNowMathing = false;
    }

    /// <summary>
    /// Returns false, after queuing an Error result, when GP has no battle update data. Otherwise,
    /// on the first call of a match (enemy_user still null), it decodes the opponent from slot 0's
    /// binary data, stores it in GP, copies the seed and host flag, and builds enemy_user from GP's
    /// versus data. Later calls change nothing and return true.
    /// </summary>
    private bool deserializeUserData()
    {
        if (GP.Instance.BattleUpdateData == null)
        {
            HandleResponseError(WWWManager.Instance.getError(), WWWManager.Instance.getMessage());
            return false;
        }

        // ターン受取り
        if (BattleManager.BattleSetupParam.enemy_user == null)
        {
            // Slot 0 is the only slot of the battle update data read for the opponent.
            Param.Matching.BattleData recvBattleData = GP.Instance.BattleUpdateData[0];
            string binaryString = recvBattleData.opponent_binary_data;
            Param.Matching.MatchingUserData userData = NetworkUtility.deserializeBinary<Param.Matching.MatchingUserData>(binaryString) as Param.Matching.MatchingUserData;

            GP.Instance.updateMatchingUserData(userData);

            // 乱数シードを格納
            if (recvBattleData.random_seed != -1)
            {
                // A seed of -1 is skipped, which leaves the setup's current seed in place.
                BattleManager.BattleSetupParam.seed = recvBattleData.random_seed;
            }

            // ホストを格納
            if (GP.Instance.MatchingData.turn_flag != -1)
            {
                // The host flag comes from GP's matching data, not from the battle data. turn_flag
                // 1 gives true, any other value except -1 gives false (for example 0 → false), and
                // -1 leaves is_your_host unchanged.
                BattleManager.BattleSetupParam.is_your_host = ((GP.Instance.MatchingData.turn_flag == 1) ? true : false);
            }

            // DeserializeしてEnemyに格納
            BattleManager.BattleSetupParam.enemy_user = Param.Matching.MatchingUserData.deserializeUserData(GP.Instance.MatchingVSUserData);
        }

        return true;
    }

    /// <summary>
    /// Only raises the flag; the running matching-start coroutine does the cleanup at its next
    /// check. If no matching loop is running, the flag stays set, and the next matching start
    /// cancels at its first cancel check.
    /// </summary>
    public void MatchingCancel()
    {
        is_cancel_ = true;
    }

    /// <summary>
    /// Cancellation queues no result, so OnCallBack subscribers are not told. It also drops any
    /// results not yet dispatched and stops both polling slots.
    /// </summary>
    private void matchingCancelInner()
    {
        IsNowMathing = false;
        StopPoolingAll();
        is_cancel_ = false;
        NowUpdateCount = 0;
        responseList_.Clear();
    }

    /// <summary>
    /// Derived from GP's latest matching data. A null object or a matching_status of -1 reads as
    /// Idle; any other integer is cast directly to eMatchingStatus.
    /// </summary>
    public Param.Matching.eMatchingStatus NowMatchingState
    {
        get
        {
            if (GP.Instance.MatchingData == null)
            {
                return Param.Matching.eMatchingStatus.Idle;
            }
            if (GP.Instance.MatchingData.matching_status == -1)
            {
                return Param.Matching.eMatchingStatus.Idle;
            }
            return (Param.Matching.eMatchingStatus)GP.Instance.MatchingData.matching_status;
        }
    }

    // 時間での受信がうまくいかずに苦肉の策としてどういうわけかセットされたバトル開始情報を保存
    public Param.Matching.BattleData LastBattleStartData { get; private set; } 

    /// <summary>
    /// Requests battle start, then polls matching status until it becomes Battling, the network
    /// reports an error, or the rival update time passes the limit. Success requires that some
    /// slot-0 battle data was captured in LastBattleStartData; otherwise an Error result is queued.
    /// </summary>
    public IEnumerator MatchingBattleStart(Param.Matching.BattleStartPacket packet)
    {
        LastBattleStartData = null; // 終わった時に古いデータが入らないようにローカルな変数で受けるので最初にnullに戻しておく
        // Slot 0 and its flag are cleared before the request, so any data captured below arrived
        // after it.
        GP.Instance.BattleUpdateData[0] = null;
        GP.Instance.IsBattleUpdate[0] = false;
        yield return StartCoroutine(NetworkUtility.sendMatchingBattleStart(NowMathingType, packet, ThisBattleUpdateCount));
        if (Main.IsLastNetworkError)
        {
            HandleResponseError(WWWManager.Instance.getError(), WWWManager.Instance.getMessage());
            yield break;
        }
        // StartPooling sets NowUpdateCount to 0, so the loop ignores everything until the first
        // poll reply.
        StartPooling(ePooling.MatchingUpdate);

        // 開始メッセージを受け取るまで
        bool is_timeout = false;
        // The limit is the sum of three configured times. For example, 30 + 10 + 5 gives 45, which
        // is compared with GP's elapsed time since the rival's last matching update.
        float now_timeout_elapsed = GP.Instance.BattleCommon.battle_timeout_max + GP.Instance.ColiseumCommon.coliseum_battle_start_time + GP.Instance.BattleCommon.battle_number_select_time;
        // A poll that changes the status resets NowUpdateCount to 0, so Battling is acted on only
        // after the next poll raises the count again.
        while (!Main.IsLastNetworkError) {
            // まずは更新があるのを待つ
            if (NowUpdateCount > 0) {
                float now_time = GP.Instance.getElapsedTimeOfUpdateRival(Param.Matching.eBattleUpdateType.Matching);
                is_timeout = now_time >= now_timeout_elapsed;

                // タイムアウトチェック
                if (is_timeout) {
                    break;
                }

                // 最新のバトル開始情報があれば保存
                Param.Matching.BattleData back_check = GP.Instance.BattleUpdateData[0];
                // Reference comparison: it keeps the most recent non-null slot-0 object, so a
                // later null does not erase it.
                if (LastBattleStartData != back_check && back_check != null)
                {
                    LastBattleStartData = back_check;
                }

                // バトル開始決定
                if (NowMatchingState == Param.Matching.eMatchingStatus.Battling)
                {
                    StopPoolingAll();
                    break;
                }
            }
            yield return null;
        }
        StopPoolingAll();
        // Set to 3 on every exit path, whether the battle start succeeded or not.
        ThisBattleUpdateCount = 3;

        // Reaching Battling without any captured start data counts as a failure, the same as an
        // error or a timeout.
        if (LastBattleStartData == null || Main.IsLastNetworkError || is_timeout)
        {
            LastBattleStartData = null;  // 念のためリセット
            Debug.LogWarning(NowMatchingState + ":" + Main.IsLastNetworkError + is_timeout);
            HandleResponseError(WWWManager.Instance.getError(), WWWManager.Instance.getMessage());
            yield return null;
            yield break;
        } else {
            HandleResponse(eReturnType.Success);
            yield return null;
        }
    }

    /// <summary>
    /// Resets the sequence to 1, so the first SendBattleUpdateData sends 2.
    /// </summary>
    public void BattleStart()
    {
        ThisBattleUpdateCount = 1;
    }

    // バトル通信受け取りだけ関数を最小化して待つと機能しなくなるので再試行させる
    private bool is_update_battle_attack_;
    /// <summary>
    /// Sends the current battle data with ThisBattleUpdateCount unchanged, so a poll repeats the
    /// last number instead of advancing it. The receive variant below has the same body, and
    /// poolingBattleUpdate picks one of the two by is_update_battle_attack_.
    /// </summary>
    public IEnumerator SendBattleUpdatePolingAttack(object data)
    {
        is_pooling_now_ = true;
        int save_count = ThisBattleUpdateCount;
        yield return StartCoroutine(NetworkUtility.sendBattleUpdate(NowMathingType, save_count, data));
        is_pooling_now_ = false;
        if (Main.IsLastNetworkError)
        {
            HandleResponseError(WWWManager.Instance.getError(), WWWManager.Instance.getMessage());
            yield break;
        }
    }
    public IEnumerator SendBattleUpdatePolingReceve(object data)
    {
        is_pooling_now_ = true;
        int save_count = ThisBattleUpdateCount;
        yield return StartCoroutine(NetworkUtility.sendBattleUpdate(NowMathingType, save_count, data));
        is_pooling_now_ = false;
        if (Main.IsLastNetworkError)
        {
            HandleResponseError(WWWManager.Instance.getError(), WWWManager.Instance.getMessage());
            yield break;
        }

    }
    /// <summary>
    /// Waits for any poll send to finish, sends with the next sequence number, and commits both the
    /// number and the data only after success. For example, with the count at 3 it sends 4. On
    /// success the count becomes 4 and polls resend this data with 4; on error the count stays 3,
    /// so a retry uses 4 again.
    /// </summary>
    public IEnumerator SendBattleUpdateData(Param.Matching.BattleUpdateData data)
    {
        while (is_pooling_now_)
        {
            yield return null;
        }
        int save_count = ThisBattleUpdateCount + 1;
        yield return StartCoroutine(NetworkUtility.sendBattleUpdate(NowMathingType, save_count, data));
        if (Main.IsLastNetworkError)
        {
            HandleResponseError(WWWManager.Instance.getError(), WWWManager.Instance.getMessage());
            yield break;
        }
        ThisBattleUpdateCount = save_count;
        GP.Instance.setThisBattleUpdateData(data);
    }

    /// <summary>
    /// Completes immediately and sends nothing.
    /// </summary>
    public IEnumerator SendEndBattle()
    {
        yield break;
    }
    /// <summary>
    /// Starts battle polling in attack mode; StartPooling also resets NowUpdateCount and the state
    /// timers.
    /// </summary>
    public void StartBattleUpdateAttack()
    {
        is_update_battle_attack_ = true;
        StartPooling(ePooling.BattleUpdate);
        GP.Instance.updateMatchingBattleData(null, Param.Matching.eBattleUpdateType.Battling);
    }

    /// <summary>
    /// Same as the attack start, but polls use the receive send.
    /// </summary>
    public void StartBattleUpdateReceve()
    {
        is_update_battle_attack_ = false;
        StartPooling(ePooling.BattleUpdate);
        GP.Instance.updateMatchingBattleData(null, Param.Matching.eBattleUpdateType.Battling);
    }
    /// <summary>
    /// Stops both slots, matching polling as well as battle polling.
    /// </summary>
    public void EndBattleUpdate()
    {
        StopPoolingAll();
        GP.Instance.updateMatchingBattleData(null, Param.Matching.eBattleUpdateType.Battling);
    }


    /// <summary>
    /// Shows the last stored error code and description, then goes to the Title scene whichever
    /// button closed the dialog.
    /// </summary>
    public IEnumerator networkError()
    {
        yield return StartCoroutine(StaticUI.Instance.openCommonDialog(
            StaticUI.eCommonDialogType.Check,
            GP.getMsg(309),
            "Error : " + error_code_.ToString() + "\n" + error_discription_,
            GP.getMsg(300),
            GP.getMsg(301)
            ));
        SceneBase.startNextScene(SceneBase.eScene.Title, SceneBase.eFadeType.All);
    }

    /// <summary>
    /// Every dispatched result first resets NetworkState to Idle, so a later Success, such as a
    /// routine poll result, clears an earlier Error. Only Error results update the stored code and
    /// description.
    /// </summary>
    private void onNetworkCB(ResponseResult ret)
    {
        NetworkState = eNetworkState.Idle;
        switch (ret.returnType)
        {
            case eReturnType.Error:
                error_code_ = ret.returnValue;
                error_discription_ = ret.description;
                NetworkState = eNetworkState.Error;
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Queues a result and dispatches it at once through LateUpdate.
    /// </summary>
    private void HandleResponse(eReturnType type, int returnValue = 0)
    {
        Debug.Log("HandleResponse type:" + type + " returnValue:" + returnValue);
        ResponseResult result = new ResponseResult();
        result.returnType = type;
        result.returnValue = returnValue;
        responseList_.Add(result);
        LateUpdate();
    }

    private void HandleResponseError(int errorCode, string description)
    {
        Debug.Log("HandleResponseError errorCode:" + errorCode);
        ResponseResult result = new ResponseResult();
        result.returnType = eReturnType.Error;
        result.returnValue = errorCode;
        result.description = description;
        responseList_.Add(result);
        LateUpdate();
    }

    /// <summary>
    /// Each successful matching poll queues one Success carrying the data, so subscribers get a
    /// Success on every poll and not only when matching completes.
    /// </summary>
    private void HandleResponseMatchingData(Param.Matching.MatchingUpdateData data)
    {
        Debug.Log("HandleResponseMatchingData");
        ResponseResult result = new ResponseResult();
        result.returnType = eReturnType.Success;
        result.matchingData = data;
        responseList_.Add(result);
        LateUpdate();
    }


    /// <summary>
    /// Timer state for one polling slot: time accumulates frame time in seconds while the slot is
    /// active and is compared against timeInterval.
    /// </summary>
    private class PoolingInfo
    {
        public bool active;

        public float timeInterval;
        public float time;
    }

    /// <summary>
    /// Re-arms a slot from zero, so its first poll fires only after a full interval (for example,
    /// 0.5 at 60 fps is about 30 frames). NowUpdateCount and both state timers are shared, so
    /// arming either slot resets them.
    /// </summary>
    private void StartPooling(ePooling type)
    {
        NowUpdateCount = 0;
        LastStateTimeGame = 0.0f;
        LastStateTime = System.DateTime.Now;
        // Only clears active; a poll that is already running is not interrupted.
        StopPooling(type);    // Pollingがいる場合は仕切り直し
        PoolingInfo info = poolingInfos_[(int)type];
        info.active = true;
        info.time = 0.0f;
        switch (type)
        {
            case ePooling.MatchingUpdate:
                info.timeInterval = MATCHING_TIMING_TIME;
                break;

            case ePooling.BattleUpdate:
                info.timeInterval = BATTLE_UPDATE_TIMING_TIME;
                break;
        }
    }

    private void StopPooling(ePooling type)
    {
        PoolingInfo info = poolingInfos_[(int)type];
        info.active = false;
    }

    /// <summary>
    /// Iterates by enum value up to MAX, so every slot in poolingInfos_ is covered.
    /// </summary>
    public void StopPoolingAll()
    {
        for (int i = 0; i < (int)ePooling.MAX; ++i)
        {
            StopPooling((ePooling)i);
        }
    }

    /// <summary>
    /// Endless driver loop. Each frame, every active slot gains Time.deltaTime. Once a slot's time
    /// reaches its interval, the loop awaits that slot's poll coroutine, holding back the other
    /// slot until it returns. It then restarts the slot's timer at zero, so time spent in the
    /// request does not count toward the next interval.
    /// </summary>
    private IEnumerator pooling()
    {
        while (true)
        {
            for (int i = 0; i < poolingInfos_.Length; ++i)
            {
                PoolingInfo info = poolingInfos_[i];
                if (info.active)
                {
                    info.time += Time.deltaTime;
                    if (info.time >= info.timeInterval)
                    {
                        yield return StartCoroutine(poolingFuncs_[i](info));
                        // Reset even if the slot was stopped during the poll; StartPooling resets
                        // it as well.
                        info.time = 0.0f;
                    }
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Waits until no other request is in progress, then asks for matching status. On error it
    /// stops its own slot and queues an Error. On a non-null reply it queues the data and counts
    /// the poll. If the status differs from the previous reply, it resets the count and timers and
    /// sets IsUpdateState. For example, after a SearchEnemy reply, replies of SearchEnemy,
    /// SearchEnemy, WaitBattle give counts 1, 2, then 0.
    /// </summary>
    private IEnumerator poolingMatching(PoolingInfo info)
    {
        while (!Main.IsDoneNetwork)
        {
            yield return null;
        }

        yield return StartCoroutine(NetworkUtility.sendMatchingUpdate(NowMathingType));
        if (Main.IsLastNetworkError)
        {
            StopPooling(ePooling.MatchingUpdate);
            HandleResponseError(WWWManager.Instance.getError(), WWWManager.Instance.getMessage());
            yield break;
        }
        Param.Matching.MatchingUpdateData recvData = GP.Instance.MatchingData;
        if (recvData != null)
        {
            HandleResponseMatchingData(recvData);
            NowUpdateCount++;
            if (currentData_.matching_status != recvData.matching_status)
            {
                LastStateTime = System.DateTime.Now;
                NowUpdateCount = 0;
                LastStateTimeGame = 0.0f;
                IsUpdateState = true;
            }
            currentData_ = recvData;
        }
    }

    /// <summary>
    /// Waits for the network to be free, resends the current battle data with the unchanged
    /// sequence number, and counts the poll. When GP.IsBattleUpdate[1] is set, it resets the count
    /// and timers and queues a Success. This class never clears IsBattleUpdate[1], so every poll
    /// that still finds it set queues another Success.
    /// </summary>
    private IEnumerator poolingBattleUpdate(PoolingInfo info)
    {
        while (!Main.IsDoneNetwork)
        {
            yield return null;
        }
        // 受信は失敗が大きく影響しやすいのでリトライさせる専用
        if (is_update_battle_attack_)
        {
            yield return StartCoroutine(SendBattleUpdatePolingAttack(GP.Instance.ThisBattleUpdateData));
        }
        else
        {
            yield return StartCoroutine(SendBattleUpdatePolingReceve(GP.Instance.ThisBattleUpdateData));
        }       
        if (Main.IsLastNetworkError)
        {
            StopPooling(ePooling.BattleUpdate);
            HandleResponseError(WWWManager.Instance.getError(), WWWManager.Instance.getMessage());
            yield break;
        }
        NowUpdateCount++;
        // 受け取ったら通知
        if (GP.Instance.IsBattleUpdate[1])
        {
            NowUpdateCount = 0;
            LastStateTime = System.DateTime.Now;
            LastStateTimeGame = 0.0f;
            HandleResponse(eReturnType.Success);
        }
    }
}
