using UnityEngine;

/// <summary>
/// 通信エラーID
/// </summary>
public class NetworkErrorID {

    /// <summary>メンテナンス中</summary>
    public const int MAINTENANCE_ERROR_ID = 7;

    /// <summary>アプリバージョン不一致</summary>
    public const int APPLI_VERSION_ERROR_ID = 70;
}
