namespace Configuration
{
    /// <summary>
    /// 機能種別
    /// </summary>
    /// <remarks>
    /// AbstConfiguration と FeatureUtil は Type.GetType("Configuration.EnumFeature") で名前から解析する。
    /// ErrorGenerator のエラーモードは "機能種別_エラー種別" の形で判別する。
    /// </remarks>
    public enum EnumFeature
    {
        /// <summary> TMS </summary>
        TMS,
        /// <summary> サーバ </summary>
        SERVER,
        /// <summary> コンソール </summary>
        CONSOLE,
        /// <summary> クライアント </summary>
        CLIENT,
    }
}
