namespace Configuration
{
    /// <summary>
    /// テスト用に強制的に発生させるエラーの種別
    /// </summary>
    /// <remarks>
    /// コマンドラインでは機能の接頭辞を付けて指定する。例. D_StopServiceTimeOut
    /// </remarks>
    public enum EnumError
    {
        /// <summary> サービス停止のタイムアウト </summary>
        StopServiceTimeOut,
        /// <summary> 利用可能なポートが見つからない </summary>
        GetFreePorts,
    }
}
