/*
 * Starts the client by loading settings and then running WPF with the logon window as the main
 * window. LoadSettings points the log at the user folder and creates the job folder. It then loads
 * the user settings and the alive job list into SettingManager, writing a new file for either one
 * that fails to load. Loading must come first because later code, such as the download batch,
 * fetches these settings from SettingManager with getSetting.
 */
using Client.download;
using Client.Setting;
using Client.UI.Logon;
using Common;
using IOW;
using System;
using System.IO;
using System.Windows;

namespace Client.UI
{
    /// <summary>
    /// プログラムの開始
    /// </summary>
    public static class App
    {
        private static ILogger logger = LogManager.GetLogger();

        /// <summary>
        /// WPF windows and the dispatcher need a single-threaded apartment on the main thread.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            LoadSettings();
            new Application().Run(new LogonWindow());
        }

        /// <summary>
        /// ログの設定と、ユーザー設定・ダウンロードジョブ一覧の読み込みを行う。
        /// 初回起動時は共通設定の接続先を引き継いだユーザー設定と、空のジョブ一覧を作成する
        /// </summary>
        internal static void LoadSettings()
        {
            LogManager.setFile(false, PathW.Combine(ClientEnvironment.USER_FOLDER_PATH, "logs\\client.log"));
            Directory.CreateDirectory(ClientEnvironment.USER_JOB_SETTING_DIR_PATH);

            SettingManager manager = SettingManager.getInstance();
            try
            {
                // Any load failure lands in the catch, including a missing file on first start,
                // and leads to new settings.
                manager.loadSettingFile<UserSetting>(ClientEnvironment.USER_SETTING_FILE_PATH);
            }
            catch (Exception e)
            {
                logger.Info("ユーザー設定を新規作成します", e);
                var setting = new UserSetting();
                try
                {
                    // Only the connection is taken from the common setting; if that load also
                    // fails, the new user setting keeps its defaults and is still saved.
                    setting.LoginConnection.setCommonSetting(manager.loadSettingFile<CommonSetting>(ClientEnvironment.COMMON_SETTING_FILE_PATH));
                }
                catch (Exception ex)
                {
                    logger.Warn("共通設定を読み込めませんでした", ex);
                }
                // Writing the file now means the next start loads it instead of creating it again.
                manager.saveSettingFile(ClientEnvironment.USER_SETTING_FILE_PATH, setting);
            }

            try
            {
                manager.loadSettingFile<AliveJobList>(ClientEnvironment.USER_JOB_ALIVE_LIST_PATH);
            }
            catch (Exception e)
            {
                logger.Info("ダウンロードジョブ一覧を新規作成します", e);
                // A missing or unreadable job list is replaced by an empty one, so any jobs in an
                // unreadable file are not restored.
                manager.saveSettingFile(ClientEnvironment.USER_JOB_ALIVE_LIST_PATH, new AliveJobList());
            }
        }
    }
}
