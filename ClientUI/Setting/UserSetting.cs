/*
 * Holds one user's saved settings: the login account, the connection and download dialog models,
 * and the main window's last bounds and state. It is persisted as XML. The window state goes
 * through the integer WindowStateValue, while the WindowState enum property is excluded from
 * serialization and only converts to and from that integer.
 */
using Client.UI.Browse;
using Client.UI.Logon;
using Common;
using System.Windows;
using System.Xml.Serialization;

namespace Client.Setting
{
    /// <summary>
    /// ユーザー別の設定データ
    /// </summary>
    public class UserSetting : IManagedSetting, XMLFile
    {
        /// <summary>
        /// ログインアカウント
        /// </summary>
        public LogonWindowModel Login { get; set; } = new LogonWindowModel();

        /// <summary>
        /// 接続設定
        /// </summary>
        public LogonSettingDialogModel LoginConnection { get; set; } = new LogonSettingDialogModel();

        /// <summary>
        /// ダウンロード設定
        /// </summary>
        public DownloadSettingDialogModel download { get; set; } = new DownloadSettingDialogModel();

        /// <summary>
        /// ウィンドウ位置・サイズ（負の位置は未保存）
        /// </summary>
        public double WindowLeft { get; set; } = -1;
        public double WindowTop { get; set; } = -1;
        /// <summary>
        /// Width and height start at 1000 by 700 until a size has been saved.
        /// </summary>
        public double WindowWidth { get; set; } = 1000;
        public double WindowHeight { get; set; } = 700;

        /// <summary>
        /// ウィンドウ状態の数値。XML にはこちらを保存する
        /// </summary>
        public int WindowStateValue = (int)WindowState.Normal;

        /// <summary>
        /// ウィンドウ状態
        /// </summary>
        [XmlIgnore]
        public WindowState WindowState
        {
            get { return (WindowState)WindowStateValue; }
            set { WindowStateValue = (int)value; }
        }

        public object copyObj()
        {
            // This is a shallow copy, so the login, connection and download models are shared with
            // the original rather than duplicated.
            return this.MemberwiseClone();
        }
    }
}
