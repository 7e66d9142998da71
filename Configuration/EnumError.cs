namespace Configuration
{
    /// <summary>
    /// テスト用に強制的に発生させるエラーの種別
    /// </summary>
    /// <remarks>
    /// コマンドラインでは接頭辞と機能名を付けて指定する。例. D_CLIENT_StopServiceTimeOut
    /// </remarks>
    public enum EnumError
    {
        /// <summary> サービス停止のタイムアウト </summary>
        StopServiceTimeOut,
        /// <summary> 利用可能なポートが見つからない </summary>
        GetFreePorts,
    }
}
