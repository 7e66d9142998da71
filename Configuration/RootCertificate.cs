using System;
using System.IO;
using Client.Setting;
using Common;

namespace Configuration
{
    /// <summary>
    /// ルート証明書を操作するクラス
    /// </summary>
    /// <remarks>
    /// 使用例
    /// var cert = new RootCertificate(){RootPath = ....};
    /// cert.Install();
    /// </remarks>
    public class RootCertificate
    {
        /// <summary>
        /// ログ
        /// </summary>
        private static ILogger logger = LogManager.GetLogger();

        /// <summary>
        ///  ルート証明書ファイル名
        /// </summary>
        private const string fileName = "VVAULTAUDITRootCA.cer";

        /// <summary>
        /// インストールするルート証明書があるフォルダのパス
        /// </summary>
        public string RootPath { get; set; }

        /// <summary>
        /// VVAULTAUDIT ルート証明書のサムマーク
        /// </summary>
        private const string thumbmark = "91a0f91037ef0a275cdd548046adad50e3b8eaea";
        /// <summary>
        /// ルート証明書をインストールを行う。
        /// </summary>
        public void Install()
        {
            if (this.RootPath == null || this.RootPath.Equals(""))
            {
                throw new ArgumentException("ルート証明書があるフォルダのパスが設定されていません。");
            }

            // フォルダパスとファイル名をつなげてファイルパスを生成する。
            var fullFilePath = Path.Combine(this.RootPath, RootCertificate.fileName);

            if (File.Exists(fullFilePath) == false)
            {
                logger.ErrorFormat("ルート証明書ファイルが存在しません。パス：{0}", fullFilePath);
                throw new FileNotFoundException("ルート証明書ファイルが存在しません。");
            }

            // ルート証明書の登録を行う。
            var insRootCert = new ApplicationLauncher("certutil", "-addstore root " + ConfigurationUtil.quartStr(fullFilePath));
            insRootCert.exec();
        }


        /// <summary>
        /// ルート証明書をアンインストールする。
        /// </summary>
        public void UnInstall()
        {
            // ルート証明書の登録解除を行う。
            var unRootCert = new ApplicationLauncher("certutil", "-delstore root " + RootCertificate.thumbmark);

            unRootCert.exec();
        }

    }
}
