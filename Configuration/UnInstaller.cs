using System;
using System.IO;
using System.ServiceProcess;
using Client.Setting;
using Common;

namespace Configuration
{
    /// <summary>
    /// アンインストールを行うクラス
    /// </summary>
    public class UnInstaller : AbstConfiguration
    {
        /// <summary>
        /// ログマネージャインスタンス
        /// </summary>
        private static ILogger logger = LogManager.GetLogger();

        protected override void setErrorMode(string errNames)
        {
            ErrorGenerator.GetInstance().setErrorMode(errNames.Replace("D_", ""));
        }

        protected override string getConfigName()
        {
            return "アンインストール";
        }

        /// <summary>
        /// app.config系ファイルを削除する。
        /// </summary>
        public void deleteAppdata()
        {
            var configPath = Path.Combine(Environment.GetEnvironmentVariable("SystemDrive") + "\\", "Users");

            // 現在コンピュータに存在するユーザー毎の設定ファイルを削除する。
            logger.Info("ユーザ毎の設定ファイル保存先ディレクトリを削除します");
            try
            {

                foreach (var dir in Directory.GetDirectories(configPath))
                {
                    var deleteTargetPath = Path.Combine(dir, string.Format("AppData\\Roaming\\{0}\\{1}", ClientEnvironment.COMPANY_NAME, ClientEnvironment.PRODUCT_NAME));
                    if (Directory.Exists(deleteTargetPath))
                    {
                        logger.Info(deleteTargetPath + "を削除します");
                        Directory.Delete(deleteTargetPath, true);
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("ユーザー毎の設定ファイル保存ディレクトリの削除に失敗しました。", e);
                throw new Exception("ユーザー毎の設定ファイル保存ディレクトリの削除に失敗しました。", e);
            }

            // 全ユーザー共通設定を削除する
            try
            {
                logger.Info("全ユーザー共通の設定ファイル保存先ディレクトリ(" + ClientEnvironment.COMMON_FOLDER_PATH + ")を削除します");
                if (Directory.Exists(ClientEnvironment.COMMON_FOLDER_PATH))
                {
                    Directory.Delete(ClientEnvironment.COMMON_FOLDER_PATH, true);
                }
            }
            catch (Exception e)
            {
                logger.Error("全ユーザー共通の設定ファイル保存ディレクトリの削除に失敗しました。", e);
                throw new Exception("全ユーザー共通の設定ファイル保存ディレクトリの削除に失敗しました。", e);
            }
        }



    }
}
