/*
 * Maps silent-install console options onto a common settings object, then saves it to the common
 * settings file and logs it. The settings object is created only when an option first writes to
 * it, so SaveCommonSetting and printout do nothing if no matching option was given. Error mode
 * names have their "I_" prefix removed before being passed on.
 */
using System;
using Client.Setting;
using Common;
namespace Configuration
{
    public class Installer : AbstConfiguration
    {
        /// <summary>
        /// ログマネージャインスタンス
        /// </summary>
        private static ILogger logger = LogManager.GetLogger();


        /// <summary>
        /// メインDBを再利用するかどうか
        /// </summary>

        public bool IsMainDBReuse;

        /// <summary>
        /// Stays null until getCS is first called from setParam.
        /// </summary>
        private CommonSetting cs;
        private CommonSetting getCS()
        {
            if (this.cs == null)
            {
                this.cs = new CommonSetting();
            }
            return this.cs;
        }

        protected override void setErrorMode(string errNames)
        {
            // Replace removes every occurrence, so "I_A,I_B" becomes "A,B".
            ErrorGenerator.GetInstance().setErrorMode(errNames.Replace("I_", ""));
        }

        protected override string getConfigName()
        {
            return "インストール";
        }

        /// <summary>
        /// インスタンスの作成
        /// </summary>
        public Installer()
            : base()
        {
        }

        /// <summary>
        /// サイレントインストール用のオプションを適用
        /// </summary>
        /// <param name="param"></param>
        protected override void setParam(ConsoleParam param)
        {
            base.setParam(param);
            // The key is lowercased, so "-SA" matches "-sa". Unknown keys change nothing here once
            // the base class has handled them.
            switch (param.Key.ToLower())
            {
                case "-sa":
                    getCS().AccessPoint = param.Value;
                    break;

                case "-ud":
                    getCS().Domain = param.Value;
                    break;

                // Any -pu value turns the proxy on. The value "ie", in any case, also selects IE
                // settings; any other value clears that flag.
                case "-pu":
                    // IE設定を使うかどうか
                    getCS().IsUseProxy = true;
                    getCS().IsUseIEsetting = param.Value.ToLower().Equals("ie");
                    break;

                case "-pa":
                    // プロキシ・サーバ・アドレス
                    getCS().ProxyAddress = param.Value;
                    break;

                case "-pi":
                    // 認証ユーザのID
                    getCS().ProxyUser = param.Value;
                    // Giving a user ID also marks the proxy as using a user.
                    getCS().IsUseProxyUser = true;
                    break;

                case "-pp":
                    // 認証ユーザのパスワード
                    try
                    {
                        getCS().ProxyPass = param.Value;
                    }
                    catch (Exception e)
                    {
                        logger.Warn("プロキシアカウントが設定されていない状態でパスワードを指定することは出来ません", e);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 共通設定を保存する
        /// </summary>
        public void SaveCommonSetting()
        {
            // If no option created the settings, no file is written.
            if (this.cs != null)
            {
                SettingManager.getInstance().saveSettingFile(ClientEnvironment.COMMON_SETTING_FILE_PATH, cs);
            }
        }

        /// <summary>
        /// サイレントインストール用設定詳細を出力する
        /// </summary>
        protected override void printout()
        {
            // Base output comes first, followed by the silent-install settings.
            base.printout();

            // サイレントインストール項目
            if (this.cs != null)
            {
                logger.Info("サイレントインストール\r\n" + this.cs.ToString());
            }

        }

    }
}
