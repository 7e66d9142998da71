namespace Common
{
    /// <summary>
    /// SettingManager が管理する設定データ
    /// </summary>
    public interface IManagedSetting
    {
        /// <summary>
        /// 自身を複製する
        /// </summary>
        object copyObj();
    }
}
